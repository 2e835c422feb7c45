/*
 * Checks game rules by calling GameScript and GoodyScript directly: world wrapping, species
 * lookup, feedback, deaths, roles, conception and bite limits. Most tests start a practice game so
 * that the goody and animals exist. Wrapping is checked both before and after the goody exists,
 * because its centre changes.
 */
using UnityEngine;
using Xunit;

public class RulesTests
{
	[Fact]
	public void TheWorldWrapsAroundTheGoodyOrTheOrigin()
	{
		Play.Start();
		// With no goody, positions wrap around the origin by 800. For example, 500 becomes -300,
		// -500 becomes 300, and 399 stays.
		Assert.Equal(-300, GameScript.RepeatPos(new Vector3(500, 0, 0)).x);
		Assert.Equal(300, GameScript.RepeatPos(new Vector3(0, 0, -500)).z);
		Assert.Equal(399, GameScript.RepeatPos(new Vector3(399, 0, 0)).x);
		Assert.Equal(500, GameScript.GetOffsetPos(new Vector3(500, 0, 0), new Vector3(0, 0, 0)).x);
		Assert.False(GameScript.IsRisky(new Vector3(390, 0, 0)));
		Play.Practice();
		// Around a goody at x 350, -49 is 399 away and stays, while -51 is 401 away and becomes
		// 749. GetOffsetPos now gives -300 where it gave 500 before.
		GoodyScript.gPos = new Vector3(350, 0, 0);
		Assert.Equal(500, GameScript.RepeatPos(new Vector3(500, 0, 0)).x);
		Assert.Equal(-49, GameScript.RepeatPos(new Vector3(-49, 0, 0)).x);
		Assert.Equal(749, GameScript.RepeatPos(new Vector3(-51, 0, 0)).x);
		Assert.Equal(-300, GameScript.GetOffsetPos(new Vector3(500, 0, 0), new Vector3(0, 0, 0)).x);
		// Points about 300 units from the goody are risky. The point at 49 and the one at z 301
		// are 301 away and count; 60 is only 290 away and does not.
		Assert.True(GameScript.IsRisky(new Vector3(49, 0, 0)));
		Assert.False(GameScript.IsRisky(new Vector3(60, 0, 0)));
		Assert.True(GameScript.IsRisky(new Vector3(350, 0, 301)));
	}

	[Fact]
	public void SpeciesAreLookedUpByName()
	{
		Assert.Equal(4, GameScript.GetSpeciesNum("Wolf"));
		// An unknown name gives 0 instead of throwing.
		Assert.Equal(0, GameScript.GetSpeciesNum("Unicorn"));
	}

	[Fact]
	public void NewestFeedbackComesFirstAndRepeatsAreDropped()
	{
		Play.Practice();
		GoodyScript.Feedback("one");
		GoodyScript.Feedback("two");
		// A repeat of the newest line is dropped, and the start-up Welcome stays at the bottom.
		GoodyScript.Feedback("two");
		Assert.Contains("two\none\nWelcome to the Forest.", Play.Do("wait 0.1"));
	}

	[Theory]
	[InlineData("hunger", "died of hunger")]
	[InlineData("thirst", "died of thirst")]
	[InlineData("Quit", "died mysteriously")]
	[InlineData("killedby", "were killed by someone")]
	public void DeathsNameTheirCause(string cause, string diedOf)
	{
		Play.Practice();
		// gKiller is 999 in every case. For "killedby", the death names "someone".
		GoodyScript.gKiller = 999;
		GoodyScript.Die(cause);
		Assert.Equal(diedOf, GoodyScript.gDiedOf);
		Assert.Equal("Game Over", GameScript.gState);
	}

	[Fact]
	public void ThirstDrainsHealthAndKills()
	{
		Play.Practice();
		GoodyScript.gWater.SetNum(0);
		Play.Do("wait 1");
		// With no water, lives must drop within one second.
		Assert.True(GoodyScript.gLives.pFloat < 100);
		GoodyScript.gLives.SetNum(0.1f);
		Play.Do("wait 1");
		Assert.Equal("died of thirst", GoodyScript.gDiedOf);
	}

	[Fact]
	public void RolesFollowThePlayersSpeciesAndGender()
	{
		Play.Practice();
		Assert.Equal("Aloof", World.Animal("Bear", true).pRole);
		Assert.Equal("Predator", World.Animal("Fox", false).pRole);
		Assert.Equal("Neutral", World.Animal("Deer", true).pRole);
		Assert.Equal("Mate", World.Animal("Rabbit", true).pRole);
		Assert.Equal("Competitor", World.Animal("Rabbit", false).pRole);
		GoodyScript.gSpecies = "Wolf";
		Play.Do("wait 0.5");
		Assert.Equal("Predator", World.Animal("Bear", true).pRole);
		Assert.Equal("Prey", World.Animal("Rabbit", true).pRole);
		Assert.Equal("Prey", World.Animal("Fox", true).pRole);
		GoodyScript.gSpecies = "Fox";
		Play.Do("wait 0.5");
		Assert.Equal("Prey", World.Animal("Rabbit", true).pRole);
		Assert.Equal("Neutral", World.Animal("Deer", true).pRole);
		// Romanced four times, a Neutral deer is befriended and nozzles back instead of fleeing.
		Play.Do("hold L 0.1");
		AIPlayerScript deer = World.Animal("Deer", true);
		for (int i = 0; i < 4; i++)
		{
			// Each round puts the deer 3 units ahead, nozzles it, then waits 5 s before the next
			// round.
			World.Before("Deer", true, 3);
			Play.Do("hold LeftControl 0.1", "wait 5");
		}
		Assert.Equal("Friendly", deer.pRole);
		World.Before("Deer", true, 3);
		Play.Do("wait 1.5");
		Assert.True((deer.pPos - GoodyScript.gPos).magnitude < 10);
	}

	[Fact]
	public void OnlyAFemaleLovedByHerChosenMaleOfHerKindConceives()
	{
		Play.Practice();
		AIPlayerScript male = World.Animal("Rabbit", true), fox = World.Animal("Fox", true);
		// Conception needs a female goody whose lover is the male that loves her. The fox, a
		// mismatched rabbit and a male goody all leave pregnancy at 0.
		GoodyScript.gLover = fox.pID;
		GoodyScript.BeLoved(fox.pID);
		Assert.Equal(0, GoodyScript.gPregnancy.pFloat);
		GoodyScript.gLover = World.Animal("Rabbit", false).pID;
		GoodyScript.BeLoved(male.pID);
		Assert.Equal(0, GoodyScript.gPregnancy.pFloat);
		GoodyScript.gLover = male.pID;
		GoodyScript.gGender = true;
		GoodyScript.BeLoved(male.pID);
		Assert.Equal(0, GoodyScript.gPregnancy.pFloat);
		GoodyScript.gGender = false;
		GoodyScript.BeLoved(male.pID);
		Assert.Equal(1, GoodyScript.gPregnancy.pFloat);
	}

	[Fact]
	public void ABiteIsValidOnlyWithinTheBitersPowerAndSize()
	{
		Play.Practice();
		AIPlayerScript fox = World.Animal("Fox", true);
		// A fox bite of 20 passes, while 21 fails, and so does a size of 4.5 instead of 4.
		Assert.True(fox.ValidateBite(20, 4));
		Assert.False(fox.ValidateBite(21, 4));
		Assert.False(fox.ValidateBite(20, 4.5f));
	}
}
