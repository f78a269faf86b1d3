/*
 * Drives one networked ship. The owning peer turns the mouse's offset from screen centre into
 * steering or aiming, reads keyboard axes for roll and thrust, and draws its HUD. Firing goes
 * through an RPC to all peers, so every copy spawns the same weapon prefab, and further shots are
 * blocked until ShotTimer runs out. Collision and beam damage are replicated by NetDamage, and
 * when HP falls to 0 KillThis runs the Die coroutine on every peer. Die removes the colliders,
 * leaves a moving corpse and gives the owner a death camera wired to NetworkControl. currentWeapon
 * is kept in step through OnSerializeNetworkView.
 */
using UnityEngine;
using System.Collections;

public class PlayerController : MonoBehaviour {
	
	/// <summary>
	/// These are the half-sizes in pixels of the central box. Inside it the mouse aims the gun;
	/// outside it the mouse steers the ship.
	/// </summary>
	public float deadZoneX = 100;
	public float deadZoneY = 100;
	public float EnginePower = 600;
	Vector2 Centre;
	public GameObject CameraPrefab;
	public GameObject DeathCamera;
	public GameObject SParticles;
	public GameObject Corpse;
	public GameObject[] Weapons;
	Transform ActiveCam;
	public Texture2D DeadZone;
	public Texture2D TargetingTex;
	public Texture2D CursorTex;
	
	public Transform GunLocation;
	/// <summary>
	/// Keys 1, 2 and 3 select indices 0, 1 and 2, so the default is the third weapon.
	/// </summary>
	int currentWeapon = 2;
	
	public float HP = 30;
	/// <summary>
	/// Seconds until CanShoot is restored. Each shot sets it to 100 unless ResetRefire replaces
	/// that value.
	/// </summary>
	float ShotTimer;
	bool CanShoot;
	bool isDead;
	
	string PlayerName;
	NetworkControl maker;
	
	/// <summary>
	/// x and y hold the smoothed GUI position of the aim marker. z holds Distance: 100 when the
	/// mouse is inside the box on both axes, otherwise 0.
	/// </summary>
	Vector3 TargetingLoc;
	
	void OnNetworkInstantiate(NetworkMessageInfo info) {
    // Network Instantiated object
		if(networkView.isMine)
		{
			// Only the owner gets a camera. It is placed at a fixed local offset, parented to the
			// ship and turned to face local -z.
			GameObject theObject = (GameObject) Instantiate(CameraPrefab, transform.TransformPoint(-0.730295f, 0.6298237f, -1.136716f), Quaternion.identity);
			GameObject Particles = (GameObject) Instantiate(SParticles, transform.position + new Vector3(0,0,0), Quaternion.identity);
			ActiveCam = theObject.transform;
			ActiveCam.parent = this.transform;
			ActiveCam.localRotation = Quaternion.LookRotation(-Vector3.forward);
			
			Particles.transform.parent = this.transform;
			Screen.showCursor = false;
		}
	}
	
	public void SetUp(string newName, NetworkControl creator)
	{
		// AllBuffered replays the name to peers that join later. maker is stored only on the
		// calling peer.
		networkView.RPC("SetUpRPC", RPCMode.AllBuffered, newName);
		maker = creator;
	}
	
	[RPC]
	void SetUpRPC(string newName)
	{
		PlayerName = newName;
	
	}
	
	public string GetName()
	{
		return PlayerName;
	}
	
	void FixedUpdate () {
		if(Input.GetButton("Fire1"))
		{
			// Only the owner asks every peer to fire. The view ID is allocated on the owner's
			// side.
			if(networkView.isMine)
			{
				if(CanShoot)
				{
					// The view ID is allocated by the owner and shared with every peer through
					// ShootWeapon.
					NetworkViewID newID = Network.AllocateViewID();
					networkView.RPC("ShootWeapon", RPCMode.All, newID, currentWeapon);
				}
			}
		}
		
		if(networkView.isMine)
		{
			MoveByInput();
		}
	}
	
	void Update () {
		
		if(Input.GetKeyDown("1"))
		{
			currentWeapon = 0;
		}
		if(Input.GetKeyDown("2"))
		{
			currentWeapon = 1;
		}
		if(Input.GetKeyDown("3"))
		{
			currentWeapon = 2;
		}
	
		// CanShoot starts false and ShotTimer starts at 0, so the first Update already enables
		// firing.
		if(!CanShoot)
		{
			ShotTimer -= Time.deltaTime;
		}
		
		if(ShotTimer <= 0)
		{
			CanShoot = true;
		}
	}
	
	[RPC]
	void ShootWeapon(NetworkViewID newID, int weaponNumber)
	{
		// An index outside Weapons fires nothing and leaves the timer unchanged.
		if(Weapons == null || weaponNumber < 0 || weaponNumber >= Weapons.Length)
		{
			return;
		}
		GameObject laser = (GameObject) Instantiate(Weapons[weaponNumber], GunLocation.position, GunLocation.rotation);
		HelperClasses.ShooterInfo info = new HelperClasses.ShooterInfo();
		info.shooter = this.gameObject;
		info.gun = GunLocation;
		info.ID = newID;
		// ShotTimer is set before Activate, so if Activate sends ResetRefire back, that rate
		// replaces the 100.
		ShotTimer = 100;
		laser.SendMessage("Activate", info);
		CanShoot = false;
	}
	
