/*
 * Runs a day/night cycle that lasts pSecs seconds. gDayTime is a fraction of the day in [0,1).
 * Each LateUpdate advances it and calls DoDay, which turns the sun, picks one of six phases and
 * blends the fog, cloud, sun and orb colours between two TimeOfDay presets. The results go to the
 * static fields, the materials and RenderSettings. The sky textures are swapped only when the
 * phase name in gQuarter changes. The object follows the camera every frame, so the sky always
 * surrounds the viewer.
 */
using UnityEngine;

public class NewDayScript : MonoBehaviour
{
	public static float gDayTime;
	public static Color gFogColor;
	public static Color gSunLight;
	public static Color gAmbient;
	public static Color gCloudColor;
	public static Color gSunOrbColor;
	public static string gQuarter;
	public Material pSkyMat;
	public Material pCloudMat;
	public Material pSunMat;
	/// <summary>
	/// Length of one full day/night cycle in seconds.
	/// </summary>
	private float pSecs = 600;

	public bool CalculateLight;
	private float pFrame;

	private Transform pSun;
	public TimeOfDay pDawn;
	public TimeOfDay pMid;
	public TimeOfDay pSunSet;
	public TimeOfDay pNight;

	private float pRot;

	private float pWind;
	private float pIntensity;
	private Transform pCam;
	private Quaternion pStartRotation;
	private Light pLight;
	
	void Start()
	{
		Init();
		if(GameScript.gMultiPlayer)
		{
			// Server time arrives in milliseconds; dividing by 1000 gives whole seconds. For
			// example, 1234 seconds gives 34/600, about 0.057, just after the start of dawn.
			long vTime = MUSScript.GetServerTime()/1000;
			// The remainder is seconds into the current day; dividing by pSecs makes it a fraction
			// of the day.
			gDayTime = vTime%pSecs/pSecs;
			// A negative server time would give a negative remainder, so it is shifted back into
			// [0,1).
			if(gDayTime < 0)
			{
				gDayTime += 1;
			}
		}
	}
	
	private void Init()
	{
		pCam = Camera.allCameras[0].transform;
		pSun = transform.FindChild("Sun");
		pLight = pSun.gameObject.GetComponent<Light>();
		pIntensity = 0.5f;
	}
	
	private void LateUpdate()
	{
		pFrame = Time.deltaTime;

		// Wind grows by one unit per 100 seconds and scrolls the cloud texture, at half speed on
		// the second axis.
		pWind += pFrame/100;
		gDayTime += pFrame/pSecs;
		DoDay();
		
		pCloudMat.SetTextureOffset("_CloudMap", new Vector2(pWind, pWind/2));
		
		transform.position = pCam.position;
	}
	
	private void DoDay()
	{
		// This subtracts 1 at most once per call, which is enough because one frame never advances
		// the time by more than a whole day.
		if(gDayTime > 1)
		{
			gDayTime--;
		}

		
		
		// The sun angle repeats twice per day. vSun ends in [-0.5,0.5), so the x rotation runs
		// from 0 to 180 degrees: at 0.25 and at 0.75 it is 90, and at 0 and at 0.5 it is 0. In the
		// second half the light takes the night colours.
		float vSun = gDayTime*2;
		
		if(vSun > 1)
		{
			vSun--;
		}
		
		vSun -= 0.5f;
		
		pSun.localRotation = Quaternion.Euler(new Vector3(vSun*180 + 90, 90, 0));
		
		float vLerp = 0;
		string vQuarter = "dawn";
		
		// Phases: dawn 0–0.1, day 0.1–0.4, sunset 0.4–0.5, twilight 0.5–0.6, night 0.6–0.9,
		// nightend 0.9–1. The "day" and "night" branches do not set the light intensity; it keeps
		// the value left by the phase before.
		if(gDayTime < 0.1f)
		{
			vQuarter = "dawn";
			vLerp = gDayTime*10;
			gFogColor = Color.Lerp(pDawn.Fog, pMid.Fog, vLerp);
			gCloudColor = Color.Lerp(pDawn.Cloud, pMid.Cloud, vLerp);
			gSunLight = Color.Lerp(pDawn.SunLight, pMid.SunLight, vLerp);
			gSunOrbColor = Color.Lerp(pDawn.SunOrb, pMid.SunOrb, vLerp);
			pLight.intensity = pIntensity*Mathf.Lerp(0, 1, vLerp);
		}
		else if(gDayTime < 0.4f)
		{
			vQuarter = "day";
			vLerp = 0;
			gFogColor = pMid.Fog;
			gCloudColor = pMid.Cloud;
			gSunLight = pMid.SunLight;
			gSunOrbColor = pMid.SunOrb;
		}
		else if(gDayTime < 0.5f)
		{
			vQuarter = "sunset";
			// The factor is 20 across a 0.1-wide band, so 0.42 gives 0.4, and from 0.45 on the
			// colour lerps are clamped at the sunset preset.
			vLerp = (gDayTime - 0.4f)*20;
			gFogColor = Color.Lerp(pMid.Fog, pSunSet.Fog, vLerp);
			gCloudColor = Color.Lerp(pMid.Cloud, pSunSet.Cloud, vLerp);
			gSunLight = Color.Lerp(pMid.SunLight, pSunSet.SunLight, vLerp);
			gSunOrbColor = Color.Lerp(pMid.SunOrb, pSunSet.SunOrb, vLerp);
			pLight.intensity = pIntensity*Mathf.Lerp(1, 0, vLerp);
		}
		else if(gDayTime < 0.6f)
		{
			vQuarter = "twilight";
			vLerp = (gDayTime - 0.5f)*20;
			gFogColor = Color.Lerp(pSunSet.Fog, pNight.Fog, vLerp);
			gCloudColor = Color.Lerp(pSunSet.Cloud, pNight.Cloud, vLerp);
			gSunLight = pNight.SunLight;
			gSunOrbColor = pNight.SunOrb;
			pLight.intensity = pIntensity*Mathf.Lerp(0, 1, vLerp);
		}
		else if(gDayTime < 0.9f)
		{
			vQuarter = "night";
			gFogColor = pNight.Fog;
			gCloudColor = pNight.Cloud;
			gSunLight = pNight.SunLight;
			gSunOrbColor = pNight.SunOrb;
			vLerp = 0;
		}
		else
		{
			vQuarter = "nightend";
			vLerp = (gDayTime - 0.9f)*10;
			gFogColor = Color.Lerp(pNight.Fog, pDawn.Fog, vLerp);
			gCloudColor = Color.Lerp(pNight.Cloud, pDawn.Cloud, vLerp);
			gSunLight = pNight.SunLight;
			gSunOrbColor = pNight.SunOrb;
			pLight.intensity = pIntensity*Mathf.Lerp(1, 0, vLerp);
		}
		
		// Without a sky material, the sky, sun and cloud materials are skipped, but the light and
		// RenderSettings below are still updated.
		if(pSkyMat != null)
		{
			// Textures are only rebound on a phase change; gQuarter is static, so it persists
			// across instances.
			if(gQuarter != vQuarter){SetSkyTexes(vQuarter);}

			pSunMat.SetColor("_Color", gSunOrbColor);

			pCloudMat.SetColor("_CloudColor", gCloudColor);
			pCloudMat.SetColor("_FogColor", gFogColor);
			pSkyMat.SetFloat("_SkyFade", vLerp);
		}
		
		pLight.color = gSunLight;
		RenderSettings.fogColor = gFogColor;	
		// The ambient light is the fog colour dimmed to 80%.
		RenderSettings.ambientLight = gFogColor*0.8f;
	}
	
