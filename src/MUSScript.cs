/*
 * Holds the single network connection for the game through a Photon LiteLobbyPeer, whose callbacks
 * run on Unity's main thread because Update pumps the peer. ConnectServer builds the room list and
 * the peer, and the Connect status then joins the lobby room. JoinRoom moves from the lobby into a
 * game room, and the JOINROOM response stores this client's actor number in GameScript.gID. The
 * static Submit methods raise gameplay events as Hashtables. OnEvent routes incoming events by
 * code to the matching player, baby, meat or grass objects. Progress is tracked in the string
 * STATE_CURRENT, which is shared by all the static members.
 */
using System;
using System.Collections;


using System.Net.Sockets;

using ExitGames.Client.Photon.LitePeer.Examples;

using ExitGames.Client.Photon;

using UnityEngine;

using Hashtable = System.Collections.Hashtable;


public class MUSScript : MonoBehaviour, IPhotonPeerListener{
	
	public const string pServer ="203.0.113.10:5055";
	public const string LobbyForGame = "MOO_lobby";
	private const int pMaxPlayers = 20;
	private const int pMaxRooms = 48;
	
	/// <summary>
	/// MUPlayerScript divides 1 by this to get the time one position update is expected to last.
	/// </summary>
	public static float gMUSSteps = 3;
	
	/////////EVENTS	
	private const byte RLUPDATE = 251;
	private const byte RLSTART = 252;
	private const byte PLAYPROPSCHANGED = 253;
	private const byte LEAVEROOM = 254;
	private const byte JOINROOM = 255;
	/// <summary>
	/// Gameplay event codes. An incoming code has an effect only if OnEvent has a case for it.
	/// </summary>
	private const byte POO = 11;
	private const byte EGG = 12;
	private const byte FOOD = 13;
	private const byte NEST = 14;	
	private const byte TWIG = 15;	
	private const byte OUCH = 16;
	private const byte TALK = 17;
	private const byte DEAD = 18;
	private const byte WHERE = 19;
	private const byte EAT = 20;
	private const byte ATTACK = 21;
	private const byte GRASS = 22;
	private const byte MEAT = 23;
	private const byte LOVE = 24;
	private const byte HACK = 25;
	private const byte BABY = 26;
	private const byte BABYLOVE = 27;
	private const byte ADOPT = 28;
	    private const byte REARBABY = 29;
	    private const byte MOVEBABY = 30;
	
	/// <summary>
	/// These are parameter keys rather than event codes. ACTORNR carries the sender's actor number
	/// and DATA carries the event Hashtable. Keys and codes are looked up separately, so sharing
	/// 254 with LEAVEROOM does not clash.
	/// </summary>
	private const byte ACTORNR = 254;
	private const byte DATA = 245;
	
	/// <summary>
	/// Holds the server time from the previous CheckCheat call. It stays 0 until the first sample
	/// is taken.
	/// </summary>
	public static long gHackTime;
	public static float gHackTicker;
	
	
	static string STATE_CURRENT;
	
	static LiteLobbyPeer Peer;
	public static long gOldServerTime;
	
	public string asid;
	
	/// <summary>
	/// Parallel arrays: the entry at index i of pRoomCounts is the player count of the room named
	/// at index i of pRoomIDs.
	/// </summary>
	static string[] pRoomIDs;
	static int[] pRoomCounts;
	
	static int pRoomNum;
    static bool isInGame;

	static float lastSend;
    /// <summary>
    /// reliable is not assigned in this class, so it stays false and every Submit call except
    /// SubmitDead sends unreliably.
    /// </summary>
    static bool reliable;
    static bool sendInstantly;	
	public enum ServerStates : byte
	{
        Offline=0,
		OutsideOfRooms=1,
		JoiningLobbyRoom=2,
		InLobbyRoom=3,
		JoiningChatRoom=4,
		InChatRoom=5,
	}

public static MUSScript gMUS;

	GUISkin pSkin;