	void ResetRefire(float newRate)
	{
		ShotTimer = newRate;
	}
	
	/// <summary>
	/// Hit damage is applied on every copy, not only where the hit was seen.
	/// </summary>
	void Damage(HelperClasses.BeamHelper info)
	{
		// The struct is unpacked because the RPC carries only floats and vectors.
		float damage = info.damage;
		float impact = info.impact;
		Vector3 point = info.point;
		Vector3 angle = info.angle;
		networkView.RPC("NetDamage", RPCMode.All, damage, impact, point, angle);
	}

	[RPC]	
	void NetDamage(float damage, float impact, Vector3 point, Vector3 angle)
	{
		// Every peer subtracts on its own, so HP agrees across peers only while every peer
		// receives every NetDamage.
		HP -= damage;
		if(HP <= 0)
		{
			if(!isDead)
			{
				// Only the owner sends KillThis. KillThis checks isDead itself, so a repeat after
				// death starts no second coroutine.
				if(networkView.isMine)
				{
					networkView.RPC("KillThis", RPCMode.All);
				}
			}
			Debug.Log("AAARRRRRRGH!");
		}
		if(rigidbody)
		{
			// Pushes opposite to angle, scaled by impact, at the hit point.
			rigidbody.AddForceAtPosition(-angle * impact, point);
		}
	}
	
	void Damage(float damageTaken)
	{
		HP -= damageTaken;
		if(HP <= 0)
		{
			if(!isDead)
			{
				// Unlike NetDamage, this overload sends KillThis from whichever peer runs it.
				networkView.RPC("KillThis", RPCMode.All);
			}
			Debug.Log("AAARRRRRRGH!");
		}
	}
	
	[RPC]
	void KillThis()
	{
		if(!isDead)
		{
			StartCoroutine(Die());
		}
	}
	
	IEnumerator Die()
	{
		isDead = true;
		// The colliders are removed first, then one physics step passes. The corpse then copies
		// the ship's position, rotation, velocity and spin, so its motion carries on.
		Transform colliderHolder = transform.Find("Colliders");
		Destroy(colliderHolder.gameObject);
		yield return new WaitForFixedUpdate();
		GameObject newCorpse = (GameObject) Instantiate(Corpse, transform.position, transform.rotation);
		newCorpse.rigidbody.velocity = rigidbody.velocity;
		newCorpse.rigidbody.angularVelocity = rigidbody.angularVelocity;
		if(networkView.isMine)
		{
			GameObject newDeath = (GameObject) Instantiate(DeathCamera, transform.position, Quaternion.identity);
			newDeath.GetComponent<DeathOrbit>().target = newCorpse.transform;
			newDeath.GetComponent<DeathOrbit>().setNetControl(maker);
		}
		if(networkView.isMine)
		{
			// RemoveRPCs comes after the destroy and clears this ship's buffered calls, including
			// SetUpRPC.
			Network.Destroy(this.gameObject);
	           Network.RemoveRPCs(networkView.viewID);
		}
		yield return new WaitForFixedUpdate();
	}
	
