using UnityEngine;

/// <summary>
/// One phase of NewDayScript's day: the colours it blends and the sky texture it shows.
/// </summary>
[System.Serializable]
public class TimeOfDay
{
	public Color Fog;
	public Color Cloud;
	public Color SunLight;
	public Color SunOrb;
	public Texture SkyTex;
}
