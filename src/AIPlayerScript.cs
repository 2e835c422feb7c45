/*
 * Drives one computer-controlled creature each frame: LateUpdate wraps its position, then runs
 * fighting, chewing or the love action by pState, or else the usual round of steering, water
 * handling and deciding, and ends with healing and turning the model. Think, on a countdown, picks
 * a behaviour from pRole and the distance to GoodyScript's position; the move helpers only set
 * pTarPos, pRun, pWalk and pThinkTimer, and Steer turns those into CharacterController motion.
 * BeLoved and Hurt change pRole, which the next decision reads. Pregnancy counts up in
 * DoMetabolism and ends in HaveABaby.
 */
using UnityEngine;
using System.Collections;

public class AIPlayerScript : PlayerScript {

	// Publicised variables
	private BabyScript pBaby;
	/// <summary>
	/// Velocity handed to CharacterController.Move, scaled by frame time; its y is held at -10 on
	/// ground or in water and falls by 100 per second in the air.
	/// </summary>
	public Vector3 pMom;
	/// <summary>
	/// Position before the move minus position after it, so it points against the actual travel.
	/// </summary>
	public Vector3 pRealMotion;
	public Vector3 pFacing;
	/// <summary>
	/// Health from 100 down; Hurt takes it away, DoMetabolism heals it by pHealRate per second back
	/// up to 100.
	/// </summary>
	public float pLives;
	/// <summary>
	/// Zero means not pregnant; any positive value counts seconds up to 600.
	/// </summary>
	public float pPregnancy = 0;
	private int pRomance = 0;
	private int pFear = 0;
	/// <summary>
	/// Positive values count decision rounds left to chase, negative ones rounds left to flee; Hurt
	/// sets them.
	/// </summary>
	private int pChasing = 0;
	/// <summary>
	/// Goes up once per in-range decision not spent eating; 5 or more makes several roles forage.
	/// </summary>
	private int pHungry = 0;
	/// <summary>
	/// Starts as this creature's own ID, so a pregnancy handed out by ChangeRole names it as both
	/// parents.
	/// </summary>
	private int pLover;
	private float pHealRate;
	
	// Private variables
	private CharacterController pController;
	
	private bool pRisky;
	/// <summary>
	/// Set by BeLoved and cleared by Love, so this creature only answers a love action after
	/// receiving one.
	/// </summary>
	private bool pLoveTurn;
	
	/// <summary>
	/// Seconds until the next decision; every move helper resets it.
	/// </summary>
	private float pThinkTimer;
	
	private string[] pDiet;
	
	private GrassScript pNextMeal;
	
	// Start (called before the first frame)
	private void Start () {
		pLives = 100f;
		// Must run before anything reads pDiet, pKillPower or pHealRate.
		GetSpeciesData ();
		pPos = pTarPos = transform.position;
		pMod = transform.FindChild ("model");
		pAnim = pMod.gameObject.GetComponent("Animation") as Animation;
		pAudio = GetComponent ("AudioSource") as AudioSource;
		pController = GetComponent ("CharacterController") as CharacterController;
		pRot = pMod.rotation.eulerAngles;
		pLover = pID;
		ChangeRole ();
		// Moves the controller down toward y 0 so the creature settles on whatever it hits first.
		TryMoveTo (new Vector3 (pPos.x, 0, pPos.z));
	}
	
	// Update (called every 'frame' kindof)
	private void LateUpdate () {
		// Time!
		EdgeOfTheWorld ();
		pFrame = Time.deltaTime;
		// The role is recomputed whenever GoodyScript's species differs from pOldGoodySpecies.
		if (pOldGoodySpecies != GoodyScript.gSpecies) {
			ChangeRole ();
			pName = "A " + pSpecies;
		}
		
		// While fighting, eating or loving, steering and deciding pause for the whole frame.
		if (pState == "fight") {
			Fight();
		}
		else if (pState == "eat") {
			Chew ();
		}
		else if (pState == "love") {
			Nozzle ();
		}
		else {
			Steer ();
			DoWater ();
			Think ("TimeOut");
			BoneStuff ();
		}
		DoMetabolism ();
		float blendSpeed = pFrame * 3;
		if (blendSpeed > 1) {
			blendSpeed = 1;
		}
		// The weight is blendSpeed, so the model turns three times the frame time's share of the way
		// to pTarRot.y in a frame: 30% at 0.1 s per frame, all of it at 1/3 s or more.
		pRot.y = Mathf.LerpAngle (pRot.y, pTarRot.y, blendSpeed);
		pMod.rotation = Quaternion.Euler (pRot);
	}
	
