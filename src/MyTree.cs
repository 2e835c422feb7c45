using UnityEngine;

public class MyTree : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public static void PinTrees () {
		MyTree[] pTrees = (MyTree[])FindObjectsOfType(typeof(MyTree));
		
		foreach (MyTree pTree in pTrees) {
			Vector3 pFire = pTree.transform.position + new Vector3(0,1000,0);
			RaycastHit pHit;
			Physics.Raycast(pFire,new Vector3(0,-1,0),out pHit,2000);
			if (pHit.collider != null) {
				pFire = pHit.point;
				pTree.transform.position = pFire;
				pTree.transform.parent = pHit.collider.transform.parent;
			}
		}
	}
	
	public static void KillTrees () {
		MyTree[] pTrees = (MyTree[])FindObjectsOfType(typeof(MyTree));
		foreach (MyTree pTree in pTrees) {
			DestroyImmediate((pTree.gameObject));
		}
	}
}