	void Start (){
		// Start must run before SetupMUS, which uses gMUS. DontDestroyOnLoad keeps the connection
		// alive across scene loads, such as the menu load in leaveroom.
		gMUS = this;
		Application.runInBackground = false;
		DontDestroyOnLoad(this);
	}
	
	
	void Update(){
		
		switch (STATE_CURRENT) {
			case "joined" : 
				// A game-room join is marked "joined" in the operation callback and moves on to
				// "recieving" one frame later.
				STATE_CURRENT = "recieving";
				break;
			case "can't connect" :
				isInGame = false;
				break;
		}
		
		
		float timer = Time.time;

        if (Peer == null)
        {
            return;
        }

        // Accumulates frame time so that CheckCheat samples the server clock about once per local
        // second.
        gHackTicker +=  Time.deltaTime;
		if (gHackTicker >= 1 ){
			gHackTicker=0;
			CheckCheat();
		}
		
        // Traffic is sent at most every 0.1 s. The inner loop keeps dispatching until the incoming
        // queue is empty, and each dispatch calls OnEvent, OnOperationResponse or OnStatusChanged
        // on this thread.
        if (sendInstantly || (timer-lastSend) > 0.1f) {
            sendInstantly = false;
            lastSend = timer;
            Peer.SendOutgoingCommands();
            while (Peer.DispatchIncomingCommands()){}  	
		}
	}
//////////////////////////////////////
public static void SubmitEat(string nWhat){
	
	Hashtable vData = new Hashtable();
	vData.Add("what",nWhat);
	Peer.OpRaiseEvent(EAT,vData, reliable);
}

/// <summary>
/// The radius travels as an en-US string and is read back with StringToFloat by the ATTACK handler
/// on the receiving side.
/// </summary>
public static void SubmitAttack(int nID,int nHurt,string nHitBy,float nRadius){
	
	Hashtable vData = new Hashtable();
	vData.Add("recipient",nID);
	vData.Add("hurt",nHurt);
	vData.Add("hitby",nHitBy);
	vData.Add("radius" , FloatToString(nRadius));
	Peer.OpRaiseEvent(ATTACK,vData,reliable);
}

public static void SubmitBaby(Hashtable nData){
	Peer.OpRaiseEvent(BABY,nData, reliable);
}

public static void SubmitBabyLove(int nID,string nLoveType){
	Hashtable vData = new Hashtable();
	vData.Add("recipient",nID);
	vData.Add("lovetype",nLoveType);
	Peer.OpRaiseEvent(BABYLOVE,vData, reliable);
}

public static void SubmitAdopt(Hashtable nData){
	Peer.OpRaiseEvent(ADOPT,nData, reliable);
}

public static void SubmitRearBaby(Hashtable nData){
    Peer.OpRaiseEvent(REARBABY, nData, reliable);
}

public static void SubmitMoveBaby(Hashtable nData){
    Peer.OpRaiseEvent(MOVEBABY, nData, reliable);
}

public static void SubmitLove(int nID,string nLoveType){
	Hashtable vData = new Hashtable();
	vData.Add("recipient",nID);
	vData.Add("lovetype",nLoveType);
	Peer.OpRaiseEvent(LOVE,vData, reliable);
}

public static void SubmitHack(int nID){
	// The event is sent only when running in the Windows editor, so on every other platform this
	// does nothing.
	if(Application.platform == RuntimePlatform.WindowsEditor){
		Hashtable vData = new Hashtable();
		vData.Add("recipient",nID);
		Peer.OpRaiseEvent(HACK,vData, reliable);
	}
}

public static void SubmitTalk(string nmessage){
	
	Hashtable vData = new Hashtable();
	vData.Add("talk",nmessage);
	Peer.OpRaiseEvent(TALK,vData, reliable);
}

public static void SubmitDead(int nID,string nString){
	Hashtable dead = new Hashtable();
	dead.Add("killer",nID);
	dead.Add("cause",nString);
	// Always sent reliably, whatever the value of reliable.
	Peer.OpRaiseEvent(DEAD,dead, true);
}

public static void SubmitWhere(Hashtable nData){
	Peer.OpRaiseEvent(WHERE,nData,reliable);
}

public static void SubmitFood(Hashtable nData){
	Peer.OpRaiseEvent(FOOD,nData, reliable);
}
	
public static void SubmitGrass(int nGrass){
	
	Hashtable vData = new Hashtable();
	vData.Add("grass",nGrass);
	Peer.OpRaiseEvent(GRASS,vData,reliable);
}

public static void SubmitMeat(Hashtable nData){
	Peer.OpRaiseEvent(MEAT,nData, reliable);
}

/// <summary>
/// Called when a new player appears, so that the newcomer receives this client's meat objects.
/// </summary>
public static void SubmitAboutMe(){
	MeatScript.SubmitAllMeats();
}