	// Move methods
	public void EdgeOfTheWorld () {
		pRisky = false;
		// Only a creature off the floor over a risky spot is sent back up to y 800 with a downward
		// speed of 800.
		if (!pHitFloor) {
			pRisky = GameScript.IsRisky (pPos);
		}
		pPos = GameScript.RepeatPos (transform.position);
		if (pRisky) {
			pMom.y = -800;
			pPos.y = 800;
		}
		transform.position = pPos;
	}
	
	public void DoMetabolism () {
		// From a start of 1, the baby arrives after 599 seconds; pHungry of 6 keeps it above the
		// foraging mark the whole time.
		if (pPregnancy > 0) {
			pPregnancy += pFrame;
			if (pPregnancy >= 600) {
				HaveABaby ();
				pPregnancy = 0;
			}
			pHungry = 6;
		}
		// At full health there is nothing to heal; an Angry role calms down only on the frame
		// health reaches 100.
		if (pLives >= 100) {
			return;
		}
		pLives += pHealRate * pFrame;
		if (pLives >= 100) {
			pLives = 100;
			if (pRole.StartsWith ("Angry")) {
				ChangeRole ();
			}
		}
	}
	
	public void Steer () {
		// Picks the copy of the target, across the wrapped world, that is nearest to pPos.
		pTarPos = GameScript.GetOffsetPos (pTarPos, pPos);
		Vector3 myTarget = pTarPos - pPos;
		myTarget.y = 0;
		// Only pRunSpeed or pWalkSpeed sets the speed; running in water falls back to walking
		// speed.
		myTarget.Normalize();
		if (pHitFloor || pSwim) {
			if (pRun && !pSwim) {
				myTarget *= pRunSpeed;
			}
			else if (pWalk) {
				myTarget *= pWalkSpeed;				
			}
			else {
				myTarget *= 0;
			}
			// Closes a frame-time share of the gap to the wanted velocity: at 0.02 s per frame, 2%
			// of it.
			pMom += (myTarget - pMom) * pFrame;
			pMom.y = -10;
			if (pRun || pWalk) {
				pTarRot.y = Mathf.LerpAngle (pTarRot.y, Mathf.Atan2 (pMom.x, pMom.z) * Mathf.Rad2Deg, pFrame * 2);
			}
		}
		else {
			pMom.y -= pFrame * 100;
		}
		// Raw angle difference, so the model counts as turning while more than 1 degree off.
		if (Mathf.Abs (pRot.y - pTarRot.y) > 1) {
			pTurn = true;
		}
		else {
			pTurn = false;
		}
		// Placing the transform at pPos first makes pRealMotion measure this Move alone.
		transform.position = pPos;
		pController.Move (pMom * pFrame);
		pHitFloor = pController.isGrounded;
		pRealMotion = pPos - transform.position;
		DoSlope ();
		
		Vector3 realMom = pMom;
		realMom.y = 0;
		// Moving under half the expected distance counts as stuck: at horizontal speed 4 and 0.02
		// s, anything below 0.04. A stuck call and the usual timeout call then both run this
		// frame, so the timer drops twice.
		if (pRealMotion.magnitude < realMom.magnitude * pFrame / 2) {
			Think ("stuck");
		}
	}
	
	// Slope stuff
	private void DoSlope () {
		pFacing = pMod.up;
		pFacing.y = 0;
		pFacing.Normalize ();
		float tilt = 0;
		float slope = 0;
		Vector3 moving = pRealMotion;
		if (new Vector3 (moving.x, 0, moving.y).magnitude == 0) {
			moving.x = moving.y;
		}
		moving.Normalize ();
		// The tilt sign depends on whether the motion runs along or against the flattened facing.
		if (Vector3.Dot (moving, pFacing) >= 0) {
			slope = moving.y;
		}
		else {
			slope = -moving.y;
		}
		tilt = slope * 45;
		// Tilt is up to 45 degrees either side of -90, and pRot.x moves half the way there each
		// frame: from -90 toward -45 it reaches -67.5.
		pRot.x = pRot.x + (-90 + tilt - pRot.x) / 2;
	}
	
