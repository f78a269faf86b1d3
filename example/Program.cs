// The start: builds the scene, then runs frames on commands read from standard input, one a line,
// until its end (see README.md).
using System;
using System.Globalization;
using UnityEngine;

public static class Program {
	public static void Main() {
		Scene.Build();
		string line;
		while((line = Console.ReadLine()) != null) {
			line = line.Trim();
			string[] words = line.Split(' ');
			string rest = line.Substring(words[0].Length).Trim();
			switch(words[0]) {
				case "frames":
					for(int i = int.Parse(rest); i > 0; i--) Engine.Frame();
					break;
				case "mouse":
					Input.MoveMouse(Number(words[1]), Number(words[2]));
					break;
				case "click":
					Input.Click(Number(words[1]), Number(words[2]));
					break;
				case "type":
					Input.Type(rest);
					break;
				case "press":
					Input.Press(rest);
					break;
				case "release":
					Input.Release(rest);
					break;
				case "axis":
					Input.SetAxis(words[1], Number(words[2]));
					break;
				case "gui":
					foreach(GUI.Control control in GUI.drawn) Console.WriteLine(control);
					break;
				case "objects":
					Objects();
					break;
				case "":
					break;
				default:
					Console.WriteLine("Unknown command: " + line);
					break;
			}
		}
	}

	static float Number(string word) { return float.Parse(word, CultureInfo.InvariantCulture); }

	/// <summary>Each object, and where one in front of the main camera stands on the screen (GUI x, y, depth).</summary>
	static void Objects() {
		Camera camera = Camera.main;
		foreach(GameObject g in Engine.scene) {
			string text = g.name + " at " + g.transform.position;
			Vector3 v = camera == null ? Vector3.zero : camera.WorldToViewportPoint(g.transform.position);
			if(v.z > 0) {
				text += string.Format(CultureInfo.InvariantCulture, " on screen ({0:0}, {1:0}) depth {2:0.0}", v.x * Screen.width, Screen.height - v.y * Screen.height, v.z);
			}
			Console.WriteLine(text);
		}
	}
}
