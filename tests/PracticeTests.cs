/*
 * Plays single-player practice games, started by Play.Practice as a rabbit among ten animals. The
 * tests check moving, eating, fighting, mating and dying through key holds and waits. World places
 * the goody and the animals directly, so each scene is set up before any key is pressed. Unity's
 * == null on a destroyed object is how the tests see a baby or an effect removed.
 */
using UnityEngine;
using Xunit;

public class PracticeTests
{
	[Fact]
	public void PracticeBuildsTheRabbitAndTenAnimals()
	{
		Play.Practice();
		Assert.Equal("Play", GameScript.gState);
		Assert.NotNull(GameScript.gGoody);
		Assert.Equal("Rabbit", GoodyScript.gSpecies);
		Assert.Equal(10, PlayerScript.gPlayers.Count);
		// Every species must have an animal of each gender.
		foreach (string s in GameScript.gSpecies) { Assert.NotNull(World.Animal(s, true)); Assert.NotNull(World.Animal(s, false)); }
		Assert.Contains("Rabbit 7", Play.Do("wait 0.5"));
		Assert.Empty(Engine.errors);
	}

	[Fact]
	public void ArrowsWalkSprintJumpAndSwim()
	{
		Play.Practice();
		// Turning left first makes Up move towards -z, so distance is the drop in z. One second of
		// walking covers 8 to 12 units.
		Play.Do("hold LeftArrow 1");
		float z = GoodyScript.gPos.z;
		Play.Do("hold UpArrow 1");
		float walked = z - GoodyScript.gPos.z;
		Assert.InRange(walked, 8, 12);
		// Tapping Up just before holding it must cover over 25 units more than plain walking did.
		Play.Do("hold UpArrow 0.1", "hold UpArrow 1");
		Assert.True(z - GoodyScript.gPos.z - walked > 25);
		float y = GoodyScript.gPos.y;
		Play.Do("hold Space 0.1");
		Assert.True(GoodyScript.gPos.y > y + 1);
		Assert.True((GoodyScript.gCamPos - GoodyScript.gPos).magnitude < 10);
		World.Goody(new Vector3(390, 50, 0));
		Play.Do("wait 0.2");
		RaycastHit hit;
		// The world wraps every 800 units, so land must still be found 200 units beyond the goody.
		Physics.Raycast(new Vector3(590, 1000, 0), Vector3.down, out hit, 2000);
		Assert.NotNull(hit.collider);
		World.Goody(new Vector3(0, 10, 40));
		Play.Do("hold RightArrow 1", "hold UpArrow 2");
		Assert.True(GoodyScript.gSwim);
		// Precision 0 compares after rounding to whole units, so while swimming the goody stays at
		// height 0.
		Assert.Equal(0, GoodyScript.gPos.y, 0);
	}

	[Fact]
	public void CtrlEatsGrassAndDrinksAtTheShore()
	{
		Play.Practice();
		GoodyScript.gFood.SetNum(50);
		Play.Do("hold LeftControl 0.1");
		// Eating grass from 50 food lands between 69 and 70 and scores 1.
		Assert.InRange(GoodyScript.gFood.pFloat, 69, 70);
		Assert.Equal(1, GoodyScript.gScore.pFloat);
		// Steps towards the shore 0.5 at a time, up to 80 steps, until drinking becomes possible.
		for (float z = 20; z < 60 && !GoodyScript.gCanDrink; z += 0.5f)
		{
			World.Goody(new Vector3(0, 10, z));
			Play.Do("wait 0.1");
		}
		GoodyScript.gWater.SetNum(50);
		Play.Do("hold LeftControl 0.1");
		Assert.True(GoodyScript.gWater.pFloat > 69);
	}

	[Fact]
	public void AFoxEatsMeat()
	{
		Play.Practice();
		GoodyScript.gSpecies = "Fox";
		Play.Do("wait 0.5");
		Assert.Contains("Now you're a Fox", Play.Do("wait 0.1"));
		// Kills a deer so that Ctrl eats from it. Meat scores 5, against 1 for grass.
		World.Before("Deer", true, 2).Die();
		GoodyScript.gFood.SetNum(50);
		Play.Do("hold LeftControl 0.1");
		Assert.Equal(5, GoodyScript.gScore.pFloat);
		Assert.True(GoodyScript.gFood.pFloat > 69);
	}

	[Fact]
	public void HungerHealsWhenFedAndKillsWhenNot()
	{
		Play.Practice();
		GoodyScript.gLives.SetNum(50);
		Play.Do("wait 2");
		Assert.True(GoodyScript.gLives.pFloat > 50.5f);
		Assert.True(GoodyScript.gFood.pFloat < 99);
		// With no food, 0.1 lives must run out within one second.
		GoodyScript.gFood.SetNum(0);
		GoodyScript.gLives.SetNum(0.1f);
		Assert.Contains("you died of hunger.", Play.Do("wait 1"));
		Assert.Equal("Game Over", GameScript.gState);
	}

