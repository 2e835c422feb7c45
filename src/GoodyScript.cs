/*
 * Controls the local player's creature. Each frame, Update reads input and then runs one of two
 * paths: an action animation (fight, eat or love) that blocks steering until its loop ends, or
 * normal steering and locomotion. It then moves the CharacterController, holds the creature at the
 * sea surface and re-wraps its position through GameScript. It also sends the position to
 * multiplayer, moves the camera and drains or restores food, water and lives. State lives in
 * static fields so other scripts can read the player's position, stats and facing, and gThis
 * points at the live instance. HardReset creates the stat HackNums and loads the GUI textures, so
 * it has to run before an instance updates or draws.
 */
using UnityEngine;
using System.Collections;

public class GoodyScript : MonoBehaviour
{
	/// <summary>
	/// Baby born through HaveABaby. While set, OnGUI draws its hunger bar and BeLoved will not
	/// start a pregnancy; ChangeSpecies orphans it.
	/// </summary>
	public static BabyScript gBaby;
	/// <summary>
	/// ID that Die reports as the cause of death. Hurt sets it to the attacker; hunger, thirst,
	/// Escape and HardReset set it to the player's own ID.
	/// </summary>
	public static int gKiller;
	/// <summary>
	/// ID of the last player nozzled through Love. BeLoved only starts a pregnancy when the
	/// incoming ID matches it, and HaveABaby records it as "dad".
	/// </summary>
	public static int gLover;
	/// <summary>
	/// Toggled by the L key or the bite button. When firing, true lets Love run and false lets
	/// Attack run.
	/// </summary>
	public static bool gFriendlyLike;
	public static bool gDead;
	/// <summary>
	/// False hides pMaleBits and shrinks the model to 90%. A pregnancy needs this false and the
	/// lover's pGender true.
	/// </summary>
	public static bool gGender;
	/// <summary>
	/// Set in Start; the static methods BeLoved and GetRadius reach instance data through it.
	/// </summary>
	public static GoodyScript gThis;
	
	/// <summary>
	/// Update compares gSpecies with gOldSpecies and rebuilds the creature through ChangeSpecies
	/// when they differ.
	/// </summary>
	public static string gSpecies;
	public static string gOldSpecies;
	/// <summary>
	/// Values checked here are "awake", "fight", "eat" and "love"; OnGUI also accepts "asleep" for
	/// the chat button.
	/// </summary>
	public static string gState;
	
	public static string gDiedOf;
	
	public static HackNum gLives;
	public static HackNum gFood;
	public static HackNum gWater;
	/// <summary>
	/// Zero means not pregnant. BeLoved starts it at 1, DoMetabolism adds seconds, and at 600 the
	/// baby is born.
	/// </summary>
	public static HackNum gPregnancy;
	public static HackNum gScore;
	
	/// <summary>
	/// Countdown in seconds to the next multiplayer position send.
	/// </summary>
	public static float gMUSTime;
	public static float gWaitInterval;
	
	public static string[] gDiet;
	/// <summary>
	/// Four-line message log with the newest line at index 0, drawn top-centre by OnGUI.
	/// </summary>
	static string[] gFeedback = {string.Empty, string.Empty, string.Empty, string.Empty};
	
	static Texture gFriendlyTex;
	static Texture gUnFriendlyTex;
	static Texture gJumpTex;
	static Texture gChatTex;
	
	static Texture gHealthBar;
	static Texture gHealthBox;
	
	static Texture gDroidJoy;
	
	//special per-species stuff
	protected HackNum pWalkSpeed;
	protected HackNum pRunSpeed;
	protected HackNum pRadius;
	/// <summary>
	/// Seconds of stillness left before the idle animation switches to rest; any activity refills
	/// it to 3.
	/// </summary>
	protected HackNum pAwake; //how awake
	
	protected float pWalkBoneSpeed;
	protected float pRunBoneSpeed;
	protected float pIdealDist;
	protected float pDigestion;
	protected float pHealRate;
	protected float pJumpThrust;
	protected float pFlyThrust;
	
	public GameObject[] pMaleBits;
	
	protected string pFightType;
	protected HackNum pKillPower;

	/// <summary>
	/// Ground grace timer, set to 0.1 on every grounded Move and counted down otherwise, so
	/// gHitFloor stays true for 0.1 s after leaving the ground. A jump zeroes it.
	/// </summary>
	protected HackNum pHitFloor;
	
	public static Transform gCam;
	
	protected static AudioSource gAudio;

	//instant class stuff
	public static float gFrame = 0f;
	public static Vector3 gRot = new Vector3(0,0,0);
	public static Vector3 gMom = new Vector3(0,0,0);
	public static Vector3 gPos = new Vector3(0,0,0);
	public static Vector3 gFacing = new Vector3(0,0,0);
	public static Vector3 gCamTarRot = new Vector3(0,0,0);
	public static Vector3 gCamFwds = new Vector3(0,0,0);
	public static Vector3 gCamPos = new Vector3(0,0,0);
	
	//player inputs
	public static bool gTalkTog;
	public static bool gTurnLeft;
	public static bool gTurnRight;
	public static bool gLeft;
	public static bool gRight;
	public static bool gFwds;
	public static bool gBwds;
	public static bool gJump;
	public static bool gFiring;
	
	public static bool gHitFloor = false;
	/// <summary>
	/// Accumulated time that drives the surface bobbing wave in DoWater.
	/// </summary>
	protected float pWaterTimer;
	
	public static bool gSprint;
	public static bool gSwim;
	
	public static bool gCanDrink;
	public static bool gCanEat;
	
	/// <summary>
	/// True only in a frame where firing found nothing to love, attack or eat.
	/// </summary>
	public static bool gScanMembers;
	
	/// <summary>
	/// True in a frame where GameScript.GetOffsetPos returned a different position and the creature
	/// was moved to it.
	/// </summary>
	public static bool gTiled = false;
	
