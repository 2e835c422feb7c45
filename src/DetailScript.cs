/*
 * Base for scattered scene details that hide their renderer when far from the camera.
 * ShouldIRender, protected and so meant for subclasses, re-measures position and distance every
 * tenth call, or on every call while GoodyScript.gTiled is set, and it switches the renderer only
 * when visibility changes. Static helpers pin every detail onto the ground below or destroy all of
 * them.
 */
using UnityEngine;

public class DetailScript : MonoBehaviour
{
    public static Transform gCam;
    public static float gVisibleRange = 200f;

    public Vector3 pPos;

    protected Vector3 pRot;
    protected Vector3 pOldPos;
    protected Vector3 pDelta;
    protected float pDist;
    protected Transform pTrans;
    protected Renderer pRenderer;
    protected bool pWas;
    protected bool pFacing;
    /// <summary>
    /// Countdown of calls until the next GetData refresh.
    /// </summary>
    protected int pTimes;

    protected bool ShouldIRender()
    {
        if (pTimes <= 0){
            pTimes = 10;
            GetData();
        }else
        {
            if (GoodyScript.gTiled) {
                GetData();
            }
            pTimes --;
        }
        // distance from the camera
        bool vShow = false;
        // pDist is squared, so it is compared with the squared range; GetData quadruples it when
        // not facing, which halves the range: 200 units ahead, 100 elsewhere.
        if (pDist < (gVisibleRange * gVisibleRange))
        {
                vShow = true;
        }
        // should I
        if (pWas != vShow)
        {
         // pWas starts true, so the first out-of-range check turns the renderer off.
         pRenderer.enabled = vShow;
         pWas = vShow;
        }
        return vShow;
    }
   
    protected void GetData()
    {
        // The wrapped position is written to the transform only when it changes.
        pPos = GameScript.RepeatPos(pPos);
        if (pPos != pOldPos){ pOldPos = pPos; pTrans.position = pPos;}
        pDelta = pPos - GoodyScript.gCamPos;
        pDelta.y = 0;
        pDist = pDelta.sqrMagnitude;
        pDelta /= Mathf.Sqrt(pDist);  // normalize
        // If gCamFwds is a unit vector, a squared difference below 1.5 means the detail lies
        // within about 75 degrees of the view direction.
        pFacing = (GoodyScript.gCamFwds - pDelta).sqrMagnitude < 1.5f;
        // double distance if not facing
        if (!pFacing)
        {
            pDist *= 4;
        }
    }

	// Use this for initialization
	void Start ()
	{
	    // Int range 0 to 10 staggers refreshes so details do not all call GetData on the same
	    // frame.
	    pTimes = Random.Range(0, 11);
        pRenderer = renderer;
        pTrans = transform;
	    pPos = pOldPos = pTrans.position;
	    pRot = new Vector3(0, 0, 0);
	    pWas = true;
	    Init();
    }

    protected virtual void Init()
    {
    }

    public static void PinDetails()
    {
        DetailScript[] list = FindObjectsOfType(typeof(DetailScript)) as DetailScript[];
        foreach (DetailScript vDetail in list)
        {
            // Casts down from 1000 units above over 2000 units, then reparents the detail to the
            // parent of the hit collider's object.
            Vector3 vPos = vDetail.transform.position + new Vector3(0, 1000, 0);
            RaycastHit vHit;
            Physics.Raycast(vPos, new Vector3(0, -1f, 0), out vHit, 2000);
            if (vHit.collider != null)
            {
                vPos = vHit.point;
                vDetail.transform.position = vPos;
                vDetail.transform.parent = vHit.collider.transform.parent;
            }
        }
    }
    
    public static void KillDetails()
    {
        DetailScript[] list = (DetailScript[])GameObject.FindObjectsOfType(typeof(DetailScript));
        foreach (DetailScript vDetail in list)
        {
            // DestroyImmediate removes objects at once, which also works outside play mode, where
            // DetailPlacer's editor reload calls this.
            DestroyImmediate(vDetail.gameObject);
        }
    }

    public static void Reset()
    {
        gCam = Camera.allCameras[0].transform;
    }

}
