/*
 * Plays the score board against a local Scoreboard that stands in for the web portal, using a
 * default HTTP proxy. Portal starts it once, and AwaitTable steps the game until the download
 * state ends. Submit plays a practice game to its end and sends a name.
 */
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

public class ScoresTests
{
	static int gPort;

	static void Portal()
	{
		if (gPort == 0)
		{
			// Scoreboard starts only once, so every test shares its entries.
			gPort = Scoreboard.Start(0);
			// Local addresses bypass the proxy, so a closed local port can fail a download.
			HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + gPort, true);
		}
	}

	static string AwaitTable()
	{
		// Waits at most 100 rounds of 20 ms plus 0.05 s of game time, then returns the screen
		// after one more step.
		for (int i = 0; i < 100 && GameScript.gState == "WaitScores"; i++) { Thread.Sleep(20); Play.Do("wait 0.05"); }
		return Play.Do("wait 0.1");
	}

	static void Submit(string name, int score)
	{
		Play.Practice();
		GoodyScript.AddScore(score);
		// Escape ends the practice game, so the Game Over menu takes the name.
		Play.Do("hold Escape 0.03", "type " + name, "click Submit");
	}

	[Fact]
	public void TheHallOfFamePagesByFifteen()
	{
		Portal();
		// Puts sixteen entries, scoring 900 to 915, straight into the board.
		for (int i = 0; i < 16; i++) Scoreboard.Answer(new System.Collections.Generic.Dictionary<string, string> {{"game", "lif"}, {"app", "appsave"}, {"nickname", "Page" + i}, {"score", "" + (900 + i)}});
		Play.Start();
		Play.Do("click Scores");
		string table = AwaitTable();
		// The first page holds 15 entries, highest first. The lowest, Page0, moves to page two.
		Assert.Contains("Page15\nPage14", table);
		Assert.DoesNotContain("Page0\n", table);
		Play.Do("click menuDown");
		Assert.Contains("Page0", AwaitTable());
		Play.Do("click menuup");
		Assert.Contains("Page15", AwaitTable());
		// A download that fails leaves an empty table instead of waiting for ever.
		TcpListener closed = new TcpListener(IPAddress.Loopback, 0);
		// Starting and stopping a listener gives a local port on which nothing listens.
		closed.Start();
		closed.Stop();
		// The private pDownload field is set by reflection so that the menu waits on this failing
		// request.
		typeof(FrontMenuScript).GetField("pDownload", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Object.FindObjectsOfType(typeof(FrontMenuScript))[0], new WWW("http://127.0.0.1:" + ((IPEndPoint)closed.LocalEndpoint).Port + "/", new WWWForm()));
		GameScript.gState = "WaitScores";
		Assert.DoesNotContain("Page15", AwaitTable());
		Assert.Equal("HOF", GameScript.gState);
	}

	[Fact]
	public void GameOverSubmitsTheScoreOfAFitName()
	{
		Portal();
		Submit("Hopper", 950);
		Assert.Contains("Hopper\n", AwaitTable());
		Assert.Contains("950", Play.Do("wait 0.1"));
		// "a" is too short and "arsenal" is refused as rude, so neither leaves Game Over.
		Submit("a", 960);
		Submit("arsenal", 970);
		Assert.Equal("Game Over", GameScript.gState);
		Assert.Contains("[singleplay]", Play.Do("wait 0.1"));
		Play.Do("click singleplay");
		Assert.Equal("Choose Land", GameScript.gState);
		Play.Do("click back");
		Assert.Equal("Splash", GameScript.gState);
	}

	[Fact]
	public void NicknameRules()
	{
		Assert.True(FrontMenuScript.IsRude("MyArse"));
		Assert.False(FrontMenuScript.IsRude("Hopper"));
		Assert.True(FrontMenuScript.LongEnough("ab"));
		// Spaces do not count towards the length.
		Assert.False(FrontMenuScript.LongEnough("a  "));
		// A limit of 4 on "a\nbcdef" yields the three letters "abc", with the line break gone.
		Assert.Equal("abc", FrontMenuScript.LimitTheString("a\nbcdef", 4));
		Assert.True(FrontMenuScript.ContainsString("aab", "ab"));
		// The match is a plain substring, so a dash between letters breaks it.
		Assert.False(FrontMenuScript.ContainsString("a-b", "ab"));
	}
}
