// Stand-in for the Unity engine: the keyboard and mouse, which the host sets, and the immediate-mode
// GUI, which records each control drawn and answers the host's clicks and typing.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		static HashSet<string> held = new HashSet<string>(), down = new HashSet<string>();
		static Dictionary<string, float> axes = new Dictionary<string, float>();
		static Vector2 mouse;
		internal static Vector2? click;
		internal static string typed;

		/// <summary>Origin at the bottom left.</summary>
		public static Vector3 mousePosition { get { return new Vector3(mouse.x, Screen.height - mouse.y, 0); } }
		public static bool GetButton(string name) { return held.Contains(name); }
		public static bool GetButtonDown(string name) { return down.Contains(name); }
		public static bool GetKeyDown(string name) { return down.Contains(name); }
		public static float GetAxis(string name) { float v; return axes.TryGetValue(name, out v) ? v : 0; }

		/// <summary>Host-side: a button or key goes down, for one frame, and stays held until released.</summary>
		public static void Press(string name) { if(held.Add(name)) down.Add(name); }
		public static void Release(string name) { held.Remove(name); }
		public static void SetAxis(string name, float value) { axes[name] = value; }
		/// <summary>Host-side: screen point with the origin at the top left, as the GUI has it.</summary>
		public static void MoveMouse(float x, float y) { mouse = new Vector2(x, y); }
		public static void Click(float x, float y) { MoveMouse(x, y); click = mouse; }
		public static void Type(string text) { typed += text; }

		internal static void EndFrame() {
			down.Clear();
			click = null;
			typed = null;
		}

		internal static void Clear() {
			EndFrame();
			held.Clear();
			axes.Clear();
			MoveMouse(Screen.width / 2, Screen.height / 2);
		}
	}

	public class GUIStyle { }

	public class Texture : Object { }

	/// <summary>A name only: a blank placeholder, there is no art here.</summary>
	public class Texture2D : Texture {
		public Texture2D(int width, int height) { }
	}

	public static class GUI {
		/// <summary>Host-side: one control as drawn, in screen coordinates.</summary>
		public class Control {
			public string kind, text;
			public Rect rect;
			public Color color;
			public override string ToString() { return kind + " " + rect + " \"" + text + "\" " + color; }
		}

		static readonly Color white = new Color(1, 1, 1, 1);
		public static Color color = white;
		static List<Control> drawing = new List<Control>();
		static Stack<Vector2> groups = new Stack<Vector2>();
		static Vector2 offset;
		static string nextName, focus;

		/// <summary>Host-side: what the last frame's OnGUI drew.</summary>
		public static List<Control> drawn { get; private set; } = new List<Control>();

		static Rect Draw(string kind, Rect rect, string text) {
			rect.x += offset.x;
			rect.y += offset.y;
			drawing.Add(new Control { kind = kind, rect = rect, text = text, color = color });
			return rect;
		}

		static bool Clicked(Rect screenRect) { return Input.click.HasValue && screenRect.Contains(Input.click.Value); }
		static string Name(Texture image) { return image == null ? "" : image.name; }

		public static void Label(Rect position, string text) { Draw("Label", position, text); }
		public static void Label(Rect position, string text, GUIStyle style) { Draw("Label", position, text); }
		public static void Label(Rect position, Texture image) { Draw("Label", position, Name(image)); }
		public static void Box(Rect position, string text) { Draw("Box", position, text); }
		public static void Box(Rect position, Texture image) { Draw("Box", position, Name(image)); }
		public static bool Button(Rect position, string text) { return Clicked(Draw("Button", position, text)); }

		public static string TextField(Rect position, string text, GUIStyle style) { return TextField(position, text); }
		public static string TextField(Rect position, string text) {
			text = text ?? "";
			Rect screenRect = Draw("TextField", position, text);
			string key = nextName ?? "TextField" + screenRect;
			nextName = null;
			if(Clicked(screenRect)) focus = key;
			if(focus == key && Input.typed != null) {
				text += Input.typed;
				Input.typed = null;
				drawing[drawing.Count - 1].text = text;
			}
			return text;
		}

		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) {
			Rect screenRect = Draw("HorizontalSlider", position, "");
			if(Clicked(screenRect)) value = leftValue + (Input.click.Value.x - screenRect.x) / screenRect.width * (rightValue - leftValue);
			drawing[drawing.Count - 1].text = value.ToString("0.00");
			return value;
		}

		public static void BeginGroup(Rect position) {
			groups.Push(offset);
			offset = new Vector2(offset.x + position.x, offset.y + position.y);
		}
		public static void EndGroup() { offset = groups.Pop(); }
		public static void SetNextControlName(string name) { nextName = name; }
		public static void FocusControl(string name) { focus = name; }

		internal static void Begin() {
			drawing = new List<Control>();
			groups.Clear();
			offset = new Vector2(0, 0);
			color = white;
			// A click gives the focus to the field it falls in, or to none.
			if(Input.click.HasValue) focus = null;
		}

		internal static void End() { drawn = drawing; }

		internal static void Clear() {
			Begin();
			End();
			focus = null;
		}
	}
}