	public static void leaveroom(){
		Application.LoadLevel("menu");
		Peer.OpLeave();
		STATE_CURRENT = "leaving";
		
	}
	
/// <summary>
/// fillRooms runs before the peer is created so that room list events always find the arrays in
/// place.
/// </summary>
public static void SetupMUS(){
	gMUS.fillRooms(pMaxRooms);	
	Peer = new LiteLobbyPeer(gMUS);
	STATE_CURRENT = "noname";
    isInGame = false;
}

public void DebugReturn(DebugLevel level, string message) {
    }

public virtual void OnEvent(EventData photonEvent){
		int actorNum = 0;
		PlayerScript player = null;
		int recipient = 0;
		Hashtable eventData = new Hashtable();
		
		// If the event has no ACTORNR, actorNum stays 0 and player stays null, so the event falls
		// through to the second switch.
		if (photonEvent.Parameters.ContainsKey(ACTORNR)){
			actorNum = (int)photonEvent[ACTORNR];
			player = PlayerScript.Find(actorNum);
		}
		
		if (photonEvent.Parameters.ContainsKey(DATA)){
			// The sender's actor number is added as "playerid" so that handlers such as
			// NewMUPlayer can take the ID straight from the data. Hashtable.Add throws if the
			// sender already included that key.
			eventData = (Hashtable)photonEvent[DATA];	
			eventData.Add("playerid",actorNum);	
		}
		
		if (eventData.ContainsKey("recipient")) {recipient = (int)eventData["recipient"];}
		
		byte eventCode = photonEvent.Code;
		
		if(player != null){
			string vName = player.pName;
				
				switch(eventCode){
					
					
					case TALK:
						player.Talk();
						GoodyScript.Feedback(string.Empty + eventData["talk"]);
						break;
					
					case WHERE:
						player.NewStuff(eventData);
							// After the update, a player whose name fails
							// FrontMenuScript.LongEnough is sent a HACK event.
							if(!FrontMenuScript.LongEnough(player.pName)){SubmitHack(player.pID);}
						break;
						
					case MEAT:
						player.Eat("meat");
						// Meat is matched by "meatid": a known piece is updated, and an unknown
						// one is created.
						MeatScript vMeat = MeatScript.FindMeats( (int)eventData["meatid"]);
						if (vMeat != null)	{
							vMeat.NewStuff(eventData);
						} else {
							MeatScript.NewMeat(eventData);
						}
						break;
											
					case GRASS:
						player.Eat("grass");
						GrassScript.MUSGrass((int)eventData["grass"]);
						break;	
						
					case EAT:
						player.Eat((string)eventData["what"]);
						break;		
						
					case ATTACK:
						
						int vHurt = (int)eventData["hurt"];
						bool vCheck = true;
						
						// Without a "radius" key vCheck stays true. With one, ValidateBite checks
						// the hurt against the radius, and a failure sends HACK and skips all
						// damage.
						if (eventData.ContainsKey ("radius")){
							float vRadius = StringToFloat(string.Empty + eventData["radius"]);					
							vCheck = player.ValidateBite(vHurt,vRadius);
						}
						
						if(!vCheck){
							SubmitHack(actorNum);
							break;
						}				
																										
						player.Attack();
						
						string vHitBy = (string)eventData["hitby"];		
						// Only the local player takes the actual hurt amount. Remote targets get
						// Hurt with 0, which records the attacker as killer.
						if (recipient == GameScript.gID){
							GoodyScript.Hurt(vHurt,actorNum);
							GoodyScript.Feedback(vName + " " + vHitBy + " you");	
						} else {
							PlayerScript vTarget = PlayerScript.Find(recipient);
							if (vTarget != null){
								vTarget.Hurt(actorNum,0);
								GoodyScript.Feedback(vName + " " + vHitBy + " " + vTarget.pName);
							}					
						}
						break;
						
					case BABY:
						BabyScript vBaby = BabyScript.Find((int)eventData["baby"]);
						if(vBaby != null){
							vBaby.NewStuff(eventData);
						} else {
							BabyScript.NewBaby(eventData);
						}
						break;
						
					case BABYLOVE:
						player.Love();
						BabyScript vLovedBaby = BabyScript.Find(recipient);
						if (vLovedBaby != null){
							vLovedBaby.BeLoved(actorNum);
						}
						break;
				
					case ADOPT:
						BabyScript vAdoptee = BabyScript.Find(recipient);
						if(vAdoptee !=null){
							// The baby's pID becomes the adopter's actor number. The feedback is
							// built before the rename, so it shows the baby's old name.
							vAdoptee.pID = actorNum;
							GoodyScript.Feedback(vAdoptee.pName + " will be looked after by " + vName);
							vAdoptee.pName = player.pName;
						}
						break;
				
                    case REARBABY:
						BabyScript vRearBaby = BabyScript.Find(recipient);
						if(vRearBaby !=null){
							vRearBaby.MURear();
						}
						break;
								
                    case MOVEBABY:
                        BabyScript vMoveBaby = BabyScript.Find(recipient);
                        if(vMoveBaby != null){
                        	Vector3 vMovePos = StringToVector3(string.Empty + eventData["px"],string.Empty + eventData["py"],string.Empty + eventData["pz"]);
							vMoveBaby.ForceMoveTo(vMovePos);
                        }
                        break;
				
                   		case LOVE:
                        player.Love();
						if (recipient == GameScript.gID){
							GoodyScript.BeLoved(actorNum);
							GoodyScript.Feedback(vName + " nozzled you");	
						} else {
							PlayerScript vLoved = PlayerScript.Find(recipient);
							if (vLoved != null){
								vLoved.BeLoved(actorNum);
							}					
						}
						break;
						
					case OUCH:
						player.Hurt(actorNum,0);
						break;
					case DEAD:			
						if(player != null){player.Die();}	
						break;
					case LEAVEROOM:			
						if(player != null){player.Die();}	
						break;
					case HACK:										
						// Only the client whose gID equals the recipient reacts, by killing its
						// own player.
						if(recipient == GameScript.gID){
							GoodyScript.Die("are hacking");
						}
						break;
				}
		} else {
				
			switch (eventCode){
				// A WHERE event from an unknown actor spawns that player, but only while gState is
				// "Play". This client then sends its meat state to the newcomer.
				case WHERE :		
					PlayerScript vPlayer = PlayerScript.Find(actorNum);
					if (vPlayer == null && GameScript.gState == "Play") {
						MUPlayerScript.NewMUPlayer(eventData);
						GoodyScript.Feedback( (string)eventData["name"] + " is here");
						SubmitAboutMe();
					}
					break;
				case RLUPDATE :
					gMUS.RoomsToLists(eventData);
					break;
				case RLSTART :
					gMUS.RoomsToLists(eventData);
					break;
			}
		}	
		

	}

public virtual void OnOperationResponse(OperationResponse operationResponse)	{
		switch (operationResponse.OperationCode)
		{
			case JOINROOM:
				// The join response carries this client's actor number. A join that began in the
				// "joininglobby" state opens the room menu, and any other join is treated as
				// entering a game room.
				GameScript.gID = (int)operationResponse[ACTORNR];
				if (STATE_CURRENT == "joininglobby") {
					GameScript.gState = "Choose Room";
					
				}else{
					GameScript.gState = "Start Game";
					isInGame = true;
					STATE_CURRENT = "joined";
				}
				break;

			case LEAVEROOM:
					// After the leave response the peer disconnects, and OnStatusChanged later
					// reports the Disconnect.
					Peer.Disconnect();
					STATE_CURRENT = "disconnecting";
				break;
				
		}
		// Every operation response refreshes the cached server time.
		GetServerTime();
}	


