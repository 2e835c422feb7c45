/*
 * Checks how the world looks and what its editors do: the day cycle, the distance culling of grass
 * and trees, wrapping, particles, the land and detail editors, cheats, and file output. One<T>
 * fetches the single scene object of a type. Editors open by key and are then clicked or painted
 * through Play.Do mouse commands.
 */
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

public class WorldTests
{
	/// <summary>
	/// Takes the first object found. If there is none, the array index throws.
	/// </summary>
	static T One<T>() where T : Component { return (T)Object.FindObjectsOfType(typeof(T))[0]; }

	[Fact]
	public void NightFallsInTheForest()
	{
		Play.Practice();
		// Setting gDayTime and stepping once picks the quarter: 0.39 is day, 0.45 is sunset and
		// 0.7 is night.
		NewDayScript.gDayTime = 0.39f;
		Play.Do("wait 0.1");
		Assert.Equal("day", NewDayScript.gQuarter);
		Color day = RenderSettings.fogColor;
		NewDayScript.gDayTime = 0.45f;
		Play.Do("wait 0.1");
		Assert.Equal("sunset", NewDayScript.gQuarter);
		Assert.NotEqual(day, RenderSettings.fogColor);
		NewDayScript.gDayTime = 0.7f;
		Play.Do("wait 0.1");
		Assert.Equal("night", NewDayScript.gQuarter);
	}

	[Fact]
	public void PSpeedsTheHeathsDay()
	{
		Play.Practice("Heath");
		Color before = RenderSettings.ambientLight;
		Play.Do("hold P 2");
		Assert.NotEqual(before, RenderSettings.ambientLight);
		// The sun shafts must aim at the 2polyplane child of the day object.
		Assert.Same(One<DayScript>().transform.FindChild("2polyplane"), One<SunShafts>().sunTransform);
	}

	[Fact]
	public void SceneryHidesWithDistanceAndFacesTheCamera()
	{
		Play.Start();
		// One star sets a grass range of 40 and poster limits of 50 and 150 before the Forest game
		// starts.
		Play.Do("click options", "click quality", "click 1star", "click back", "click back", "click singleplay", "click Forest", "wait 1");
		Play.Do("wait 0.5");
		foreach (DetailScript p in Object.FindObjectsOfType(typeof(DetailScript))) Assert.Equal("Land", p.transform.parent.name);
		foreach (GrassScript g in GrassScript.gGrasses)
		{
			float d = (g.pPos - GoodyScript.gCamPos).magnitude;
			// Grass nearer than 20 shows and faces the camera, and grass beyond 100 hides.
			// Distances in between are not checked.
			if (d < 20 || d > 100) Assert.Equal(d < 20, g.renderer.enabled);
			if (d < 20) Assert.Equal(GoodyScript.gCam.rotation.eulerAngles.y, g.transform.rotation.eulerAngles.y, 1);
		}
		foreach (TreePoster t in MassTreePosterScript.gPosterTrees)
		{
			float d = (t.pPos - GoodyScript.gCamPos).magnitude;
			// Posters are checked only well inside 50 to 150, and models show only under 45.
			if (d > 55 && d < 145) Assert.True(t.transform.FindChild("poster").gameObject.active);
			Assert.Equal(d < 45, t.transform.FindChild("model").gameObject.active);
		}
		One<EdibleScript>().transform.position = new Vector3(-300, 0, 0);
		World.Goody(new Vector3(200, 20, 0));
		Play.Do("wait 0.2");
		// The edible at -300 is 500 from a goody at 200, so it wraps by 800 to x 500.
		Assert.Equal(500, One<EdibleScript>().transform.position.x, 0);
	}

	[Fact]
	public void EffectsBurstMoveFadeAndDie()
	{
		Play.Practice();
		GameScript.SpurtBlood(GoodyScript.gPos);
		Play.Do("wait 0.1");
		ParticleScript[] parts = (ParticleScript[])Object.FindObjectsOfType(typeof(ParticleScript));
		int emitted = 0;
		// Only unparented clones count as emitted particles, and there must be at least four.
		foreach (ParticleScript p in parts) if (p.transform.parent == null && p.name == "particle(Clone)") emitted++;
		Assert.True(emitted >= 4);
		Vector3 at = parts[parts.Length - 1].transform.position;
		Play.Do("wait 0.3");
		Assert.NotEqual(at, parts[parts.Length - 1].transform.position);
		Assert.True(parts[parts.Length - 1].renderer.material.GetColor("_Color").a < 1);
		DropScript drop = One<DropScript>();
		float y = drop.transform.position.y;
		Play.Do("wait 0.5");
		Assert.True(drop.transform.position.y < y);
		Play.Do("wait 3");
		Assert.True(drop == null);
		// Destroyed objects compare equal to null under Unity's ==.
		Assert.True(parts[parts.Length - 1] == null);
	}