	private void DoWater () {
		float yDist = pPos.y - SeaScript.gLevel;
		// At or below sea level the creature is lifted to the surface and loses vertical speed;
		// the splash only appears on entering water while falling.
		if (yDist <= 0) {
			pCanDrink = false;
			pPos = transform.position;
			TryMoveTo (new Vector3 (pPos.x, SeaScript.gLevel, pPos.z));
			pPos = transform.position;
			pMom.y = 0;
			if (!pSwim && !pHitFloor) {
				Instantiate (GameScript.gSplash, pPos, Quaternion.identity);
			}
  			pSwim = true;
	  		pRot.x = -90;
		}
		else {
			pSwim = false;
			// Drinking is allowed only within 0.8 radius above the sea.
			pCanDrink = yDist < pRadius * 0.8f;
		}
	}

	private void Think (string nMotives) {
		pThinkTimer -= pFrame;
		
		// Integer Range leaves out the maximum, so the mood is -3 to 2: below 0 in half the rolls,
		// below 2 in five of six.
		int myMood = Random.Range (-3, 3);
		
		float goodyRad = GoodyScript.GetRadius () + pRadius;
		
		Vector3 relPos = GameScript.GetOffsetPos (GoodyScript.gPos, pPos) - pPos;
		bool closeBy = relPos.magnitude < goodyRad;
		// With a combined radius of 2, the three ranges are 2, 10 and 40.
		bool prettyCloseBy = relPos.magnitude < goodyRad * 5;
		// The role switch below only runs when the player is within 20 radii.
		bool inRange = relPos.magnitude < goodyRad * 20;
		
		if (nMotives == "stuck") {
			pNextMeal = null;
			RandomMove (pRun, 1);
		}
		else if (pThinkTimer <= 0) {
			// Out of range, only Competitor and Lover act by role; the others chase, flee, forage
			// or wander.
			if (!inRange) {
				if (pRole == "Competitor") {
					StalkTheLady (false, 1.1f);
				}
				else if (pRole == "Lover") {
					Approach (true, 1.0f);
				}
				else if (pChasing > 0) {
					pChasing--;
					Approach (true, 5);
				}
				else if (pChasing < 0) {
					pChasing++;
					if (myMood < 2) {
						MoveOff (true, 3);
					}
					else {
						RandomMove (true, 3);
					}
				}
				else if (pHungry >= 5) {
					Forage (0.5f);
				}
				else if (Random.Range (0, 4) == 1) {
					Chill (2);
				}
				else {
					RandomMove (false, 3);
				}
			}
			else {
				switch (pRole) {
				case "Lover":
					if (closeBy) {
						bool noYoung;
						if (pBaby == null) {
							noYoung = pPregnancy == 0;
						}
						else {
							noYoung = false;
						}
						if (noYoung) {
							// Love happens only after GoodyScript's love has set pLoveTurn.
							if (pLoveTurn) {
								Love ();
							}
						}
						else {
							Forage (1);
						}
					}
					else if (inRange) {
						if (prettyCloseBy) {
							if (pHungry >= 5) {
								Forage (1);
							}
							else {
								Chill (1);
							}
						}
						else {
							if (pState == "foraging") {
								Forage(1);
							}
							else {
								Approach (false, 0.3f);
							}
						}
					}
					break;
				case "Mate" :
					if (closeBy) {
						if (pLoveTurn) {
							Love ();
						}
						else {
							Forage (1);
						}
					}
					else {
						if (inRange) {
							RandomMove (false, 3f);
						}
					}
					break;
				case "Friendly" :
					if (closeBy) {
						if (pLoveTurn) {
							Love ();
						}
					}
					else if (inRange) {
						if (pHungry >= 5) {
							Forage (1);
						}
						else if (!prettyCloseBy) {
							Approach (false, 0.3f);
						}
						else {
							Chill (1);
						}
					}
					break;
				case "Aloof":
					if (closeBy) {
						Attack ();
					}
					else {
						if (prettyCloseBy) {
							Approach (false, 0.3f);
						}
						else {
							Forage (1);
						}
					}
					break;
				case "Neutral":
					Forage(1);
					break;
				case "AngryMate":
				case "AngryAloof":
				case "Competitor":
				case "AngryNeutral":
					if (closeBy) {
						if (pLives > 20) {
							Attack ();
						}
						else if (myMood < 0) {
							MoveOff (true, 3);
						}
						else {
							Attack ();
						}
					}
					else if (inRange) {
						// The first in-range round announces anger and waits 0.1 s; later rounds
						// approach or flee by health.
						if (pState != "angry") {
							pState = "angry";
							Chill (0.1f);
							Talk ();
						}
						else {
							if (pLives > 20) {
								Approach (true, 0.3f);
							}
							else {
								MoveOff (true, 3);
							}
						}
					}
					break;
				case "AngryCompetitor":
				case "Predator":
					if (closeBy) {
						if (pLives > 20) {
							Attack ();
						}
						else if (myMood < 0) {
							MoveOff (true, 3);
						}
						else {
							Attack ();
						}
					}
					else {
						if (inRange) {
							if (pLives > 20) {
								if (pState != "angry") {
									Talk ();
									pState = "angry";
								}
								Approach (true, 0.3f);
							}
							else {
								MoveOff (true, 3);
							}
						}
					}
					break;
				case "Prey":
					if (closeBy) {
						if (myMood < 0) {
							MoveOff (true, 3);
						}
						else {
							Attack ();
						}
					}
					else {
						if (inRange) {
							MoveOff (true, 0.3f);
						}
					}
					break;
				default:
					MoveOff (false, 3);
					break;
				}
				if (pState != "eat") {
					pHungry ++;
				}
			}
		}
	}
	