	public static void HashtableToConsole(Hashtable eventData){
		if(eventData == null){
		return ;
		}
		
		string thehash=string.Empty;
        foreach (object key in eventData.Keys)
        {  
			thehash +="("+ key +"="+ eventData[key] +")*";
		
		}
		Debug.Log("thehash="+thehash);	
		
	}
	
	/// <summary>
	/// Returns one page of room labels, moved back if it would run past the last room. For example,
	/// with 48 rooms, nIndex 45 and nHowmany 6 give nIndex 42 and rooms 42 to 47. Each label reads
	/// "name...count/20", or "name...FULL" once the count reaches 20.
	/// </summary>
	public static string[] ShowRooms(int nIndex,int nHowmany){
		if(nIndex + nHowmany > pRoomIDs.Length){
			nIndex= pRoomIDs.Length - nHowmany;
		}
		string[] rooms = new string[nHowmany];
		
		for(int i = nIndex; i < nHowmany + nIndex;  i++){	
		string roomData = string.Empty;
			if(i < pRoomIDs.Length){
				roomData = (pRoomCounts[i] >= pMaxPlayers) 
				? pRoomIDs[i]+ "...FULL"
				:pRoomIDs[i] + "..." + pRoomCounts[i].ToString() + "/" + pMaxPlayers.ToString();
			}
			rooms[i-nIndex] = roomData;
		}
		return rooms;
	}