	[Fact]
	public void TheLandEditorPaintsTheHeightUnderTheMouse()
	{
		Play.Practice();
		EditLandScript land = One<EditLandScript>();
		GameObject tile = land.pLandBits[0];
		// Clicking inside the menu sets the brush, here to 0.5.
		Play.Do("hold I 0.1", "click Paint height", "mouse 60 460", "hold Mouse0 0.1");
		Assert.Equal(0.5f, EditLandScript.gBrushHeight, 1);
		Play.Do("mouse 400 150", "hold Mouse0 0.03");
		Assert.True(tile == null);
		int px = 0, pz = 0;
		// Scans the 64 by 64 texture for the last pixel whose red equals the brush height.
		for (int x = 0; x < 64; x++) for (int z = 0; z < 64; z++) if (land.pLandTexture.GetPixel(x, z).r == EditLandScript.gBrushHeight) { px = x; pz = z; }
		// The painted pixel is a vertex of the rebuilt land: 12.5 units a pixel, pixel 0 at -506.25.
		RaycastHit hit;
		Physics.Raycast(GameScript.RepeatPos(new Vector3(px * 12.5f - 506.25f, 100, pz * 12.5f - 506.25f)), Vector3.down, out hit, 200);
		// Height is brush times 60 minus 15. For example, 0.5 × 60 - 15 = 15.
		Assert.Equal(EditLandScript.gBrushHeight * 60 - 15, hit.point.y, 1);
		// The menu covers the top left of the screen, so the bottom left paints.
		tile = land.pLandBits[0];
		Play.Do("mouse 60 100", "hold Mouse0 0.03");
		Assert.True(tile == null);
		Play.Do("click Fog");
		Assert.False(RenderSettings.fog);
	}

	[Fact]
	public void TheDetailPlacerPlacesSavesWipesAndLoads()
	{
		Play.Practice();
		Play.Do("hold U 0.1", "click bush", "mouse 400 100", "hold Mouse0 0.03");
		DetailPlacer placer = One<DetailPlacer>();
		// Each click adds one child to the placer.
		Assert.Equal(1, placer.transform.childCount);
		Vector3 at = placer.transform.GetChild(0).position;
		// The menu covers the top left of the screen, so the bottom left places too.
		Play.Do("mouse 60 100", "hold Mouse0 0.03");
		Assert.Equal(2, placer.transform.childCount);
		int all = Object.FindObjectsOfType(typeof(DetailScript)).Length;
		// With nothing saved yet, Thin keeps what is placed.
		Play.Do("click Thin");
		Assert.Equal(all, Object.FindObjectsOfType(typeof(DetailScript)).Length);
		// Save and then Wipe remove every DetailScript, and Load brings back the same count.
		Play.Do("click Save", "click Wipe");
		Assert.Empty(Object.FindObjectsOfType(typeof(DetailScript)));
		Play.Do("click Load");
		Assert.Equal(all, placer.transform.childCount);
		Assert.Contains(placer.transform.kids, k => (k.position - at).magnitude < 0.1f);
		// After a restart, Load still restores the saved count.
		Play.Start(true);
		Play.Do("click singleplay", "click Forest", "wait 1", "hold U 0.1", "click Load");
		Assert.Equal(all, One<DetailPlacer>().transform.childCount);
	}

	[Fact]
	public void CheatsEndTheGameOrOpenThePortal()
	{
		Play.Practice();
		// Writing pFloat directly, without SetNum, counts as cheating.
		GoodyScript.gFood.pFloat = 100;
		Assert.Contains("you are an idiot.", Play.Do("wait 0.2"));
		// Here game time runs ahead of the clock; the first check comes 5 s after the start.
		Play.Do("wait 4");
		Assert.Contains("open: http://www.portal.example/games.php", Play.gOut);
		Play.gOut.Clear();
		// With Player.gRealTime set, 5.5 s of waiting no longer opens the page.
		Player.gRealTime = true;
		Play.Do("wait 5.5");
		Assert.DoesNotContain("open: http://www.portal.example/games.php", Play.gOut);
	}

	[Fact]
	public void GameScriptWritesFiles()
	{
		string text = Path.GetTempFileName(), image = Path.GetTempFileName();
		GameScript.WriteTextFile("scores", text);
		Assert.Equal("scores", File.ReadAllText(text));
		Play.Practice();
		GameScript.WriteImageFile(One<EditLandScript>().pLandTexture, image);
		// The first four bytes of the image file must match a fixed header.
		Assert.Equal(new byte[] {137, 80, 78, 71}, File.ReadAllBytes(image)[0..4]);
	}
}
