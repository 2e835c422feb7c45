/*
 * Static helpers that act on every MyTree in the scene at the time of the call. PinTrees drops
 * each tree onto the surface below it, and KillTrees destroys all of them.
 */
using UnityEngine;

public class MyTree : MonoBehaviour {

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
	
	public static void PinTrees () {
		MyTree[] vTrees = (MyTree[])FindObjectsOfType(typeof(MyTree));
		
		foreach (MyTree vTree in vTrees) {
			// The ray starts 1000 units above the tree and reaches 2000 units down, so surfaces up
			// to 1000 units above or below the tree are found. A tree with no hit is left where it
			// is.
			Vector3 vPos = vTree.transform.position + new Vector3(0,1000,0);
			RaycastHit vHit;
			Physics.Raycast(vPos,new Vector3(0,-1,0),out vHit,2000);
			if (vHit.collider != null) {
				vPos = vHit.point;
				vTree.transform.position = vPos;
				vTree.transform.parent = vHit.collider.transform.parent;
			}
		}
	}
	
	public static void KillTrees () {
		MyTree[] vTrees = (MyTree[])FindObjectsOfType(typeof(MyTree));
		foreach (MyTree vTree in vTrees) {
			DestroyImmediate(vTree.gameObject);
		}
	}
}
