/*
 * Drives the front menu through Play.Start and Play.Do, which takes commands such as "click help"
 * or "wait 0.1" and returns the screen text that the asserts search. Each test begins with
 * Play.Start, and the options tests read the static fields that the menu sets.
 */
using UnityEngine;
using Xunit;

public class MenuTests
{
	[Fact]
	public void BootLoadsTheMenuWithItsWelcome()
	{
		Play.Start();
		GameObject game = GameScript.gThis.gameObject;
		// Each script is looked up by type name on the object that holds GameScript, so all four
		// must sit on that one object.
		foreach (string s in new[] {"GameScript", "MUSScript", "CheatScript", "ProfanityScript"}) Assert.NotNull(game.GetComponent(s));
		string screen = Play.Do("wait 0.1");
		Assert.Contains("WELCOME", screen);
		Assert.Contains("[singleplay]", screen);
		Assert.Contains("[More Games]", screen);
	}

	[Fact]
	public void HelpShowsTheKeysAndBackReturns()
	{
		Play.Start();
		Assert.Contains("Arrow keys/WASD to move.", Play.Do("click help"));
		Assert.Contains("WELCOME", Play.Do("click back"));
	}

	[Fact]
	public void ResolutionChangesTheScreenAndTheFont()
	{
		Play.Start();
		Play.Do("click options", "click resolution", "click 320x240");
		Assert.Equal(320, Screen.width);
		Assert.Equal(240, Screen.height);
		Assert.Equal("MyriadSmall", FrontMenuScript.gGuiSkin.font.name);
		Play.Do("click resolution", "click 1024x768");
		Assert.Equal("MyriadLarge", FrontMenuScript.gGuiSkin.font.name);
	}

	[Fact]
	public void QualityStarsSetTheDrawDistances()
	{
		Play.Start();
		Play.Do("click options", "click quality", "click 1star");
		// A single star sets four draw limits at once, and the menu stays in the Options state
		// afterwards.
		Assert.Equal(50, TreePoster.gPosterDist);
		Assert.Equal(150, TreePoster.gMaxDist);
		Assert.Equal(40, DetailScript.gVisibleRange);
		Assert.Equal(100, Shader.globalMaximumLOD);
		Assert.Equal("Options", GameScript.gState);
	}

	[Fact]
	public void GenderIsKeptAcrossRuns()
	{
		Play.Start();
		// The button shows the current gender, so clicking Female switches to Male, and the choice
		// is stored as "M".
		Assert.Contains("[Male]", Play.Do("click Female"));
		Assert.Equal("M", PlayerPrefs.GetString("LifGender"));
		// With PlayerPrefs.data cleared, the second Play.Start(true) must still come up Male with
		// gGender true, so the choice has to survive the restart.
		PlayerPrefs.data = null;
		Play.Start(true);
		Assert.Contains("[Male]", Play.Do("wait 0.1"));
		Assert.True(GoodyScript.gGender);
	}

	[Fact]
	public void LinksOpenTheirPages()
	{
		Play.Start();
		// The first link waits for Yes before it opens. Each page that opens shows up as an
		// "open:" line in Play.gOut.
		Play.Do("click Steam", "click Yes", "click More Games");
		Assert.Contains("open: http://steamcommunity.com/sharedfiles/filedetails/?id=229548585", Play.gOut);
		Assert.Contains("open: http://www.games-portal.example/games.php", Play.gOut);
	}
}
