/*
 * Draws the game's front menu with Unity's immediate-mode GUI as a state machine driven by the
 * shared string GameScript.gState. Each OnGUI call first runs the case for the current state,
 * which fills the parallel arrays pChoices, pButtons and pAllowed and reacts to pButChosen. It
 * then draws those arrays as a column of buttons at the bottom right and records any click in
 * pButChosen. So a click is acted on by the state case in the next OnGUI call, and pButChosen is
 * cleared between the two. Score boards go through a web form request that the WaitScores state
 * polls. The static helpers do substring search, input trimming, name checks, resolution and
 * quality changes.
 */
using UnityEngine;
using System.Collections;

public class FrontMenuScript : MonoBehaviour {

	/// <summary>
	/// Labels of the current menu rows; pAllowed is indexed alongside it, so each state case must
	/// give both arrays the same length.
	/// </summary>
	string[] pChoices = new string[0];
	bool[] pAllowed = new bool[0];

	/// <summary>
	/// Shared with MySetResolution, which reloads this skin and swaps its font.
	/// </summary>
	public  static GUISkin gGuiSkin;
	Texture pLogo;
	Texture pPixel;
	Texture pMelvatro;

	string pMenuText = string.Empty;

	Texture pMale;
	Texture pFemale;

	Texture pMenuUp;
	Texture pMenuDown;

	Texture pLite;

	public static bool gAndroid;
	/// <summary>
	/// Combined with gAndroid, this enables the extra Full Game entry and locks rooms without
	/// "Forest" in their name; Start always clears it.
	/// </summary>
	public static bool gLite;

	Texture pSteam;
	Texture pSinglePlay;
	Texture pMultiPlay;
	Texture pHelp;
	Texture pOptions;
	Texture pResolution;
	Texture pQuality;
	Texture pBack;

	Texture p1Star;
	Texture p2Star;
	Texture p3Star;
	Texture p4Star;
	Texture p5Star;
	Texture p6Star;

	/// <summary>
	/// Pending scoreboard request, created by SubmitScores or GetScores and polled in the
	/// WaitScores state.
	/// </summary>
	WWW pDownload;

	Texture[] pButtons;

	/// <summary>
	/// Label of the row clicked in the previous OnGUI call, or empty; it is cleared after the state
	/// switch each call.
	/// </summary>
	string pButChosen;
	string pInputText;

	string pNames;
	string pScores;

	/// <summary>
	/// Shared paging offset: steps of 15 for the hall of fame and steps of 1 (kept in 0 to 14) for
	/// the room list. Splash, SubmitScores and the empty state reset it to 0.
	/// </summary>
	int pRoomIndex;
	// Use this for initialization
	void Start () {
		// Loads every texture and the skin once from Resources, and seeds the player as a rabbit
		// at the origin with the saved name and gender.
		pSteam = (Texture) Resources.Load("Textures/Steam");
		pSinglePlay = (Texture) Resources.Load("Textures/singleplay");
		pMultiPlay = (Texture) Resources.Load("Textures/multiplay");
		pHelp = (Texture) Resources.Load("Textures/help");
		pOptions = (Texture) Resources.Load("Textures/options");
		pResolution = (Texture) Resources.Load("Textures/resolution");
		pQuality = (Texture) Resources.Load("Textures/quality");
		pBack = (Texture) Resources.Load("Textures/back");

		p6Star = (Texture) Resources.Load("Textures/6star");
		p1Star = (Texture) Resources.Load("Textures/1star");
		p2Star = (Texture) Resources.Load("Textures/2star");
		p3Star = (Texture) Resources.Load("Textures/3star");
		p4Star = (Texture) Resources.Load("Textures/4star");
		p5Star = (Texture) Resources.Load("Textures/5star");

		pButtons =  new Texture[0];

		GoodyScript.gSpecies = "Rabbit";

		GoodyScript.gPos = new Vector3(0,0,0);

		pLogo = (Texture) Resources.Load("Textures/Logo");
		pLite = (Texture) Resources.Load("Textures/lite");
		pPixel = (Texture) Resources.Load("Textures/Pixel");
		pMelvatro = (Texture) Resources.Load("Textures/Melvatro");

		gGuiSkin = (GUISkin) Resources.Load("GameSkin");

		pInputText = PlayerPrefs.GetString("LifName");

		// Any saved value other than "M", including the empty string of an unset key, gives false,
		// which the gender button treats as female.
		if(PlayerPrefs.GetString("LifGender") != "M") {
			GoodyScript.gGender = false;
		}else{
			GoodyScript.gGender = true;
		}

		pMale = (Texture) Resources.Load("Textures/Male");
		pFemale = (Texture) Resources.Load("Textures/Female");

		pMenuUp = (Texture) Resources.Load("Textures/menuup");
		pMenuDown = (Texture) Resources.Load("Textures/menuDown");

		gLite = false;
	}
	