	// MOVE METHODS
	private void MoveOff (bool nRun, float nTime) {
		Vector3 relPos = GameScript.GetOffsetPos (GoodyScript.gPos, pPos) - pPos;
		relPos.Normalize ();
		// Aims 10 radii straight away from GoodyScript's wrapped position.
		pTarPos = pPos - relPos * pRadius * 10;
		pRun = nRun;
		pWalk = true;
		pThinkTimer = nTime;
	}
	
	private void StalkTheLady (bool nRun, float nTime) {
		pRun = nRun;
		pWalk = true;
		pThinkTimer = nTime;
		// The last other living player of our own species wins. If none is found, the old target
		// is kept.
		foreach (PlayerScript someone in PlayerScript.gPlayers) {
			if (someone != this && someone.pSpecies == pSpecies) {
				pTarPos = someone.pPos;
			}
		}
	}
	
	private void Approach(bool nRun, float nTime) {
		pTarPos = GameScript.GetOffsetPos (GoodyScript.gPos, pPos);
		pRun = nRun;
		pWalk = true;
		pThinkTimer = nTime;
	}
	
	private void RandomMove (bool nRun, float nTime) {
		// Picks a point up to gMazWid away in x and z.
		pTarPos = pPos + new Vector3 (Random.Range(-GameScript.gMazWid, GameScript.gMazWid),0,Random.Range(-GameScript.gMazWid, GameScript.gMazWid));
		pThinkTimer = nTime;
		pRun = nRun;
		pWalk = true;
	}
	
	private void Chill (float nTime) {
		// Zero velocity and a target on itself make Steer produce no motion until the next
		// decision.
		pMom = new Vector3(0,0,0);
		pThinkTimer = nTime;
		pTarPos = pPos;
		pRun = pWalk = false;
		pAwake = 0;
	}

	private void Forage (float nTime) {
		pThinkTimer = nTime;
		pRun = false;
		pWalk = true;
		if (pNextMeal != null) {
			pState = "foraging";
			// Holds the meal's wrapped position, not an offset; eating happens within 2 radii and
			// the target stays on the meal.
			Vector3 relPos = GameScript.GetOffsetPos (pNextMeal.pPos, pPos);
			if ((relPos - pPos).magnitude < pRadius * 2) {
				Eat (pNextMeal.pSpecies);
				pNextMeal.GetEaten ();
				pHungry = 0;
				pNextMeal = null;
			}
			pTarPos = relPos;
		}
		else {
			// Only the first diet entry is searched; with no meal found the creature wanders for
			// the same time.
			pNextMeal = GrassScript.FindNearest (pDiet [0], pPos);
			if (pNextMeal != null) {
				pState = "foraging";
			}
			else {
				RandomMove (false, nTime);
			}
		}
	}
	
	// Pretty much what it says on the tin eh?
	public void TryMoveTo (Vector3 nTarget) {
		Vector3 myTarget = nTarget - transform.position;
		// One Move of the full offset, so a collision can stop it short; pPos is read back
		// wrapped.
		pController.Move (myTarget);
		pPos = GameScript.RepeatPos (transform.position);
	}
	
	// ACTIONS
	override public bool Attack () {
		base.Attack ();
		pRun = pWalk = false;
		// Faces GoodyScript's unwrapped position and hurts it with this species' kill power and
		// this creature's ID.
		pTarPos = GoodyScript.gPos;
		Vector3 relPos = pTarPos - pPos;
		pTarRot.y = Mathf.Atan2 (relPos.x, relPos.z) * Mathf.Rad2Deg;
		// KILL YOUR WIIIIIIIIIFE
		GoodyScript.Hurt (pKillPower, pID);
		return true;
	}
	
