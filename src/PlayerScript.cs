/*
 * Base class for other creatures in the world, kept in the static gPlayers list. It drives their
 * animations and spawns footstep, splash, eat and love effects. It decides their role relative to
 * the local player's species and gender, which sets the label colour, and it builds corpse data
 * for MeatScript. Subclasses override the virtual hooks and supply pFrame, pPos and the movement
 * flags.
 */
using UnityEngine;
using System.Collections;

public class PlayerScript : MonoBehaviour 
{
	public static ArrayList gPlayers;
	public int pID;
	public string pName;
	public string pSpecies;
	public string pFightType;
	public string pRole;
	public Vector3 pPos;
	public Vector3 pRot;
	public Vector3 pTarPos;
	public Vector3 pTarRot;
	public bool pCanDrink;
	public bool pGender;
	public AudioClip pTalkSound;
	public AudioClip pFightSound;
	public Color pLabel;
	public GameObject[] pMaleBits;
	protected float pRadius;
	
	protected float pWalkBoneSpeed;
	protected float pRunBoneSpeed;
	protected float pWalkSpeed;
	protected float pRunSpeed;
	protected float pAwake;
	
	protected bool pSwim;
	protected bool pRun;
	protected bool pWalk;
	protected bool pTurn;
	protected bool pHitFloor;
	protected bool pBonesHalfWay;
	protected float pFrame;
	protected AudioSource pAudio;
	protected Animation pAnim;
	protected Transform pMod;
	protected string pState;
	
	protected string pOldGoodySpecies;
	protected int pKillPower;
	private void Start()
	{
		pMod = transform.FindChild("model");
		pAnim = pMod.gameObject.GetComponent("Animation") as Animation;
		pAudio = (AudioSource)GetComponent("AudioSource");
	}
	
	/// <summary>
	/// Returns a screen point above the head only when the creature is grounded or swimming and
	/// lies within about 60 degrees of the camera forward. This assumes gCamFwds is unit length:
	/// |a-b| &lt; 1 for unit vectors means cos &gt; 0.5. Otherwise it returns (0,0).
	/// </summary>
	public Vector2 GetScreenPoint()
	{
		if(pHitFloor || pSwim)
		{
			Vector3 vCamFwds = GoodyScript.gCamFwds;
			Vector3 vCamPos = GoodyScript.gCamPos;
			Vector3 vDiff = (pPos - vCamPos);
			vDiff.Normalize();
			
			if((vCamFwds - vDiff).magnitude < 1)
			{
				Vector3 vHeadPos = pPos + new Vector3(0, 0.15f, 0);
				return GoodyScript.gCam.camera.WorldToScreenPoint(vHeadPos);
			}
		}
		return new Vector2(0, 0);
	}
	
	
	/// <summary>
	/// Chooses the animation in priority order: swim, airborne jump, run, walk or turn, rest, idle.
	/// Activity sets pAwake to 3 seconds. Idle counts it down, and when it reaches zero the rest
	/// animation takes over. Effects spawn when DoBones reports a finished cycle.
	/// </summary>
	protected void BoneStuff()
	{
		Vector3 vDeepPos = new Vector3(pPos.x, SeaScript.gLevel + 0.1f, pPos.z);
		
		if(pSwim)
		{
			float vBSpeed= pWalkBoneSpeed/4;
			
			if(pWalk)
			{
				vBSpeed = pWalkBoneSpeed;
			}
			
			int vCont = DoBones("swim", vBSpeed);
			
			if(vCont == 1)
			{
				Instantiate(GameScript.gSwish, vDeepPos, Quaternion.identity);
			}
			
			pAwake = 3;
		}
		else if(!pHitFloor)
		{
			DoBones("jump", 0.1f);
			pAwake = 3;
		}
		else if(pRun)
		{
			int vCont = DoBones("run", pRunBoneSpeed);
			if(vCont == 1)
			{
				if(pCanDrink)
				{
					Instantiate(GameScript.gSplash, vDeepPos, Quaternion.identity);
				}
				else
				{
					// Dust spawns half a radius below the centre, at about foot height.
					Instantiate(GameScript.gDust, new Vector3(pPos.x, pPos.y - pRadius/2, pPos.z), Quaternion.identity);
				}
			}
			pAwake = 3;
		}
		else if(pTurn || pWalk)
		{
			int vCont = DoBones("walk", pWalkBoneSpeed);	
			if(vCont == 1)
			{
				if(pCanDrink)
				{
					Instantiate(GameScript.gSwish, vDeepPos, Quaternion.identity);
				}
			}
			pAwake = 3;
		}
		else if(pAwake <= 0)
		{
			DoBones("rest", 0.01f);
		}
		else
		{
			pAwake -= pFrame;
			DoBones("idle", 0.01f);
		}
	}