	/// <summary>
	/// Joins each key and its value with no separator, in the Hashtable's enumeration order, so
	/// {"a":1,"b":2} gives "a1b2" or "b2a1". Every key must be a string, or the foreach cast
	/// throws.
	/// </summary>
	public static string ShowHash(Hashtable nHash) {
		string lString = string.Empty;
		foreach(string i in nHash.Keys) {
			lString += string.Empty+i+nHash[i];
		}
		return lString;
	}

	void OnGUI() {

		float lW = Screen.width;
		float lH = Screen.height;

		GUI.skin = gGuiSkin;
		GUI.color = new Color(0,0,0,0.5f);
		// Darkens the right 40% of the screen as the menu panel's backdrop.
		GUI.DrawTexture(new Rect(lW - lW*0.4f, 0, lW*0.4f, Screen.height), pPixel);
		GUI.color = new Color(1,1,1,1);


		GUI.DrawTexture(new Rect(0, 0, lW*0.6f, lW*0.3f), pLogo);

		if(gAndroid && gLite) {
			GUI.DrawTexture(new Rect(lW*0.4f, lW*0.15f, lW*0.15f, lW*0.15f), pLite);
		}

		GUI.DrawTexture(new Rect(0, Screen.height - lH*0.2f, lH*0.2f, lH*0.2f), pMelvatro);

		float lRowHeight = lH*0.08f;

		// Rows stack upward from the bottom edge, one row per choice, each 8% of the height, with
		// buttons 7% tall to leave a gap. For lH=600 and 3 choices the row is 48 and the first
		// button starts at 456, so the buttons sit at 456, 504 and 552. The count comes from the
		// previous call's pChoices, because the switch below runs later.
		Rect lButtonRect = new Rect(lW - lW*0.39f, lH - pChoices.Length *lRowHeight, lW*0.38f, lH*0.07f);

		Rect lMenuRect = lButtonRect;

		// These two states draw a text area at lMenuRect, so the menu box ends one row higher to
		// make room for it.
		if(GameScript.gState == "Choose Name" || GameScript.gState ==  "Game Over") {
			lMenuRect.y-= lRowHeight;
		}

		GUI.Box(new Rect(lButtonRect.x, 0, lButtonRect.width, lMenuRect.y), pMenuText);

		// The button shows the current gender icon; clicking it flips the gender and saves it as
		// "M" or "F".
		if(GoodyScript.gGender) {	
			if(GUI.Button(new Rect(lButtonRect.x - 64, Screen.height - 46, 46, 46), pMale, "basic")) {
				GoodyScript.gGender = false;
				PlayerPrefs.SetString("LifGender", "F");
			}
		}else{
			if(GUI.Button(new Rect(lButtonRect.x - 64, Screen.height - 46, 46, 46), pFemale, "basic")) {
				GoodyScript.gGender = true;
				PlayerPrefs.SetString("LifGender", "M");
			}
		}

		// Resets textures to nulls sized to the old choices; each case below normally replaces
		// this array.
		pButtons = new Texture[pChoices.Length];
		pMenuText = string.Empty;

		switch(GameScript.gState) {
			case "Splash":
			pRoomIndex = 0;
			pMenuText += "WELCOME\n\nYou are wild, you are alive.\n\n ";
			pMenuText += "You roam the primal forest.\n\n ";
			pMenuText += "Explore graze and hunt to survive.\n ";
			pMenuText += "Beta_0.38\n ";
			
			// pButtons is shorter than pChoices here, so entries past its end, and null entries,
			// are drawn as text buttons.
			if(gAndroid && gLite) {	
				pChoices = new string[]{"Full Game", "MultiPlayer", "Practice", "Help", "Options", "Scores", "More Games"};
				pButtons = new Texture[]{null, pMultiPlay, pSinglePlay, pHelp, pOptions};
				pAllowed = new bool[]{true, true, true, true, true, true, true};
			}else{
				pChoices = new string[]{"MultiPlayer", "Practice", "Help", "Options", "Scores", "Help us", "More Games"};
				pButtons = new Texture[]{pMultiPlay, pSinglePlay, pHelp, pOptions, null, pSteam};
				pAllowed = new bool[]{true, true, true, true, true, true, true};
			}

			if(pButChosen == "Full Game") {
				GameScript.gState = "Full Game";
			}else if(pButChosen == "Practice") {
				GameScript.gMultiPlayer = false;
				GameScript.gAIIDs = 2;
				GameScript.gID = 1;
				GoodyScript.gSpecies = "Rabbit";
				GameScript.gState = "Choose Land";
			}else if(pButChosen == "MultiPlayer") {
				GameScript.gMultiPlayer = true;
				GoodyScript.gSpecies = "Rabbit";
				GameScript.gState = "Choose Name";

			}else if(pButChosen == "Options") {
				GameScript.gState = "Options";
			}else if(pButChosen == "WARNING!") {
				GameScript.gState = "WARNING";

			}else if(pButChosen == "Help") {
				GameScript.gState = "Help";
			}else if(pButChosen == "Scores") {
				GetScores();
			}else if(pButChosen == "Help us") {
				GameScript.gState = "Help us";
			}else if(pButChosen == "More Games") {
				if(gAndroid) {

					Application.OpenURL("http://market.android.com/search?q=melvatro");
				}else{
					// "wait" has no case of its own, so the default branch shows its message and a
					// Back button.
					GameScript.gState = "wait";
					Application.OpenURL("http://www.games-portal.example/games.php");
				}
			}
				
			break;

			case "Help us":
			pMenuText += "We are trying to grow this\n into a full AAA game.\n\n ";
			pMenuText += "Steam buyers would benefit from\n -stabler game play\n -better graphics\n -one game for all worlds.\n\n";
			pMenuText += "This would also mean more animals\n and places for all, here on melvatro,\n as well as improved gameplay\n and looks.\n\n ";
			pMenuText += "You can help us do this by\n upvoting us on steam.\n ";

			pChoices = new string[]{"Yes", "Back"};
			pButtons = new Texture[]{null, pBack};
			pAllowed = new bool[]{true, true};

			if(pButChosen == "Yes") {
				GameScript.gState = "Splash";
				
				Application.OpenURL("http://steamcommunity.com/sharedfiles/filedetails/?id=229548585");
				
			}else if(pButChosen == "Back") {
				GameScript.gState = "Splash";
			}

			break;
			

			case "Options":
			pChoices = new string[]{"Resolution", "Quality", "Back"};
			pButtons = new Texture[]{pResolution, pQuality, pBack};
			pAllowed = new bool[]{true, true, true};

			pMenuText += "Use These settings to balance\n looks and speed\n";

			if(pButChosen == "Resolution") {
				GameScript.gState = "Resolution";
			}else if(pButChosen == "Quality") {
				GameScript.gState = "Quality";
			}else if(pButChosen == "Back") {
				GameScript.gState = "Splash";
			}

			break;

			case "Full Game":
			pMenuText += "Full game for more totems/animals.\n ";
			pMenuText += "And our love ;)\n\n ";

			pChoices = new string[]{"Buy", "Back"};
			pButtons = new Texture[]{null, pBack};

			if(pButChosen == "Buy") {
				Application.OpenURL("http://market.android.com/search?q=melvatro");
				
				
			}else if(pButChosen == "Back") {
				GameScript.gState = "Splash";
			}

			break;

			case "Quality":

			pMenuText += "Balance looks and speed";
			pMenuText += "****** = Looks Great\n\n";
			pMenuText += "* = Runs Fast \n";

			pChoices = new string[]{"* * * * * *", "* * * * *", "* * * *", "* * *", "* *", "*", "Back"};
			pButtons = new Texture[]{p6Star, p5Star, p4Star, p3Star, p2Star, p1Star, pBack};
			pAllowed = new bool[]{true, true, true, true, true, true, true};
			
			// The labels must match the pChoices strings exactly, spaces included; "*" is the
			// lowest setting and six stars the highest.
			switch(pButChosen) {
			case "*":
				MySetQuality(1);
				break;
			case "* *":
				MySetQuality(2);
				break;
			case "* * *":
				MySetQuality(3);
				break;
			case "* * * *":
				MySetQuality(4);
				break;
			case "* * * * *":
				MySetQuality(5);
				break;
			case "* * * * * *":
				MySetQuality(6);
				break;
			case "Back":
				GameScript.gState = "Options";
				break;
			}
			
			break;
                case "Game Over":
			pMenuText += "Game Over\n\nBad luck,  you "+GoodyScript.gDiedOf+".\n\n";
			pMenuText += "Would you like to submit your score of "+GoodyScript.gScore.pFloat.ToString()+" points to melvatro's hall of fame?\n\n";
			pChoices = new string[]{"Submit", "Re-Play", "Main Menu"};

			if(GameScript.gMultiPlayer) {
				pButtons = new Texture[]{null, pMultiPlay, pBack};
			} else {
				pButtons = new Texture[]{null, pSinglePlay, pBack};
			}

			pAllowed = new bool[]{true, true, true};
                    
			GUI.SetNextControlName ("MyTextField");
			// Keeps at most 15 characters and drops newlines, so the area stays one line.
			pInputText = LimitTheString(GUI.TextArea(lMenuRect, pInputText), 15);
			GUI.FocusControl ("MyTextField");
			
			// The name must pass both IsRude and LongEnough before the score is sent; holding
			// Return works like clicking Submit.
			if(pButChosen == "Submit" || Input.GetKey(KeyCode.Return)) {
			if(!IsRude(pInputText)) {
			if(LongEnough(pInputText)) {
			SubmitScores();
			}}}
		if(pButChosen == "Re-Play") {
			// Multiplayer replay saves the name and reconnects like Log in; single player goes
			// straight back to choosing land.
			if(GameScript.gMultiPlayer) {
			if(!IsRude(pInputText)) {
			if(LongEnough(pInputText)) {
			PlayerPrefs.SetString("LifName", pInputText);
			GameScript.SetName(pInputText);
			pChoices = new string[0];
			MUSScript.ConnectServer();
			}}}else{
			GameScript.gState = "Choose Land";
			}
		}	else if(pButChosen == "Main Menu" || Input.GetKey(KeyCode.Escape)) {
			GameScript.gState = "Splash";
		}
			break;
				
			case "Resolution":

			pMenuText += "Important:\n";
			pMenuText += "Not for Internet Explorer users.";

			pChoices = new string[]{"320x240", "640x480", "800x600", "1024x768", "1400x900", "Back"};
			pButtons = new Texture[]{null, null, null, null, null, pBack};
			pAllowed = new bool[]{true, true, true, true, true, true};

			// Every resolution label contains "x", and Back does not, so this test picks the
			// resolution rows.
			if(ContainsString(pButChosen, "x")) {
				MySetResolution(pButChosen);
				GameScript.gState = "Options";
			}else{
				if( pButChosen == "Back") {
					GameScript.gState = "Options";
				}
			}

			break;

			

			case "Start Game":

			pMenuText += "Loading...";

			pChoices = new string[]{"Back"};
			pButtons = new Texture[]{pBack};
			pAllowed = new bool[]{true};

			if( pButChosen == "Back") {
				GameScript.gState = "Splash";
			}

			break;
			
			case "Put Stuff In":
			
			pMenuText += "Building...";
			
			pChoices = new string[]{"Back"};
			pButtons = new Texture[]{pBack};
			pAllowed = new bool[]{true};
			
			if( pButChosen == "Back") {
				GameScript.gState = "Splash";
			}
			
			break;

			case "WaitScores":

			Rect lTableRect = new Rect(lW - lW*0.4f, 52, lW * 0.2f, 266);
			
			GUI.color = new Color(0,0,0,0.5f);
			GUI.DrawTexture(new Rect(lTableRect.x, lTableRect.y - 10, lTableRect.width*2+20, lTableRect.height+20), pPixel);
			GUI.color = new Color(1,1,1,1);
			
			pMenuText += "Loading...\n";
			
			
			// Polled each OnGUI until the request finishes. The reply is names, then ';', then
			// scores; with no ';' the scores column is empty.
			if(pDownload.isDone) {
				string[] lParts = pDownload.text.Split(';');
				pNames = lParts[0];
				pScores = lParts.Length > 1 ? lParts[1] : string.Empty;
				GameScript.gState = "HOF";
			}

			pChoices = new string[]{"Back"};
			pButtons = new Texture[]{pBack};
			pAllowed = new bool[]{true};
			
			if( pButChosen == "Back") {
				GameScript.gState = "Splash";
			}
			
			break;
			
			case "HOF":
			lTableRect = new Rect(lW - lW*0.4f, 52, lW * 0.2f, 266);
			GUI.Label(new Rect(lTableRect.x, lTableRect.y - 42, lTableRect.width*2, 32), "High Scores");

			pMenuText += "Lif rankings in melvatro's hall of fame.\n\n";

			// Pages back 15 entries, clamped at 0, and fetches again, which returns through
			// WaitScores.
			if(GUI.Button(new Rect(lTableRect.x - 34 - 30, lTableRect.y, 32, 32), pMenuUp, "basic")) {
				pRoomIndex -= 15;
				if(pRoomIndex < 0) {
					pRoomIndex = 0;
				}
				GetScores();
			}
			
			// Paging forward is offered only while the current page has names, so an empty page
			// stops further paging.
			if(pNames != string.Empty) {
				if(GUI.Button(new Rect(lTableRect.x - 34 - 30, lTableRect.y + 34, 32, 32), pMenuDown, "basic")) {
					pRoomIndex += 15;
					GetScores();
				}
			}

			GUI.color = new Color(0,0,0,0.5f);
			GUI.DrawTexture(new Rect(lTableRect.x, lTableRect.y - 10, lW*0.4f, lTableRect.height + 20), pPixel);
			GUI.color = new Color(1,1,0,1);
			
			// Names are drawn in yellow in the left half of the table and scores in white in the
			// right half.
			GUI.Label(lTableRect, pNames);
			lTableRect.x += lW *0.2f;
			GUI.color = new Color(1,1,1,1);
			GUI.Label(lTableRect, pScores);

			pChoices = new string[]{"Back"};
			pButtons = new Texture[]{pBack};
			pAllowed = new bool[]{true};

			if(pButChosen == "Back") {
				GameScript.gState = "Splash";
			}

			break;
                case "Choose Land":
			pMenuText += "Where will we go?\n";
			// Only the first two landscapes are offered; the chosen label becomes gLandScape.
			pChoices = new string[]{GameScript.gLandScapes[0], GameScript.gLandScapes[1], "Back"};
			pAllowed = new bool[]{true, true, true};
			pButtons = new Texture[]{null, null, pBack};

			if(pButChosen != string.Empty) {
				if(pButChosen == "Back") {
					GameScript.gState = "Splash";
				}else{
					pMenuText = "loading...\n";
					
					GameScript.gLandScape= pButChosen;
					GameScript.gState = "Start Game";
				}
			}

			break;
			
                        case "Choose Name":
			pMenuText += "Give youself a nickname\n\n";
			
			// Zeroes any typed character that is not an ASCII letter or digit before the text area
			// handles the event, so names keep only those characters.
			char lChar = Event.current.character;
			if(!(lChar >= 'a' && lChar <= 'z' || lChar >= 'A' && lChar <= 'Z' || lChar >= '0' && lChar <= '9')) {
				Event.current.character = (char)0;
			}
			
			GUI.SetNextControlName ("MyTextField");
			pInputText = LimitTheString(GUI.TextArea(lMenuRect, pInputText), 15);
			GUI.FocusControl ("MyTextField");
			
			pChoices = new string[]{"Log in", "Back"};
			pButtons = new Texture[]{null, pBack};
			pAllowed = new bool[]{true, true};
			
			
			
			if(pButChosen == "Log in" ||Input.GetKey(KeyCode.Return)) {
			if(!IsRude(pInputText)) {
			if(LongEnough(pInputText)) {
				PlayerPrefs.SetString("LifName", pInputText);
				GameScript.SetName(pInputText);
				pChoices = new string[0];
				MUSScript.ConnectServer();
			}}}
			
			if(pButChosen == "Back") {
				GameScript.gState = "Splash";
			}
			break;
			

			
		
		case "Choose Room":
			pMenuText += "Choose a room.\n";
			if(GUI.Button(new Rect(lButtonRect.x - 34 - 30, lButtonRect.y, 32, 32), pMenuUp, "basic")) {
				if(pRoomIndex >0) {
					pRoomIndex--;
				}
			}
			
			if(GUI.Button(new Rect(lButtonRect.x - 34 - 30, lButtonRect.y + 34, 32, 32), pMenuDown, "basic")) {
				if(pRoomIndex <14) {
					pRoomIndex ++;
				}
			}

			// Fetches up to ten room labels starting at pRoomIndex; the clicked row's position
			// plus pRoomIndex is the index passed to JoinRoom.
			string[] lResult = MUSScript.ShowRooms(pRoomIndex, 10);
			
			int lJ = lResult.Length + 1;

			pChoices = new string[lJ];
			// Back gets the back texture only when exactly ten rooms are returned, because it then
			// sits at index 10; otherwise it is drawn as text.
			pButtons = new Texture[]{null, null, null, null, null, null, null, null, null, null, pBack};
			pAllowed = new bool[lJ];

			for(int i = 0; i < lResult.Length; i++) {
				pChoices[i] = lResult[i];

				// Rooms whose label contains "FULL", and on Android lite any room without
				// "Forest", are drawn as locked labels that cannot be clicked.
				if(ContainsString(lResult[i], "FULL")) {
					pAllowed[i] = false;
				}else{
					if(gAndroid && gLite && !ContainsString(lResult[i], "Forest")) {
						pAllowed[i] = false;
					} else {
						pAllowed[i] = true;
					}
				}
			}
			pChoices[lResult.Length] = "Back";
			
			pAllowed[lResult.Length] = true;

			if(pButChosen == "Back") {
				GameScript.gState = "Choose Name";
			} else if(pButChosen != "Null") {
				for(int i = 0; i < lResult.Length; i++) {
					if(pButChosen == lResult[i]) {
					MUSScript.JoinRoom(i + pRoomIndex); 
					}
				}
			}
			break;		
			case "Help":
			if(gAndroid) {
				pMenuText += "On screen Dial to move/steer.\n";
				pMenuText += "Extreme top of Dial to run.\n\n ";

				pMenuText += "Scratch button to bite.\n\n ";
				pMenuText += "Paw button to love.\n\n ";
				pMenuText += "Scratch or paw button to eat/drink.\n\n ";

				pMenuText += "Chat with chat button.\n ";
			}else{
				pMenuText += "Arrow keys/WASD to move.\n";
				pMenuText += "Tap Fwds to start running.\n\n ";
				
				pMenuText += "Toggle love/hate with [L] or scratch/paw button.\n\n ";
				
				pMenuText += "Chat with chat button.\n ";
				pMenuText += "[CTRL] to bite/nozzle/eat/drink.\n\n ";
				pMenuText += "Practice secret:: press [T][Y] or [U] ;)\n\n ";
			}
			pChoices = new string[]{"Back"};
			pButtons = new Texture[]{pBack};
			pAllowed = new bool[]{true};
			
			if(pButChosen == "Back") {
				GameScript.gState = "Splash";
			}
			break;	

			// With no case data set, pChoices and pAllowed keep their previous contents and their
			// rows are drawn as text buttons.
			case "":
			pRoomIndex = 0;
			pMenuText += "Something went wrong";
			break;

			default:
			pMenuText += "This might be a bug ;)";
			
			pChoices = new string[]{"Back"};
			pButtons = new Texture[]{pBack};
			pAllowed = new bool[]{true};
			if(pButChosen == "Back") {
				GameScript.gState = "Splash";
			}
			break;
		

		}

		pButChosen = string.Empty;

		for(int i = 0; i < pChoices.Length; i++) {
			
			// Disabled rows are drawn as plain labels in the "locked" style. Enabled rows use
			// their texture when one exists at that index, or their text otherwise.
			if(pAllowed[i]) {
				bool lUsedTex = false;
				if(pButtons.Length > i) {
					if(pButtons[i] != null) {
						if(GUI.Button(lButtonRect, pButtons[i])) {
							pButChosen = pChoices[i];
						}
						lUsedTex = true;
					}
				}
			
				if(!lUsedTex)
				{
					if(GUI.Button(lButtonRect, pChoices[i])) {
						pButChosen = pChoices[i];
					}
				}
			}else{
				GUI.Label(lButtonRect, pChoices[i], "locked");
			}
			lButtonRect.y += lRowHeight;
		}
	}


