/*
 * Drives a hosted ship frame by frame through simulated mouse, axis and key input and checks
 * combat: steering and thrust, gun tracking, weapon firing and the refire wait, laser damage,
 * piercing and burn marks, rail hits, crash damage, and death, the wreck orbit and respawn. xUnit
 * builds a new instance for each fact, so every test starts from the ship that the constructor
 * places.
 */
using UnityEngine;
using Xunit;

/// <summary>The host's ship at (0,500,150) looking at the Target, at (0,500,200) with radius 10.</summary>
public class CombatTests : Play {
	readonly GameObject ship;

	public CombatTests() {
		ship = Host("Ace");
		Place(ship, new Vector3(0, 500, 150), Vector3.forward);
	}

	void Fire(string weapon) {
		Key(weapon);
		Key("Fire1");
	}

	[Fact]
	public void TheMousePastTheDeadZoneTurnsTheShipButNotAnotherPlayers() {
		GameObject other = Other("Bob", new Vector3(0, 500, 100), Quaternion.identity);
		Input.MoveMouse(300, 200);
		Frames(1);
		Vector3 spin = ship.rigidbody.angularVelocity;
		// Left of centre yaws about -up, above it pitches about +right.
		Assert.True(Vector3.Angle(spin, ship.transform.up) > 90);
		Assert.True(Vector3.Angle(spin, ship.transform.rotation * Vector3.right) < 90);
		Assert.False(Shows("Tracking"));
		Near(Vector3.zero, other.rigidbody.angularVelocity);
	}

	[Fact]
	public void VerticalThrustsAlongTheViewOnlyOneWayAndTheParticlesFaceTheMotion() {
		Input.SetAxis("Vertical", -1);
		Frames(5);
		Near(Vector3.zero, ship.rigidbody.velocity);
		Input.SetAxis("Vertical", 1);
		Frames(5);
		// With precision 1, xUnit rounds both values to one decimal, so the angle must be under
		// 0.05 degrees.
		Assert.Equal(0, Vector3.Angle(ship.rigidbody.velocity, Camera.main.transform.forward), 1);
		Frames(1);
		Near(ship.rigidbody.velocity.normalized, Named("SpeedParticles(Clone)")[0].transform.forward);
	}

	[Fact]
	public void HorizontalRollsAndAlignSlowsTheSpin() {
		Input.SetAxis("Horizontal", 1);
		Frames(10);
		Assert.Equal(0, Vector3.Angle(ship.rigidbody.angularVelocity, ship.transform.forward), 1);
		Input.SetAxis("Horizontal", 0);
		float spin = ship.rigidbody.angularVelocity.magnitude;
		Input.Press("Align");
		Frames(10);
		Assert.True(ship.rigidbody.angularVelocity.magnitude < spin / 2);
	}

	[Fact]
	public void InsideTheDeadZoneTheGunTracksTheAim() {
		Input.MoveMouse(562, 334);
		Transform gun = ship.GetComponent<PlayerController>().GunLocation;
		Ray aim = Camera.main.ScreenPointToRay(Input.mousePosition);
		float before = Vector3.Angle(gun.forward, -aim.direction);
		Frames(20);
		Assert.True(Shows("Tracking"));
		Assert.True(Vector3.Angle(gun.forward, -aim.direction) < before / 2);
	}

	[Fact]
	public void FirePutsTheWeaponAtTheGunWithRecoilAndWaitsForRefire() {
		Fire("1");
		GameObject laser = Named("Laser(Clone)")[0];
		Assert.Equal(ship.GetComponent<PlayerController>().GunLocation, laser.transform.parent);
		Near(ship.transform.forward * 100 * Time.deltaTime, ship.rigidbody.velocity);
		Input.Press("Fire1");
		// Holding Fire1 for 45 more frames brings no second laser, but one appears by frame 55, so
		// the refire wait lies between those two counts.
		Frames(45);
		Assert.Equal(new[] { laser }, Named("Laser(Clone)"));
		Frames(10);
		Assert.Contains(Named("Laser(Clone)"), l => l != laser);
	}

