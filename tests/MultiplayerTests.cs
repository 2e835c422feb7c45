/*
 * Runs online play against a local lobby server, with Bot as a second, bare client. Net.Server
 * starts that server once and points PHOTON_SERVER at it. Net.Until then polls a condition,
 * servicing the bot's peer and stepping the game on each try. Events that reach the bot pile up in
 * Bot.events, and Got reads them by code. Several steps wait on the bot's actor number, which only
 * a join answer sets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using ExitGames.Client.Photon;
using ExitGames.Client.Photon.LitePeer.Examples;
using UnityEngine;
using Xunit;

// A second player: a bare client of the lobby server, as the test's other peer.
public class Bot : IPhotonPeerListener
{
	public LiteLobbyPeer peer;
	public List<EventData> events = new List<EventData>();
	public int actor;

	/// <summary>
	/// Connects and waits for the lobby join answer to set actor. It then zeroes actor so that the
	/// second wait ends only when the room join answers too. Net.Until services the peer on each
	/// try, and that is what lets these answers arrive.
	/// </summary>
	public Bot(string room)
	{
		peer = new LiteLobbyPeer(this);
		peer.Connect(MUSScript.pServer, "LiteLobby");
		Net.Until(() => actor != 0, this);
		actor = 0;
		peer.OpJoinFromLobby(room, MUSScript.LobbyForGame, null, false);
		Net.Until(() => actor != 0, this);
	}

	public void DebugReturn(DebugLevel level, string message) { }
	public void OnEvent(EventData e) { events.Add(e); }
	/// <summary>
	/// Only answers with code 255 set actor, taking it from key 254. Both waits in the constructor
	/// rely on this.
	/// </summary>
	public void OnOperationResponse(OperationResponse r) { if (r.OperationCode == 255) actor = (int)r[254]; }
	/// <summary>
	/// Once connected, the bot joins the LobbyForGame lobby. The answer to that join ends the first
	/// wait in the constructor.
	/// </summary>
	public void OnStatusChanged(StatusCode s) { if (s == StatusCode.Connect) peer.OpJoin(MUSScript.LobbyForGame); }

	/// <summary>
	/// Service is called at once, so the event goes out without waiting for the next poll.
	/// </summary>
	public void Raise(byte code, Hashtable data) { peer.OpRaiseEvent(code, data, true); peer.Service(); }

	/// <summary>
	/// Returns the Hashtable under key 245 of the earliest stored event with this code, or null if
	/// none has come yet. Later events with the same code are never returned.
	/// </summary>
	public Hashtable Got(byte code)
	{
		foreach (EventData e in events) if (e.Code == code) return (Hashtable)e[245];
		return null;
	}
}

public static class Net
{
	/// <summary>
	/// Stays zero until the server is started, so every test in the run shares one server.
	/// </summary>
	static int gPort;

	public static void Server()
	{
		if (gPort == 0) gPort = PhotonServer.Start(0);
		// The variable is set on every call, even when the server was already running.
		Environment.SetEnvironmentVariable("PHOTON_SERVER", "127.0.0.1:" + gPort);
	}

	/// <summary>
	/// Tries up to 300 times, 5 ms apart. Each try services the bot and steps a running game by
	/// 0.05 s. The final assert means a timeout fails the test instead of hanging it.
	/// </summary>
	public static void Until(Func<bool> done, Bot bot = null)
	{
		for (int i = 0; i < 300 && !done(); i++)
		{
			Thread.Sleep(5);
			if (bot != null) bot.peer.Service();
			if (GameScript.gThis != null) Play.Do("wait 0.05");
		}
		Assert.True(done());
	}

	public static void LogIn(string name)
	{
		Server();
		Play.Start();
		Play.Do("click multiplay", "type " + name, "click Log in");
		Until(() => GameScript.gState == "Choose Room");
	}

	public static Hashtable Where(string name, Vector3 pos)
	{
		// Position goes under px, py and pz, and a zero rotation under rx, ry and rz. The other
		// fields are fixed Wolf values with the given name.
		Hashtable h = MUSScript.VecToHash(MUSScript.VecToHash(new Hashtable(), pos, "p"), new Vector3(0, 0, 0), "r");
		h.Add("gender", true); h.Add("hitfloor", true); h.Add("candrink", false); h.Add("swim", false);
		h.Add("species", "Wolf"); h.Add("id", 0); h.Add("name", name);
		return h;
	}
}

public class MultiplayerTests
{
	[Fact]
	public void LogInListsTheRoomsAndJoinsOne()
	{
		Net.Server();
		Play.Start();
		Play.Do("click multiplay", "type a", "click Log in");
		// A one-letter name is refused, so the menu stays on Choose Name. The second typing
		// appends, which gives "aop" as the saved name.
		Assert.Equal("Choose Name", GameScript.gState);
		Play.Do("type op", "click Log in");
		Net.Until(() => GameScript.gState == "Choose Room");
		Assert.Equal("aop", PlayerPrefs.GetString("LifName"));
		Bot bot = new Bot("Heath7");
		// Scrolls down four times on each try until Heath7 shows one player, the bot.
		Net.Until(() => Play.Do("click menuDown", "click menuDown", "click menuDown", "click menuDown").Contains("[Heath7...1/20]"), bot);
		Play.Do("click Heath7...1/20");
		Net.Until(() => GameScript.gState == "Play", bot);
		Assert.Equal("Heath", GameScript.gLandScape);
		Engine.SendAll("OnApplicationQuit");
		bot.peer.Disconnect();
	}

	[Fact]
	public void PlayersSeeTalkToBiteAndLeaveEachOther()
	{
		Net.LogIn("Hop");
		Bot bot = new Bot("Forest3");
		Play.Do("click Forest3...1/20");
		Net.Until(() => GameScript.gState == "Play", bot);
		// Maps server time to a fraction of a 600 s cycle and wraps the difference into [0, 1).
		// For example, gDayTime 0.995 with 1 201 200 ms gives 1201 % 600 = 1, 1/600 ≈ 0.0017, and
		// (0.995 - 0.0017 + 1) % 1 ≈ 0.993. That is above 0.99, so the check passes.
		float day = (NewDayScript.gDayTime - MUSScript.GetServerTime() / 1000 % 600 / 600f + 1) % 1;
		Assert.True(day < 0.01f || day > 0.99f);
		Net.Until(() => bot.Got(19) != null, bot);
		Assert.Equal("Hop", bot.Got(19)["name"]);
		// Meat 77 is placed at the goody, and the bot is expected to receive it as code 23.
		Hashtable meat = MUSScript.VecToHash(MUSScript.VecToHash(new Hashtable(), GoodyScript.gPos, "p"), GoodyScript.gPos, "r");
		meat.Add("meatid", 77); meat.Add("species", "Deer"); meat.Add("name", "A Deer"); meat.Add("lives", 3); meat.Add("lifetime", "60");
		MeatScript.NewMeat(meat);
		bot.Raise(19, Net.Where("Wolfie", GoodyScript.gPos + GoodyScript.gFacing * 5));
		Net.Until(() => PlayerScript.Find(bot.actor) != null, bot);
		Assert.Contains("Wolfie is here", Play.Do("wait 0.1"));
		Net.Until(() => bot.Got(23) != null, bot);
		Assert.Equal(77, bot.Got(23)["meatid"]);
		bot.Raise(17, new Hashtable {{"talk", "Wolfie: hi"}});
		bot.Raise(21, new Hashtable {{"recipient", GameScript.gID}, {"hurt", 30}, {"hitby", "bit"}, {"radius", "5"}});
		Net.Until(() => GoodyScript.gLives.pFloat < 80, bot);
		// Feedback lists the newest line first, so the bite comes above the earlier talk.
		Assert.Contains("Wolfie bit you\nWolfie: hi", Play.Do("wait 0.1"));
		// The platform reads as WindowsEditor only while the bite of 99 is answered with code 25,
		// which names the bot. The bot's player is then removed and its death is shown.
		Application.gPlatform = RuntimePlatform.WindowsEditor;
		// Wolfie speaks up again so that it has not gone silent by the time the bad bite arrives.
		bot.Raise(19, Net.Where("Wolfie", GoodyScript.gPos + GoodyScript.gFacing * 5));
		bot.Raise(21, new Hashtable {{"recipient", GameScript.gID}, {"hurt", 99}, {"hitby", "bit"}, {"radius", "5"}});
		Net.Until(() => bot.Got(25) != null, bot);
		Application.gPlatform = (RuntimePlatform)13;
		Assert.Equal(bot.actor, bot.Got(25)["recipient"]);
		Net.Until(() => PlayerScript.Find(bot.actor) == null, bot);
		Assert.Contains("Natural selection killed Wolfie", Play.Do("wait 0.1"));
		// Pregnancy just short of 600 leads to code 26. Rearing the baby then sends code 29,
		// addressed to this player.
		GoodyScript.gPregnancy.SetNum(599.9f);
		Net.Until(() => bot.Got(26) != null, bot);
		GoodyScript.gBaby.Rear();
		Net.Until(() => bot.Got(29) != null, bot);
		Assert.Equal(GameScript.gID, bot.Got(29)["recipient"]);
		Play.Do("hold Escape 0.03");
		Net.Until(() => bot.Got(18) != null, bot);
		Assert.Equal("Quit", bot.Got(18)["cause"]);
		bot.peer.Disconnect();
	}

	[Fact]
	public void RoomsLandscapesAndNumberStrings()
	{
		Play.Start();
		MUSScript.SetupMUS();
		// ShowRooms(start, count) gives count labels from index start. Empty rooms read 0/20.
		Assert.Equal(new[] {"Forest1...0/20", "Heath1...0/20", "Forest2...0/20"}, MUSScript.ShowRooms(0, 3));
		Assert.Equal("Heath24...0/20", MUSScript.ShowRooms(45, 10)[9]);
		MUSScript.gMUS.RoomsToLists(new Hashtable {{"Heath1", 20}, {"Forest2", 19}, {"playerid", 3}});
		// A room at 20 reads FULL. Below that, the label shows the count out of 20.
		Assert.Equal(new[] {"Heath1...FULL", "Forest2...19/20"}, MUSScript.ShowRooms(1, 2));
		MUSScript.JoinRoom(3);
		Assert.Equal("Heath", GameScript.gLandScape);
		Hashtable h = MUSScript.VecToHash(new Hashtable(), new Vector3(1.5f, -2, 1e-3f), "p");
		Assert.Equal("1.5", h["px"]);
		// Unity's Vector3 == allows small differences, so the round trip through strings need not
		// be exact.
		Assert.True(MUSScript.StringToVector3((string)h["px"], (string)h["py"], (string)h["pz"]) == new Vector3(1.5f, -2, 1e-3f));
		Assert.Equal(0.25f, MUSScript.StringToFloat(MUSScript.FloatToString(0.25f)));
		Assert.True(MUSScript.StringToVector3("", "", "") == new Vector3(0, 0, 0));
	}
}