	/// <summary>
	/// Scans nString once, counting how many characters of nKey have matched so far. On a mismatch
	/// the count restarts, and the current character is tested again as a possible first character.
	/// For "aab" and "ab", the second 'a' restarts the match at 1, then 'b' completes it and gives
	/// true. A one-character key returns true on its first occurrence; an empty nString gives
	/// false.
	/// </summary>
	public static bool ContainsString(string nString, string nKey) {

		int index = 0;
		for(int i = 0; i<nString.Length; i++) {
			if(nKey[index] == nString[i]) {
				if(index == nKey.Length - 1) {
					return true;
				}else{
					index ++;
				}
			} else {
				index = 0;
				if(nKey[index] == nString[i]) {
					index = 1;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Copies the first nNum characters and skips newlines without replacing them, so "ab\ncd" with
	/// nNum=3 gives "ab".
	/// </summary>
	public static string LimitTheString(string nString, int nNum) {
		string lNewString = string.Empty;

		for(int i = 0; i < nNum; i++) {
			if(nString.Length >i) {
				if(nString[i] != '\n'){
					lNewString += nString[i];
				}
			}
		}
		return lNewString;
	}

	/// <summary>
	/// Counts the characters of nString that occur in lKey, a set of printable ASCII symbols,
	/// digits and letters plus code points 127 through 254. Characters outside the set, such as
	/// spaces, are not counted. At least two counted characters are required, so "a" fails and "ab"
	/// passes.
	/// </summary>
	public static bool LongEnough(string nString) {

		string lKey = "!#$%&'()*+,-./0123456789:;<=>?@ABCDEFGHIJKLMNOPQRSTUVWXYZ[]^`abcdefghijklmnopqrstuvwxyz{|}~";

		for(int i = 127; i <= 254; i++) {
			lKey += char.ConvertFromUtf32(i);
		}


		int lScore = 0;
		for(int i = 0; i <nString.Length; i++) {

			if(ContainsString(lKey, string.Empty+nString[i])) {
				lScore ++;
			}
		}
		if(lScore > 1) {
			return true;
		}
		return false;
	}

	/// <summary>
	/// Lower-cases the name and returns true if any listed word appears anywhere inside it, even
	/// within a longer word.
	/// </summary>
	public static bool IsRude(string nString) {
		string lString = nString.ToLower();
		string[] lRudeArray = {"arse", "fuck", "wank", "tit", "cunt", "sex", "butt", "dick", "fuk",
		"lick", "suck", "ass", "fanny", "bastard", "prick", "whore", "nigger", "rape", "cock", "pussy",
		"dildo", "shit", "kunt", "sukka", "masterbate", "boobs", "bloody", "pedo", "paedo", "phile"};

		foreach(string i in lRudeArray) {
			if(ContainsString(lString, i)) {
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Sends the name and the score, truncated to an int and replaced by 0 when CheckNum fails. It
	/// then switches to WaitScores so the reply is shown as the hall of fame.
	/// </summary>
	void SubmitScores () {
		pRoomIndex = 0;
		WWWForm lForm = new WWWForm();
		lForm.AddField("game", "lif");
		lForm.AddField("nickname", pInputText);
		lForm.AddField("app", "appsave");
		lForm.AddField("display_max", 15);
		// Reads the score before ResetAll runs at the end of this method.
		int lOut = (int)GoodyScript.gScore.pFloat;
		if(!GoodyScript.gScore.CheckNum()) {
			lOut = 0;
		}
		lForm.AddField("score", lOut);
		
		pDownload = new WWW("http://www.games-portal.example/scoreboard.php", lForm);
		
		GameScript.gState = "WaitScores";
		GameScript.ResetAll();
	}

	void GetScores() {
		
		WWWForm lForm = new WWWForm();
		lForm.AddField("game", "lif");
		lForm.AddField("app", "appget");
		// Asks for 15 entries starting at pRoomIndex, matching the 15-entry paging steps in HOF.
		lForm.AddField("pos", pRoomIndex);
		lForm.AddField("display_max", 15);
		
		pDownload = new WWW("http://www.games-portal.example/scoreboard.php", lForm);
		GameScript.gState = "WaitScores";
		GameScript.ResetAll();
	}
		
	void OnApplicationPause (bool nPaused) {
		// Only a pause resets the game to the splash menu; resuming does nothing.
		if (!nPaused) {
			return;
		}
		GameScript.ResetAll();
		GameScript.gState = "Splash";
	}
	
	/// <summary>
	/// Expects "WxH" digits, as in the resolution labels, and always switches to full screen.
	/// Widths under 600 (only 320 here) get the small font; 640 and above get the large one.
	/// </summary>
	public static void MySetResolution(string nString) {
		
		gGuiSkin = (GUISkin) Resources.Load("GameSkin");
		
		string[] lWH = nString.Split('x');

		int lW = int.Parse(lWH[0]);
		int lH = int.Parse(lWH[1]);
		
		Screen.SetResolution(lW, lH, true);
		
		if(lW < 600) {
			gGuiSkin.font = (Font) Resources.Load("MyriadSmall");
		}else{
			gGuiSkin.font = (Font) Resources.Load("MyriadLarge");
		}
	}
	
	/// <summary>
	/// Always sets the top quality level and scales distances by nNum from 1 to 6. For nNum=3 the
	/// poster distance is 150, the maximum distance 250 and the visible detail range 80. Only
	/// nNum=1 limits shaders to LOD 100.
	/// </summary>
	public static void MySetQuality(int nNum) {
		
		QualitySettings.currentLevel = QualityLevel.Fantastic;
		
		TreePoster.gPosterDist = 50*nNum;
		TreePoster.gMaxDist = 100 + 50*nNum;
		DetailScript.gVisibleRange = 20 + 20*nNum;
		
		if(nNum < 2) {
			Shader.globalMaximumLOD = 100;
		} else {
			Shader.globalMaximumLOD = 400;
		}
		
		GameScript.gState = "Options";
	}
}
