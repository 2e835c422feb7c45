using UnityEngine;

public class SeaScript : TilerScript
{
	public static float gLevel;
	public static float gDiff;
	public float pTimer;

	// Update is called once per frame
	void Update ()
	{
		// Publishes the water height every frame for splash effects and bone positions.
		gLevel = pPos.y;
	}
}
