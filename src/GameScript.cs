/*
 * Holds the game's shared tables, loaded assets and scene flow in static fields, with the
 * per-species arrays indexed in the order of gSpecies. Start keeps this object alive across scene
 * loads, loads the assets and opens the Menu scene. Update then steps through gState: "Start Game"
 * resets and loads the landscape scene, and on a later frame "Put Stuff In" spawns the player's
 * animal and the AI animals before switching to "Play". The world wraps on a square gMazWid
 * across, centred on the goody's position, and RepeatPos, GetOffsetPos and IsRisky measure against
 * that square.
 */
using UnityEngine;
using System.Collections;

public class GameScript : MonoBehaviour {

	//our basic game logic is here
	public static AudioClip gRustle;
	public static AudioClip gBigRustle;
	public static AudioClip gDrink;

	/// <summary>
	/// Every per-species array below must keep the order of gSpecies. For example,
	/// GetSpeciesNum("Fox") gives 2, which reads walk speed 15, size 4 and a diet of meat only.
	/// </summary>
	public static string[] gLandScapes = new string[2]{"Forest", "Heath"};
	public static string[] gSpecies = new string[5] {"Bear", "Deer", "Fox", "Rabbit", "Wolf"};
	public static string[] gBabyTypes = new string[5] {"Bear cub", "Deer Fawn", "Fox kit", "Rabbit kit", "Wolf cub"};
	public static string[] gFightTypes = new string[5] {"mauled", "gored", "bit", "kicked", "bit"};
	public static float[] gWalkSpeeds = new float[5] {12,  12,  15,   10, 15}; // animal rate of travel while walking
	public static float[] gRunSpeeds = new float[5] {30,  30,  30,   30,  30}; // animal rate of travel while running
	public static float[] gWalkBoneSpeeds = new float[5] {0.4f,  0.4f,  0.5f,   1f,  0.5f}; // animal bone animation speed while walking
	public static float[] gRunBoneSpeeds = new float[5] {1,  0.6f,  1,   1.5f,  1}; // animal rate bone animation while running
	public static float[] gSizes = new float[5] {7,  7,  4,   2,  5,}; // actual size of animal
	public static float[] gIdealDists = new float[5] {20,  25,  10,   7,  15}; // desired distance of animal from the goody
	public static float[] gDigestions = new float[5] {0.2f,  0.2f,  0.2f,   0.2f,  0.2f}; // animal digestion rate
	public static float[] gHealRates = new float[5] {0.5f,  0.5f,  0.5f,   0.5f,  0.5f}; // animal healing rate
	public static int[] gKillPowers = new int[5] {30,  20,  20,   10,  30}; // animal fightiness
	public static float[] gJumpThrusts = new float[5] {30,  45,  40,   40,  40}; // animal jump up power
	public static int[] gMeatLives = new int[5] {6,  5,  3,   1,  4}; // rotting time of meat
	public static float[] gChildhoods = new float[5] {4200,  3000,  2400,   1800,  3600}; // child stay of different animals
	/// <summary>
	/// A jagged array, so each species can list any number of foods.
	/// </summary>
	public static string[][] gDiets = new string[5][] {new string[2]{"fruit", "meat"}, new string[2] { "bush", "grass"}  , new string[1] {"meat"}, new string[1] {"grass"}, new string[1] {"meat"}};
	public static bool gTiling = true;
	public static bool gMultiPlayer = false;

	public static float gMazWid = 800;
	/// <summary>
	/// Start overwrites this with gMazWid / 2, giving 400 for an 800-wide world.
	/// </summary>
	public static float gMaxDist = 400;
	public static float gTileSize = 200;

	public static GoodyScript gGoody;

	public static GameScript gThis;

	public static int gAIIDs;

	public static int gID;
	public static int gScore;
	public static int gOldScore;

	public static GameObject gBlood;
	public static GameObject gSplash;
	public static GameObject gDust;
	public static GameObject gSmoke;
	public static GameObject gLove;
	public static GameObject gEat;
	public static GameObject gSwish;

	public static Vector3 gDelta;

