/*
 * Edits the land heightmap held in the red channel of pLandTexture while its menu is open, toggled
 * with I. Left-dragging over a land piece takes the hit's texture coordinate and turns it into a
 * pixel square of gBrushSize. It rewrites that square according to pState and sets Build, so the
 * next Update calls BuildIt and logs how long the rebuild took. The brush settings and pState are
 * static and shared by every instance. The menu also toggles fog, which Update applies to
 * RenderSettings each frame.
 */
using UnityEngine;

public class EditLandScript : BuildLandScript
{
    
    /// <summary>
    /// Side of the square brush in pixels, 0 to 10 from the slider; 0 paints a single pixel.
    /// </summary>
    public static int gBrushSize;
    /// <summary>
    /// Target red value from 0 to 1; Grab Height sets it from the map.
    /// </summary>
    public static float gBrushHeight;

    private Camera pCam;
    /// <summary>
    /// Mode: "Off", "On" for the menu alone, "Height", "Softly", "Blur" or "GrabHeight"; OnGUI
    /// tests the prefixes.
    /// </summary>
    private static string pState;
    private float pValue;
    private bool pOldMouse;
    private bool pFog = true;
    /// <summary>
    /// Screen area covering the menu rows, used to ignore clicks over them; the box is drawn with
    /// the previous pass's size.
    /// </summary>
    private Rect pMenuRect;

    // Use this for initialization
    void Start()
    {
        pState = "Off";
        pCam = Camera.allCameras[0];
    }

    // Update is called once per frame
    public void Update()
    {
        RenderSettings.fog = pFog;

        // Painting and the Load button set Build, and it is consumed here once per frame, so
        // several strokes in a frame give one rebuild.
        if (Build)
        {
            long start = System.DateTime.Now.Ticks;
            BuildIt();
            // Ticks are 100-nanosecond units, so dividing by TicksPerSecond gives seconds.
            Debug.Log("Time Elapsed::" + (System.DateTime.Now.Ticks - start) / (float)System.TimeSpan.TicksPerSecond);
        }
        Build = false;

        if (Input.GetKeyUp(KeyCode.T))
        {
            pState = "Off";
        }
        else if (Input.GetKeyUp(KeyCode.Y))
        {
            pState = "Off";
        }
        else if (Input.GetKeyUp(KeyCode.U))
        {
            pState = "Off";
        }
        else if (Input.GetKeyUp(KeyCode.I))
        {
            if (pState == "Off")
            {
                pState = "On";
            }
            else
            {
                pState = "Off";
            }
        }
    }

