using System;
using System.IO;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Each test plays the scene of example/Scene.cs afresh, with its own prefs file and log.</summary>
public abstract class Play : IDisposable {
	readonly TextWriter console = Console.Out;
	protected readonly StringWriter log = new StringWriter();

	protected Play() {
		PlayerPrefs.file = Path.GetTempFileName();
		Console.SetOut(log);
		Scene.Build();
	}

	public void Dispose() {
		Engine.Reset();
		Console.SetOut(console);
		File.Delete(PlayerPrefs.file);
	}

	protected static void Frames(int n) {
		for(; n > 0; n--) Engine.Frame();
	}

	protected static GUI.Control Drawn(string text) { return GUI.drawn.Find(c => c.text == text); }
	protected static bool Shows(string text) { return GUI.drawn.Exists(c => c.text.StartsWith(text)); }

	/// <summary>Clicks the control that shows this text, in the next frame.</summary>
	protected static void Click(string text) {
		Rect r = Drawn(text).rect;
		Input.Click(r.x + r.width / 2, r.y + r.height / 2);
		Frames(1);
	}

	protected static void Key(string name) {
		Input.Press(name);
		Frames(1);
		Input.Release(name);
	}

	/// <summary>Types the name into the lobby's field and starts a server; returns the host's ship.</summary>
	protected static GameObject Host(string name) {
		Frames(1);
		Input.Click(270, 50);
		Input.Type(name);
		Frames(1);
		Click("Start a Server");
		Input.MoveMouse(Screen.width / 2, Screen.height / 2);
		Frames(2);
		return GameObject.FindGameObjectsWithTag("Player")[0];
	}

	/// <summary>Puts the ship there, its camera looking that way.</summary>
	protected static void Place(GameObject ship, Vector3 at, Vector3 looking) {
		ship.transform.position = at;
		ship.transform.rotation = Quaternion.LookRotation(-looking);
	}

	/// <summary>Another peer's copy of a ship, as the network delivers it: another player owns it.</summary>
	protected static GameObject Other(string name, Vector3 at, Quaternion rotation) {
		GameObject other = (GameObject)UnityEngine.Object.Instantiate(Scene.ship, at, rotation);
		other.networkView.viewID = Network.AllocateViewID(new NetworkPlayer("10.0.0.2", 25000));
		other.networkView.RPC("SetUpRPC", RPCMode.AllBuffered, name);
		return other;
	}

	protected static GameObject Spawn(GameObject prefab, Vector3 at) {
		return (GameObject)UnityEngine.Object.Instantiate(prefab, at, Quaternion.identity);
	}

	protected static float HP(GameObject g) {
		return g.GetComponent<ShotListener>() != null ? g.GetComponent<ShotListener>().HP
			: g.GetComponent<AsteroidScript>() != null ? g.GetComponent<AsteroidScript>().HP : g.GetComponent<PlayerController>().HP;
	}

	protected static GameObject[] Named(string name) {
		return Array.FindAll(Engine.scene, g => g.name == name);
	}

	/// <summary>Runs frames until what comes from another socket has arrived.</summary>
	protected static void Until(Func<bool> done) {
		for(int i = 0; i < 500 && !done(); i++) {
			Thread.Sleep(2);
			Frames(1);
		}
		Assert.True(done());
	}

	protected static void Near(Vector3 expected, Vector3 actual) {
		Assert.True((expected - actual).magnitude < 0.01f, "expected " + expected + ", got " + actual);
	}
}
