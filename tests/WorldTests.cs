/*
 * Checks world behaviour: crash damage, wreck pieces, the pull back into the field, ship markers
 * and radar, buffered calls after deaths, incoming-fire warnings and network scope. Tests spawn
 * prefabs directly or through Network.Instantiate, run a counted number of frames, then assert on
 * GUI.drawn, the log, or private fields read by reflection.
 */
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Xunit;

public class WorldTests : Play {
	[Fact]
	public void ACrashCostsATenthOfTheSpeedAndAtZeroHPAsteroidAndTargetAreDestroyed() {
		// The rock starts at z 250 and moves at 1000 along -z, so within five frames it hits the
		// target; the target must end at 0 HP and both must be destroyed.
		GameObject asteroid = Spawn(Scene.asteroid, new Vector3(0, 500, 250));
		ShotListener target = Scene.target.GetComponent<ShotListener>();
		asteroid.rigidbody.velocity = new Vector3(0, 0, -1000);
		Frames(5);
		Assert.Equal(0, target.HP, 3);
		// Splitting on the phrase gives one more part than it occurs, so 2 means two logged
		// destructions: rock and target.
		Assert.Equal(2, log.ToString().Split("Object destroyed").Length - 1);
		Assert.True(asteroid == null && Scene.target == null);
	}

	[Fact]
	public void TheWreckFollowsTheMeanOfItsPiecesWhichVanishIn30To60Seconds() {
		GameObject wreck = Spawn(Scene.ship.GetComponent<PlayerController>().Corpse, new Vector3(10, 20, 30));
		// After three frames the corpse has four pieces, and none has a parent.
		Frames(3);
		GameObject[] pieces = Named("Piece");
		Assert.Equal(4, pieces.Length);
		Assert.Null(pieces[0].transform.parent);
		Object.Destroy(pieces[0]);
		Object.Destroy(pieces[1]);
		// With two pieces gone, the wreck must still sit at its spawn point.
		Frames(2);
		Near(new Vector3(10, 20, 30), wreck.transform.position);
		// After 29 × 50 more frames both remaining pieces survive; after another 31 × 50 both are
		// gone.
		Frames(29 * 50);
		Assert.Equal(2, Named("Piece").Length);
		Frames(31 * 50);
		Assert.Empty(Named("Piece"));
	}

	[Fact]
	public void OutsideTheFieldABodyIsPulledTowardTheOriginUntilItComesBack() {
		// Starting at x 1480 and moving at 1000, the rock is outside the field after two frames.
		GameObject rock = Spawn(Scene.asteroid, new Vector3(1480, 0, 0));
		rock.rigidbody.velocity = new Vector3(1000, 0, 0);
		Frames(2);
		rock.rigidbody.velocity = Vector3.zero;
		Vector3 at = rock.transform.position;
		Frames(1);
		// Outside the field, one frame adds -0.2 × position × deltaTime to the velocity; at x 1500
		// that is -300 × deltaTime along x.
		Near(-at * 0.2f * Time.deltaTime, rock.rigidbody.velocity);
		// At x 1000 the rock is inside the field, so after its velocity is cleared no pull builds
		// up over three frames.
		rock.transform.position = new Vector3(1000, 0, 0);
		Frames(1);
		rock.rigidbody.velocity = Vector3.zero;
		Frames(3);
		Near(Vector3.zero, rock.rigidbody.velocity);
	}

	[Fact]
	public void AnotherShipGetsAMarkerWithDistanceAndNameFadingAndARadarDot() {
		GameObject ship = Host("Ace");
		Place(ship, new Vector3(0, 1200, 0), Vector3.forward);
		Transform eye = Camera.main.transform;
		// Bob is 50 ahead and 10 to the right. The expected label is 50, his depth along the view,
		// not his straight distance of about 51.
		GameObject other = Other("Bob", eye.position + eye.forward * 50 + eye.rotation * Vector3.right * 10, Quaternion.identity);
		Frames(1);
		GUI.Control marker = Drawn("TargetTex");
		Assert.Equal(1, marker.color.a);
		Assert.NotNull(Drawn("Bob"));
		float depth;
		Assert.Contains(GUI.drawn, c => float.TryParse(c.text, out depth) && Mathf.Abs(depth - 50) < 0.1f);
		// Because Bob is to the right, his radar dot must land right of x 135.
		Assert.True(Drawn("RadarTarget").rect.x > 150 - 15);
		other.transform.position = eye.position + eye.forward * 20;
		Frames(1);
		// At 20 ahead the marker is drawn at half alpha.
		Assert.Equal(0.5f, Drawn("TargetTex").color.a, 3);
		Other("Cid", eye.position + eye.forward * 50, Quaternion.identity);
		Frames(1);
		// One radar disc, under both dots.
		Assert.Single(GUI.drawn, c => c.text == "RadarTex");
		Assert.Equal(2, GUI.drawn.FindAll(c => c.text == "RadarTarget").Count);
		Assert.True(GUI.drawn.FindIndex(c => c.text == "RadarTex") < GUI.drawn.FindIndex(c => c.text == "RadarTarget"));
	}