	/// <summary>
	/// Wraps a position by one world width on each horizontal axis when it lies more than gMaxDist
	/// from the goody, or from the origin if there is no goody. Example: goody at x 0 and nPos.x
	/// 450 gives a delta over 400, so x becomes 450 - 800 = -350. The y value is never changed.
	/// </summary>
	public static Vector3 RepeatPos(Vector3 nPos)
	{
		gTiling = true;
		if(gTiling)
		{
			if(GoodyScript.gThis != null) gDelta = nPos - GoodyScript.gPos;
			else gDelta = nPos - new Vector3(0, 0, 0);

			if(gDelta.x > gMaxDist ) nPos.x -= gMazWid;
			else if(gDelta.x < -gMaxDist ) nPos.x += gMazWid;

			if(gDelta.z > gMaxDist ) nPos.z -= gMazWid;
			else if(gDelta.z < -gMaxDist ) nPos.z += gMazWid;
		}
		return nPos;
	}

	public static GameObject[] gMUPlayerPrefabs;
	public static GameObject[] gAIPlayerPrefabs;
	public static GameObject[] gGoodyPrefabs;
	public static GameObject[] gBabies;
	public static string gState;

	public static string gMySpecies;
	public static string gLandScape;
	public static string gName;

	#region Utilities
	/// <summary>
	/// The counter starts at 0, so the first call returns 1. ResetAll does not reset it, so IDs
	/// keep rising across games.
	/// </summary>
	public static int GetFakeID()
	{
		gAIIDs ++;
		return gAIIDs;
	}

	// Use this for initialization
	void Start () {

		gTiling = true;
		DontDestroyOnLoad(gameObject);
		ResetAll();
		gThis = this;
		gMaxDist = gMazWid / 2;
		gState = "Splash";
		Application.LoadLevel("Menu");
	}
	
	// Update is called once per frame
	void Update () {
		
		// "Start Game" and "Put Stuff In" are split across frames, so spawning happens only after
		// the landscape scene requested by LoadLevel has loaded.
		switch(gState)
		{
			case "Connecting":
				ResetAll();
				gState = "Choose Room";
				break;
			case "FindRoom":
			break;
			case "Start Game":
				ResetAll();
			    Application.LoadLevel(gLandScape);
				gState = "Put Stuff In";
				gScore = 0;
				gOldScore = 0;
			break;
			case "Put Stuff In":

				BuildGoody();
				BuildTheRest();
				ResetLevel();
				gState = "Play";
			break;
			case "Play":
				break;
			case "Game Over":
				break;
		}
	}

	public static void SetName(string nName)
	{
		gName = nName;
	}

	public static string GetName()
	{
		return gName;
	}

	/// <summary>
	/// Returns true when the position is within half a tile of the wrap edge around the goody. With
	/// 400 and 200 that means a delta beyond 300 on x or z, so a delta of 320 counts. It returns
	/// false whenever there is no goody.
	/// </summary>
	public static bool IsRisky(Vector3 nPos)
	{
		if(gTiling && GoodyScript.gThis != null)
		{
			gDelta = nPos - GoodyScript.gPos;
			if(gDelta.x > gMaxDist - gTileSize/2) return true;
			if(gDelta.x < -gMaxDist + gTileSize/2) return true;
			
			if(gDelta.z > gMaxDist- gTileSize/2) return true;
			if(gDelta.z < -gMaxDist + gTileSize/2) return true;
		}
		return false;
	}


	/// <summary>
	/// Works like RepeatPos, but measures against nClosePos instead of the goody. This gives the
	/// copy of nPos nearest to that point, and it does nothing until a goody exists.
	/// </summary>
	public static Vector3 GetOffsetPos(Vector3 nPos, Vector3 nClosePos)
	{
		gTiling = true;
		if(gTiling && GoodyScript.gThis != null)
		{
			gDelta = nPos - nClosePos;
			if(gDelta.x > gMaxDist ) nPos.x -= gMazWid;
			else if(gDelta.x < -gMaxDist ) nPos.x += gMazWid;
			
			if(gDelta.z > gMaxDist ) nPos.z -= gMazWid;
			else if(gDelta.z < -gMaxDist ) nPos.z += gMazWid;
		}
		return nPos;
	}

	public static bool WriteTextFile(string nData, string nAddress)
	{
		System.IO.File.WriteAllText(nAddress, nData);
		return true;

	}

	public static bool WriteImageFile(Texture2D nTex, string nAddress)
	{
		// The file is written only when encoding yields bytes.
		byte[] fileBytes = nTex.EncodeToPNG();
		if(fileBytes != null)
		{
			System.IO.File.WriteAllBytes(nAddress, fileBytes);
		}
		return true;
	}