	protected Transform pMod;
	protected Transform pTrans;
	protected CharacterController pController;
	static Animation gAnim;
	
	protected Vector3 pFwdNormal;
	
	/// <summary>
	/// Red flash levels for the health, food and water boxes. BadHealth sets them to 1 and
	/// DoMetabolism decays them.
	/// </summary>
	static float gHealthRed;
	static float gFoodRed;
	static float gWaterRed;

	/// <summary>
	/// Timer for the double-tap sprint detection in CalcSprint.
	/// </summary>
	float pSprintTime;
	static float gCamDist;
	static float gTarCamDist;

	public AudioClip pTalkSound;
	public AudioClip pFightSound;

	/// <summary>
	/// Alpha used for the player name labels. It is refilled to 5 while firing and fades by one
	/// unit every five seconds of frame time.
	/// </summary>
	float pNoseTime;
	
	/// <summary>
	/// Previous state of the L key, so a held key toggles friendliness only once.
	/// </summary>
	bool pOldKey;

	Rect pTalkRect;
	Rect pBiteRect;
	Rect pLoveRect;
	Rect pJumpRect;
	Rect pJoyRect;

	/// <summary>
	/// Last 10 frame times, shifted each OnGUI call.
	/// </summary>
	float[] pFrames;
	
	/// <summary>
	/// Shared across all clips so DoBones reports the halfway point once per loop.
	/// </summary>
	bool pBonesHalfWay;
	//===================================================================
	// Use this for initialization
	void Start () 
	{
		gMUSTime = 0;
		gOldSpecies = gSpecies;
		
		gBaby = null;
		// Females hide the male meshes and are drawn 10% smaller.
		if(!gGender)
		{
			foreach(GameObject bit in pMaleBits)
				bit.active = false;
			transform.localScale *= 0.9f;
		}
		
		// Starting at 0.1 makes the first frame count as grounded.
		pHitFloor = new HackNum(0.1f);
		pAwake = new HackNum(3);
		
		// Uses gSpecies, which must already be set, to index GameScript's per-species tables.
		GetSpeciesData();
		
		gState = "awake";

		gThis = this;
		
		pTrans = transform;
		gPos = pTrans.position;
		gMom = new Vector3(0,0,0);
		
		gCam = Camera.allCameras[0].transform;
		
		// The child named "model" carries the animation, and Move rotates it separately from the
		// root.
		pMod = transform.FindChild("model");
		gAnim = pMod.gameObject.GetComponent("Animation") as Animation;
		
		pController = (CharacterController)GetComponent("CharacterController");
		// CharacterController.Move stops at colliders, so this drops the creature onto whatever
		// lies below the spawn height (HardReset spawns at y 200).
		pController.Move(new Vector3(0,-200,0));
		
		gPos = transform.position;
		
		gAudio = (AudioSource)GetComponent("AudioSource");
		
		// Runs last so overrides see pTrans, pMod, pController and the species data already set.
		Init();

		pNoseTime = 5;
		pFrames = new float[10];
		
	}
	//===================================================================
	protected virtual void Init()
	{
	}
	//===================================================================
	public static bool CanUse(Vector3 vPos)
	{
		return false;
	}
	public static bool IsCloser(Vector3 vPos)
	{
		return false;
	}
	//===================================================================
	// Update is called once per frame
	void Update () 
	{
		// pAwake only counts down while awake; any other state keeps it at 3.
		if(gState != "awake")
			pAwake.SetNum(3);
		
		gScanMembers = false;
		
		gHitFloor = pHitFloor.pFloat > 0;
			
		gFrame = Time.deltaTime;
		GetInputs();
		
		// Action states take precedence and return to "awake" only when their animation loop
		// completes.
		if(gState == "fight")
			Fight();
		
		else if(gState == "eat")
			Chew();
		
		else if(gState == "love")
			Nozzle();
		
		else if(gFiring)
		{
			pAwake.CheckNum();
			// Short-circuit order decides priority: baby love, then attack (unfriendly only), then
			// love (friendly only), then eat. The first that succeeds ends the chain.
			if(BabyLove() || Attack() || Love() || Eat())
			{
			}
			else
			{
				gScanMembers = true;
				DoBones("idle", 0.1f);
			}
		}
		else
		{
			Steer();
			BoneStuff();
		}
		
		// Restores the transform to gPos so Move's displacement, measured from gPos, includes any
		// position changes made earlier in the frame.
		pTrans.position = gPos;

		Move();
		DoWater();
		

		// Asks GameScript for the position with a zero offset. A different answer means the
		// creature must be relocated this frame.
		gPos = GameScript.GetOffsetPos(pTrans.position, new Vector3(0,0,0));
		gTiled = pTrans.position != gPos;
		
		if(gTiled)
			pTrans.position = gPos;
		
		if(gOldSpecies != gSpecies)
			ChangeSpecies();
		
		GoodMUS();
		CamFollow();
		
		// Metabolism runs last, after any eating done this frame.
		DoMetabolism();
	}
	//===================================================================
	void DoWater()
	{
		pWaterTimer += gFrame;
		// Bob height is |sin(pi*t)|*0.05, which repeats every second; at t = 0.5 it reaches its
		// 0.05 peak.
		float wave = Mathf.Abs(Mathf.Sin(pWaterTimer * 3.1415927f ) * 0.05f);
		
		
		float depth = gPos.y - SeaScript.gLevel;
		
		// At or below sea level the creature is pinned just under the surface and vertical
		// momentum is dropped. A splash spawns only on entry from the air.
		if(depth <= 0)
		{
			gCanDrink = false;
			TryMoveTo(new Vector3(gPos.x, SeaScript.gLevel - wave, gPos.z));
			gMom.y = 0;
			
			if(!gHitFloor && !gSwim)
				Instantiate(GameScript.gSplash, gPos, Quaternion.identity);
			gSwim = true;
		}
		else
		{
			gSwim = false;
			// Drinking is allowed when standing less than 80% of the radius above the water; a
			// radius of 2 gives depth < 1.6.
			gCanDrink = depth < pRadius.pFloat * 0.8f;
		}
	}
	//===================================================================
	void DoMetabolism()
	{
		// Per-frame costs scale with deltaTime, so digestion and healing rates are per second.
		float digest = gFrame * pDigestion;
		float heal = gFrame * pHealRate;
		
		
		gFood.CheckNum();
		gWater.CheckNum();
		gLives.CheckNum();
		
		float food = gFood.pFloat;
		float water = gWater.pFloat;
		float preg = gPregnancy.pFloat;
		
		// Pregnancy counts seconds and doubles food drain while food and water remain. Starting
		// from 1, the birth comes about 599 seconds later.
		if(preg > 0)
		{
			preg += gFrame;
			if(food > 0 && water > 0)
			{
				food -= digest * 2;
			}
			if(preg >= 600)
			{
				HaveABaby();
				preg = 0;
			}
		}
		
		// Empty food is clamped to 0 and deals digest damage as hunger through BadHealth, which
		// can kill.
		if(food > 0)
			food -= digest;
		else
		{
			food = 0;
			BadHealth(1, digest);
		}
		
		if(water > 0)
			water -= digest;
		else
		{
			water = 0;
			BadHealth(2, digest);
		}
		
		// Exponential fade: each frame removes the fraction gFrame, so at 50 fps about 2% goes per
		// frame.
		gHealthRed -= gHealthRed * gFrame;
		gFoodRed -= gFoodRed * gFrame;
		gWaterRed -= gWaterRed * gFrame;

		//get better if we have plenty
		
		if(gLives.pFloat < 100 && food - heal > 0 && water - heal > 0)
		{
			food -= heal;
			water -= heal;
			gLives.ChangeNum(heal);
		}
		
		// The local copies are written back once, after all adjustments.
		gFood.SetNum(food);
		gWater.SetNum(water);
		gPregnancy.SetNum(preg);
	}
	//===================================================================
	void LateUpdate()
	{
		
	}
	//===================================================================
	protected void BoneStuff()
	{
		// Effect spawn point on the water surface under the creature.
		Vector3 deepPos = new Vector3(gPos.x, SeaScript.gLevel + 0.1f, gPos.z);
				
		// Once the grace timer runs out: swimming plays the swim loop at quarter speed unless a
		// movement key is held, and spawns a swish per loop; otherwise the jump pose is held
		// almost frozen.
		if(!gHitFloor)
		{			
			if(gSwim)
			{
				float swsp = pWalkBoneSpeed / 4;
				if(gFwds || gBwds || gTurnLeft || gTurnRight)
					swsp = pWalkBoneSpeed;
			
				if(DoBones("swim", swsp) == 1)
					Instantiate(GameScript.gSwish, deepPos, Quaternion.identity);
					
				pAwake.SetNum(3);
			}
			else
			{
				DoBones("jump", 0.0001f);
				pAwake.SetNum(3);
			}
		}
		else if(gFwds && gSprint)
		{
			pAwake.SetNum(3);
			if(DoBones("run", pRunBoneSpeed) == 1)
				if(gCanDrink)
					Instantiate(GameScript.gSplash, deepPos, Quaternion.identity);
				else
					Instantiate(GameScript.gDust, deepPos, Quaternion.identity);
			
				
		}
		else if(gFwds || gBwds || gTurnLeft || gTurnRight)
		{
			pAwake.SetNum(3);
			// Non-zero covers both the halfway and end returns, so walking in shallows swishes
			// twice per loop.
			if(DoBones("walk", pWalkBoneSpeed) != 0)
				if(gCanDrink)
					Instantiate(GameScript.gSwish, deepPos, Quaternion.identity);
		}
		else
		{
			// Idle spends pAwake; after 3 seconds without activity the rest animation takes over.
			if(pAwake.pFloat <= 0)
				DoBones("rest", 0.001f);
			else
			{
				DoBones("idle", 0.01f);
				pAwake.ChangeNum(-gFrame);
			}
		}
	}
	//===================================================================
	protected void GoodMUS()
	{
		if(GameScript.gMultiPlayer)
		{
			gMUSTime -= gFrame;
			if(gMUSTime < 0)
			{
				// Sends gMUSSteps updates per second; with 10 steps an update goes every 0.1 s.
				gMUSTime = 1.0f / MUSScript.gMUSSteps;
				
				Hashtable hash = new Hashtable();
				hash = MUSScript.VecToHash(hash, gPos, "p");
				hash = MUSScript.VecToHash(hash, gRot, "r");
				
				hash.Add("gender", gGender);
				hash.Add("hitfloor", gHitFloor);
				hash.Add("candrink", gCanDrink);
				hash.Add("swim", gSwim);
				hash.Add("species", gSpecies);
				hash.Add("id", GameScript.gID);
				hash.Add("name", GameScript.GetName());
				MUSScript.SubmitWhere(hash);
			}
		}
	}
	//===================================================================
	protected void GetInputs()
	{
		// Keyboard input is read only on non-Android builds; on Android these flags are left
		// untouched here.
		if(!FrontMenuScript.gAndroid)
		{
			gTurnRight = Input.GetKey(KeyCode.RightArrow) || Input.GetKey("d");
			gTurnLeft = Input.GetKey(KeyCode.LeftArrow) || Input.GetKey("a");
			gFwds = Input.GetKey(KeyCode.UpArrow) || Input.GetKey("w") || Input.GetKey(KeyCode.Mouse0);
			gBwds = Input.GetKey(KeyCode.DownArrow) || Input.GetKey("s");
			gJump = Input.GetKey(KeyCode.Space);
			gFiring = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl);
			// Keys typed into the open chat box do not move the creature.
			if(gTalkTog)
				gTurnRight = gTurnLeft = gFwds = gBwds = gJump = false;
			
			CalcSprint();
		}
		
