/*
 * A camera-facing particle that moves by its velocity, falls under pGravity, is slowed by pDrag,
 * grows at pGrowthRate and fades out. It destroys itself when pLifeTime runs out or when
 * GoodyScript.gCam is null.
 */
using UnityEngine;

public class ParticleScript : MonoBehaviour
{
	private float pTimer = 5;
	private float pMaxTime = 5;
	public float pGravity;
	public float pLifeTime;
	public float pGrowthRate;
	private float pRanRot;
	public float pStartSize = 1;
	public bool pIsLit;
	public bool pDontSpin;
	public Vector3 pSpeed;
	public int pDrag;

	// Use this for initialization
	void Start ()
	{
		// Spawners call Init right after setting the fields. Start then runs Init again with the
		// same values, which resets the scale and rerolls the spin.
		Init();
	}
	
	public void Init()
	{
		pTimer = pLifeTime;
		transform.localScale = new Vector3(1,1,1)*pStartSize;
		pMaxTime = pLifeTime;
		if(!pDontSpin)
		{
			pRanRot = Random.Range(0, 360);
		}
	}

	// Update is called once per frame
	void Update ()
	{
		if(GoodyScript.gCam != null)
		{
			float vFrame = Time.deltaTime;
			pTimer -= vFrame;
			if(pTimer <= 0)
			{
				Die();
			}
			else
			{
				Color vPartCol = renderer.material.GetColor("_Color");
				// The alpha fades linearly with the remaining life. For example, a 2-second life
				// with 0.5 seconds left gives 0.25.
				vPartCol.a = pTimer/pMaxTime;
				renderer.material.SetColor("_Color", vPartCol);
				transform.rotation = GoodyScript.gCam.transform.rotation;
				// The particle faces the camera, then rolls about its own z axis by a fixed random
				// angle.
				transform.Rotate(new Vector3(0, 0, pRanRot), Space.Self);
				Vector3 vScale = transform.localScale;
				float vGrow = vFrame*pGrowthRate;
				vScale += new Vector3(vGrow, vGrow, vGrow);
				transform.localScale = vScale;
			
				Vector3 vPos = transform.position;
				// The position moves with the velocity from before this frame's gravity and drag.
				vPos += pSpeed*vFrame;
				pSpeed -= new Vector3(0, pGravity*vFrame, 0);
				// Each drag step multiplies the speed by (1 - dt). With pDrag 2 and a dt of 0.02,
				// the speed is scaled by 0.9604.
				for(int i = 0; i < pDrag; i++)
				{
					pSpeed *= (1 - vFrame);
				}
				
				transform.position = vPos;
			}
		}
		else
		{	
			Die();
		}
	}
	
	void Die()
	{
		Destroy(gameObject);
	}
}