	/// <summary>
	/// Reloads every prefab and sound from Resources, then resets the player and baby scripts. Only
	/// one of the MU and AI prefab arrays is filled, as chosen by gMultiPlayer, and the other keeps
	/// null entries.
	/// </summary>
	public static void ResetAll()
	{
		gScore = 0;
		GoodyScript.HardReset();
		gRustle = (AudioClip)Resources.Load("Sounds/rustle");
		gBigRustle = (AudioClip)Resources.Load("Sounds/bigrustle");
		gDrink = (AudioClip)Resources.Load("Sounds/water");

		gGoodyPrefabs = new GameObject[gSpecies.Length];

		gMUPlayerPrefabs = new GameObject[gSpecies.Length];
		gAIPlayerPrefabs = new GameObject[gSpecies.Length];
		gBabies = new GameObject[gSpecies.Length];

		for(int i = 0; i < gSpecies.Length; i++)
		{
			string s = gSpecies[i];
			gBabies[i] = (GameObject)Resources.Load("Prefabs/Babies/"+s);

			if(gMultiPlayer)gMUPlayerPrefabs[i] = (GameObject)Resources.Load("Prefabs/MUBeasts/"+s);
			else gAIPlayerPrefabs[i] = (GameObject)Resources.Load("Prefabs/AIBeasts/"+s);
			gGoodyPrefabs[i] = (GameObject)Resources.Load("Prefabs/Beasts/"+s);

		}

		gBlood = (GameObject)Resources.Load("Prefabs/FX/BloodSpurt");
		gSplash = (GameObject)Resources.Load("Prefabs/FX/Splash");
		gDust = (GameObject)Resources.Load("Prefabs/FX/Dust");
		gSmoke = (GameObject)Resources.Load("Prefabs/FX/Smoke");
		gLove = (GameObject)Resources.Load("Prefabs/FX/Love");
		gEat = (GameObject)Resources.Load("Prefabs/FX/Eat");
		gSwish = (GameObject)Resources.Load("Prefabs/FX/Swish");

		PlayerScript.Reset();

		BabyScript.Reset();
	}

	/// <summary>
	/// Draws the loading label on every GUI pass for as long as this object exists.
	/// </summary>
	void OnGUI()
	{
		Rect aRect = new Rect(32, 32, 512, 512);
		GUI.Label(aRect, "Loading game..");
	}

	public static void ResetLevel()
	{
		GrassScript.Reset();
		DetailScript.Reset();
		TreePoster.Reset();
		MeatScript.Reset();
	}

	public static void BuildGoody()
	{
		// An unknown species name falls back to index 0, because GetSpeciesNum defaults to 0.
		int speciesNum = GetSpeciesNum(GoodyScript.gSpecies);

		GameObject aGoodyPrefab = gGoodyPrefabs[speciesNum];
		GameObject aGoody = (GameObject)Instantiate(aGoodyPrefab, GoodyScript.gPos, Quaternion.identity);
		gGoody = (GoodyScript)aGoody.GetComponent("GoodyScript");
	}

	/// <summary>
	/// In single player, this spawns one AI of each gender for every species, so ten animals in
	/// total.
	/// </summary>
	void BuildTheRest()
	{
		if(!gMultiPlayer)
		{
			foreach(string s in gSpecies)
			{
				NewAI(s, true);
				NewAI(s, false);
			}
		}
	}

	public static void NewAI(string nSpecies, bool nGender)
	{
		Hashtable d = new Hashtable();
		d.Add("species", nSpecies);
		d.Add("gender", nGender);
		// The spawn point is random within the wrap square, at height 300. It is stored under the
		// "p" prefix in the table that NEWAIPlayer receives.
		Vector3 pos = new Vector3(Random.Range(-gMazWid/2, gMazWid/2 ), 300, Random.Range(-gMazWid/2, gMazWid/2));
		d = MUSScript.VecToHash(d, pos, "p");
		AIPlayerScript.NEWAIPlayer(d);
	}

	public static void SpurtBlood(Vector3 nPos)
	{
		Instantiate(gBlood, nPos, Quaternion.identity);
	}

	/// <summary>
	/// A linear scan in which the last matching index wins. If no name matches, it returns 0, the
	/// same as "Bear", so callers cannot tell a miss from a bear.
	/// </summary>
	public static int GetSpeciesNum(string vSpecies)
	{
		int num = 0;
		for(int i = 0; i < gSpecies.Length; i ++)
		{
			if(gSpecies[i] == vSpecies) num = i;
		}
		return num;
	}
	#endregion
	}
