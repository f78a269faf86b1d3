// The host's part that a Unity scene file and its prefabs would be: the scene and the prefabs, built from
// the game's own components, with plain values where the inspector held them. Textures are blank
// placeholders.
using UnityEngine;

/// <summary>
/// Only these four objects stay reachable once Build returns: ship and asteroid are prefabs, while
/// network and target are live scene objects.
/// </summary>
public static class Scene {
	public static GameObject network, target, ship, asteroid;

	/// <summary>Empties the engine, then builds the scene and its prefabs.</summary>
	public static void Build() {
		// Reset empties the object list, coroutines, input, GUI, physics and network, and reseeds
		// Random, so a second Build starts from scratch instead of adding to the first scene.
		Engine.Reset();

		GameObject burnMark = Prefab("BurnMark");
		burnMark.AddComponent<ScarFade>().FadeLength = 3;
		burnMark.GetComponent<Projector>().farClipPlane = 5;

		// The order of this array is kept when it is handed to the player as its Weapons: index 0
		// is the laser, 1 and 2 the rails.
		GameObject[] weapons = { Prefab("Laser"), Prefab("Rail"), Prefab("HeavyRail") };
		LaserFade laser = weapons[0].AddComponent<LaserFade>();
		laser.FadeLength = 1;
		laser.damage = 100;
		laser.impact = 100;
		laser.recoil = 100;
		laser.refire = 1;
		laser.penetration = 2;
		laser.BurnMark = burnMark;
		// For i = 1 (Rail) damage is 10, penetration 2 and hitPlayers false; for i = 2 (HeavyRail)
		// damage is 20, penetration 3 and hitPlayers true.
		for(int i = 1; i < 3; i++) {
			RailFade rail = weapons[i].AddComponent<RailFade>();
			rail.FadeLength = 0.5f;
			rail.damage = 10 * i;
			rail.impact = 500;
			rail.recoil = 300;
			rail.refire = 2;
			rail.penetration = i + 1;
			rail.hitPlayers = i == 2;
			rail.BurnMark = burnMark;
		}
		foreach(GameObject weapon in weapons) weapon.AddComponent<NetworkView>();

		GameObject shipCamera = Prefab("ShipCamera");
		// Camera.main returns the first scene object tagged MainCamera that has a Camera, so only
		// live instances of this prefab or of DeathCamera can be found, never the prefabs.
		shipCamera.tag = "MainCamera";
		RadarGui radar = shipCamera.AddComponent<RadarGui>();
		radar.playerCamera = shipCamera.AddComponent<Camera>();
		radar.TargetTex = Blank("TargetTex");
		radar.RadarTex = Blank("RadarTex");
		radar.RadarTarget = Blank("RadarTarget");
		radar.FadeStart = 30;
		radar.FadeEnd = 10;
		radar.WarnTime = 2;
		// A trigger sphere of radius 200 on a kinematic body, parented to the camera prefab.
		GameObject relevance = Child(shipCamera, "Relevance");
		Sphere(relevance, 200, true);
		relevance.AddComponent<Rigidbody>().isKinematic = true;
		relevance.AddComponent<RigidbodyFollow>();
		relevance.AddComponent<RelevanceTest>();

		GameObject particles = Prefab("SpeedParticles");
		particles.AddComponent<DirectionRotator>();

		GameObject corpse = Prefab("Corpse");
		corpse.AddComponent<CorpseDetection>();
		corpse.AddComponent<Rigidbody>();
		for(int i = 0; i < 4; i++) {
			GameObject piece = Child(corpse, "Piece");
			// Rotating (0, 0, 1.5) by i * 90 degrees about y gives the four pieces (0, 0, 1.5),
			// (1.5, 0, 0), (0, 0, -1.5) and (-1.5, 0, 0) around the corpse.
			piece.transform.position = Quaternion.Euler(0, i * 90, 0) * new Vector3(0, 0, 1.5f);
			piece.AddComponent<Rigidbody>();
			Sphere(piece, 1, false);
		}

		GameObject deathCamera = Prefab("DeathCamera");
		deathCamera.tag = "MainCamera";
		deathCamera.AddComponent<Camera>();
		deathCamera.AddComponent<DeathOrbit>().DeathLetters = new GUIStyle();

		ship = Prefab("Ship");
		ship.tag = "Player";
		PlayerController player = ship.AddComponent<PlayerController>();
		ship.AddComponent<Rigidbody>();
		ship.AddComponent<NetworkView>();
		Sphere(Child(ship, "Colliders"), 2, false);
		player.GunLocation = Child(ship, "Gun").transform;
		player.CameraPrefab = shipCamera;
		player.DeathCamera = deathCamera;
		player.SParticles = particles;
		player.Corpse = corpse;
		player.Weapons = weapons;
		player.DeadZone = Blank("DeadZone");
		player.TargetingTex = Blank("TargetingTex");
		player.CursorTex = Blank("CursorTex");

		asteroid = Prefab("Asteroid");
		asteroid.AddComponent<AsteroidScript>().HP = 50;
		asteroid.AddComponent<Rigidbody>();
		Sphere(asteroid, 10, false);
		asteroid.AddComponent<NetworkView>();

		// MakePrefab walks each object's tree when it is called, so it must come after all
		// children are attached; the ten marked objects then stay out of Engine.scene and get no
		// Start or events.
		foreach(GameObject prefab in new GameObject[] { burnMark, weapons[0], weapons[1], weapons[2], shipCamera, particles, corpse, deathCamera, ship, asteroid }) {
			Engine.MakePrefab(prefab);
		}

		// The objects made from here on are not marked, so they make up the running scene.
		network = new GameObject("Network");
		network.AddComponent<NetworkControl>().Player = ship;
		network.AddComponent<ChatGUI>().ChatFont = new GUIStyle();
		network.AddComponent<NetworkView>();

		new GameObject("AsteroidField").AddComponent<AsteroidField>().Asteroid = asteroid;

		GameObject gravity = new GameObject("Gravity");
		Sphere(gravity, 1500, true);
		gravity.AddComponent<GravityField>();

		target = new GameObject("Target");
		target.transform.position = new Vector3(0, 500, 200);
		Sphere(target, 10, false);
		target.AddComponent<ShotListener>().HP = 100;
		target.AddComponent<Rigidbody>();
		target.AddComponent<NetworkView>();
	}

	/// <summary>
	/// A plain object; it becomes a prefab only when it is passed to Engine.MakePrefab.
	/// </summary>
	static GameObject Prefab(string name) { return new GameObject(name); }

	static GameObject Child(GameObject parent, string name) {
		GameObject child = new GameObject(name);
		child.transform.parent = parent.transform;
		return child;
	}

	static void Sphere(GameObject g, float radius, bool trigger) {
		SphereCollider sphere = g.AddComponent<SphereCollider>();
		sphere.radius = radius;
		sphere.isTrigger = trigger;
	}

	/// <summary>
	/// A 1 by 1 texture that carries only its name, which the GUI stub prints for texture controls.
	/// </summary>
	static Texture2D Blank(string name) {
		Texture2D texture = new Texture2D(1, 1);
		texture.name = name;
		return texture;
	}
}
