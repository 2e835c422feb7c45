/*
 * Billboarded grass that sways, can be eaten, hides for a minute and then grows back. Reset fills
 * a static list of every GrassScript. FindNearest uses that list to pick a target clump,
 * TestGrasses uses it for the player's bite, and a clump's index in it is what goes to and comes
 * from other players. pWaveTimer is the sway phase while the clump is edible and a regrowth
 * countdown after GetEaten.
 */
using UnityEngine;

public class GrassScript : DetailScript {

	public float pBendVal = 45f;
	public string pSpecies;
	public bool pPoster=true;
	public bool pCanEat=true;
	public static GrassScript[] gGrasses;
	public float pWave;
	public float pFrequency;
	float pWaveTimer;

	override protected void Init() {
		pCanEat=true;
		// The random start phase in 0..π keeps clumps from starting their sway on the same phase.
		pWaveTimer = Random.Range(0f,3.1415927f);
	}

	void LateUpdate() {
		if (gCam==null) {
			gCam = Camera.allCameras[0].transform;
		}
		float delta = Time.deltaTime;
		if (pCanEat) {
			if (ShouldIRender()) {
				// The sway phase advances only while GoodyScript is not within 5 units.
				if (!GoodyScript.IsCloser(pPos,5f)) {
					pWaveTimer += delta*pFrequency;
				}
				if (pPoster && gCam!=null) {
					pRot.y = gCam.rotation.eulerAngles.y;
				}
				pTrans.rotation = gCam.rotation;
			}
		} else if (pWas) {
			pRenderer.enabled = false;
			// Counts down the 60 seconds set by GetEaten; at zero the clump is shown and edible
			// again.
			pWaveTimer -= delta;
			if (pWaveTimer<=0) {
				pRenderer.enabled = true;
				pCanEat = true;
			}
		}
	}

	public void GetEaten() {
		pCanEat = false;
		pWaveTimer = 60f;
	}

	public static GrassScript FindNearest(string nType, Vector3 nPos) {
		GrassScript vBest=null;
		GrassScript vAltBest=null;
		float vDist = GameScript.gMazWid;
		float vAltDist = GameScript.gMazWid;
		if (gGrasses!=null) {
			foreach (GrassScript g in gGrasses) {
				if (g.pCanEat && (nType==g.pSpecies)) {
					float distance = (g.pPos-nPos).magnitude;
					if (distance<vDist) {
						vAltBest=vBest;
						vAltDist=vDist;
						vBest=g;
						vDist=distance;
					} else if (distance<vAltDist) {
						vAltBest=g;
						vAltDist=distance;
					}
				}
			}
		}
		// The int overload returns 1..9, so a roll of 6..9 (four in nine) returns the second
		// nearest, which is null if fewer than two clumps matched.
		if (Random.Range(1,10)>5) {
			vBest = vAltBest;
		}
		return vBest;
	}

	public static bool TestGrasses() {
		if (gGrasses==null) {return false;}
		int c=0;
		foreach (GrassScript g in gGrasses) {
			// c is this clump's index in gGrasses, which MUSGrass uses on the receiving side; at
			// most one clump is eaten per call.
			if (g.pCanEat && GoodyScript.ICanEat(g.pSpecies) && GoodyScript.IsCloser(g.pPos,GoodyScript.GetRadius()*2)) {
				if (GameScript.gMultiPlayer) {
					MUSScript.SubmitGrass(c);
				}
				g.GetEaten();
				return true;
			}
			c++;
		}
		return false;
	}

	public static void MUSGrass(int nGrass) {
		if (gGrasses!=null && nGrass<gGrasses.Length) {
			gGrasses[nGrass].GetEaten();
		}
	}

	public static void Reset() {
		gGrasses = (GrassScript[])Object.FindObjectsOfType(typeof(GrassScript));
	}
}
