// Stand-in for Unity's immediate-mode GUI (UnityEngine): it records what is drawn each frame so the
// console player can print it, and answers clicks and typed characters.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Texture : Object
	{
	}

	public class Font : Object
	{
	}

	public class GUISkin : Object
	{
		public Font font { internal get; set; }
	}

	public class GUIStyle
	{
		internal string pName;
		public static implicit operator GUIStyle(string n) { return new GUIStyle { pName = n }; }
	}

	public class Event
	{
		public static Event current { get; } = new Event();
		public char character { get; set; }
	}

	public static class GUI
	{
		internal class Item
		{
			internal string kind, text;
			internal Rect rect;
			public override string ToString()
			{
				switch (kind)
				{
					case "button": return "[" + text + "]";
					case "picture": return "<" + text + " " + rect.width.ToString("0.#") + "x" + rect.height.ToString("0.#") + ">";
					case "text": return "{" + text + "}";
					case "slider": return "slider " + text;
					default: return text;
				}
			}
		}

		internal static List<Item> items = new List<Item>();
		static List<Item> gDrawing = new List<Item>();
		internal static string focused;
		static string gNextName;
		internal static bool clicked;

		public static GUISkin skin { internal get; set; }
		public static Color color { internal get; set; }

		internal static void Begin() { gDrawing = new List<Item>(); clicked = false; }
		internal static void End() { items = gDrawing; }

		static void Add(string kind, Rect r, string text) { gDrawing.Add(new Item { kind = kind, rect = r, text = text }); }

		static Vector3 Mouse() { return new Vector3(Input.mousePosition.x, Screen.height - Input.mousePosition.y, 0); }

		static bool Click(Rect r)
		{
			if (clicked || !Input.Down(KeyCode.Mouse0) || !r.Contains(Mouse())) return false;
			clicked = true;
			return true;
		}

		static string Name(Texture t) { return t == null ? "" : t.name; }

		public static void Label(Rect r, string text) { Add("label", r, text); }
		public static void Label(Rect r, string text, GUIStyle style) { Add("label", r, text); }
		public static void Box(Rect r, string text) { Add("box", r, text); }
		public static bool Button(Rect r, string text) { Add("button", r, text); return Click(r); }
		public static bool Button(Rect r, Texture t) { Add("button", r, Name(t)); return Click(r); }
		public static bool Button(Rect r, Texture t, GUIStyle style) { Add("button", r, Name(t)); return Click(r); }
		public static void DrawTexture(Rect r, Texture t) { Add("picture", r, Name(t)); }

		public static float HorizontalSlider(Rect r, float value, float min, float max)
		{
			if (Input.GetKey(KeyCode.Mouse0) && r.Contains(Mouse()))
				value = min + (Mouse().x - r.x) / r.width * (max - min);
			Add("slider", r, value.ToString("0.##"));
			return value;
		}

		public static string TextArea(Rect r, string text)
		{
			if (text == null) text = "";
			if (focused != null && focused == gNextName && Event.current.character != 0)
			{
				text += Event.current.character;
				Event.current.character = (char)0;
			}
			gNextName = null;
			Add("text", r, text);
			return text;
		}

		public static void SetNextControlName(string n) { gNextName = n; }
		public static void FocusControl(string n) { focused = n; }
	}
}
