/*
 * Edit-time builder that splits a land texture into a grid of pSegs.x by pSegs.y tiles and creates
 * one child object per tile, each with LandScript and TilerScript. The grid is centered on the
 * origin, each tile is pUnit wide, and the whole land is lowered by pSeaLevel. Inspector
 * checkboxes run the build or clear through OnDrawGizmosSelected, and Rand gives a repeatable
 * sequence from gRandSeed.
 */
using UnityEngine;

public class BuildLandScript : MonoBehaviour 
{
    public bool pMakeOuterDummies;
    public bool pDoMesh                 = true;
    public bool pSpreadUvs              = true;

    public float pSeaLevel;
    public bool Build;
	public bool Clear;

    public GameObject pBitPrefab;
    public Texture2D pLandTexture;
    public Material pGroundMaterial;
    public Material pAndroidMaterial;
    public Vector2 pSegs;
    public static Vector2 gSegs;
    
    public int pUnit;
    public int pHeight;

    private Vector2 pUVRatio            = new Vector2(1f,1f);

    public GameObject[] pLandBits;

    public static int gRandSeed;

    protected void BuildIt()
    {
        transform.position = new Vector3(transform.position.x,0,transform.position.z);

        gRandSeed           = 0;

        // Control the random seed for when Unity API is updated
        gRandSeed           = 1;
        // Copied to a static so other code can read the grid size.
        gSegs               = pSegs;

        // Each tile covers 1/segments of the texture in UV space; for example, four segments
        // across give 0.25.
        pUVRatio            = new Vector2(1f / pSegs.x, 1f / pSegs.y);

        // Pixel size of each tile's texture area; a 1024-pixel-wide texture with four segments
        // gives 256.
        int vTexSizeX       = pLandTexture.width / (int)pSegs.x;
        int vTexSizeY       = pLandTexture.height / (int)pSegs.y;
			
        if (!(pLandBits.Length == (int)(pSegs.x * pSegs.y)))
        {
            pLandBits = new GameObject[(int)(pSegs.x * pSegs.y)];
            RemoveOld();
        }
        
        RemoveOld();
        pLandBits = new GameObject[(int)(pSegs.x * pSegs.y)];
        int vCount = 0;

        for(int vY = 0; vY < pSegs.y; vY ++)
        {
            for(int vX = 0; vX < pSegs.x; vX ++)
            {
                // Tile corners run from minus half the total extent upward, so a 4 × 4 grid with
                // pUnit 100 spans −200 to 200 on both axes.
                Vector3 vPos = new Vector3(vX * pUnit,0,vY * pUnit) - (new Vector3(pUnit * pSegs.x/2,0,pUnit * pSegs.y/2));
                vPos = GameScript.RepeatPos(vPos);

                GameObject vSeg         = new GameObject();
                vSeg.transform.position     = vPos;
                vSeg.transform.parent       = transform;
                LandScript vLandScript  = vSeg.AddComponent<LandScript>();
                vSeg.AddComponent<TilerScript>();
                vLandScript.name            = "seg" + vX.ToString() + "," + vY.ToString();
                vLandScript.pUVRatio        = pUVRatio;
                vLandScript.pDoMesh         = pDoMesh;

                vLandScript.pHeight         = pHeight;
                vLandScript.pWidth          = pUnit;
                vLandScript.pLength         = pUnit;
                vLandScript.pLandTexture    = pLandTexture;
                vLandScript.pGroundMaterial = pGroundMaterial;
                vLandScript.pAndroidMaterial = pAndroidMaterial;
                vLandScript.pSegRef         = new Vector2(vX, vY);
                int vTexOx                  = vX * vTexSizeX;
                int vTexOy                  = vY * vTexSizeY;
                // Each tile reads its own rectangle of the land texture, offset by its grid
                // coordinates.
                vLandScript.pPixRect        = new Rect(vTexOx, vTexOy, vTexSizeX, vTexSizeY);
                vLandScript.CalculateAndBuild();

                if (pMakeOuterDummies)
                {
                    vLandScript.BuildOuterDummies();
                }

                pLandBits[vCount]           = vSeg;
                vCount++;
            }
        }
        // Lowers the land by pSeaLevel, so a height of pSeaLevel in the tiles ends up at world y =
        // 0.
        transform.position              += new Vector3(0f,-pSeaLevel,0f);
    }

    

    private void RemoveOld()
    {
        // remove old children
        for (int childIndex = transform.childCount - 1; childIndex > -1; childIndex--)
        {
            // Always destroys child 0, once for each child, because the destroyed child is removed
            // from the list at once.
            DestroyImmediate(transform.GetChild(0).gameObject);
        }
    }

    /// <summary>
    /// Used as inspector buttons: ticking Build or Clear runs once when the object is selected, then
    /// each clears itself.
    /// </summary>
    public void OnDrawGizmosSelected()
    {
        if (Build)
        {
            BuildIt();
        }

        if(Clear)
        {
            RemoveOld();
        }

        Build = false;
        Clear = false;
    }

    /// <summary>
    /// Deterministic pseudo-random integer in 0..nRange−1. Each call advances gRandSeed by one,
    /// multiplies it by a large constant with wrapping int overflow, and keeps bits from the middle
    /// of the result. Passing zero throws a divide-by-zero exception.
    /// </summary>
    public static int Rand(int nRange)
    {
        int a = 1103515245; int c = 12345;
        gRandSeed = gRandSeed + 1;
        int d = gRandSeed * a + c;
        d = Mathf.Abs((d / 65536) % 32768);
        return d % nRange;
    }
}