	void MoveByInput () {
		
		float yaw = 0;
		float pitch = 0;
		float targetYaw = 0;
		float targetPitch = 0;
		float thrust = 0;
		float roll = 0;
		// Integer division happens before conversion, so a width of 1025 gives 512.
		Centre.x = Screen.width / 2;
		Centre.y = Screen.height / 2;
		bool yawCheck = false;
		bool pitchCheck = false;
		
		float Distance = 100;
		
		// With width 1000 and deadZoneX 100, Centre.x is 500. Mouse x 350 gives an offset of 150,
		// so yaw is 50. Mouse x 700 gives -200, so yaw is -100. Mouse x 450 stays inside the box,
		// so targetYaw is 50 and yaw is 0.
		if(Centre.x - Input.mousePosition.x >= deadZoneX)
		{
			yaw = Centre.x - Input.mousePosition.x - deadZoneX;	
		}
		else if(Centre.x - Input.mousePosition.x <= -deadZoneX)
		{
			yaw = Centre.x - Input.mousePosition.x + deadZoneX;	
		}
		else
		{
			targetYaw = Centre.x - Input.mousePosition.x;
			yawCheck = true;
		}
		
		if(Centre.y - Input.mousePosition.y >= deadZoneY)
		{
			pitch = Centre.y - Input.mousePosition.y - deadZoneY;
		}
		else if(Centre.y - Input.mousePosition.y <= -deadZoneY)
		{
			pitch = Centre.y - Input.mousePosition.y + deadZoneY;
		}
		else
		{
			targetPitch = Centre.y - Input.mousePosition.y;
			pitchCheck = true;
		}
		
		// Aiming needs the mouse inside the box on both axes. Otherwise the aim resets to centre
		// and Distance becomes 0.
		if(!yawCheck || !pitchCheck)
		{
			targetYaw = 0;
			targetPitch = 0;
			Distance = 0;
		}
		
		// The ship's front is local -z, where the camera looks and opposite to the aim ray. Full
		// forward input gives thrust -1, which pushes along -z. Backward input gives a positive
		// thrust, which the check below ignores.
		thrust = -Input.GetAxis("Vertical");
		roll = Input.GetAxis("Horizontal");
		Ray TargetRay;
		
		if(networkView.isMine)
		{
			Camera fakeCamera = Camera.main;
			Vector3 targetPos = new Vector3(Centre.x - targetYaw, Centre.y - targetPitch, 0);
			TargetRay = fakeCamera.ScreenPointToRay(targetPos);
			// Each physics step turns the gun a fraction 5*deltaTime toward the reverse of the aim
			// ray.
			GunLocation.forward = Vector3.Slerp(GunLocation.forward, -TargetRay.direction, Time.deltaTime * 5);
		}
		TargetingLoc.x = Mathf.Lerp(TargetingLoc.x, Centre.x - targetYaw, Time.deltaTime * 5);
		// GUI y grows downward while mouse y grows upward, hence + targetPitch. A mouse 30 px
		// above centre gives targetPitch -30 and a marker 30 px above centre.
		TargetingLoc.y = Mathf.Lerp(TargetingLoc.y, Centre.y + targetPitch, Time.deltaTime * 5);
		TargetingLoc.z = Distance;
		
		if(Input.GetButton("Align"))
		{
			// This torque opposes the current spin, so holding Align damps rotation toward zero.
			rigidbody.AddTorque(new Vector3(-rigidbody.angularVelocity.x * 3, -rigidbody.angularVelocity.y * 3, -rigidbody.angularVelocity.z * 3) * Time.deltaTime * 200);
		}
		else
		{
			rigidbody.AddRelativeTorque(Vector3.forward * roll * 300 * Time.deltaTime);
			
			// Yaw and pitch torques use the pixel count past the box edge directly.
			rigidbody.AddRelativeTorque(Vector3.up * -yaw * Time.deltaTime);
			
			rigidbody.AddRelativeTorque(Vector3.right * -pitch * Time.deltaTime);
		}
		if(thrust <= 0)
		{
			rigidbody.AddRelativeForce(Vector3.forward * thrust * EnginePower * Time.deltaTime);
		}
	}
	
	void OnGUI () {
		
		if(networkView.isMine)
		{
			Rect Butt = new Rect(Centre.x - deadZoneX, Centre.y - deadZoneY, deadZoneX * 2, deadZoneY * 2);
			GUI.Label(Butt, DeadZone);
			
			// Distance 0 means steering, so the cursor and target marker are drawn. Otherwise the
			// marker flashes red and is labelled Tracking.
			if(TargetingLoc.z < 80)
			{
				Rect ButtCursor = new Rect(Input.mousePosition.x - 30, Screen.height - Input.mousePosition.y - 30, 60, 60);
				GUI.Label(ButtCursor, CursorTex);
			
		
				Rect ButtTarget = new Rect(TargetingLoc.x - 30, TargetingLoc.y - 30, 60,60);
				GUI.Label(ButtTarget, TargetingTex);
			}
			else
			{
				
				// (sin+1)/6 keeps green and blue between 0 and 1/3, so the flash stays reddish.
				Color flasher = new Color(1,(Mathf.Sin(Time.time * 14) + 1) / 6,(Mathf.Sin(Time.time * 14) + 1) / 6,1);
				GUI.color = flasher;
				Rect ButtTarget = new Rect(TargetingLoc.x - 40, TargetingLoc.y - 40, 80,80);
				GUI.Label(ButtTarget, TargetingTex);
				
				Rect TrackingLabel = new Rect(TargetingLoc.x - 30, TargetingLoc.y + 40, 60, 20);
				GUI.Label(TrackingLabel, "Tracking");
				Color white = new Color(1,1,1,1);
				GUI.color = white;
			}
			
			Rect labelDisplay = new Rect(Centre.x - 30, Centre.y + 50, 60, 30);
			GUI.Label(labelDisplay, "CURRENT HP = " + Mathf.Round(HP));
		}
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if(networkView.isMine)
		{
			HelperClasses.BeamHelper info = new HelperClasses.BeamHelper();
			// Only the owner computes collision damage, as relative speed / 10. A 50 unit/s hit
			// costs 5 HP.
			info.damage = collision.relativeVelocity.magnitude / 10;
			Damage(info);
		}
	}
	void OnSerializeNetworkView(BitStream stream, NetworkMessageInfo info)
	{
		// Serialize writes on the sending side and reads on the receiving side, so currentWeapon
		// follows the writer.
		stream.Serialize(ref currentWeapon);
	}
	
		
}
