// The console program that stands in for Unity's player: it runs the frames, takes typed
// commands on stdin and prints what the screen shows.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;
using UnityEngine;

public static class Player
{
	/// <summary>
	/// Fixed frame length: each Engine.Step advances the game by this, so one game second is 30
	/// steps.
	/// </summary>
	public const float gStep = 1f / 30f;
	// Run by the player, game time never runs ahead of the wall clock; tests step without waiting.
	public static bool gRealTime = true;
	static Stopwatch gClock = new Stopwatch();
	/// <summary>
	/// Game time run so far, which Frames measures against gClock to keep the two in step.
	/// </summary>
	static double gGameTime;

	public static void Boot()
	{
		Engine.Reset();
		// The invariant culture keeps decimal points as dots in the numbers Show prints and Do
		// parses.
		CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
		Scenes.Register();
		Scenes.Boot();
		// Restarting the clock and zeroing game time together lets real-time pacing start from
		// zero.
		gClock.Restart();
		gGameTime = 0;
		Frames(0.2f);
	}

	public static void Frames(float seconds)
	{
		// The 0.0001 margin absorbs float drift. Frames(gStep) runs one step, and Frames(0.2f)
		// runs six, with t at 0, 1/30 and so on up to 5/30.
		for (float t = 0; t < seconds - 0.0001f; t += gStep)
		{
			if (gRealTime)
			{
				// Milliseconds by which game time after this step would lead the wall clock. When
				// the game is behind, nothing sleeps and steps run back to back without catching
				// up.
				int ahead = (int)((gGameTime + gStep) * 1000 - gClock.Elapsed.TotalMilliseconds);
				if (ahead > 0) Thread.Sleep(ahead);
			}
			Engine.Step(gStep);
			gGameTime += gStep;
		}
	}

	/// <summary>
	/// Joins the words from index from, leaving off the last less words. For "hold W+A 2" with from
	/// 1 and less 1, this gives "W+A".
	/// </summary>
	static string Words(string[] w, int from, int less) { return string.Join(" ", w, from, w.Length - from - less); }

	// Runs one typed command; returns false on quit.
	public static bool Do(string line)
	{
		string[] w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		if (w.Length == 0) return true;
		switch (w[0].ToLowerInvariant())
		{
			case "click":
				string label = Words(w, 1, 0);
				// Searches only what the last frame drew, and takes the first button whose text
				// matches, ignoring case.
				GUI.Item b = GUI.items.Find(i => i.kind == "button" && string.Equals(i.text, label, StringComparison.OrdinalIgnoreCase));
				if (b == null) { Console.WriteLine("no button " + label); return true; }
				// Aims at the button's centre, flipping y because the GUI rect counts from the top
				// and mousePosition from the bottom.
				Input.mousePosition = new Vector3(b.rect.x + b.rect.width / 2, UnityEngine.Screen.height - (b.rect.y + b.rect.height / 2), 0);
				// Holding Mouse0 for exactly one frame gives the game a press followed by a
				// release.
				Input.held.Add("Mouse0");
				Frames(gStep);
				Input.held.Remove("Mouse0");
				Frames(0.2f);
				break;
			case "hold":
				// The last word is the seconds to hold, and the words between are keys joined by
				// '+'.
				float secs = float.Parse(w[w.Length - 1], CultureInfo.InvariantCulture);
				string[] keys = Words(w, 1, 1).Split('+');
				foreach (string k in keys) Input.held.Add(k);
				Frames(secs);
				foreach (string k in keys) Input.held.Remove(k);
				Frames(0.1f);
				break;
			case "type":
				// A typed backslash-n becomes a newline, which also holds Return for its one
				// frame.
				foreach (char c in Words(w, 1, 0).Replace("\\n", "\n"))
				{
					Event.current.character = c;
					if (c == '\n') Input.held.Add("Return");
					Frames(gStep);
					Input.held.Remove("Return");
				}
				Frames(gStep);
				break;
			case "mouse":
				Input.mousePosition = new Vector3(float.Parse(w[1], CultureInfo.InvariantCulture), float.Parse(w[2], CultureInfo.InvariantCulture), 0);
				Frames(gStep);
				break;
			case "wait":
				Frames(float.Parse(w[1], CultureInfo.InvariantCulture));
				break;
			case "pause":
				Engine.SendAll("OnApplicationPause", true);
				Frames(0.2f);
				break;
			case "quit":
				Engine.SendAll("OnApplicationQuit");
				return false;
			default:
				Console.WriteLine("commands: click LABEL, hold KEYS SECONDS, type TEXT, mouse X Y, wait SECONDS, pause, quit");
				return true;
		}
		return true;
	}

	// What the screen shows: the GUI drawn in the last frame, then the 3D view as a list.
	public static string Show()
	{
		StringBuilder s = new StringBuilder();
		foreach (GUI.Item i in GUI.items)
		{
			string t = i.ToString();
			if (t.Trim() != "") s.AppendLine(t.TrimEnd());
		}
		Camera[] cams = Camera.allCameras;
		Light sun = null;
		// The sun is the first active object with a Light, in Engine.all order.
		foreach (GameObject go in Engine.all.ToArray()) if (sun == null && go.activeInHierarchy) sun = go.Get<Light>();
		// The light and fog stand for the colours of the 3D picture.
		s.AppendLine(sun == null ? "view:" : "view: light " + sun.intensity.ToString("0.00") + " " + sun.color + " fog " + RenderSettings.fogColor);
		if (cams.Length == 0) return s.ToString();
		Transform cam = cams[0].transform;
		List<KeyValuePair<float, string>> seen = new List<KeyValuePair<float, string>>();
		foreach (GameObject go in Engine.all.ToArray())
		{
			Renderer r = go.Get<Renderer>();
			if (r == null || !r.enabled || !go.activeInHierarchy) continue;
			// Turns the offset into camera space, where z points forward.
			Vector3 v = Quaternion.Apply(cam.rotation.Inverse(), go.transform.position - cam.position);
			float d = v.magnitude;
			if (d > 100 || v.z <= 0) continue;
			// A child named "model" is listed under its parent's name.
			GameObject named = go.name == "model" && go.transform.parent != null ? go.transform.parent.gameObject : go;
			// Bearing in whole degrees: 0 is straight ahead, and its sign follows v.x.
			string bearing = (Math.Atan2(v.x, v.z) * 180 / Math.PI).ToString("0");
			seen.Add(new KeyValuePair<float, string>(d, "  " + named.name.Replace("(Clone)", "") + " " + d.ToString("0.0") + " " + bearing));
		}
		seen.Sort((a, b) => a.Key.CompareTo(b.Key));
		// Lists only the 15 nearest.
		for (int i = 0; i < seen.Count && i < 15; i++) s.AppendLine(seen[i].Value);
		return s.ToString();
	}

	public static void Main()
	{
		Boot();
		Console.Write(Show());
		// The game runs on while the player waits for the next command, as Unity's player does.
		BlockingCollection<string> lines = new BlockingCollection<string>();
		new Thread(() =>
		{
			string l;
			while ((l = Console.ReadLine()) != null) lines.Add(l);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		while (!lines.IsCompleted)
		{
			// TryTake does not block, so without a command the game still steps a frame each pass.
			if (!lines.TryTake(out string line)) Frames(gStep);
			else if (!Do(line)) break;
			else Console.Write(Show());
		}
	}
}
