// Stand-in for SunShafts, the sun-shaft image effect of Unity's Standard Assets: it only holds
// the sun and the colour the day script gives it.
using UnityEngine;

public class SunShafts : MonoBehaviour
{
	public Transform sunTransform;
	public Color sunColor;
}