	[Fact]
	public void AWeaponNumberOutOfRangeFiresNothing() {
		int count = Engine.scene.Length;
		// In this stub an RPC runs at once on this object whatever the mode, so weapon numbers 3
		// and -1 both reach ShootWeapon before the frame is run.
		ship.networkView.RPC("ShootWeapon", RPCMode.Server, Network.AllocateViewID(), 3);
		ship.networkView.RPC("ShootWeapon", RPCMode.Server, Network.AllocateViewID(), -1);
		Frames(1);
		Assert.Equal(count, Engine.scene.Length);
	}

	[Fact]
	public void TheLaserDamagesEachStepPushesAndLeavesBurnMarksThatFade() {
		Fire("1");
		Frames(1);
		// The expected HP is 100 - 100 * 0.98 * 0.02 = 100 - 1.96 = 98.04, compared to three
		// decimals.
		Assert.Equal(100 - 100 * 0.98f * 0.02f, HP(Scene.target), 3);
		Assert.True(Scene.target.rigidbody.velocity.z > 0);
		GameObject mark = Named("BurnMark(Clone)")[0];
		Assert.Equal(Scene.target.transform, mark.transform.parent);
		float clip = mark.GetComponent<Projector>().farClipPlane;
		Frames(50);
		Assert.Empty(Named("Laser(Clone)"));
		Assert.True(mark.GetComponent<Projector>().farClipPlane < clip);
		Frames(150);
		// A destroyed object compares equal to null under the stub's Object operator, so this
		// checks that the mark was destroyed.
		Assert.True(mark == null);
	}

	[Fact]
	public void TheLaserPiercesUpToItsPenetrationNearestFirstAndTriggersDoNotCount() {
		// Along the +z line of fire from z 150, the trigger comes first at 170, then the Target at
		// 200, near at 230 and far at 260. Only far is expected to keep its 50.
		GameObject far = Spawn(Scene.asteroid, new Vector3(0, 500, 260));
		GameObject near = Spawn(Scene.asteroid, new Vector3(0, 500, 230));
		SphereCollider trigger = new GameObject("Trigger").AddComponent<SphereCollider>();
		trigger.transform.position = new Vector3(0, 500, 170);
		trigger.radius = 5;
		trigger.isTrigger = true;
		Fire("1");
		Frames(5);
		Assert.True(HP(Scene.target) < 100);
		Assert.True(HP(near) < 50);
		Assert.Equal(50, HP(far));
	}

	[Fact]
	public void TheRailHitsOnceAndPassesOverShipsUnlessHitPlayers() {
		GameObject other = Other("Bob", new Vector3(0, 500, 170), Quaternion.identity);
		Fire("2");
		Frames(100);
		Assert.Equal(90, HP(Scene.target));
		Assert.Equal(30, HP(other));
		Fire("3");
		Assert.Equal(70, HP(Scene.target));
		Assert.Equal(10, HP(other));
	}

	[Fact]
	public void ACrashCostsATenthOfTheSpeedToBothSides() {
		ship.rigidbody.velocity = new Vector3(0, 0, 50);
		Frames(40);
		Assert.Equal(25, HP(ship), 3);
		// The Target's drop from 100 to 95 is a tenth of the 50 units of closing speed.
		Assert.Equal(95, HP(Scene.target), 3);
		Assert.True(Shows("CURRENT HP = 25"));
	}

	[Fact]
	public void AtZeroHPTheShipDiesIntoAWreckAndRespawns() {
		ship.rigidbody.velocity = new Vector3(0, 0, 300);
		Frames(10);
		Assert.True(ship == null);
		GameObject wreck = Named("Corpse(Clone)")[0];
		Near(new Vector3(0, 0, 300), wreck.rigidbody.velocity);
		DeathOrbit orbit = Camera.main.GetComponent<DeathOrbit>();
		Frames(50);
		Vector3 toWreck = wreck.transform.position - Camera.main.transform.position;
		Assert.Equal(orbit.distance, toWreck.magnitude, 2);
		Assert.Equal(0, Vector3.Angle(Camera.main.transform.forward, toWreck), 1);
		Assert.True(Shows("YOU ARE DEAD."));
		Assert.True(Shows("Respawn in 5"));
		// After 50 + 215 = 265 frames from death, no RESPAWN button shows yet; by 275 frames it is
		// there to click.
		Frames(215);
		Assert.False(Shows("RESPAWN"));
		Frames(10);
		Click("RESPAWN");
		Frames(1);
		Assert.Single(GameObject.FindGameObjectsWithTag("Player"));
		Assert.True(orbit == null && wreck == null);
	}
}