		// Escape counts as a self-caused death, which Die reports as "died mysteriously".
		if(Input.GetKey(KeyCode.Escape))
		{
			gKiller = GameScript.gID;
			Die("Quit");
		}
	}
	//===================================================================
	void CalcSprint()
	{
		// Double-tap detection. A press from zero sets the timer to 0.5 and holding adds time. A
		// release at or under 1 resets it to 0.5 and then counts down. A new press while it sits
		// between 0 and 0.5 turns on sprint.
		if(gFwds)
		{
			if(pSprintTime < 0.5f && pSprintTime > 0)
				gSprint = true;
			
			
			if(pSprintTime < 0.5f)
				pSprintTime = 0.5f;
			else pSprintTime += gFrame;
		}
		else
		{
			gSprint = false;
			if(pSprintTime > 0)
			{
				
				// Holding forward past about half a second before release clears the timer, so no
				// sprint follows.
				if(pSprintTime > 1)
					pSprintTime = 0;
				else if(pSprintTime > 0.5f)
					pSprintTime = 0.5f;
					
				pSprintTime -= gFrame;
			}
		}
	}
	//===================================================================
	protected virtual int DoBones(string nWhat, float nSpeed)
	{
		// Sets the clip speed and cross-fades to it. Returns 1 when normalizedTime passes 1 and
		// wraps it (1.03 becomes 0.03), returns 2 once when it passes 0.5, and otherwise returns
		// 0.
		gAnim[nWhat].speed = nSpeed;
		gAnim.CrossFade(nWhat);
		if(gAnim[nWhat].normalizedTime > 1.0f)
		{
			gAnim[nWhat].normalizedTime -= 1.0f;
			pBonesHalfWay = false;
			return 1;
		}
		else if(gAnim[nWhat].normalizedTime > 0.5f && !pBonesHalfWay)
		{
			pBonesHalfWay = true;
			return 2;
		}
		return 0;
	}
	
	//===================================================================
	protected virtual void Steer()
	{
		// Horizontal facing is taken from the model's negative up axis, flattened and normalized.
		gFacing = -pMod.up;
		gFacing.y = 0;
		gFacing.Normalize();
		
		//spin
		float steer = 0;
		// Turning runs at 180 degrees per second.
		if(gTurnLeft)
			steer = -gFrame * 180;
		else if(gTurnRight)
			steer = gFrame * 180;
		
		gRot.y += steer;

		
		// No steering force is applied in the air; only turning works.
		if(!gHitFloor && !gSwim)
		{
			
		}
		else
		{
			float ws = pWalkSpeed.pFloat;
			float rs = pRunSpeed.pFloat;
			
			// Move resets grounded horizontal momentum every frame, so adding speed here acts as
			// the frame's velocity, not as acceleration.
			if(gFwds)
			{
				if(gSprint && !gSwim)
					gMom += gFacing * rs;
				else gMom += gFacing * ws;
			}
			else if(gBwds)
			{
				gSprint = false;
				gMom -= gFacing * ws;
			}
			
			// A jump replaces momentum with run-speed forward plus upward thrust and zeroes the
			// grace timer, so the next Move applies gravity instead of clamping.
			if(!gSwim && gJump)
			{
				gMom = gFacing * rs;
				gMom += transform.up * pJumpThrust;
				pHitFloor.SetNum(0);
			}
		}
	}
	//===================================================================
	void OnGUI()
	{
		float wid = Screen.width;
		float hei = Screen.height;
		
		GUI.skin = FrontMenuScript.gGuiSkin;
		
		Rect lpos = new Rect(Screen.width / 2, 20, wid / 2, 20);
		
		foreach(string line in gFeedback)
		{
			GUI.Label(lpos, line);
			lpos.y += 20;
		}
		
		// All four buttons start as the same bottom-right square, 11% of screen height on a side
		// (110 px at 1000 high), and are then stacked upward.
		pJumpRect = pLoveRect = pBiteRect = pTalkRect = new Rect(wid - hei * 0.11f, hei - hei * 0.11f, hei * 0.11f, hei * 0.11f);
		if(FrontMenuScript.gAndroid)
		{
			pJumpRect.y -= hei * 0.11f;
			pLoveRect.y -= hei * 0.22f;
			pBiteRect.y -= hei * 0.33f;
		}
		else
		pBiteRect.y -= hei * 0.11f;
		
		// Score label at the bottom-left; on Android it is raised above the joystick.
		Rect sco = new Rect(0, hei - 30, hei * 0.2f, 30);
		float fps = 0;
		// A rolling average over the last 10 frame times. fps ends up as frames per second but is
		// not drawn anywhere.
		for(int i = 0; i < pFrames.Length -1; ++i)
		{
			pFrames[i] = pFrames[i+1];
			fps += pFrames[i];
		}
		pFrames[pFrames.Length - 1] = gFrame;
		fps += gFrame;
		// With 10 frames of 0.02 s each: the sum is 0.2, the mean 0.02, and the fps 50.
		fps = 1.0f / (fps / pFrames.Length);

		
		
		if(gTalkTog)
		{
			
			gFiring = false;
			GUI.SetNextControlName("MyTextField");
			// Chat text area, kept focused so typed keys go into it.
			pInputText = GUI.TextArea(new Rect(wid / 2 - pTalkRect.width, pTalkRect.y, wid / 2, pTalkRect.height), pInputText);
			GUI.FocusControl ("MyTextField");
			
			// Enter is detected as a newline in the text. The last character is then dropped
			// before sending.
			bool enter = FrontMenuScript.ContainsString(pInputText,"\n");
			if(enter || GUI.Button(pTalkRect, gChatTex, "basic"))
			{
				
				if(enter)
					pInputText = pInputText.Substring(0, pInputText.Length - 1);
					
				gTalkTog = false;
				if(FrontMenuScript.IsRude(pInputText))
					pInputText = "I have a foul tongue!";
				
				if(FrontMenuScript.LongEnough(pInputText))
				{
					gAudio.clip = pTalkSound;
					gAudio.pitch = 1;
					gAudio.Play();
					Feedback(GameScript.GetName() + ": " + pInputText); 
					if(GameScript.gMultiPlayer)
						MUSScript.SubmitTalk(GameScript.GetName() + ": " + pInputText);
				}
				pInputText = string.Empty;
			}
		}
		else
		{
			// The chat button works only when awake or asleep. In single player it just plays the
			// talk sound.
			if((gState == "awake" || gState == "asleep") && GUI.Button(pTalkRect, gChatTex, "basic"))
			{
				gFiring = false;
				if(GameScript.gMultiPlayer)
					gTalkTog = true;
				else
				{
					gAudio.clip = pTalkSound;
					gAudio.pitch = 1;
					gAudio.Play();
				}
			}
		}
		
		if(!FrontMenuScript.gAndroid)
		{
			// Edge detection: key is true only in the first call after L goes down, and never
			// while chatting.
			bool key = Input.GetKey(KeyCode.L) && !gTalkTog;
			if(key)
			{
				if(pOldKey)
					key = false;
				pOldKey = true;
			}
			else
			{
				pOldKey = false;
			}
			
			if(gFriendlyLike)
			{
				if(key || GUI.Button(pBiteRect, gFriendlyTex, "basic"))
				{
					gFriendlyLike = false;
				}
			
			}
			else
			{
				if(key || GUI.Button(pBiteRect, gUnFriendlyTex, "basic"))
				{
					gFriendlyLike = true;
				}
			}
		}
		else if(!gTalkTog)
		{
			// The Android joystick and action buttons are drawn translucent; their button results
			// are not used here.
			pJoyRect = new Rect(hei * 0.01f, hei - hei * 0.36f, hei * 0.35f, hei * 0.35f);
			
			GUI.color = new Color(1,1,1,0.3f);
			GUI.DrawTexture(pJoyRect, gDroidJoy);
			
			sco.y -= pJoyRect.height;
			
			GUI.Button(pJumpRect, gJumpTex, "basic");
			GUI.Button(pLoveRect, gFriendlyTex, "basic");			
			GUI.Button(pBiteRect, gUnFriendlyTex, "basic");
		}
		

		
		// Bar width in pixels equals the stat value, so 100 fills the 100-pixel box.
		GUI.color = new Color(1,0,0,0.3f);
		
		GUI.DrawTexture(new Rect(10,11,gLives.pFloat,6), gHealthBar);
		
		GUI.color = new Color(0,1,0,0.3f);
		
		GUI.DrawTexture(new Rect(10,27,gFood.pFloat,6), gHealthBar);
		
		GUI.color = new Color(0,0,1,0.3f);
		
		GUI.DrawTexture(new Rect(10,43,gWater.pFloat,6), gHealthBar);

		// Each box shifts from white toward red as its flash level rises toward 1.
		float red = 1 - gHealthRed;
		GUI.color = new Color(1,red,red, 0.5f);
		GUI.DrawTexture(new Rect(10,10,100,8), gHealthBox);
		red = 1 - gFoodRed;
		GUI.color = new Color(1,red,red, 0.5f);
		GUI.DrawTexture(new Rect(10,26,100,8), gHealthBox);
		red = 1 - gWaterRed;
		GUI.color = new Color(1,red,red, 0.5f);
		GUI.DrawTexture(new Rect(10,42,100,8), gHealthBox);
		
		if(gBaby != null)
		{
			GUI.color = new Color(1,0.5f,0.5f, 0.3f);
			// Baby hunger is halved so 200 fills the box; pregnancy is divided by 6 so 600 fills
			// it.
			GUI.DrawTexture(new Rect(10,59,gBaby.pHunger / 2,6), gHealthBar);
			GUI.color = new Color(1,1,1,0.5f);
			GUI.DrawTexture(new Rect(10,58,100,8), gHealthBox);
		}
		else if(gPregnancy.pFloat > 0)
		{
			GUI.color = new Color(1,0.5f,0.0f, 0.3f);
			GUI.DrawTexture(new Rect(10,59,gPregnancy.pFloat / 6,6), gHealthBar);
			GUI.color = new Color(1,1,1,0.5f);
			GUI.DrawTexture(new Rect(10,58,100,8), gHealthBox);
		}
		
		if(pNoseTime > 0)
		{
			string members = "Members: " + GameScript.gName;
			foreach(PlayerScript player in PlayerScript.gPlayers)
			{
				Vector2 point = player.GetScreenPoint();
				// A screen point of (0,0) is treated as not visible. The y value is flipped
				// because GUI coordinates start at the top.
				if(point != new Vector2(0,0))
				{
					Color col = player.pLabel;
					col.a = pNoseTime;
					GUI.color = col;
					string label = player.pName;
					if(!GameScript.gMultiPlayer)
						label = "..";
					GUI.Label(new Rect(point.x, Screen.height - point.y, 100,20), label);
				}
				members += "," + player.pName;
			}
			
			// Holding M in multiplayer posts the member list to the feedback log.
			if(GameScript.gMultiPlayer && Input.GetKey("m"))
				Feedback(members);
			pNoseTime -= gFrame / 5;
		}
		GUI.color = new Color(1,1,1,1);
		
		GUI.Label(sco, "Score: " + gScore.pFloat.ToString());
		
		if(gFiring)
			pNoseTime = 5;
	}
	//===================================================================
	protected virtual void Move()
	{
		// The controller performs the move, so collisions can shorten it.
		pController.Move(gMom * gFrame);
		
		pHitFloor.ChangeNum(-gFrame);
		
		if(pController.isGrounded)
			pHitFloor.SetNum(0.1f);
			
		pMod.rotation = Quaternion.Euler(gRot);
		
		// Momentum is recomputed from the actual displacement, so a blocked move loses its
		// velocity.
		gMom = (pTrans.position - gPos) / gFrame;
		
		DoSlope();

		gPos = GameScript.RepeatPos(pTrans.position);
		
		pHitFloor.CheckNum();
		
		// Grounded or swimming clears horizontal momentum and holds a constant -10 downward to
		// keep contact. Airborne momentum gains 100 units per second squared of gravity.
		if(pHitFloor.pFloat > 0 || gSwim)
		{
			gMom.y = -10;
			gMom.x = 0;
			gMom.z = 0;
		}
		else
		{
			gMom.y -= gFrame * 100;
		}
	}
	//===================================================================
	protected virtual void DoSlope()
	{
		float tilt = 0;
		float slope = 0;
		
		Vector3 dir = gMom;
		
		if(new Vector3(dir.x, 0, dir.y).magnitude == 0)
		{
			dir.x = dir.y;
		}

		dir.Normalize();
		// Vertical motion tilts the body: the sign flips when moving backward relative to facing,
		// and the tilt is halved in the air. With dir.y -0.5 going forward, slope is 0.5, tilt 35,
		// and the target pitch -55.
		if(Vector3.Dot(dir, gFacing) >= 0)
			slope = -dir.y;
		else
			slope = dir.y;
		
		if(!gHitFloor)
			slope *= 0.5f;
		
		tilt = slope * 70;

		// Eases pitch a quarter of the remaining way toward -90 plus tilt each frame.
		gRot.x += (-90 + tilt - gRot.x)/ 4;
	}
	//===================================================================
	protected virtual void CamFollow()
	{
		if(gCam != null)
		{
			// The camera eases toward the creature's yaw and toward its pitch offset by 90, so the
			// resting -90 body pitch gives a level camera.
			gCamTarRot.x = Mathf.LerpAngle(gCamTarRot.x, gRot.x + 90, gFrame);
			gCamTarRot.z = 0;
			gCamTarRot.y = Mathf.LerpAngle(gCamTarRot.y, gRot.y, gFrame);
			
			gCam.rotation = Quaternion.Euler(gCamTarRot);
			
			gTarCamDist = pIdealDist;
			
			// Camera offset direction is mostly behind and slightly above the camera's current
			// orientation.
			Vector3 cDir = Vector3.Normalize(gCam.up * 0.2f - gCam.forward * 0.8f);
			
			RaycastHit coll;
			
			// If geometry lies between creature and camera, the distance shrinks to 80% of the hit
			// distance; ideal 10 with a hit at 5 gives 4.
			Physics.Raycast (gPos, cDir, out coll, gTarCamDist);
			if(coll.collider != null)
			{
				if(gTarCamDist > coll.distance * 0.8f)
				{
					gTarCamDist = coll.distance * 0.8f;
				}
			}
			
			
			// Zooms in at twice the rate it zooms out, so the camera clears obstacles quickly.
			if(gCamDist < gTarCamDist)
				gCamDist = Mathf.Lerp(gCamDist, gTarCamDist, gFrame * 5);
			else
				gCamDist = Mathf.Lerp(gCamDist, gTarCamDist, gFrame * 10);
			
			gCamPos = gPos + cDir * gCamDist;
			
			gCam.position = gCamPos;
			
			gCamFwds = gCam.forward;
		}
		else
		{
			// Picks up the first camera again if the reference was lost.
			gCam = Camera.allCameras[0].transform;
		}
	}
	//===================================================================
	public RaycastHit ShootRay(Vector3 nPos, Vector3 nFwds, int nRange)
	{
		RaycastHit coll;
		
		Ray aim = new Ray(nPos, nFwds);
		Physics.Raycast (aim, out coll, nRange);
		
		// With no hit, the returned RaycastHit has a null collider.
		return coll;
	}
	//===================================================================
	public static bool IsFacing(Vector3 nPos, float vArea = 0.7f)
	{
		Vector3 vec = nPos - gPos;
		vec.Normalize();
		
		// Compares unit vectors: a difference under 0.7 means within about 41 degrees of facing.
		// gFacing is flat, so height difference also counts against the match.
		if((vec - gFacing).magnitude < vArea)
			return true;
		
		return false;
	}
	//===================================================================
	public static bool IsCloser(Vector3 nPos, float nDist)
	{
		if((nPos - gPos).magnitude < nDist)
			return true;
		
		return false;
	}
	//===================================================================
	public static Vector3 GetPos()
	{
		return gPos;
	}
	//===================================================================
	public virtual void TryMoveTo(Vector3 nTarget)
	{
		// Moves through the controller, so the target may not be reached if something blocks the
		// way.
		Vector3 vec = nTarget - pTrans.position;
		
		pController.Move(vec);
		
		gPos = GameScript.RepeatPos(pTrans.position);
	}
	//===================================================================
	public bool Eat()
	{
		// Nothing is eaten while swimming. Meat comes first (food and 5 points), then water when
		// drinkable, then grass (food and 1 point).
		if(!gSwim)
		{
			if(MeatScript.TestMeats())
			{
				AddFood(20);
				gState = "eat";
				AddScore(5);
				Instantiate(GameScript.gEat, gPos, Quaternion.identity);
				
				return true;
			}
			else if(gCanDrink)
			{
				AddWater(20);
				// Set after AddWater, which sets "awake", so the eat state wins.
				gState = "eat";
				Vector3 deepPos = new Vector3(gPos.x, SeaScript.gLevel + 0.1f, gPos.z);
				
				Instantiate(GameScript.gSwish, deepPos, Quaternion.identity);
				
				if(GameScript.gMultiPlayer)
					MUSScript.SubmitEat("water");
				
				return true;
			}
			else if(GrassScript.TestGrasses())
			{
				AddFood(20);
				AddScore(1);
				Instantiate(GameScript.gEat, gPos, Quaternion.identity);
				gState = "eat";
				
				return true;
			}
		}
		
		return false;
	}
	//===================================================================
	void AddFood(int vNum)
	{
		gFood.ChangeNum(vNum);
		// Clamps at 100; 95 plus 20 gives 100.
		if(gFood.pFloat > 100)
			gFood.SetNum(100);
	}
	//===================================================================
	void AddWater(int vNum)
	{
		gWater.ChangeNum(vNum);
		gState = "awake";
		if(gWater.pFloat > 100)
			gWater.SetNum(100);
	}
	//===================================================================
	public bool BabyLove()
	{
		// Loving a baby needs no pregnancy and food and water above 10, and costs 10 of each.
		if(gPregnancy.pFloat == 0 && gFood.pFloat > 10 && gWater.pFloat > 10)
		{
			BabyScript baby = BabyScript.AnyoneInRange();
			
			if(baby != null)
			{
				Instantiate(GameScript.gLove, gPos, Quaternion.identity);
				baby.BeLoved(GameScript.gID);
				gFood.ChangeNum(-10);
				gWater.ChangeNum(-10);
				if(GameScript.gMultiPlayer)
					MUSScript.SubmitBabyLove(baby.pID, pFightType);
				
				gState = "love";
				
				return true;
			}
		}
		return false;
	}
	//===================================================================
	public bool Love()
	{
		// Love works only in friendly mode and with the same food, water and pregnancy conditions
		// as BabyLove.
		if(gFriendlyLike && gPregnancy.pFloat == 0 && gFood.pFloat > 10 && gWater.pFloat > 10)
		{
			PlayerScript lover = PlayerScript.AnyoneInRange();
			
			if(lover != null)
			{
				gFood.ChangeNum(-10);
				gWater.ChangeNum(-10);
				Feedback("You nozzled " + lover.pName);
				
				gLover = lover.pID;
				lover.BeLoved(GameScript.gID);
				
				gState = "love";
				
				Instantiate(GameScript.gLove, gPos, Quaternion.identity);
				
				if(GameScript.gMultiPlayer)
					MUSScript.SubmitLove(gLover, pFightType);
				
				return true;
			}
		}
		return false;
	}
	//===================================================================
	public static void BeLoved(int nID)
	{
		// Called when another player loves this one. The sender must be a known player to grant 10
		// food, 10 water and 20 score.
		PlayerScript lover = PlayerScript.Find(nID);
		if(lover != null)
		{
			gThis.AddFood(10);
			gThis.AddWater(10);
			GoodyScript.AddScore(20);
			
			// Pregnancy needs the love to be mutual (the sender is our own last gLover), the same
			// species, a female receiver, a male sender and no current baby.
			if(gPregnancy.pFloat == 0 && GoodyScript.gLover == nID
					 && lover.pSpecies == GoodyScript.gSpecies && !gGender && lover.pGender && gBaby == null)
			{
				gPregnancy.SetNum(1);
				Feedback("You are pregnant");
			}
		}
	}
	//===================================================================
	public bool Attack()
	{
		// Attacking works only in unfriendly mode. It scores 20 and hurts the nearest player in
		// range with pKillPower.
		if(!gFriendlyLike)
		{
			PlayerScript victim = PlayerScript.AnyoneInRange();
			
			if(victim != null)
			{
				if(gSwim || gCanDrink)
					Instantiate(GameScript.gSplash, new Vector3(gPos.x, SeaScript.gLevel, gPos.z), Quaternion.identity);
			
				AddScore(20);
				Feedback("You " + pFightType + " " + victim.pName );
				victim.Hurt(GameScript.gID, pKillPower.pFloat);
				gState = "fight";
				
				gAudio.clip = pFightSound;
				gAudio.pitch = 1;
				gAudio.Play();
				
				if(GameScript.gMultiPlayer)
					MUSScript.SubmitAttack(victim.pID, (int)pKillPower.pFloat, pFightType, (int)pRadius.pFloat);
				
				return true;
			}
		}
		return false;
	}
	//===================================================================
	public void Chew()
	{
		pAwake.SetNum(3);
		// Returns to awake once the eat animation completes a loop; the fight and love versions
		// below work the same way, with love at 0.2 speed.
		if(DoBones("eat", 0.5f) == 1)
		{
			gState = "awake";
		}
	}
	//===================================================================
	public void Fight()
	{
		pAwake.SetNum(3);
		if(gThis.DoBones("fight", 0.5f) == 1)
			gState = "awake";
	}
	//===================================================================
	public void Nozzle()
	{
		pAwake.SetNum(3);
		if(gThis.DoBones("love", 0.2f) == 1)
			gState = "awake";
	}
	//===================================================================
	public void HaveABaby()
	{
		int num = GameScript.GetSpeciesNum(gSpecies);

		Hashtable data = new Hashtable();
		
		data.Add("name", GameScript.gName);
		
		// The baby's own ID and "mum" both use the player's ID.
		data.Add("baby", GameScript.gID);
		data.Add("mum", GameScript.gID);
		data.Add("dad", gLover);
		data.Add("species", gSpecies);
		data.Add("hunger", "200");
		data.Add("childhood", "" + GameScript.gChildhoods[num]);
		data.Add("swim", false);
		data.Add("hitfloor", false);
		
		data = MUSScript.VecToHash(data, gPos, "p");
		data = MUSScript.VecToHash(data, gRot, "r");
		
		gBaby = BabyScript.NewBaby(data);
	}
	//===================================================================
	public static void BadHealth(int nType, float nHowMuch)
	{
		// Types: 0 is an attack, 1 hunger, 2 thirst. Each sets the health flash, and hunger and
		// thirst also blame the player and flash their own box.
		string died = string.Empty;
		
		gHealthRed = 1;
		
		switch(nType)
		{
			case 0:
				died = "killedby";
				
				break;
			
			case 1:
				gKiller = GameScript.gID;
				died = "hunger";
				gFoodRed = 1;

				break;
				
			case 2:
				gKiller = GameScript.gID;
				died = "thirst";
				gWaterRed = 1;

				break;
				
			default:

				break;
				
		}
		gLives.ChangeNum(-nHowMuch);
		// Lives at or below zero end the game with the cause chosen above.
		if(gLives.pFloat <= 0)
		{
			Die(died);
		}
		
	}
	//===================================================================
	public static void Hurt(float nHowMuch, int nID)
	{
		// The attacker is recorded before damage so Die can name them.
		gKiller = nID;
		GameScript.SpurtBlood(gPos);
		BadHealth(0, nHowMuch);
	}
	//===================================================================
	public static bool ICanEat(string nFood)
	{
		foreach(string food in gDiet)
		{
			if(food == nFood)
				return true;
		}
		
		return false;
	}
	//===================================================================
	public static void Feedback(string nString)
	{
		// A message identical to the newest line is ignored; otherwise lines shift down and the
		// oldest is dropped.
		if(gFeedback[0] != nString)
		{
			gFeedback[3] = gFeedback[2];
			gFeedback[2] = gFeedback[1];
			gFeedback[1] = gFeedback[0];
			gFeedback[0] = nString;
		}
	}
	//===================================================================
	void GetSpeciesData()
	{
		// Every per-species value comes from GameScript tables indexed by the species number.
		int spn = GameScript.GetSpeciesNum(gSpecies);
		
		pRadius = new HackNum(GameScript.gSizes[spn]);
		pRunSpeed = new HackNum(GameScript.gRunSpeeds[spn]);
		pWalkSpeed = new HackNum(GameScript.gWalkSpeeds[spn]);
		pIdealDist = GameScript.gIdealDists[spn];
		pWalkBoneSpeed = GameScript.gWalkBoneSpeeds[spn];
		pRunBoneSpeed = GameScript.gRunBoneSpeeds[spn];
		pHealRate = GameScript.gHealRates[spn];
		pJumpThrust = GameScript.gJumpThrusts[spn];
		pKillPower = new HackNum(GameScript.gKillPowers[spn]);
		pFightType = GameScript.gFightTypes[spn];
		pDigestion = GameScript.gDigestions[spn];
		
		gDiet = GameScript.gDiets[spn];
	}
	//===================================================================
	void ChangeSpecies()
	{
		Instantiate(GameScript.gSmoke, gPos, Quaternion.identity);
		// The current creature is destroyed and GameScript.BuildGoody creates a new one 4 units
		// higher, keeping the static stats.
		Destroy(GoodyScript.gThis.gameObject);
		
		gPos.y += 4;
		
		GameScript.BuildGoody();
		
		gOldSpecies = gSpecies;
		Feedback("Now you're a " + gSpecies);
		
		// A baby cannot follow a species change and is orphaned.
		if(gBaby != null)
			gBaby.Orphan(GameScript.gID);
	}
	//===================================================================
	public static void Die(string nCause)
	{
		switch(nCause)
		{
			case "killedby":
				// If the killer is no longer found, the text falls back to an unnamed killer.
				PlayerScript killer = PlayerScript.Find(gKiller);
				if(killer != null)
				{
					gDiedOf = "were killed by " + killer.pName;
					break;
				}
				
				//otherwise fall through..
				gDiedOf = "were killed by someone";
				break;
			
			case "hunger":
				gDiedOf = "died of hunger";
				break;
			
			case "thirst":
				gDiedOf = "died of thirst";
				break;
			
			case "Quit":
				gDiedOf = "died mysteriously";
				break;

			case "hack":
				gDiedOf = "were a bit silly";
				break;
				
			default:
				gDiedOf = nCause;
				break;
				
		}
		
		// In multiplayer the death is reported and the room left before the menu loads.
		if(GameScript.gMultiPlayer)
		{
			MUSScript.SubmitDead(gKiller, nCause);
			MUSScript.LeaveRoom();
		}
		
		
		
		Application.LoadLevel("menu");
		GameScript.gState = "Game Over";
		
	}
	//===================================================================
	public static void AddScore(int nHowMuch)
	{
		gScore.ChangeNum(nHowMuch);
		gScore.CheckNum();
	}
	//===================================================================
	public static void HardReset()
	{
		// Resets all static game state for a new life and loads GUI textures from Resources.
		gFriendlyLike = false;
		
		gDroidJoy = (Texture)Resources.Load("Textures/droidjoy");
		gHealthBar = (Texture)Resources.Load("Textures/healthbar");
		gHealthBox = (Texture)Resources.Load("Textures/healthbox");
		
		gFriendlyTex = (Texture)Resources.Load("Textures/friendly");
		gUnFriendlyTex = (Texture)Resources.Load("Textures/unfriendly");
		
		gJumpTex = (Texture)Resources.Load("Textures/jump");
		gChatTex = (Texture)Resources.Load("Textures/chat");
		
		gRot = new Vector3(-90,0,0);
		
		gLives = new HackNum(100);
		gFood = new HackNum(100);
		gWater = new HackNum(100);
		gPregnancy = new HackNum(0);
		gScore = new HackNum(0);
		
		gPos = new Vector3(Random.Range(-GameScript.gMazWid / 4, GameScript.gMazWid / 4), 200, Random.Range(-GameScript.gMazWid / 4, GameScript.gMazWid / 4));

		// Spawns high above the origin; Start then drops the controller to the ground.
		gPos = new Vector3(0,200,0);
		gRot = new Vector3(0,0,0);
		
		if(GameScript.gMultiPlayer)
			gFeedback = new string[] {"Welcome to the " + GameScript.gLandScape + ", " + GameScript.gName + ".", string.Empty, string.Empty, string.Empty};
		else
			gFeedback = new string[] {"Welcome to the " + GameScript.gLandScape + ".", string.Empty, string.Empty, string.Empty};
		
		// Until someone attacks, deaths are credited to the player.
		gKiller = GameScript.gID;
		
	}
	//===================================================================
	public static float GetRadius()
	{
		return gThis.pRadius.pFloat;
	}
	/// <summary>
	/// Text being typed into the chat box.
	/// </summary>
	string pInputText = string.Empty;

	//===================================================================
	void OnApplicationPause(bool nPaused)
	{
		// Pausing the application ends the game, with "got distracted" shown as the cause.
		if(nPaused)
			Die("got distracted");
	}
}