	[Fact]
	public void BitingAFoxAndBeingKilledByAWolf()
	{
		Play.Practice();
		AIPlayerScript fox = World.Before("Fox", true, 4);
		Play.Do("wait 0.1");
		string screen = Play.Do("hold LeftControl 0.1");
		Assert.Contains("You kicked A Fox", screen);
		Assert.Contains("\n..\n", screen);
		// The kick leaves the fox between 90 and 91 lives.
		Assert.InRange(fox.pLives, 90, 91);
		Assert.Contains("[unfriendly]", Play.Do("wait 0.1"));
		// L flips the shown stance from [unfriendly] to [friendly].
		Assert.Contains("[friendly]", Play.Do("hold L 0.1"));
		World.Before("Wolf", false, 4);
		GoodyScript.gLives.SetNum(20);
		Assert.Contains("you were killed by A Wolf.", Play.Do("wait 3"));
	}

	[Fact]
	public void AMateMakesABabyThatFollowsEatsAndStarves()
	{
		Play.Practice();
		// The friendly stance is what lets Ctrl nozzle instead of kick.
		Play.Do("hold L 0.1");
		World.Before("Rabbit", true, 3);
		Assert.Contains("You nozzled A Rabbit", Play.Do("hold LeftControl 0.1"));
		Assert.Contains("This Rabbit is your mate, now.", Play.Do("wait 5", "hold LeftControl 0.1"));
		Assert.Contains("You are pregnant", Play.Do("wait 3"));
		// Pregnancy at 599.5 must end in a birth within one second.
		GoodyScript.gPregnancy.SetNum(599.5f);
		Assert.Contains("You have just given birth to a Rabbit kit.", Play.Do("wait 1"));
		BabyScript baby = GoodyScript.gBaby;
		World.Goody(GoodyScript.gPos + new Vector3(0, 0, -30));
		Play.Do("wait 4");
		// After the goody jumps 30 units away, the baby must close to within 20 in four seconds.
		Assert.True((baby.pPos - GoodyScript.gPos).magnitude < 20);
		baby.pHunger = 100;
		Play.Do("hold RightArrow 1", "wait 1");
		// The baby is placed 2 units ahead so that Ctrl reaches it. Feeding lifts pHunger from 100
		// to 200.
		baby.transform.position = baby.pPos = GoodyScript.gPos + GoodyScript.gFacing * 2;
		Assert.Contains("You fed and nozzled your Rabbit kit.", Play.Do("hold LeftControl 0.1"));
		Assert.Equal(200, baby.pHunger, 0);
		baby.pHunger = 0.01f;
		Assert.Contains("Your Rabbit kit is dead.", Play.Do("wait 0.5"));
		Assert.True(baby == null);
	}

	[Fact]
	public void AnimalsForageAndHaveYoung()
	{
		Play.Practice();
		AIPlayerScript deer = World.Before("Deer", false, 10);
		deer.pPregnancy = 599.9f;
		int eaten = 0;
		// Waits up to 20 s and stops as soon as any grass is eaten. Exactly one must be.
		for (int i = 0; i < 20 && eaten == 0; i++)
		{
			Play.Do("wait 1");
			foreach (GrassScript g in GrassScript.gGrasses) if (!g.pCanEat) eaten++;
		}
		Assert.Equal(1, eaten);
		Assert.Single(BabyScript.gBabies);
		Assert.Equal("Deer", ((BabyScript)BabyScript.gBabies[0]).pSpecies);
	}

	[Fact]
	public void ChatPlaysTheTalkSound()
	{
		Play.Practice();
		Play.Do("click chat");
		Assert.Contains("sound: Rabbittalk", Play.gOut);
	}

	[Fact]
	public void EscapeAndPausingEndTheGame()
	{
		Play.Practice();
		Assert.Contains("you died mysteriously.", Play.Do("hold Escape 0.03"));
		Play.Do("click singleplay", "click Heath", "wait 1");
		Assert.Equal("Play", GameScript.gState);
		// Resuming, as Unity reports with false, does not end the game.
		Engine.SendAll("OnApplicationPause", false);
		Assert.Equal("Play", GameScript.gState);
		// A real pause ends the game as "distracted", and resuming afterwards does not bring it
		// back.
		Assert.Contains("you got distracted.", Play.Do("pause"));
		Assert.Equal("Game Over", GameScript.gState);
		Engine.SendAll("OnApplicationPause", false);
		Assert.Equal("Game Over", GameScript.gState);
	}
}