	/// <summary>
	/// Loops the clip manually by subtracting 1 from normalizedTime. It returns 2 when the clip
	/// first passes its midpoint and 1 when it wraps after that, otherwise 0. pBonesHalfWay is
	/// shared by all clips of this instance.
	/// </summary>
	protected int DoBones(string nWhat, float nSpeed)
	{
		pAnim[nWhat].speed	= nSpeed;
		pAnim.CrossFade(nWhat);
		if(pAnim[nWhat].normalizedTime > 1)
		{
			pAnim[nWhat].normalizedTime -= 1;
			if(pBonesHalfWay)
			{
				pBonesHalfWay = false;
				return 1;
			}
		}
		else if(pAnim[nWhat].normalizedTime > 0.5f)
		{
			if(!pBonesHalfWay)
			{
				pBonesHalfWay = true;
				return 2;
			}
		}
		return 0;
	}
	
	/// <summary>
	/// Fight, Chew and Nozzle each play their clip until one full cycle ends (DoBones returns 1)
	/// and then set the state back to "awake".
	/// </summary>
	protected void Fight()
	{
		pAwake = 3;
		int vCont = DoBones("fight", 0.5f);
		if(vCont == 1)
		{
			pState = "awake";

		}
	}
	
	public void Chew()
	{
		pAwake = 3;
		int vCont = DoBones("eat", 0.5f);
		if(vCont == 1)
		{
			pState = "awake";

		}
	}
	
	protected virtual void Nozzle()
	{
		pAwake = 3;
		int vCont = DoBones("love", 0.2f);
		if(vCont == 1)
		{
			pState = "awake";
		}
	}

	public virtual void Love()
	{
		pState = "love";
		Instantiate(GameScript.gLove, pPos, Quaternion.identity);
	}

	public virtual bool Attack()
	{
		pState = "fight";
		
		if(pAudio != null)
		{
			pAudio.clip = pFightSound;
			pAudio.pitch = 1;
			pAudio.Play();
			if(pSwim || pCanDrink)
			{
				Instantiate(GameScript.gSplash, new Vector3(pPos.x, SeaScript.gLevel, pPos.z), Quaternion.identity);
			}
		}
		return true;
	}
	
	/// <summary>
	/// Returns true only when both the given kill power and the given radius are at most this
	/// creature's own values.
	/// </summary>
	public bool ValidateBite(int nKillPower, float nRadius)
	{
		if(nKillPower > pKillPower)
		{
			return false;	
		}
		
		if(nRadius > pRadius)
		{
			return false;	
		}
		
		return true;
	}
	
	public void Talk()
	{
		if(pAudio != null)
		{
			pAudio.clip = pTalkSound;
			pAudio.Play();
		}
	}
	
	public void BabyLove()
	{
		pState = "love";
		Instantiate(GameScript.gLove, pPos, Quaternion.identity);
	}
	
	public virtual void Eat(string nWhat)
	{
		if(nWhat == "water")
		{
			Vector3 vDeepPos = new Vector3(pPos.x, SeaScript.gLevel + 0.1f, pPos.z);
			Instantiate(GameScript.gSwish, vDeepPos, Quaternion.identity);
			pState = "eat";
		}
		else
		{
			Instantiate(GameScript.gEat, pPos, Quaternion.identity);
			pState = "eat";
		}
	}
	
	public virtual void Hurt(int nID, float nHowMuch)
	{
	}
	
	public virtual void BeLoved(int nID)
	{
	}
	
	public virtual void Die()
	{
	}
	
	public virtual void NewStuff(Hashtable nData)
	{
	}
	
	/// <summary>
	/// Sends a corpse record to MeatScript: position, rotation, species data and a lifetime string.
	/// It updates an existing meat with the same ID, or creates a new one.
	/// </summary>
	public void DropCorpse()
	{
		Hashtable vHash = new Hashtable();
		vHash.Add("meatid", pID);
		vHash.Add("species", pSpecies);
		vHash.Add("name", pName);
		int vSp = GameScript.GetSpeciesNum(pSpecies);
		vHash.Add("lives", GameScript.gMeatLives[vSp]);
		vHash.Add("lifetime", MUSScript.FloatToString(60));
		
		Vector3 vPos = pPos;
		RaycastHit vHit;
		// Drops the corpse onto the first collider up to 1000 units below; if nothing is hit, it
		// stays at pPos.
		Physics.Raycast(vPos, -Vector3.up, out vHit, 1000);
		if(vHit.collider != null)
		{
			vPos = vHit.point;
		}
		
		vHash = MUSScript.VecToHash(vHash, vPos, "p");
		vHash = MUSScript.VecToHash(vHash, pRot, "r");
		
		MeatScript vMeat = MeatScript.FindMeats(pID);
		if(vMeat != null)
		{
			vMeat.NewStuff(vHash);	
		}
		else
		{
			MeatScript.NewMeat(vHash);
		}
	}
	