	// Oh yeah, bonk her!
	override public void Love () {
		base.Love ();
		pTarPos = GoodyScript.gPos;
		Vector3 relPos = pTarPos - pPos;
		pTarRot.y = Mathf.Atan2 (relPos.x, relPos.z) * Mathf.Rad2Deg;
		pLoveTurn = false;
		// A hunger of 5 makes the next rounds forage.
		pHungry = 5;
		if (pRole != "Lover") {
			return;
		}
		pLover = GameScript.gID;
		// Goody!?
		if (!GoodyScript.gGender) {
			if (GoodyScript.gLover == pID) {
				GoodyScript.BeLoved (pID);
			}
			return;
		}
		if (pPregnancy == 0 && pBaby == null && GoodyScript.gBaby == null) {
  			pPregnancy = 1;
   			GoodyScript.Feedback (pName + " is going to have a baby.");
		}
	}
	
	// Making babies ... enjoy!
	override public void BeLoved(int nID) {
		pLover = nID;
		pLoveTurn = true;
		// A Mate becomes a Lover on the second love; other roles change on the fourth, scoring 20,
		// and rest on the earlier ones.
		pRomance += 1;
		if (pRole == "Mate") {
			if (pRomance > 1) {
				pName = "Your mate";
				GoodyScript.Feedback ("This " + pSpecies + " is your mate, now.");
				pRole = "Lover";
				pLabel = new Color (1, 0, 1);
			}
			Chill (1);
			return;
		}
		if (pRole == "Lover") {
			GoodyScript.Feedback ("Bless!");
		}
		else if (pRomance == 4) {
			pRomance = 0;
			GoodyScript.AddScore(20);
			if (pRole.StartsWith ("Angry")) {
				ChangeRole ();
				GoodyScript.Feedback ("This " + pSpecies + " is much calmer now.");
				return;
			}
			// Angry roles are recomputed, Neutral and Friendly become Friendly, and every other
			// role drops to Neutral.
			if (pRole == "Neutral" || pRole == "Friendly") {
				pRole = "Friendly";
				GoodyScript.Feedback ("You get on surpringly well with this " + pSpecies);
				pLabel = new Color (1,1,0);
				return;
			}
			pRole = "Neutral";
			pLabel = new Color(0.5f, 0.5f, 0.5f);
			GoodyScript.Feedback ("You've Successfully confused this " + pSpecies);
			return;
		}
		else {
			Chill (1);
			GoodyScript.Feedback ("You're really confusing this " + pSpecies);
		}
	}
	
	// Yummmmmm
	override public void Eat (string nWhat) {
		pHungry = 0;
		base.Eat (nWhat);
	}
	// For AI, we need to rotate when on the nozzle!
	override protected void Nozzle () {
		pRot.y = Mathf.LerpAngle(pRot.y, pTarRot.y, pFrame * 2);
		base.Nozzle ();
	}
	override public void Hurt (int nID, float nKillPower) {
		pAwake = 3;
		pLives -= nKillPower;
		// A one-second timer makes the creature react to the hit soon.
		pThinkTimer = 1;
		// Above 20 health it chases back for 5 rounds, except a Lover, which drops to Mate, and
		// Prey, which flees; at 20 or below it flees. Example: 30 health hit for 15 leaves 15, so
		// it flees.
		if (pLives > 20) {
			pChasing = 5;
			if (pRole == "Lover") {
				pName = "A " + pSpecies;
				pRole = "Mate";
				pChasing = 0;
				if (pGender) {
					pLabel = new Color (0.5f, 0.7f, 1);	
				}
				else {
					pLabel = new Color (1, 0.7f, 0.7f);
				}
			}
			else if (pRole == "Neutral" || pRole == "Competitor" || pRole == "Mate" || pRole == "Aloof") {
				pRole = "Angry" + pRole;
				pChasing = 5;
				pLabel = new Color (1, 0, 0);
			}
			else if (pRole == "Prey") {
				pChasing = -5;
				pLabel = new Color (0, 1, 0);
			}
		}
		else {
			pChasing = -5;
		}
		GameScript.SpurtBlood (pPos);
		if (pLives > 0) {
			return;
		}
		Die ();
	}
	
