/*
 * Caches the first camera's transform in a static field at Start; LateUpdate does nothing.
 */
using UnityEngine;

public class MassTreePosterScript : MonoBehaviour {

	public static TreePoster[] gPosterTrees;
	public static Transform gCam;

	void Start () {
		gCam = Camera.allCameras[0].transform;
	}

	void LateUpdate() {
	}
}