	[Fact]
	public void ADeathDropsOnlyTheDeadObjectsBufferedCalls() {
		GameObject ship = Host("Ace");
		// The rock is spawned with Network.Instantiate in group 0, so its spawn call is buffered.
		GameObject rock = (GameObject)Network.Instantiate(Scene.asteroid, new Vector3(0, -500, 0), Quaternion.identity, 0);
		Scene.target.SendMessage("Damage", new HelperClasses.BeamHelper { damage = 100 });
		// 30 damage equals the host ship's starting HP, so both the target and the ship die.
		ship.SendMessage("Damage", new HelperClasses.BeamHelper { damage = 30 });
		Frames(2);
		Assert.True(Scene.target == null && ship == null);
		// Reads the private static list of buffered calls to see what is left after the deaths.
		List<KeyValuePair<NetworkView, string>> calls = (List<KeyValuePair<NetworkView, string>>)typeof(Network).GetField("buffered", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
		// The field's 100 asteroids and the rock in the Target's group keep their spawns for late joiners.
		Assert.Equal(101, calls.Count);
		Assert.Contains(calls, c => c.Key == rock.networkView);
	}

	[Fact]
	public void AShotAcrossOurCameraWarnsUntilWarnTimeAndARepeatRenewsIt() {
		GameObject ship = Host("Ace");
		Place(ship, new Vector3(0, 1200, 0), Vector3.forward);
		Transform eye = Camera.main.transform;
		GameObject other = Other("Bob", eye.position + eye.forward * 300, Quaternion.LookRotation(eye.forward));
		NetworkPlayer owner = other.networkView.owner;
		// Bob's owner fires weapon 0 by RPC to the server, with a new view ID of its own.
		other.networkView.RPC("ShootWeapon", RPCMode.Server, Network.AllocateViewID(owner), 0);
		Frames(2);
		// The laser's owner destroys it; here that arrives as a destroy.
		Object.Destroy(Named("Laser(Clone)")[0]);
		Frames(48);
		// 48 frames after the laser is removed, a second shot with weapon 1 arrives.
		other.networkView.RPC("ShootWeapon", RPCMode.Server, Network.AllocateViewID(owner), 1);
		Frames(75);
		// 125 frames after the first shot, the warning still shows and only one threat is listed,
		// so the repeat renewed the entry rather than adding one.
		Assert.True(Shows("WARNING!!!"));
		Assert.True(Shows("INCOMING FIRE"));
		RadarGui radar = Camera.main.GetComponent<RadarGui>();
		Assert.Single((GameObject[])typeof(RadarGui).GetField("threats", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(radar));
		Frames(30);
		// 30 frames later the warning is gone, while Bob's marker remains.
		Assert.False(Shows("WARNING!!!"));
		Assert.NotNull(Drawn("Bob"));
	}

	[Fact]
	public void AnAsteroidInTheTriggerUnderOurCameraIsInScopeForUs() {
		GameObject ship = Host("Ace");
		Place(ship, new Vector3(0, 1200, 0), Vector3.forward);
		// The rock is spawned at z 500 and moved to 100 before any frame runs; its scope for our
		// player must follow each move into and out of the trigger ahead of the camera.
		GameObject rock = (GameObject)Network.Instantiate(Scene.asteroid, new Vector3(0, 1200, 500), Quaternion.identity, 1000);
		rock.transform.position = new Vector3(0, 1200, 100);
		Frames(1);
		Assert.True(rock.networkView.GetScope(Network.player));
		rock.transform.position = new Vector3(0, 1200, 500);
		Frames(1);
		Assert.False(rock.networkView.GetScope(Network.player));
		rock.transform.position = new Vector3(0, 1200, 100);
		Frames(1);
		Assert.True(rock.networkView.GetScope(Network.player));
	}
}