	override public void Die () {
		// The corpse is dropped before the creature is moved: gMaxDist further on in z, at a
		// random x, 300 up, at full health and with a new role.
		DropCorpse ();
		pPos.z += GameScript.gMaxDist;
		pPos.x += Random.Range (-GameScript.gMaxDist, GameScript.gMaxDist);
		pPos.y = 300;
		transform.position = pPos;
		pLives = 100;
		ChangeRole ();
	}
	
	private Vector3 FindFloor (Vector3 nPos) {
		// Casts down 500 units from 300 above; on a hit the point is raised by the radius,
		// otherwise the raised start point comes back.
		nPos += new Vector3 (0, 300, 0);
		RaycastHit rayhit;
		Physics.Raycast (nPos, Vector3.down, out rayhit, 500);
		if (rayhit.collider != null) {
			nPos = rayhit.point;
			nPos.y += pRadius;
		}
		return nPos;
	}
	
	// NEW AIPLAYER FUNCTIO NOW ALL YOU ADULTERERS!
	public static void NEWAIPlayer (Hashtable nData) {
		if (!GameScript.gMultiPlayer) {
			string mySpecies = nData ["species"] as string;
			// The species number picks the prefab; new creatures are only made in single-player
			// and join gPlayers.
			int mySpeciesNum = GameScript.GetSpeciesNum (mySpecies);
			Vector3 myPos = MUSScript.StringToVector3 (nData ["px"] + "", nData ["py"] + "", nData ["pz"] + "");
			GameObject newObj = Instantiate (GameScript.gAIPlayerPrefabs [mySpeciesNum], myPos, Quaternion.identity) as GameObject;
			AIPlayerScript player = newObj.GetComponent ("AIPlayerScript") as AIPlayerScript;
			player.pGender = (bool)nData ["gender"];
			player.pID = GameScript.GetFakeID ();
			PlayerScript.gPlayers.Add (player);
		}
	}
	
	// SPECIES
	// ***AIPlayerScript (moi sur la grace)***
	override protected void GetSpeciesData () {
		base.GetSpeciesData ();
		// The species number indexes parallel tables of diets, kill powers, fight types and heal
		// rates.
		int mySpeciesNum = GameScript.GetSpeciesNum (pSpecies);
		pDiet = GameScript.gDiets [mySpeciesNum];
		pKillPower = GameScript.gKillPowers [mySpeciesNum];
		pFightType = GameScript.gFightTypes [mySpeciesNum];
		pHealRate = GameScript.gHealRates [mySpeciesNum];
	}
	
	override protected void ChangeRole () {
		base.ChangeRole ();
		// A new role kills this creature's own baby and clears pregnancy.
		if (pBaby != null) {
			pBaby.Die ();
		}
		pPregnancy = 0;
		// A female of a species other than GoodyScript's gets, on half the rolls, a pregnancy
		// already 0 to 600 seconds along.
		if (pGender == false) {
			if (pSpecies != GoodyScript.gSpecies) {
				if (Random.Range (0, 2) == 1) {
					pPregnancy = Random.Range (0, 600f);
				}
			}
		}
		pName = "A " + pSpecies;
	}
	
	// Call back ...your mother!
	public void HaveABaby () {
		int mySpeciesNum = GameScript.GetSpeciesNum (pSpecies);
		Hashtable babyInfo = new Hashtable ();
		babyInfo.Add ("name", pName);
		babyInfo.Add ("baby", pLover);
		babyInfo.Add ("mum", pID);
		babyInfo.Add ("dad", pLover);
		babyInfo.Add ("species", pSpecies);
		babyInfo.Add ("hunger", "200");
		babyInfo.Add ("childhood", "" + GameScript.gChildhoods [mySpeciesNum]);
		babyInfo.Add ("swim", false);
		babyInfo.Add ("hitfloor", false);
		// Position and rotation are added with the p and r prefixes.
		babyInfo = MUSScript.VecToHash (babyInfo, pPos, "p");
		babyInfo = MUSScript.VecToHash (babyInfo, pRot, "r");
		// Babies of a Lover or Mate go to GoodyScript with the game's ID; others stay here as
		// pBaby, which blocks new pregnancies from Love.
		if (pRole == "Lover" || pRole == "Mate") {
			GoodyScript.gBaby = BabyScript.NewBaby (babyInfo);
			GoodyScript.gBaby.pID = GameScript.gID;
		}
		else {
			pBaby = BabyScript.NewBaby (babyInfo);
		}
	}
}
