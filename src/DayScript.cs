/*
 * Runs a 600-second day cycle on the sun light following the player. It rotates the light and
 * blends ambient, sun and sky colours through night, dawn, day, sunset and night again by the
 * fraction of the cycle. It also fades the light's intensity around the transitions, publishes the
 * sky colour in gAmbient and tints the grass materials and sun shafts. In multiplayer the cycle
 * starts from server time so clients agree.
 */
using UnityEngine;

public class DayScript : MonoBehaviour 
{
    private float pSecs                     = 600f;

    private Vector3 pRot;
    private float pFrame;
    private float pTimer;
    private float pDayTime;
    private float pAmbient;

    public Color pAmbDay;
    public Color pAmbNight;
    public Color pAmbSunSet;
    public Color pAmbDawn;

    public Color pSunDay;
    public Color pSunNight;
    public Color pSunSunSet;
    public Color pSunDawn;

    public Color pSkyDay;
    public Color pSkyNight;
    public Color pSkySunSet;
    public Color pSkyDawn;

    private Color pSunColour;
    private Color pAmbColour;
    private Color pSkyColour;

    public static Color gAmbient;

    private Light pLight;
    private SunShafts pShafts;
    
    public Material[] pGrasses;
    private float pFullIntensity;

    void Start()
    {
        Transform vSun                  = transform.FindChild("2polyplane");
        GameObject vCamera              = Camera.allCameras[0].gameObject;
        pShafts                         = vCamera.GetComponent<SunShafts>();
        if(pShafts != null)
        {
            pShafts.sunTransform            = vSun;
        }
        // 150 seconds is a quarter of the cycle, which falls in the plain-day phase.
        pTimer = 150f;
        pRot = transform.rotation.eulerAngles;
        pLight = (Light)GetComponent("Light");
        pFullIntensity = pLight.intensity;

		if (GameScript.gMultiPlayer)
		{
			// Server milliseconds become seconds modulo the cycle. A negative remainder is moved
			// into 0..600.
			long vSeconds = MUSScript.GetServerTime() / 1000;
			pTimer = vSeconds % pSecs;
			if (pTimer < 0) 
			{
				pTimer += pSecs;
			}
		}
	}

