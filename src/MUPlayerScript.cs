using System.Collections;
using ExitGames.Client.Photon.LitePeer.Examples;
using ExitGames.Client.Photon;
using UnityEngine;
using Hashtable = System.Collections.Hashtable;

public class MUPlayerScript : PlayerScript {
	
	public int pKiller;
	public int pLover;
	
	float pMUSTime ;
	float pFullTime;
	
	void Start () {
		GetSpeciesData();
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
		
		if (pMUSTime < -2) {
			Hurt(pID,0);
			Die();
		}
	}
	
	public void Steer () {	
		
		pMUSTime -= pFrame;	

		pPos = GameScript.RepeatPos(pPos);
		pTarPos = GameScript.GetOffsetPos(pTarPos,pPos);
		
		Vector3 pDif = pTarPos - pPos;
		Vector3 pRotDif = pTarRot - pRot;
		
		float pF = pFrame *3;
		if(pF >1){pF = 1;}
		
		pPos += pDif * pF;
		pRot += pRotDif * pF;
		
		
		pDif.y = 0;
		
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
	
		string pKiller = string.Empty;
		if (this.pKiller == GameScript.gID ){
			pKiller = "You";
		} else{
			
			
			PlayerScript pClass = PlayerScript.Find(this.pKiller);
			pKiller = "Natural selection";
			if (pClass != null && pClass != this){pKiller = pClass.pName;}
		}
		GoodyScript.Feedback(pKiller+ " killed " + pName);
		RemovePlayer();
		DropCorpse();
	}
	
	
	public override void NewStuff (Hashtable nData){
		
		pName = (string)nData["name"];
		string pSpecie = (string)nData["species"];
		pHitFloor = (bool)nData["hitfloor"];
		pSwim = (bool)nData["swim"];
		pCanDrink = (bool)nData["candrink"];
		pGender = (bool)nData["gender"];
		
		pTarPos = MUSScript.StringToVector3(string.Empty + nData["px"],string.Empty + nData["py"],string.Empty + nData["pz"]);
		pTarRot = MUSScript.StringToVector3(string.Empty + nData["rx"],string.Empty + nData["ry"],string.Empty + nData["rz"]);

		pMUSTime = pFullTime;
		
		float pRotual = (pRot - pTarRot).magnitude;
		float pPosual = (pTarPos - pPos).magnitude;

		pRun = pPosual > pWalkSpeed /2;
		pTurn = pRotual > 5;
		pWalk = pPosual > 0.1;
		
		if(pSpecie != pSpecies){
			RemovePlayer();
			ChangeSpecies(pSpecie);
		}
	}
	
	void ChangeSpecies (string nSpecies){
		Hashtable pData = new Hashtable();
		pData = MUSScript.VecToHash(pData,pPos,"p");
		pData = MUSScript.VecToHash(pData,pRot,"r");
		pData.Add("tarpos",pTarPos);
		pData.Add("tarrot",pTarRot);
		pData.Add("candrink",pCanDrink);
		pData.Add("swim",pSwim);
		pData.Add("hitfloor",pHitFloor);
		pData.Add("gender",pGender);
		pData.Add("name",pName);
		pData.Add("species",nSpecies);
		pData.Add("playerid" , pID);
		Instantiate(GameScript.gSmoke,pPos,Quaternion.identity);
		MUPlayerScript.NewMUPlayer(pData);
	}
	
	public static void  NewMUPlayer (Hashtable nData){
		
		string pSpecie = (string)nData["species"];
		Vector3 pPos = MUSScript.StringToVector3(string.Empty + nData["px"],string.Empty + nData["py"],string.Empty + nData["pz"]);
		Vector3 pRot = MUSScript.StringToVector3(string.Empty + nData["rx"],string.Empty + nData["ry"],string.Empty + nData["rz"]);
		
		int pSpecieNum = GameScript.GetSpeciesNum(pSpecie);	
		GameObject pMUPlayer = GameScript.gMUPlayerPrefabs[pSpecieNum];
		GameObject pPlayer = Instantiate(pMUPlayer,pPos,Quaternion.identity) as GameObject;
		MUPlayerScript pPlayerScript = (MUPlayerScript)pPlayer.GetComponent("MUPlayerScript");
		pPlayerScript.pID = (int)nData["playerid"];
		pPlayerScript.pSpecies = pSpecie;
		pPlayerScript.NewStuff(nData);
		pPlayerScript.pRot = pRot;
		
		PlayerScript.gPlayers.Add(pPlayerScript);
	}
	
	void RemovePlayer () {
		Hide();

		Destroy(gameObject);
		BabyScript pBaby = BabyScript.Find (pID);
		if(pBaby !=null){pBaby.Orphan(pID);}
	}
}
