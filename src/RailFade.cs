/*
 * Draws a fading networked beam and applies its hits. Activate applies recoil on the owning peer,
 * walks the raycast hits nearest first, warns triggers, and marks and damages solid hits up to
 * penetration. Update then fades the line, and the owner destroys it.
 */
using UnityEngine;
using HelperClasses;

[RequireComponent(typeof(LineRenderer))]
public class RailFade : MonoBehaviour {
	
	public float FadeLength;
	public float damage;
	public float impact;
	public float recoil;
	public float refire;
	public int penetration;
	public bool hitPlayers;
	
	float CurrentFade;
	LineRenderer render;
	GameObject owner;
	
	public GameObject BurnMark;
	
	Color end = new Color(0,0,0,0);
	
	// Use this for initialization
	void Start () {
		CurrentFade = FadeLength;
	}
	
	/// <summary>
	/// Must run before the first Update, because render is only assigned here.
	/// </summary>
	public void Activate(ShooterInfo info) {
		
		render = GetComponent<LineRenderer>();
		
		if(info.ID != NetworkViewID.unassigned) networkView.viewID = info.ID;
		
		if(networkView.isMine) {
			info.shooter.rigidbody.AddForce(info.gun.forward*recoil);
			info.shooter.SendMessage("ResetRefire", refire);
		}
		
		RaycastHit[] hitted = Physics.RaycastAll(transform.position,transform.forward*-10);
		Debug.DrawRay(transform.position, transform.forward*-10, Color.green);
		
		
		// sort by distance first
		float[] dists = new float[hitted.Length];
		for(int j = 0; j < hitted.Length; j++) {
			dists[j] = hitted[j].distance;
		}
		
		// Sorts the hits by distance so that penetration counts the nearest solid surfaces first.
		System.Array.Sort(dists,hitted);
		
		
		// go through all
		
		int count = 0;
		
		foreach(RaycastHit point in hitted) {
			if(point.collider.attachedRigidbody && !hitPlayers && point.collider.attachedRigidbody.gameObject.GetComponent<PlayerController>() != null) continue;
			
			if(point.collider.isTrigger) {
				point.collider.SendMessageUpwards("AddShotWarning",info.shooter, SendMessageOptions.DontRequireReceiver);
			} else {
				// Triggers are not counted, so with penetration 2 the third solid hit ends the
				// loop.
				if(penetration <= count) break;
				// various effects
				
				Quaternion burnAngle = default(Quaternion);
				burnAngle.SetLookRotation(-point.normal, transform.up);
				// The mark sits one unit out along the surface normal and is parented to the hit
				// collider so it moves with it.
				GameObject burnmark = Instantiate(BurnMark, point.point + point.normal, burnAngle) as GameObject;
				burnmark.transform.parent = point.collider.transform;

				// apply damage states
				if(networkView.isMine) {
					// Only the owning peer sends Damage, since the receiver broadcasts it to every
					// peer.
					BeamHelper info2 = new BeamHelper();
					info2.point = point.point;
					info2.angle = transform.forward;
					info2.damage = damage;
					info2.impact = impact;
					info2.shooter = info.shooter;
					
					
					if(point.rigidbody) {
						point.rigidbody.gameObject.SendMessage("Damage",info2);
					}
					
				}
				
				count++;
			
				// render it
				if(count == penetration) {
					// With penetration 2 and the second hit at 12 units, the line ends at z = -12
					// and the texture repeats 3 times.
					render.SetPosition(1,new Vector3(0,0,-point.distance));
					Vector2 tScale = new Vector2(500*(point.distance/2000.0f),1);
					render.material.SetTextureScale("_MainTex",tScale);
				}
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
		
		CurrentFade -= Time.deltaTime;
		
		// Alpha falls linearly: with FadeLength 2, after 0.5 seconds it is 0.75.
		Color start = new Color(1,1,1, CurrentFade/FadeLength);
		render.SetColors(start,end);
		
		if(CurrentFade <= 0 && networkView.isMine) {
			Network.Destroy(gameObject);
			
		}
		
	}
}