    void OnGUI()
    {
        if (GameScript.gMultiPlayer || pState == "Off")
        {
            return;
        }
        // The fog button sits at the bottom right, away from the rows, and is not part of
        // pMenuRect.
        if (GUI.Button(new Rect(Screen.width - 80, Screen.height - 40, 80, 40), "Fog"))
        {
            pFog = !pFog;
        }
        GUI.Box(pMenuRect, string.Empty);
        GUI.skin = FrontMenuScript.gGuiSkin;
        Rect buttonRect = pMenuRect = new Rect(10, 10, 100, 20);
        GUI.Label(buttonRect, "[I] Off");
        pMenuRect.yMax += 30;
        buttonRect.y += 30;
        GUI.Label(buttonRect, "Brush Size");
        pMenuRect.yMax += 30;
        buttonRect.y += 30;
        int i = gBrushSize;
        // A slider moved in this pass ends the pass, so dragging a slider never paints the land
        // beneath it.
        gBrushSize = (int)GUI.HorizontalSlider(buttonRect, gBrushSize, 0, 10);
        if (i != gBrushSize)
        {
            return;
        }
        pMenuRect.yMax += 30;
        buttonRect.y += 30;
        GUI.Label(buttonRect, "Height");
        pMenuRect.yMax += 30;
        buttonRect.y += 30;
        float f = gBrushHeight;
        gBrushHeight = GUI.HorizontalSlider(buttonRect, gBrushHeight, 0, 1f);
        if (f != gBrushHeight)
        {
            return;
        }
        pMenuRect.yMax += 30;
        buttonRect.y += 30;
        // The buttons are nested so that a pressed button skips the rows below it, the menu test
        // and the painting for that pass.
        if (GUI.Button(buttonRect, "Paint height"))
        {
            pState = "Height";
        }
        else
        {
            pMenuRect.yMax += 30;
            buttonRect.y += 30;
            if (GUI.Button(buttonRect, "Soft paint"))
            {
                pState = "Softly";
            }
            else
            {
                pMenuRect.yMax += 30;
                buttonRect.y += 30;
                if (GUI.Button(buttonRect, "Blur"))
                {
                    pState = "Blur";
                }
                else
                {
                    pMenuRect.yMax += 30;
                    buttonRect.y += 30;
                    if (GUI.Button(buttonRect, "Grab Height"))
                    {
                        pState = "GrabHeight";
                    }
                    else
                    {
                        pMenuRect.yMax += 30;
                        buttonRect.y += 30;
                        if (GUI.Button(buttonRect, "Load"))
                        {
                            // Only requests a rebuild from the current texture.
                            Build = true;
                        }
                        else
                        {
                            pMenuRect.yMax += 30;
                            buttonRect.y += 30;
                            // GUI rects start at the top left and the mouse at the bottom left.
                            if (pMenuRect.Contains(new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0)))
                            {
                            }
                            else if (Input.GetKey(KeyCode.Mouse0))
                            {
                                Ray r = pCam.ScreenPointToRay(Input.mousePosition);
                                RaycastHit c;
                                Physics.Raycast(r, out c);
                                if (c.collider != null)
                                {
                                    // Only a hit on one of the land pieces is edited.
                                    for (int x = 0; x < pLandBits.Length; x++)
                                    {
                                        if (c.collider == pLandBits[x].collider)
                                        {
                                            {
                                                // textureCoord runs from 0 to 1 across the texture
                                                // and is filled in only for mesh colliders.
                                                Vector2 u = c.textureCoord;
                                                Rect mapRect = new Rect(0, 0, pLandTexture.width, pLandTexture.height);
                                                if (pState.StartsWith("Height"))
                                                {
                                                    // Sets the red channel of each brush pixel to
                                                    // gBrushHeight and keeps the other channels.
                                                    Rect brush = UVsToCoords(u, mapRect, gBrushSize);
                                                    Color[] pixels = new Color[(int)(brush.width * brush.height)];
                                                    int index = 0;
                                                    for (int j = 0; j < brush.height; j++)
                                                    {
                                                        for (int i2 = 0; i2 < brush.width; i2++)
                                                        {
                                                            pixels[index] = pLandTexture.GetPixel((int)(brush.x + i2), (int)(brush.y + j));
                                                            pixels[index].r = gBrushHeight;
                                                            index++;
                                                        }
                                                    }
                                                    // Apply uploads the changed pixels so the rebuild
                                                    // and rendering see them.
                                                    pLandTexture.SetPixels((int)brush.x, (int)brush.y, (int)brush.width, (int)brush.height, pixels);
                                                    pLandTexture.Apply();
                                                    Build = true;
                                                }
                                                else if (pState.StartsWith("Softly"))
                                                {
                                                    // Moves each pixel's red by 0.004 toward
                                                    // gBrushHeight per pass; only the sign of span
                                                    // counts, so a pixel exactly at the target steps
                                                    // down.
                                                    Rect brush = UVsToCoords(u, mapRect, gBrushSize);
                                                    Color[] pixels = new Color[(int)(brush.width * brush.height)];
                                                    int index = 0;
                                                    for (int j = 0; j < brush.height; j++)
                                                    {
                                                        for (int i2 = 0; i2 < brush.width; i2++)
                                                        {
                                                            pixels[index] = pLandTexture.GetPixel((int)(brush.x + i2), (int)(brush.y + j));
                                                            float span = (gBrushHeight - pixels[index].r) * 0.01f;
                                                            if (span > 0)
                                                            {
                                                                pixels[index].r += 0.004f;
                                                            }
                                                            else
                                                            {
                                                                pixels[index].r -= 0.004f;
                                                            }
                                                            index++;
                                                        }
                                                    }
                                                    pLandTexture.SetPixels((int)brush.x, (int)brush.y, (int)brush.width, (int)brush.height, pixels);
                                                    pLandTexture.Apply();
                                                    Build = true;
                                                }
                                                else if (pState.StartsWith("Blur"))
                                                {
                                                    // Each pixel becomes half itself and half the
                                                    // neighbourhood average; reads come from the texture
                                                    // and writes go to the array, so every pixel
                                                    // averages unblurred neighbours.
                                                    Rect brush = UVsToCoords(u, mapRect, gBrushSize);
                                                    Color[] pixels = new Color[(int)(brush.width * brush.height)];
                                                    int index = 0;
                                                    for (int j = 0; j < brush.height; j++)
                                                    {
                                                        for (int i2 = 0; i2 < brush.width; i2++)
                                                        {
                                                            pixels[index] = pLandTexture.GetPixel((int)(brush.x + i2), (int)(brush.y + j));
                                                            pixels[index].r = (pixels[index].r * 0.5f) + (GetBlurColour(new Vector2((int)(brush.x + i2), (int)(brush.y + j)), pLandTexture).r * 0.5f);
                                                            index++;
                                                        }
                                                    }
                                                    pLandTexture.SetPixels((int)brush.x, (int)brush.y, (int)brush.width, (int)brush.height, pixels);
                                                    pLandTexture.Apply();
                                                    Build = true;
                                                }
                                                else if (pState.StartsWith("Grab"))
                                                {
                                                    // Size 0 gives the single pixel under the cursor;
                                                    // switching to Height lets a held button go straight
                                                    // on to paint with the grabbed value.
                                                    Rect brush = UVsToCoords(u, mapRect, 0);
                                                    gBrushHeight = pLandTexture.GetPixel((int)brush.x, (int)brush.y).r;
                                                    pState = "Height";
                                                }
                                            }
                                        }
                                    }
                                }
                                pOldMouse = true;
                            }
                            else
                            {
                                pOldMouse = false;
                            }
                        }
                    }
                }
            }
        }
    }

    private Color GetBlurColour(Vector2 nCoords, Texture2D nTex)
    {
        // Sampling bounds one pixel smaller than the texture on each axis.
        Rect mapRect = new Rect(0, 0, nTex.width - 1, nTex.height - 1);
        int count = 0;
        float cR = 0f, cG = 0f, cB = 0f, cA = 0f;
        // Loops run from coordinate minus 1 up to, but not including, coordinate plus 1, so the
        // block is the 2 by 2 pixels at offsets -1 and 0.
        for (int j = (int)(nCoords.y) - 1; j < (int)(nCoords.y) + 1; j++)
        {
            for (int i = (int)(nCoords.x) - 1; i < (int)(nCoords.x) + 1; i++)
            {
                if (i >= mapRect.x && i < mapRect.xMax && j >= mapRect.y && j < mapRect.yMax)
                {
                    Color tempC = nTex.GetPixel(i, j);
                    count++;
                    // Red and blue are summed for averaging; the caller uses only red.
                    cR += tempC.r;
                    cB += tempC.b;
                    cG = tempC.g;
                    cA = tempC.a;
                }
            }
        }
        // With one sample the sum is already the value; with none every channel stays zero.
        if (count > 1)
        {
            cR /= count;
            cG /= count;
            cB /= count;
        }
        return new Color(cR, cG, cB, cA);
    }

    private Rect UVsToCoords(Vector2 nUVs, Rect nMapRect, int nSize)
    {
        // Example: UV (0.5, 0.25) on a 256 by 256 texture gives pixel (128, 64); with size 4 the
        // rect starts at (126, 62) and is 4 by 4, so an even size puts the cursor just right of
        // centre.
        nUVs.x = (int)(nUVs.x * nMapRect.width);
        nUVs.y = (int)(nUVs.y * nMapRect.height);
        Rect r = new Rect(nUVs.x, nUVs.y, 1, 1);
        if (nSize > 0)
        {
            r = new Rect((int)(nUVs.x - (nSize / 2)), (int)(nUVs.y - (nSize / 2)), nSize, nSize);
        }
        // Clamping keeps the brush inside the texture at the edges.
        return FitTheRect(r, nMapRect);
    }

    private Rect FitTheRect(Rect nFitter, Rect nArea)
    {
        // The start is moved into the area keeping its width, then the far edges are trimmed: with
        // a 256-wide area, x -2 width 4 becomes x 0 width 4, and x 254 width 4 becomes width 2.
        if (nFitter.x < nArea.x)
        {
            nFitter.x = nArea.x;
        }
        else if (nFitter.x > nArea.xMax)
        {
            nFitter.x = nArea.xMax;
        }
        if (nFitter.y < nArea.y)
        {
            nFitter.y = nArea.y;
        }
        else if (nFitter.y > nArea.yMax)
        {
            nFitter.y = nArea.yMax;
        }
        if (nFitter.xMax > nArea.xMax)
        {
            nFitter.xMax = nArea.xMax;
        }
        if (nFitter.yMax > nArea.yMax)
        {
            nFitter.yMax = nArea.yMax;
        }
        return nFitter;
    }

}
