using UnityEngine;

/// <summary>
/// A tree that shows its "model" child within gPosterDist of the camera, its "poster" child (a
/// PosterScript facing the camera) up to gMaxDist, and nothing beyond.
/// </summary>
public class TreePoster : DetailScript
{
	public static float gPosterDist = 300;
	public static float gMaxDist = 400;

	Transform pModel;
	Transform pPoster;

	override protected void Init()
	{
		pModel = transform.FindChild("model");
		pPoster = transform.FindChild("poster");
	}

	void LateUpdate()
	{
		GetData();
		float vDist = Mathf.Sqrt(pDist);
		pModel.gameObject.active = vDist < gPosterDist;
		pPoster.gameObject.active = vDist >= gPosterDist && vDist < gMaxDist;
	}

	public static new void Reset()
	{
		MassTreePosterScript.gPosterTrees = (TreePoster[])FindObjectsOfType(typeof(TreePoster));
	}
}