	/// <summary>
	/// Binds the textures for the start and end of the phase to _SkyMap1 and _SkyMap2, which
	/// _SkyFade blends between. Night textures are tiled four times.
	/// </summary>
	private void SetSkyTexes(string nQuarter)
	{
		switch(nQuarter)
		{
		case "dawn":
			pSkyMat.SetTextureScale("_SkyMap1", new Vector2(1, 1));
			pSkyMat.SetTextureScale("_SkyMap2", new Vector2(1, 1));
			pSkyMat.SetTexture("_SkyMap1", pDawn.SkyTex);
			pSkyMat.SetTexture("_SkyMap2", pMid.SkyTex);
			break;
		case "day":
			pSkyMat.SetTextureScale("_SkyMap1", new Vector2(1, 1));
			pSkyMat.SetTextureScale("_SkyMap2", new Vector2(1, 1));
			pSkyMat.SetTexture("_SkyMap1", pMid.SkyTex);
			pSkyMat.SetTexture("_SkyMap2", pMid.SkyTex);
			break;
		case "sunset":
			pSkyMat.SetTextureScale("_SkyMap1", new Vector2(1, 1));
			pSkyMat.SetTextureScale("_SkyMap2", new Vector2(1, 1));
			pSkyMat.SetTexture("_SkyMap1", pMid.SkyTex);
			pSkyMat.SetTexture("_SkyMap2", pSunSet.SkyTex);
			break;
		case "twilight":
			pSkyMat.SetTextureScale("_SkyMap1", new Vector2(1, 1));
			pSkyMat.SetTextureScale("_SkyMap2", new Vector2(4, 4));
			pSkyMat.SetTexture("_SkyMap1", pSunSet.SkyTex);
			pSkyMat.SetTexture("_SkyMap2", pNight.SkyTex);
			break;
		case "night":
			pSkyMat.SetTextureScale("_SkyMap1", new Vector2(4, 4));
			pSkyMat.SetTextureScale("_SkyMap2", new Vector2(4, 4));
			pSkyMat.SetTexture("_SkyMap1", pNight.SkyTex);
			pSkyMat.SetTexture("_SkyMap2", pNight.SkyTex);
			break;
		case "nightend":
			pSkyMat.SetTextureScale("_SkyMap1", new Vector2(4, 4));
			pSkyMat.SetTextureScale("_SkyMap2", new Vector2(1, 1));
			pSkyMat.SetTexture("_SkyMap1", pNight.SkyTex);
			pSkyMat.SetTexture("_SkyMap2", pDawn.SkyTex);
			break;
		}
		
		gQuarter = nQuarter;
	}

	private void OnDrawGizmosSelected()
	{
		// Editor preview: ticking CalculateLight in the inspector runs one lighting pass on the
		// selected object and then clears the flag.
		if(CalculateLight)
		{
			Init();
			CalculateLight = false;
			DoDay();
		}
	}
}
