/*
 * Emits at most one particle per frame, once every pParticleInterval seconds. The particle is
 * placed at a random offset in a cube scaled by pStartSpread. Its velocity is a random cube vector
 * scaled by pSpread, with no directional bias. With pLocal set, it is parented to the emitter so
 * it moves with it.
 */
using UnityEngine;

public class ParticleEmitterScript : MonoBehaviour
{
	public float pParticleInterval;
	public bool pLocal;
	private float pWait;
	public float pSpread;
	public float pStartSpread;
	public float pParticleLife;
	public float pGravity;
	public float pGrowthRate;
	public float pStartSize;
	public GameObject[] pParticlePrefabs;

	// Use this for initialization
	void Start ()
	{
		// Starting at zero makes the first particle appear on the first frame. An interval of 0
		// emits one particle every frame.
		pWait = 0;
	}

	// Update is called once per frame
	void Update ()
	{
		pWait -= Time.deltaTime;
		Vector3 vSpeed = new Vector3(Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f), Random.Range(-1.0f, 1.0f));
		if(pWait <= 0)
		{
			Vector3 vPos = vSpeed*pStartSpread;
			// The timer is reset before the empty-array check, so an emitter with no prefabs just
			// returns once per interval.
			pWait = pParticleInterval;
			
			if(pParticlePrefabs.Length == 0)
			{
				return;	
			}
			
			int vWhich = 0;
			if(pParticlePrefabs.Length > 1)
			{
				vWhich = Random.Range(0, pParticlePrefabs.Length);
				
			}
						
			GameObject vNew = Instantiate(pParticlePrefabs[vWhich], transform.position + vPos, Quaternion.identity) as GameObject;
			if(pLocal)
			{
				vNew.transform.parent = transform;	
			}
			ParticleScript vScript = vNew.GetComponent("ParticleScript") as ParticleScript;
			vScript.pSpeed =  vSpeed*pSpread;
			vScript.pGravity = pGravity;
			vScript.pGrowthRate = pGrowthRate;
			vScript.pLifeTime = pParticleLife;
			vScript.pStartSize = pStartSize;
			vScript.Init();
		}
	}	
}
