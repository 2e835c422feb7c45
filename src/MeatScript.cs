/*
 * Edible meat pieces created from network data, whose size shows how many bites remain. NewMeat
 * instantiates the prefab loaded by Reset and fills it through NewStuff. TestMeats takes one bite
 * from the first piece within reach, and PrepareData packs a piece's state for MUSScript. A piece
 * destroys itself when its lifetime runs out or no bites remain.
 */
using UnityEngine;
using System.Collections;

public class MeatScript : MonoBehaviour {

	public static GameObject gMeatPrefab;
	public static MeatScript[] gMeats;
	public Vector3 pPos;
	public Vector3 pOldPos;
	public Vector3 pNor;
	public int pID;
	public string pName;
	public string pSpecies;
	private float pLifeTime=60;
	private int pLives;

	public static void NewMeat(Hashtable nData) {
		GameObject go = (GameObject)Instantiate(gMeatPrefab,new Vector3(0,0,0),Quaternion.identity);
		MeatScript s = (MeatScript)go.GetComponent ("MeatScript");
		s.NewStuff(nData);
	}

	void Start () {
		
	}
	
	void LateUpdate () {
		float delta = Time.deltaTime;
		pPos = GameScript.RepeatPos(pPos);
		if (pPos!=pOldPos) {
			pOldPos = pPos;
			transform.position = pPos;
		}
		// Scale equals pLives, so a piece with three bites left shows at triple size.
		transform.localScale = new Vector3(1,1,1)*pLives;
		pLifeTime-=delta;
		if (pLifeTime<=0 || pLives<=0) {
			Die();
		}
	}

	public void NewStuff(Hashtable nData) {
		// The keys read here match those PrepareData writes; the int casts throw if those values
		// are not boxed ints.
		Vector3 pos = MUSScript.StringToVector3(""+nData["px"],""+nData["py"],""+nData["pz"]);
		Vector3 rot = MUSScript.StringToVector3(""+nData["rx"],""+nData["ry"],""+nData["rz"]);
		transform.rotation = Quaternion.Euler(pNor = rot);
		transform.position = pPos = pos;
		pID = (int)nData["meatid"];
		pName = (string)nData["name"];
		pSpecies = (string)nData["species"];
		pLives = (int)nData["lives"];
		pLifeTime = MUSScript.StringToFloat((string)nData["lifetime"]);
		GameScript.SpurtBlood(pPos);
	}

	public void Die() {
		Object.Destroy(gameObject);
	}

	public Hashtable PrepareData() {
		Hashtable hash = new Hashtable();
		hash.Add("meatid",pID);
		hash.Add("species",pSpecies);
		hash.Add("lives",pLives);
		hash.Add("lifetime",MUSScript.FloatToString(pLifeTime));
		hash.Add("name",pName);
		hash = MUSScript.VecToHash(hash,pPos,"p");
		return MUSScript.VecToHash(hash,pNor,"r");
	}

	public static bool TestMeats() {
		gMeats = (MeatScript[])Object.FindObjectsOfType(typeof(MeatScript));
		if (GoodyScript.ICanEat("meat")) {
			foreach (MeatScript m in gMeats) {
				// Only the first piece within reach loses a life per call, and the bite resets its
				// lifetime to 60 seconds.
				if (GoodyScript.IsCloser(m.pPos,GoodyScript.GetRadius()*2)) {
					m.pLives--;
					m.pLifeTime = 60;
					if (GameScript.gMultiPlayer) {
						MUSScript.SubmitMeat(m.PrepareData());
					}
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Rescans the scene on each call and returns null when no piece has that pID.
	/// </summary>
	public static MeatScript FindMeats(int nID) {
		gMeats = (MeatScript[])Object.FindObjectsOfType(typeof(MeatScript));
		foreach (MeatScript m in gMeats) {
			if (m.pID==nID) {
				return m;
			}
		}
		return null;
	}

	public static void SubmitAllMeats() {
		gMeats = (MeatScript[])Object.FindObjectsOfType(typeof(MeatScript));
		foreach (MeatScript m in gMeats) {
			MUSScript.SubmitMeat(m.PrepareData());
		}
	}

	public static void Reset() {
		// Must run before NewMeat, which instantiates gMeatPrefab.
		gMeatPrefab = (GameObject)Resources.Load("Prefabs/Meat");
		gMeats = (MeatScript[])Object.FindObjectsOfType(typeof(MeatScript));
	}
}
