/*
 * Fading networked laser beam. Activate attaches the beam to the gun, and on the owner it applies
 * recoil and refire. Each FixedUpdate lowers CurrentFade, fades the start colour, and casts along
 * local -Z. Hits, nearest first, get burn marks and, from the owner, damage scaled by the
 * remaining fade, until penetration solid hits. The owner destroys the beam when the fade ends.
 */
using UnityEngine;

[RequireComponent(typeof(LineRenderer))]

public class LaserFade : MonoBehaviour {
	public float FadeLength;
	public float damage;
	public float impact;
	public float recoil;
	public float refire;
	public int penetration;
	private float CurrentFade;
	private LineRenderer render;
	private GameObject owner;
	private Transform GunLoc;
	public GameObject BurnMark;
	float TimeMod;
	bool shooting = false;
	private Color end;

	private void Start () {
		CurrentFade = FadeLength;
		render = GetComponent<LineRenderer>();
	}
	
	public void Activate(HelperClasses.ShooterInfo info) {
		// An unassigned ID keeps the existing view ID.
		if(info.ID != NetworkViewID.unassigned) {
			networkView.viewID = info.ID;
		}
		owner = info.shooter;
		GunLoc = info.gun;
		transform.parent = GunLoc;
		if(networkView.isMine) {
			info.shooter.rigidbody.AddForce(info.gun.forward * recoil);
			owner.SendMessage("ResetRefire", refire);
		}
		shooting = true;
	}
	
	private void FixedUpdate () {
		if(shooting) {
			CurrentFade -= Time.deltaTime;
			// TimeMod runs from 1 to 0; with FadeLength 0.4, it is 0.5 after 0.2 seconds.
			TimeMod = CurrentFade / FadeLength;
			Color start = new Color(1.0f, 1.0f, 1.0f, TimeMod);
			render.SetColors(start, end);
			if(CurrentFade <= 0 && networkView.isMine) {
				Network.Destroy(gameObject);
			}
			DoLaserLoop ();
			Vector2 tOff = new Vector2(Time.time * -6, 0.0f);
			render.material.SetTextureOffset("_MainTex", tOff);
		}
	}

	private void DoLaserLoop() {
		RaycastHit[] contacts = Physics.RaycastAll(transform.position, transform.forward * -10);
		Debug.DrawRay(transform.position, transform.forward * -10, Color.green);
		float[] dists = new float[contacts.Length];
		for(int x = 0; x < contacts.Length; x++) {
			dists[x] = contacts[x].distance;
		}
		// RaycastAll gives hits in no set order, so they are sorted by distance.
		System.Array.Sort(dists, contacts);
		int penCount = 0;
		foreach(RaycastHit contact in contacts) {
			// Triggers only get a warning and use up no penetration.
			if(contact.collider.isTrigger) {
				contact.collider.SendMessageUpwards("AddShotWarning", owner, SendMessageOptions.DontRequireReceiver);
				continue;
			}
			if(penetration <= penCount) {
				break;
			}
			Quaternion newRot = new Quaternion();
			newRot.SetLookRotation(-contact.normal, transform.up);
			GameObject newBurnMark = (GameObject)Instantiate(BurnMark, contact.point + contact.normal, newRot);
			newBurnMark.transform.parent = contact.collider.transform;
			if(networkView.isMine) {
				HelperClasses.BeamHelper info = new HelperClasses.BeamHelper();
				info.point = contact.point;
				info.angle = transform.forward;
				// Applied per step: damage 100, TimeMod 0.5 and a 0.02 step give 1.
				info.damage = damage * TimeMod * Time.deltaTime;
				info.impact = impact * TimeMod * Time.deltaTime;
				info.shooter = owner;
				if(contact.rigidbody) {
					contact.rigidbody.gameObject.SendMessage("Damage", info);
				}
				
			}
			penCount++;
			// At the last allowed hit, the beam is cut to that distance and the texture repeats
			// distance/4 times, so 1600 gives 400.
			if(penCount == penetration) {
				render.SetPosition(1, new Vector3(0, 0, -contact.distance));
				Vector2 tScale = new Vector2(500 * (contact.distance / 2000), 1.0f);
				render.material.SetTextureScale("_MainTex", tScale);
			}
		}
	}
		
}
