// The scenes and prefabs that Unity would load from its scene and prefab files, built in code from
// the game's own classes with as few objects as the scripts need, and blank placeholder art.
using System;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// Builds in code the scenes and prefab assets the game would otherwise load from files, using
/// blank placeholder art. Register must run first. It maps "Menu" and each landscape name to a
/// builder in Engine.scenes, stores textures, sounds, skin and fonts in Resources.assets through
/// Named, and then calls Prefabs. Prefabs fills the static gParticle, gDetailPrefabs and gGrassMat
/// that every later land scene reads. Boot makes the Game object that carries the game-wide
/// scripts. A land scene adds a camera, terrain that EditLandScript builds from a generated height
/// map, the sea, seeded scenery pinned by DetailScript.PinDetails, a detail placer and a few sample
/// objects set on the ground by raycast, then a night sky for Forest or day lighting for the other
/// lands.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Each name becomes a blank 1x1 texture stored under "Textures/" plus the name.
	/// </summary>
	static readonly string[] gTextures = {"Steam", "singleplay", "multiplay", "help", "options", "resolution", "quality", "back",
		"1star", "2star", "3star", "4star", "5star", "6star", "Logo", "lite", "Pixel", "Melvatro", "Male", "Female", "menuup",
		"menuDown", "droidjoy", "healthbar", "healthbox", "friendly", "unfriendly", "jump", "chat"};
	static readonly string[] gFX = {"BloodSpurt", "Splash", "Dust", "Smoke", "Love", "Eat", "Swish"};
	static readonly string[] gDetails = {"grass", "bush", "fruit"};
	/// <summary>
	/// The shared particle prefab, used both by the FX bursts and by each land's emitter.
	/// </summary>
	static GameObject gParticle;
	/// <summary>
	/// Holds grass, bush and fruit at indices 0 to 2, then the tree at index 3 (gDetails.Length);
	/// Land names instances by these indices, so the order must stay.
	/// </summary>
	static GameObject[] gDetailPrefabs;
	/// <summary>
	/// One material shared by every detail renderer and by DayScript.pGrasses.
	/// </summary>
	static Material gGrassMat;

	static T Named<T>(T o, string path) where T : UnityEngine.Object
	{
		// Keeps only the part after the last slash, so "Prefabs/Beasts/X" is named "X"; a path
		// with no slash gives -1 + 1 = 0 and keeps the whole string.
		o.name = path.Substring(path.LastIndexOf('/') + 1);
		// Registering the same path again replaces the earlier asset.
		Resources.assets[path] = o;
		return o;
	}

	static GameObject Make(string name, Transform parent = null)
	{
		GameObject go = new GameObject();
		go.name = name;
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// Returns the same object, so it can be nested inside Named.
	/// </summary>
	static GameObject Prefab(GameObject go) { Engine.MakeAsset(go); return go; }

	public static void Register()
	{
		Engine.scenes["Menu"] = Menu;
		// Each delegate keeps its own landscape name and builds that land only when the scene is
		// loaded.
		foreach (string land in GameScript.gLandScapes) { string l = land; Engine.scenes[l] = () => Land(l); }
		foreach (string t in gTextures) Named(new Texture2D("", 1, 1), "Textures/" + t);
		foreach (string s in new[] {"rustle", "bigrustle", "water"}) Named(new AudioClip(), "Sounds/" + s);
		Named(new GUISkin(), "GameSkin");
		Named(new Font(), "MyriadSmall");
		Named(new Font(), "MyriadLarge");
		Prefabs();
	}

	/// <summary>
	/// The root carries the species script, a CharacterController and an AudioSource, and a child
	/// named "model" carries the Animation and MeshRenderer.
	/// </summary>
	static GameObject Beast(string species, float feet, Type script)
	{
		GameObject go = Make(species);
		go.Add(script);
		// The pivot is kept this far above the ground by CharacterController.Move: half the
		// species size for adults, a quarter for babies.
		go.AddComponent<CharacterController>().feet = feet;
		go.AddComponent<AudioSource>();
		GameObject model = Make("model", go.transform);
		model.AddComponent<Animation>();
		model.AddComponent<MeshRenderer>();
		return Prefab(go);
	}

	static void Prefabs()
	{
		for (int i = 0; i < GameScript.gSpecies.Length; i++)
		{
			string s = GameScript.gSpecies[i];
			float size = GameScript.gSizes[i];
			AudioClip talk = Named(new AudioClip(), "Sounds/" + s + "talk");
			AudioClip fight = Named(new AudioClip(), "Sounds/" + s + "fight");
			// The component is fetched by its type name and cast. Its talk and fight clips are the
			// same objects given to the two player prefabs below; babies get none.
			GoodyScript goody = (GoodyScript)Named(Beast(s, size / 2, typeof(GoodyScript)), "Prefabs/Beasts/" + s).GetComponent("GoodyScript");
			goody.pTalkSound = talk;
			goody.pFightSound = fight;
			foreach (string kind in new[] {"AIBeasts", "MUBeasts"})
			{
				// Makes "Prefabs/AIBeasts/<species>" with AIPlayerScript and
				// "Prefabs/MUBeasts/<species>" with MUPlayerScript.
				GameObject p = Named(Beast(s, size / 2, kind == "AIBeasts" ? typeof(AIPlayerScript) : typeof(MUPlayerScript)), "Prefabs/" + kind + "/" + s);
				PlayerScript ps = (PlayerScript)p.GetComponent(kind == "AIBeasts" ? "AIPlayerScript" : "MUPlayerScript");
				ps.pSpecies = s;
				ps.pTalkSound = talk;
				ps.pFightSound = fight;
			}
			Named(Beast(s, size / 4, typeof(BabyScript)), "Prefabs/Babies/" + s);
		}
		// gParticle is made a prefab but never Named, so it is reachable only through this field.
		gParticle = Make("particle");
		gParticle.AddComponent<ParticleScript>();
		gParticle.AddComponent<MeshRenderer>();
		Prefab(gParticle);
		foreach (string fx in gFX)
		{
			GameObject go = Make(fx);
			ParticleBurstScript b = go.AddComponent<ParticleBurstScript>();
			// Every FX prefab gets these same burst settings; they differ only in name.
			b.pHowMany = 4; b.pStartSpread = 0.3f; b.pMinSpeed = 1; b.pMaxSpeed = 3; b.pParticleLife = 1;
			b.pGravity = 2; b.pGrowthRate = 0.5f; b.pStartSize = 0.3f;
			b.pParticlePrefabs = new GameObject[] {gParticle};
			// The burst is one particle itself, so it goes when its life ends.
			go.AddComponent<ParticleScript>().pLifeTime = 1;
			go.AddComponent<MeshRenderer>();
			Named(Prefab(go), "Prefabs/FX/" + fx);
		}
		GameObject meat = Make("Meat");
		meat.AddComponent<MeatScript>();
		meat.AddComponent<MeshRenderer>();
		Named(Prefab(meat), "Prefabs/Meat");
		// Must be created before the Detail calls below, because each one assigns it to its
		// renderer.
		gGrassMat = new Material();
		// One slot more than gDetails, so the tree can go at the last index.
		gDetailPrefabs = new GameObject[gDetails.Length + 1];
		for (int i = 0; i < gDetails.Length; i++) gDetailPrefabs[i] = Prefab(Detail(gDetails[i]));
		gDetailPrefabs[gDetails.Length] = Prefab(Tree());
	}

	static GameObject Tree()
	{
		GameObject tree = Make("tree");
		Make("model", tree.transform).AddComponent<MeshRenderer>();
		GameObject poster = Make("poster", tree.transform);
		poster.AddComponent<MeshRenderer>();
		poster.AddComponent<PosterScript>();
		tree.AddComponent<TreePoster>();
		return tree;
	}

	static GameObject Detail(string kind)
	{
		GameObject go = Make(kind);
		GrassScript g = go.AddComponent<GrassScript>();
		g.pSpecies = kind;
		// Every detail kind gets the same frequency of 1.
		g.pFrequency = 1;
		go.AddComponent<MeshRenderer>().material = gGrassMat;
		return go;
	}

	/// <summary>
	/// Not part of Register's scene table; it makes the Game object separately.
	/// </summary>
	public static void Boot()
	{
		GameObject game = Make("Game");
		game.AddComponent<GameScript>();
		game.AddComponent<MUSScript>();
		game.AddComponent<CheatScript>();
		game.AddComponent<ProfanityScript>();
	}

	static GameObject Camera()
	{
		GameObject cam = Make("Main Camera");
		cam.AddComponent<Camera>();
		// The camera sits 30 units up and 20 back, with the default rotation.
		cam.transform.position = new Vector3(0, 30, -20);
		return cam;
	}

	static void Menu()
	{
		Camera();
		Make("Menu").AddComponent<FrontMenuScript>();
	}

	// Heights in the red channel, periodic over the 800-unit world, with a lake north of the start.
	static Texture2D HeightMap(string land, float height, float sea)
	{
		Texture2D t = new Texture2D(land, 64, 64);
		// Heath is shifted by 16 of the 64 pixels, a quarter period, so its hills differ from
		// those of the other lands.
		float phase = land == "Heath" ? 16 : 0;
		for (int y = 0; y < 64; y++)
		{
			for (int x = 0; x < 64; x++)
			{
				// Ranges from 8 - 5 - 3 = 0 to 8 + 5 + 3 = 16, and wraps at 64 pixels in both
				// directions.
				double h = 8 + 5 * Math.Sin(2 * Math.PI * (x + phase) / 64) * Math.Cos(2 * Math.PI * y / 64) + 3 * Math.Sin(4 * Math.PI * y / 64);
				// d is a quarter of the pixel distance from (40.5, 47), so a pixel 6 away gives d
				// = 1.5.
				double d = Math.Sqrt((x - 40.5) * (x - 40.5) + (y - 47) * (y - 47)) / 4;
				double k = Math.Min(1, Math.Max(0, 1.5 - d));
				// k is 1 within 2 pixels of the centre, which gives h = -12, and 0 beyond 6
				// pixels, which leaves h unchanged; between those it blends linearly.
				h = h * (1 - k) - 12 * k;
				// With sea 15 and height 60, h = 8 stores 23 / 60 ≈ 0.38 and the lake floor h =
				// -12 stores 3 / 60 = 0.05.
				t.SetPixel(x, y, new Color((float)((h + sea) / height), 0.5f, 0.3f, 1));
			}
		}
		return t;
	}

	/// <summary>
	/// Reads the terrain's colliders, so it gives ground heights only after the land has been
	/// built.
	/// </summary>
	static float Ground(float x, float z)
	{
		RaycastHit hit;
		Physics.Raycast(new Vector3(x, 1000, z), Vector3.down, out hit, 2000);
		return hit.point.y;
	}

	static void Land(string name)
	{
		GameObject cam = Camera();
		GameObject land = Make("Land");
		EditLandScript e = land.AddComponent<EditLandScript>();
		// 4 by 4 segments of 200 units make the 800-unit world over which the height map repeats.
		e.pSegs = new Vector2(4, 4);
		e.pUnit = 200;
		e.pHeight = 60;
		e.pSeaLevel = 15;
		// The same height and sea level are passed to HeightMap, so the stored fraction maps back
		// to the intended height.
		e.pLandTexture = HeightMap(name, e.pHeight, e.pSeaLevel);
		e.pGroundMaterial = new Material();
		// Built as the editor does it, through its own Build flag.
		e.Build = true;
		e.OnDrawGizmosSelected();
		Make("Sea").AddComponent<SeaScript>();

		// The centred land tiles cover about -506 to 294 until they first wrap, so scenery is placed there to be pinned.
		System.Random r = new System.Random(name.Length);
		// Six (x, z) pairs near the start are used first.
		float[] near = {1, 3, -2, 3, 3, 0, 0, -3, -3, -1, 2, -4};
		for (int i = 0; i < 90; i++)
		{
			// For example, i = 2 gives (3, 0, 0); from i = 6 on, x and z are random in -500 to
			// 289.
			Vector3 p = i < near.Length / 2 ? new Vector3(near[2 * i], 0, near[2 * i + 1]) : new Vector3(r.Next(-500, 290), 0, r.Next(-500, 290));
			// Details are named by their DetailPlacer prefab index, as the placer names and saves them.
			GameObject d = Object.Instantiate(gDetailPrefabs[i % 3], p, Quaternion.identity) as GameObject;
			d.name = "" + (i % 3);
		}
		GameObject trees = Make("Trees");
		trees.AddComponent<MassTreePosterScript>();
		for (int i = 0; i < 8; i++)
		{
			// The first tree goes at (-15, 10) and the other seven at random; all are named "3"
			// and parented under Trees.
			Vector3 p = new Vector3(i == 0 ? -15 : r.Next(-500, 290), 0, i == 0 ? 10 : r.Next(-500, 290));
			GameObject tree = Object.Instantiate(gDetailPrefabs[gDetails.Length], p, Quaternion.identity) as GameObject;
			tree.name = "" + gDetails.Length;
			tree.transform.parent = trees.transform;
		}
		DetailScript.PinDetails();

		GameObject placer = Make("Details");
		DetailPlacer dp = placer.AddComponent<DetailPlacer>();
		// The placer saves its details under the land's name.
		dp.pSaveName = name;
		dp.pDetails = gDetailPrefabs;

		GameObject pickup = Make("pickup");
		pickup.AddComponent<EdibleScript>().pRadius = 1;
		pickup.AddComponent<MeshRenderer>();
		// Placed on the ground at (6, -6).
		pickup.transform.position = new Vector3(6, Ground(6, -6), -6);

		GameObject emitter = Make("emitter");
		ParticleEmitterScript pe = emitter.AddComponent<ParticleEmitterScript>();
		pe.pParticleInterval = 0.5f; pe.pSpread = 1; pe.pStartSpread = 0.2f; pe.pParticleLife = 2;
		pe.pGravity = -1; pe.pGrowthRate = 0.3f; pe.pStartSize = 0.5f;
		pe.pParticlePrefabs = new GameObject[] {gParticle};
		// One unit above the ground at (-10, 12).
		emitter.transform.position = new Vector3(-10, Ground(-10, 12) + 1, 12);

		GameObject drop = Make("drop");
		DropScript dr = drop.AddComponent<DropScript>();
		dr.pGravity = 10; dr.pLifeTime = 3; dr.pStartSize = 0.2f; dr.pIsLit = true;
		drop.AddComponent<MeshRenderer>();
		// Starts 8 units above the ground at (2, 6).
		drop.transform.position = new Vector3(2, Ground(2, 6) + 8, 6);

		// Forest gets the NewDayScript sky; every other land gets DayScript lighting and sun
		// shafts.
		if (name == "Forest") Night(); else Day(cam);
	}

	static Color Grey(float v) { return new Color(v, v, v, 1); }

	static void Night()
	{
		GameObject sky = Make("Sky");
		NewDayScript nd = sky.AddComponent<NewDayScript>();
		Make("Sun", sky.transform).AddComponent<Light>();
		nd.pSkyMat = new Material();
		nd.pCloudMat = new Material();
		nd.pSunMat = new Material();
		TimeOfDay[] phases = {nd.pDawn, nd.pMid, nd.pSunSet, nd.pNight};
		Color[] fogs = {new Color(0.8f, 0.6f, 0.5f), new Color(0.7f, 0.8f, 0.9f), new Color(0.9f, 0.5f, 0.3f), new Color(0.1f, 0.1f, 0.2f)};
		string[] names = {"skydawn", "skymid", "skysunset", "skynight"};
		for (int i = 0; i < 4; i++)
		{
			phases[i].Fog = fogs[i];
			// Each cloud colour is the fog colour brightened by 10 percent.
			phases[i].Cloud = fogs[i] * 1.1f;
			// Sunlight follows the fog colour, except at night, when it is a dark 0.2 grey.
			phases[i].SunLight = i == 3 ? Grey(0.2f) : fogs[i];
			// The sun orb dims from 1 at dawn to 0.75, 0.5 and 0.25 at night.
			phases[i].SunOrb = Grey(1 - i * 0.25f);
			// Registered again each time Forest loads, replacing the textures stored under the
			// same paths.
			phases[i].SkyTex = Named(new Texture2D("", 1, 1), "Textures/" + names[i]);
		}
	}

	static void Day(GameObject cam)
	{
		cam.AddComponent<SunShafts>();
		GameObject sun = Make("Sun");
		sun.AddComponent<Light>();
		// An empty child of the sun, named "2polyplane".
		Make("2polyplane", sun.transform);
		DayScript ds = sun.AddComponent<DayScript>();
		ds.pAmbDay = Grey(0.6f); ds.pAmbNight = new Color(0.1f, 0.1f, 0.2f); ds.pAmbSunSet = new Color(0.6f, 0.4f, 0.3f); ds.pAmbDawn = new Color(0.5f, 0.4f, 0.4f);
		ds.pSunDay = Grey(1); ds.pSunNight = new Color(0.2f, 0.2f, 0.4f); ds.pSunSunSet = new Color(1, 0.5f, 0.2f); ds.pSunDawn = new Color(1, 0.7f, 0.5f);
		ds.pSkyDay = new Color(0.5f, 0.7f, 1); ds.pSkyNight = new Color(0, 0, 0.1f); ds.pSkySunSet = new Color(0.9f, 0.4f, 0.2f); ds.pSkyDawn = new Color(0.9f, 0.6f, 0.5f);
		// This is the same material every detail prefab renders with.
		ds.pGrasses = new Material[] {gGrassMat};
	}
}
