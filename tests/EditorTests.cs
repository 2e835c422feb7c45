/*
 * Most tests here call Play.Practice, which boots a fresh practice game. They then trigger editor
 * actions by setting a bool flag on a component and calling its OnDrawGizmosSelected, either
 * directly or through Engine.Send. Private methods are reached by reflection. Static fields such
 * as NewDayScript.gDayTime and GoodyScript.gThis carry state between the game and the assertions,
 * so each test sets them after Practice and before the frames it runs.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

public class EditorTests
{
	/// <summary>
	/// Takes the first match from FindObjectsOfType, so it throws IndexOutOfRangeException when no
	/// such component exists.
	/// </summary>
	static T One<T>() where T : Component { return (T)Object.FindObjectsOfType(typeof(T))[0]; }

	static Texture2D Ramp()
	{
		Texture2D t = new Texture2D("ramp", 8, 8);
		// Red rises with x in steps of 1/8, from 0 at x = 0 to 7/8 at x = 7, and is the same at
		// every y. The height checks below expect 10 * 7/8 = 8.75, which is pHeight times the
		// highest red value.
		for (int x = 0; x < 8; x++) for (int y = 0; y < 8; y++) t.SetPixel(x, y, new Color(x / 8f, 0, 0, 1));
		return t;
	}

	[Fact]
	public void BuildLandAndLandScriptBuildTilesFromTheRedChannel()
	{
		Play.Practice();
		GameObject go = new GameObject();
		BuildLandScript b = go.AddComponent<BuildLandScript>();
		b.pSegs = new Vector2(2, 2); b.pUnit = 100; b.pHeight = 10; b.pDoMesh = true;
		b.pLandTexture = Ramp();
		b.pMakeOuterDummies = true;
		b.Build = true;
		b.OnDrawGizmosSelected();
		Assert.Equal(4, go.transform.childCount);
		LandScript l = (LandScript)go.transform.GetChild(1).GetComponent("LandScript");
		Assert.Equal(4, l.transform.childCount);
		// A 5 by 5 grid gives 25 vertices. Its 4 * 4 quads at two triangles of three indices each
		// give 96 indices.
		Assert.Equal(25, l.pMesh.vertices.Length);
		Assert.Equal(4 * 4 * 6, l.pMesh.triangles.Length);
		Assert.Equal(10 * 7 / 8f, l.pMesh.vertices[3].y, 3);
		// ScanPicture alone rereads the flat picture into pLocs but must leave the mesh at 8.75.
		// Only BuildTheModel rebuilds the mesh from pLocs, and DoTheLot then does both steps from
		// the ramp again.
		l.pLandTexture = new Texture2D("flat", 8, 8);
		l.ScanPicture = true;
		Engine.Send(l, "OnDrawGizmosSelected");
		Assert.Equal(0, l.pLocs[3, 0].y);
		Assert.Equal(10 * 7 / 8f, l.pMesh.vertices[3].y, 3);
		l.BuildTheModel = true;
		Engine.Send(l, "OnDrawGizmosSelected");
		Assert.Equal(0, l.pMesh.vertices[3].y);
		l.pLandTexture = Ramp();
		l.DoTheLot = true;
		Engine.Send(l, "OnDrawGizmosSelected");
		Assert.Equal(10 * 7 / 8f, l.pMesh.vertices[3].y, 3);
		// Clear must remove every child, and Build must work again afterwards.
		b.Clear = true;
		b.OnDrawGizmosSelected();
		Assert.Equal(0, go.transform.childCount);
		b.Build = true;
		b.OnDrawGizmosSelected();
		Assert.Equal(4, go.transform.childCount);
	}

	[Fact]
	public void EditorCallsPinKillLoadAndLight()
	{
		Play.Practice();
		GameObject t = new GameObject();
		t.AddComponent<MyTree>();
		// The tree starts high above the land, so PinTrees has to drop it onto the point a
		// downward ray hits.
		t.transform.position = new Vector3(30, 500, 30);
		MyTree.PinTrees();
		RaycastHit hit;
		Physics.Raycast(new Vector3(30, 500, 30), Vector3.down, out hit, 1000);
		Assert.Equal(hit.point.y, t.transform.position.y, 2);
		MyTree.KillTrees();
		// Unity's overloaded == reports a destroyed object as null, which is how KillTrees is seen
		// to destroy the tree.
		Assert.True(t == null);
		// Index 5 needs the forest level to hold at least six DetailScript objects.
		DetailScript d = (DetailScript)Object.FindObjectsOfType(typeof(DetailScript))[5];
		d.transform.position += new Vector3(0, 50, 0);
		DetailScript.PinDetails();
		Assert.True(d.transform.position.y < 40);
		// The count taken before KillDetails is what the DetailPlacer recalculation must restore.
		int all = Object.FindObjectsOfType(typeof(DetailScript)).Length;
		Play.Do("hold U 0.1", "click Save");
		DetailScript.KillDetails();
		Assert.Empty(Object.FindObjectsOfType(typeof(DetailScript)));
		DetailPlacer placer = One<DetailPlacer>();
		placer.pCalculate = true;
		Engine.Send(placer, "OnDrawGizmosSelected");
		Assert.Equal(all, Object.FindObjectsOfType(typeof(DetailScript)).Length);
		NewDayScript day = One<NewDayScript>();
		// 0.55 lies in the twilight phase, as the theory below also expects.
		NewDayScript.gDayTime = 0.55f;
		day.CalculateLight = true;
		Engine.Send(day, "OnDrawGizmosSelected");
		Assert.Equal("twilight", NewDayScript.gQuarter);
	}

	[Fact]
	public void TheFreeCameraFliesAndHandsOverToTheWalkingCreature()
	{
		Play.Practice();
		GameObject old = GoodyScript.gThis.gameObject;
		// The same prefab serves as both the walker, kept inactive until the hand-over, and the
		// flying camera, which loses its GoodyScript.
		GameObject walker = (GameObject)Object.Instantiate(GameScript.gGoodyPrefabs[3], new Vector3(0, 50, 0), Quaternion.identity);
		walker.active = false;
		Object.DestroyImmediate(old);
		GameObject cam = (GameObject)Object.Instantiate(GameScript.gGoodyPrefabs[3], new Vector3(0, 30, 0), Quaternion.identity);
		Object.DestroyImmediate(cam.GetComponent("GoodyScript"));
		FreeCameraScript fly = cam.AddComponent<FreeCameraScript>();
		fly.pDeleteme = walker;
		GoodyScript.gRot = new Vector3(0, 0, 0);
		Play.Do("wait 0.1");
		Vector3 start = cam.transform.position;
		Play.Do("hold UpArrow 1");
		// One second of UpArrow must move the camera 15 units along z. W likewise climbs 15 units
		// per second, and half a second of Q pitches it to 315 degrees, which is 90 degrees per
		// second.
		Assert.Equal(15, cam.transform.position.z - start.z, 0);
		Play.Do("hold W 1");
		Assert.Equal(15, cam.transform.position.y - start.y, 0);
		Play.Do("hold Q 0.5");
		Assert.Equal(315, cam.transform.rotation.eulerAngles.x, 0);
		Vector3 at = cam.transform.position;
		// Space must destroy the camera and wake the walker as the new GoodyScript.gThis. The
		// walker then falls below where the camera last was.
		Play.Do("hold Space 0.03");
		Assert.True(cam == null);
		Assert.True(walker.active);
		Assert.Same(walker.GetComponent("GoodyScript"), GoodyScript.gThis);
		Assert.True(walker.transform.position.y < at.y);
	}
}

public class WorldRulesTests
{
	/// <summary>
	/// Each case samples one time inside each of the six phases of the day cycle.
	/// </summary>
	[Theory]
	[InlineData(0.05f, "dawn")]
	[InlineData(0.2f, "day")]
	[InlineData(0.45f, "sunset")]
	[InlineData(0.55f, "twilight")]
	[InlineData(0.8f, "night")]
	[InlineData(0.95f, "nightend")]
	public void TheDayHasSixPhases(float time, string phase)
	{
		Play.Practice();
		NewDayScript.gDayTime = time;
		Play.Do("wait 0.05");
		Assert.Equal(phase, NewDayScript.gQuarter);
	}

	[Fact]
	public void DawnBlendsNightIntoDayAndBlendsClamp()
	{
		Play.Practice();
		NewDayScript day = (NewDayScript)Object.FindObjectsOfType(typeof(NewDayScript))[0];
		// The clock is set one short step before 0.05, so after the brief wait the fog is expected
		// halfway between the dawn and mid fog colours.
		NewDayScript.gDayTime = 0.05f - Player.gStep / 600;
		Play.Do("wait 0.03");
		Color want = Color.Lerp(day.pDawn.Fog, day.pMid.Fog, 0.5f);
		Assert.Equal(want.r, RenderSettings.fogColor.r, 3);
		Assert.Equal(want.b, RenderSettings.fogColor.b, 3);
		MethodInfo blend = typeof(DayScript).GetMethod("BlendColour", BindingFlags.NonPublic | BindingFlags.Instance);
		// A factor of 2 must clamp red at 1. Alpha must come out as 1 even though both inputs have
		// alpha 0.
		Color c = (Color)blend.Invoke(new DayScript(), new object[] {new Color(0, 0, 0, 0), new Color(1, 1, 1, 0), 2f});
		Assert.Equal(1, c.r);
		Assert.Equal(1, c.a);
	}

	[Fact]
	public void BrushesAreClippedToTheMap()
	{
		MethodInfo coords = typeof(EditLandScript).GetMethod("UVsToCoords", BindingFlags.NonPublic | BindingFlags.Instance);
		Rect map = new Rect(0, 0, 64, 64);
		Rect low = (Rect)coords.Invoke(new EditLandScript(), new object[] {new Vector2(0, 0), map, 5});
		Assert.Equal(new[] {0f, 0f, 5f, 5f}, new[] {low.x, low.y, low.width, low.height});
		// At u = 0.99 the brush would pass the 64-texel edge, so its width is trimmed to 3 and x +
		// width stays 64. At v = 0.5 it keeps its full height of 5, from 30 to 34.
		Rect high = (Rect)coords.Invoke(new EditLandScript(), new object[] {new Vector2(0.99f, 0.5f), map, 5});
		Assert.Equal(new[] {61f, 30f, 3f, 5f}, new[] {high.x, high.y, high.width, high.height});
		// A size of 0 still yields a single texel.
		Rect one = (Rect)coords.Invoke(new EditLandScript(), new object[] {new Vector2(0.5f, 0.5f), map, 0});
		Assert.Equal(new[] {32f, 32f, 1f, 1f}, new[] {one.x, one.y, one.width, one.height});
	}

	[Fact]
	public void AHackNumCatchesAChangeBehindItsBack()
	{
		Play.Practice();
		HackNum n = new HackNum(5);
		// Changes made through ChangeNum and SetNum keep the hidden check in step. Writing pFloat
		// directly, as below, must fail CheckNum and end the game.
		n.ChangeNum(2);
		n.SetNum(n.pFloat * 2);
		Assert.True(n.CheckNum());
		Assert.Equal("Play", GameScript.gState);
		n.pFloat = 20;
		Assert.False(n.CheckNum());
		Assert.Equal("are an idiot", GoodyScript.gDiedOf);
		Assert.Equal("Game Over", GameScript.gState);
	}
}
