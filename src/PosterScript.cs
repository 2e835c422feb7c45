/*
 * Turns the object to match the camera's yaw only, so it stays upright.
 */
using UnityEngine;

public class PosterScript : MonoBehaviour
{
	private Transform pCam;

	void LateUpdate ()
	{
		if(pCam == null)
		{
			pCam = Camera.allCameras[0].transform;	
		}
		else
		{
			Vector3 vCamRot = pCam.rotation.eulerAngles;
			vCamRot.x = 0;
			vCamRot.z = 0;
			transform.rotation = Quaternion.Euler(vCamRot);
		}
	}
}