	void LateUpdate () 
    {

        if(Input.GetKey(KeyCode.P))
        {
            // Holding P runs time 50 times faster; it uses the previous frame's delta because
            // pFrame is assigned below.
            pTimer += 50 * pFrame;
        }

        transform.position          = GoodyScript.gPos;

        pFrame                      = Time.deltaTime;
        pTimer                      += pFrame;

        // The timer is kept within one cycle, and pDayTime becomes the fraction 0..1.
        pDayTime                    = pTimer % pSecs;
        pTimer                      = pDayTime;
        pDayTime                    = pDayTime / pSecs;

        // The sun angle repeats every half cycle: a fraction of 0.25 gives 90° × 1.05 = 94.5°, and
        // 0.6 gives 36° × 1.05 = 37.8°.
        pRot.x                      = pDayTime * 360f % 180f * 1.05f;
        transform.rotation          = Quaternion.Euler(pRot);

        float vBlend                = 0f;

        // Fraction 0 to 0.1 blends night to dawn, and the intensity rises from zero over the first
        // 0.05.
        if(pDayTime < 0.1f)
        {
            vBlend                  = pDayTime * 10f;
            pAmbColour              = BlendColour(pAmbNight,pAmbDawn,vBlend);
            pSunColour              = BlendColour(pSunNight,pSunDawn,vBlend);
            pSkyColour              = BlendColour(pSkyNight,pSkyDawn,vBlend);
            if(pDayTime < 0.05f)
            {
                pLight.intensity    = Mathf.Lerp(0f,pFullIntensity,pDayTime * 20f);
            }
        }
        else if(pDayTime < 0.2f)
        {
            vBlend                  = (pDayTime - 0.1f) * 10f;
            pAmbColour              = BlendColour(pAmbDawn,pAmbDay,vBlend);
            pSunColour              = BlendColour(pSunDawn,pSunDay,vBlend);
            pSkyColour              = BlendColour(pSkyDawn,pSkyDay,vBlend);
        }
        else if(pDayTime < 0.3f)
        {
            vBlend                  = (pDayTime - 0.2f) * 10f;
            pAmbColour              = pAmbDay;
            pSunColour              = pSunDay;
            pSkyColour              = pSkyDay;
        }
        else if(pDayTime < 0.5f)
        {
            // From 0.3 to 0.4 the blend is negative and BlendColour clamps it to 0, holding day
            // colours. From there it reaches sunset at 0.5; at 0.45 the blend is 0.5, and the
            // intensity fades to zero over 0.45 to 0.5.
            vBlend                  = (pDayTime - 0.4f) * 10f;
            pAmbColour              = BlendColour(pAmbDay,pAmbSunSet,vBlend);
            pSunColour              = BlendColour(pSunDay,pSunSunSet,vBlend);
            pSkyColour              = BlendColour(pSkyDay,pSkySunSet,vBlend);
            if(pDayTime > 0.45f)
            {
                pLight.intensity    = Mathf.Lerp(pFullIntensity,0f,(pDayTime - 0.45f) * 20f);
            }
        }
        else if(pDayTime < 0.6f)
        {
            // From 0.5 to 0.6 colours go from sunset to night while the intensity rises again over
            // the first 0.05.
            vBlend                  = (pDayTime - 0.5f) * 10f;
            pAmbColour              = BlendColour(pAmbSunSet,pAmbNight,vBlend);
            pSunColour              = BlendColour(pSunSunSet,pSunNight,vBlend);
            pSkyColour              = BlendColour(pSkySunSet,pSkyNight,vBlend);
            if(pDayTime < 0.55f)
            {
                pLight.intensity    = Mathf.Lerp(0f,pFullIntensity,(pDayTime - 0.5f) * 20f);
            }
        }
        else
        {
            pAmbColour              = pAmbNight;
            pSunColour              = pSunNight;
            pSkyColour              = pSkyNight;
            if(pDayTime > 0.95f)
            {
                // The light fades out over the last 5% so it is dark when the cycle wraps to zero.
                pLight.intensity    = Mathf.Lerp(pFullIntensity,0f,(pDayTime - 0.95f) * 20f);
            }
        }

        pLight.color = pSunColour;

        RenderSettings.ambientLight = pAmbColour;
        RenderSettings.fogColor = pAmbColour * 0.9f;

        RenderSettings.fogColor = BlendColour(pSkyColour,pAmbColour,0.25f);
        RenderSettings.skybox.SetColor("_Tint",pSkyColour);

        gAmbient = pSkyColour;

        // Tilt of the light: forward.y from 1 down to −1 gives 0 to 0.4, so the grass takes more
        // sun colour as the light points lower.
        float vBSfactor = (1f - transform.forward.y) / 5f;
        Color vGrassCol = BlendColour(pAmbColour,pSunColour,vBSfactor);

        foreach (Material vGrass in pGrasses)
        {
            vGrass.SetColor("_Color", vGrassCol);
        }

        if(pShafts != null)
        {
            pShafts.sunColor = vGrassCol;
        }
    }
    /// <summary>
    /// Linear blend with the factor clamped to 0..1. The result's alpha is always 1, whatever the
    /// inputs' alpha.
    /// </summary>
    private Color BlendColour(Color vCol1, Color vCol2, float vBlend)
    {
        Color vColor = new Color(0f, 0f, 0f, 1f);
        if (vBlend > 1f)
        {
            vBlend = 1;
        }
        else if (vBlend < 0f)
        {
            vBlend = 0;
        }
        vColor.r = (1f - vBlend) * vCol1.r + vBlend * vCol2.r;
        vColor.g = (1f - vBlend) * vCol1.g + vBlend * vCol2.g;
        vColor.b = (1f - vBlend) * vCol1.b + vBlend * vCol2.b;
        return vColor;
    }
}