	/// <summary>
	/// Each key is a room name and each value its player count. Names that are not in pRoomIDs are
	/// ignored.
	/// </summary>
	public void RoomsToLists(Hashtable eventData)
    {
        foreach (object key in eventData.Keys)
        {
            string num = string.Empty + key;
            int roomCount = System.Convert.ToInt32(eventData[key]);
            for (int i = 0; i < pRoomIDs.Length; i++)
            {
                if (pRoomIDs[i] == num)
                {
                    pRoomCounts[i] = roomCount;
				}
			}
        }
    }
    
   /// <summary>
   /// Room names cycle through the landscapes and get a number that goes up after each full cycle.
   /// For example, landscapes A, B and C give A1, B1, C1, A2 and so on, so 48 rooms with three
   /// landscapes give 16 rooms each.
   /// </summary>
   private void fillRooms(int nLength) {
     	pRoomIDs = new string[nLength];
     	pRoomCounts = new int[nLength];
     	
     	int landIndex;
		int vLandScapeCount = GameScript.gLandScapes.Length;		
		landIndex = 1;     	
     	for (int i = 0; i < pRoomIDs.Length; i++) {
     		
			int vLandIndex = i % vLandScapeCount;
			string vLandScape = GameScript.gLandScapes[vLandIndex];

     			pRoomIDs[i] = vLandScape + landIndex.ToString();

     		pRoomCounts[i] = 0;
     		if(vLandIndex == vLandScapeCount - 1){landIndex ++;}
     		
     	}
	}
						
		public static void JoinRoom(int nRoomNum) {
			
			 pRoomNum = nRoomNum;
			 string vRoomName = pRoomIDs[pRoomNum];
			 
			
			 // The landscape is found by substring match on the room name. If several names match,
			 // the last one in gLandScapes wins.
			 for(int i = 0;i<GameScript.gLandScapes.Length;i++){
			 	if(FrontMenuScript.ContainsString(vRoomName , GameScript.gLandScapes[i])){
			 		GameScript.gLandScape = GameScript.gLandScapes[i];
			 	}
			 }
			    

			 
				Peer.OpJoinFromLobby(pRoomIDs[pRoomNum],LobbyForGame,null,false);
				STATE_CURRENT = "joining";
		}
		
		
		public static void LeaveRoom(){
			Peer.OpLeave();
			TotalLeave();
		}

		public static void TotalLeave(){
			Peer.Disconnect();
			
			// Blocks here, servicing the peer, until the Disconnect status clears isInGame. If
			// isInGame is already false, the loop ends at once.
			while(isInGame){
				Peer.Service();	
			}
		Peer.StopThread();
		}
		
