/*
 * Shows another networked player on this client. NewMUPlayer spawns the species prefab and feeds
 * it the first update through NewStuff, and every later update arrives through NewStuff too. Each
 * frame, Steer eases the model toward the last received pose and runs the fight, eat, love or idle
 * behaviour for pState. Each update restarts a countdown, and Update removes the player when
 * updates stop. A species change destroys this object and spawns a replacement with the same pID.
 */
using System.Collections;
using UnityEngine;

public class MUPlayerScript : PlayerScript {
	
	public int pKiller;
	public int pLover;
	
	float pMUSTime ;
	float pFullTime;
	
	void Start () {
		GetSpeciesData();
		// gMUSSteps is a float, so with its value of 3 this is about 0.333 s, the span one network
		// update is expected to cover.
		pFullTime = 1/MUSScript.gMUSSteps;
		pPos = pTarPos = transform.position;
		Instantiate(GameScript.gSmoke,pPos,Quaternion.identity);
		pMod = transform.FindChild("model");
		pAnim = this.pMod.gameObject.GetComponent("Animation") as Animation;
		pAudio= (AudioSource)GetComponent("AudioSource");
		if (this.pGender){pLabel=new Color(0.5f,0.7f,1f);} else {pLabel=new Color(1f,0.7f,0.7f);}
		ChangeRole();
	}
	
	
	Camera pCam;
	public Vector2 pOverlayLoc;
	
	 
	void Update () {

		pFrame = Time.deltaTime;
		if(pOldGoodySpecies != GoodyScript.gSpecies){ChangeRole();}

		Steer();
		
		transform.position = pPos;
		pMod.rotation = Quaternion.Euler(pRot);
		
		// pMUSTime restarts at pFullTime on each update, so the player is removed after about 2.33
		// s without one. Hurt with its own pID points pKiller at itself, so Die keeps the
		// natural-selection text unless pID equals the local gID.
		if (pMUSTime < -2) {
			Hurt(pID,0);
			Die();
		}
	}
	
	public void Steer () {	
		
		pMUSTime -= pFrame;	

		pPos = GameScript.RepeatPos(pPos);
		pTarPos = GameScript.GetOffsetPos(pTarPos,pPos);
		
		Vector3 vDif = pTarPos - pPos;
		Vector3 vRotDif = pTarRot - pRot;
		
		// The model closes a fixed share of the remaining gap each frame. At 60 fps vF is 0.05, so
		// 5% of the gap is covered. Frames of 1/3 s or longer snap straight to the target.
		float vF = pFrame *3;
		if(vF >1){vF = 1;}
		
		pPos += vDif * vF;
		pRot += vRotDif * vF;
		
		
		vDif.y = 0;
		
		if (pState == "fight" ) {
			Fight();
		} else if (pState == "eat" ) {
			Chew();
		} else if (pState == "love" ) {
			Nozzle();
		} else {
			BoneStuff();
		}
		
		
	}
	
	public BabyScript pBaby;
	
	public override void BeLoved (int nID) {
		pLover = nID;
	}
	
	public override void Hurt (int nID,float nHowMuch){
		pKiller = nID;	
		GameScript.SpurtBlood(pPos);
	}
	
	public override void Die (){
	
		string vKiller = string.Empty;
		if (pKiller == GameScript.gID ){
			vKiller = "You";
		} else{
			
			
			PlayerScript vKillerScript = PlayerScript.Find(pKiller);
			vKiller = "Natural selection";
			if (vKillerScript != null && vKillerScript != this){vKiller = vKillerScript.pName;}
		}
		GoodyScript.Feedback(vKiller+ " killed " + pName);
		// Destroy in RemovePlayer only takes effect at the end of the frame, so DropCorpse still
		// runs on this object.
		RemovePlayer();
		DropCorpse();
	}
	
	
	public override void NewStuff (Hashtable nData){
		
		pName = (string)nData["name"];
		string vSpecies = (string)nData["species"];
		pHitFloor = (bool)nData["hitfloor"];
		pSwim = (bool)nData["swim"];
		pCanDrink = (bool)nData["candrink"];
		pGender = (bool)nData["gender"];
		
		pTarPos = MUSScript.StringToVector3(string.Empty + nData["px"],string.Empty + nData["py"],string.Empty + nData["pz"]);
		pTarRot = MUSScript.StringToVector3(string.Empty + nData["rx"],string.Empty + nData["ry"],string.Empty + nData["rz"]);

		pMUSTime = pFullTime;
		
		float vRotDist = (pRot - pTarRot).magnitude;
		float vPosDist = (pTarPos - pPos).magnitude;

		// The motion flags come from how far the new target is from the current pose. For example,
		// with pWalkSpeed 4, a gap over 2 sets pRun and a gap over 0.1 sets pWalk. A rotation gap
		// over 5 sets pTurn.
		pRun = vPosDist > pWalkSpeed /2;
		pTurn = vRotDist > 5;
		pWalk = vPosDist > 0.1;
		
		if(vSpecies != pSpecies){
			RemovePlayer();
			ChangeSpecies(vSpecies);
		}
	}
	
	void ChangeSpecies (string nSpecies){
		Hashtable vData = new Hashtable();
		vData = MUSScript.VecToHash(vData,pPos,"p");
		vData = MUSScript.VecToHash(vData,pRot,"r");
		vData.Add("tarpos",pTarPos);
		vData.Add("tarrot",pTarRot);
		vData.Add("candrink",pCanDrink);
		vData.Add("swim",pSwim);
		vData.Add("hitfloor",pHitFloor);
		vData.Add("gender",pGender);
		vData.Add("name",pName);
		vData.Add("species",nSpecies);
		vData.Add("playerid" , pID);
		Instantiate(GameScript.gSmoke,pPos,Quaternion.identity);
		MUPlayerScript.NewMUPlayer(vData);
	}
	
	public static void  NewMUPlayer (Hashtable nData){
		
		string vSpecies = (string)nData["species"];
		Vector3 vPos = MUSScript.StringToVector3(string.Empty + nData["px"],string.Empty + nData["py"],string.Empty + nData["pz"]);
		Vector3 vRot = MUSScript.StringToVector3(string.Empty + nData["rx"],string.Empty + nData["ry"],string.Empty + nData["rz"]);
		
		int vSpeciesNum = GameScript.GetSpeciesNum(vSpecies);	
		GameObject vPrefab = GameScript.gMUPlayerPrefabs[vSpeciesNum];
		GameObject vPlayer = Instantiate(vPrefab,vPos,Quaternion.identity) as GameObject;
		MUPlayerScript vPlayerScript = (MUPlayerScript)vPlayer.GetComponent("MUPlayerScript");
		// pID and pSpecies are set before NewStuff so that its species check matches and does not
		// trigger another replacement.
		vPlayerScript.pID = (int)nData["playerid"];
		vPlayerScript.pSpecies = vSpecies;
		vPlayerScript.NewStuff(nData);
		vPlayerScript.pRot = vRot;
		
		PlayerScript.gPlayers.Add(vPlayerScript);
	}
	
	void RemovePlayer () {
		Hide();

		Destroy(gameObject);
		BabyScript vBaby = BabyScript.Find (pID);
		if(vBaby !=null){vBaby.Orphan(pID);}
	}
}
