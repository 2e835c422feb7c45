// Drives the game the way the console player does, with fixed frames and no waiting.
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public static class Play
{
	public static List<string> gOut = new List<string>();

	public static void Start(bool keepPrefs = false)
	{
		Player.gRealTime = false;
		if (!keepPrefs)
		{
			PlayerPrefs.file = Path.GetTempFileName();
			File.Delete(PlayerPrefs.file);
		}
		gOut.Clear();
		Engine.output = gOut.Add;
		Player.Boot();
		UnityEngine.Random.gen = new System.Random(7);
	}

	// Runs the typed commands and returns what the screen shows after the last one.
	public static string Do(params string[] lines)
	{
		foreach (string l in lines) Player.Do(l);
		return Player.Show();
	}

	public static void Practice(string land = "Forest")
	{
		Start();
		Do("click singleplay", "click " + land, "wait 1");
	}
}

public static class World
{
	public static AIPlayerScript Animal(string species, bool gender)
	{
		foreach (PlayerScript p in PlayerScript.gPlayers) if (p.pSpecies == species && p.pGender == gender) return (AIPlayerScript)p;
		return null;
	}

	// Puts an animal on the ground just in front of the player's creature.
	public static AIPlayerScript Before(string species, bool gender, float ahead)
	{
		AIPlayerScript a = Animal(species, gender);
		a.transform.position = a.pPos = GoodyScript.gPos + GoodyScript.gFacing * ahead;
		return a;
	}

	public static void Goody(Vector3 pos)
	{
		GoodyScript.gThis.transform.position = GoodyScript.gPos = pos;
	}
}