	public static void ConnectServer() {
			
			SetupMUS();
			// OnStatusChanged continues the sequence by joining the lobby once the connection
			// reports Connect.
			Peer.Connect(pServer,"LiteLobby");
			STATE_CURRENT = "connecting";
			GameScript.gState = STATE_CURRENT;
		
	}		
public virtual void OnStatusChanged(StatusCode statusCode){
	
switch (statusCode){
	case StatusCode.Connect: 
		Debug.Log("connected successfully to 203.0.113.20:5055");
		Peer.OpJoin(LobbyForGame);
		// OnOperationResponse relies on this state to tell the lobby join apart from a later
		// game-room join.
		STATE_CURRENT = "joininglobby";
		break;
	case StatusCode.Disconnect: 
		Debug.Log("connection closed"); 
		STATE_CURRENT = "disconnected";
		// Clearing isInGame here is what ends the waiting loop in TotalLeave.
		isInGame = false;
        break;
	
	// The remaining status codes are only logged and change no state.
	case StatusCode.ExceptionOnConnect: 	
		Debug.Log("Connection failed.\nIs the server online? Firewall open?"); 
        break;
		
	case StatusCode.SecurityExceptionOnConnect: 
		Debug.Log("Security Exception on connect.\nMost likely, the policy request failed.\nIs Photon and the Policy App running?"); 
        break;
		
	case StatusCode.Exception: 
		Debug.Log("Communication terminated by Exception.\nProbably the server shutdown locally.\nOr the network connection terminated."); 
        break;
		
	case StatusCode.TimeoutDisconnect: 
		Debug.Log("Disconnect due to timeout.\nProbably the server shutdown locally.\nOr the network connection terminated."); 
        break;
		
	case StatusCode.DisconnectByServer: 
		Debug.Log("Timeout Disconnect by server.\nThe server did not get responses in time."); 
        break;
		
	case StatusCode.DisconnectByServerLogic: 
		Debug.Log("Disconnect by server.\nThe servers logic (application) disconnected this client for some reason."); 
        break;
		
    case StatusCode.DisconnectByServerUserLimit: 
		Debug.Log("Server reached it's user limit.\nThe server is currently not accepting connections.\nThe license does not allow it."); 
        break;        
	}
}

	/// <summary>
	/// Parsing with the en-US culture means "." is read as the decimal point whatever the device
	/// locale. An empty x gives the zero vector, while y and z are not checked. Text that cannot be
	/// parsed makes float.Parse throw.
	/// </summary>
	public static Vector3 StringToVector3(string nX , string nY , string nZ){
		System.Globalization.CultureInfo vGlob = new System.Globalization.CultureInfo("en-US");
		Vector3 vPos = new Vector3(0,0,0);
		if (nX != string.Empty){
			vPos.x = float.Parse(nX,vGlob);
			vPos.y = float.Parse(nY,vGlob);
			vPos.z = float.Parse(nZ,vGlob);
		} else {
			Debug.Log("bummer in vectorland");
		}
		return vPos;
	}
	
	public static float StringToFloat(string nNum){
		System.Globalization.CultureInfo vGlob = new System.Globalization.CultureInfo("en-US");
		return float.Parse(nNum,vGlob);
	}
	
	public static string FloatToString(float nNum){
		System.Globalization.CultureInfo vGlob = new System.Globalization.CultureInfo("en-US");
		return nNum.ToString(vGlob);
	}
	
	/// <summary>
	/// Writes three keys made from the prefix. For example, "p" gives px, py and pz, the same keys
	/// that the StringToVector3 callers read. Add throws if any of these keys is already present.
	/// </summary>
	public static Hashtable VecToHash (Hashtable nData, Vector3 nVec, string nString ){

		System.Globalization.CultureInfo vGlob = new System.Globalization.CultureInfo("en-US");
		
		nData.Add(nString + "x", nVec.x.ToString(vGlob));
		nData.Add(nString + "y", nVec.y.ToString(vGlob));
		nData.Add(nString + "z", nVec.z.ToString(vGlob));
		return nData;
	}
	
	public static long GetServerTime (){
		gOldServerTime = Peer.ServerTimeInMilliSeconds;
		return gOldServerTime;
	}
	
	/// <summary>
	/// Compares the server clock with its value at the previous call, about one local second
	/// earlier. For example, samples of 10000 and then 10650 differ by 650, which is under 800, so
	/// a cheat line is logged. The first call only stores the sample.
	/// </summary>
	public static void CheckCheat(){
		long thisTime = GetServerTime();
		if(gHackTime != 0){ if(Peer!= null){	
			float diff = thisTime - gHackTime;
			  	Debug.Log("sDiff:" +  diff.ToString()  );
				if(diff < 800){Debug.Log("cheat:"+ diff.ToString());}
		}}
		gHackTime = thisTime;
	}
	
	void OnApplicationQuit(){	
		if (Peer != null){
			TotalLeave();
		}		     
    }
}