	/// <summary>
	/// The GameScript tables are parallel arrays indexed by the species number.
	/// </summary>
	protected virtual void GetSpeciesData()
	{
		int vSpec = GameScript.GetSpeciesNum(pSpecies);
		
		pRadius = GameScript.gSizes[vSpec];
		
		pWalkSpeed = GameScript.gWalkSpeeds[vSpec];
		pWalkBoneSpeed = GameScript.gWalkBoneSpeeds[vSpec];
		pRunSpeed = GameScript.gRunSpeeds[vSpec];
		pRunBoneSpeed = GameScript.gRunBoneSpeeds[vSpec];
		pKillPower = GameScript.gKillPowers[vSpec];
	}
	
	protected void OnDrawGizmosSelected()
	{
		Gizmos.color = new Color(1,0,0,1);
		Gizmos.DrawWireSphere(transform.position, pRadius);
	}
	
	protected void Hide()
	{
		int vMe = gPlayers.IndexOf(this, 0);
		if(vMe != -1)
		{
			gPlayers.RemoveAt(vMe);
		}
	}
	
	/// <summary>
	/// Sets pRole from the local player's species. Same species gives Competitor for the same
	/// gender and Mate otherwise. A local species not in the switch leaves pRole unchanged.
	/// </summary>
	protected virtual void ChangeRole()
	{
		pOldGoodySpecies = GoodyScript.gSpecies;
		if(GoodyScript.gSpecies == pSpecies)
		{
			//species the same
			if(GoodyScript.gGender == pGender)
			{
				pRole = "Competitor";
			}
			else
			{
				pRole = "Mate";	
			}
		}
		else
		{
			switch(GoodyScript.gSpecies)
			{
			case "Wolf":
				pRole = "Prey";
				if(pSpecies == "Bear")
				{
					pRole = "Predator";	
				}
				break;
			case "Bear":
				pRole = "Prey";
				if(pSpecies == "Wolf")
				{
					pRole = "Predator";	
				}
				break;
			case "Deer":
				pRole = "Neutral";
				if(pSpecies == "Wolf" || pSpecies == "Bear")
				{
					pRole = "Predator";	
				}
				break;
			case "Fox":
				pRole = "Neutral";
				if(pSpecies == "Wolf" || pSpecies == "Bear")
				{
					pRole = "Predator";	
				}
				else if(pSpecies == "Rabbit")	
				{
					pRole = "Prey";	
				}
				break;
			case "Rabbit":
				pRole = "Neutral";
				if(pSpecies == "Bear")
				{
					pRole = "Aloof";	
				}
				else if(pSpecies == "Wolf" || pSpecies == "Fox")	
				{
					pRole = "Predator";	
				}
				break;
			}
		}
		if(pRole == "Lover")
		{
			pLabel = new Color(1, 0 , 1);
		}
		else if(pRole == "Predator")
		{
			pLabel = new Color(1, 0 , 0);
		}
		else if(pRole == "Friendly")
		{
			pLabel = new Color(1, 1 , 0);
		}
		else if(pRole == "Neutral" || pRole == "Aloof")
		{
			pLabel = new Color(0.5f, 0.5f , 0.5f);
		}
		else if(pRole == "Prey")
		{
			pLabel = new Color(0, 1 , 0);
		}
		else
		{
			if(pGender)
			{	
				pLabel = new Color(0.5f, 0.7f , 1.0f);
			}
			else
			{
				pLabel = new Color(1, 0.7f , 0.7f);
			}
		}
		
		// When pGender is false, every object in pMaleBits is deactivated.
		if(!pGender)
		{
			foreach(GameObject vBump in pMaleBits)
			{
				vBump.active = false;
			}
		}
	}
	
	/// <summary>
	/// Returns the first player in gPlayers order that overlaps the local player's radius and that
	/// the local player is facing, or null if there is none.
	/// </summary>
	public static PlayerScript AnyoneInRange()
	{
		float vClosest = 100;
		foreach(PlayerScript vPlayer in gPlayers)
		{
			float vTotRad = vPlayer.pRadius + GoodyScript.GetRadius();
			Vector3 vDiff = vPlayer.pPos - GoodyScript.gPos;
			if(vDiff.magnitude < vTotRad)
			{
				if(GoodyScript.IsFacing(vPlayer.pPos, 0.7f))
				{
					if((vDiff.magnitude - vTotRad) < vClosest)
					{
						vClosest = vDiff.magnitude - vTotRad;
						return vPlayer;	
					}
				}
			}
		}		
		return null;
	}
	
	public static PlayerScript Find(int nID)
	{
		foreach(PlayerScript vPlayer in gPlayers)
		{
			if(vPlayer.pID == nID)
			{
				return vPlayer;	
			}
		}
		return null;
	}

	public static void Reset()
	{
		// Must run before Find, AnyoneInRange or Hide, because they use gPlayers.
		gPlayers = new ArrayList();
	}
}
