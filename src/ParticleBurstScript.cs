/*
 * Spawns a burst of pHowMany particles once, in Start. Each particle gets a random direction,
 * biased toward the object's forward axis by pNarrow. That direction sets both its start offset
 * and its velocity. The settings are then passed to the particle's ParticleScript, followed by a
 * call to Init.
 */
using UnityEngine;

public class ParticleBurstScript : MonoBehaviour
{
	public int pHowMany;
	public float pStartSpread;
	public float pMinSpeed;
	public float pMaxSpeed;
	public float pParticleLife;
	public float pGravity;
	public float pGrowthRate;
	public float pStartSize;
	public int pNarrow;
	public GameObject[] pParticlePrefabs;

	// Use this for initialization
	void Start ()
	{
		if(pParticlePrefabs.Length == 0)
		{
			return;	
		}
		
		for(int i = 0; i < pHowMany; i++)
		{
			
			Vector3 vSpeed = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
			// This is a weighted average with the forward axis. If forward is +z and pNarrow is 3,
			// the z component is (r+3)/4, which lies in [0.5,1], while x and y shrink to within
			// ±0.25.
			vSpeed = (vSpeed + (transform.forward*pNarrow))/(pNarrow + 1);
			
			int vWhich = 0;
			if(pParticlePrefabs.Length > 1)
			{
				// With int arguments the upper bound is excluded, so every index in the array can
				// be picked.
				vWhich = Random.Range(0, pParticlePrefabs.Length);
				
			}
			Vector3 vPos = vSpeed*pStartSpread;
			
			GameObject vNew = Instantiate(pParticlePrefabs[vWhich], transform.position + vPos, Quaternion.identity) as GameObject;
			
			ParticleScript vScript = vNew.GetComponent("ParticleScript") as ParticleScript;
			float vWorSpeed = Random.Range(pMinSpeed, pMaxSpeed);
			vScript.pSpeed =  vSpeed*vWorSpeed;
			vScript.pGravity = pGravity;
			vScript.pGrowthRate = pGrowthRate;
			vScript.pLifeTime = pParticleLife;
			vScript.pStartSize = pStartSize;
			vScript.Init();
		}
	}
	
	// Update is called once per frame
	void Update ()
	{
		
	}
}
