/*
 * Tracks networked asteroid health. Damage from collisions or beams is broadcast by RPC, so every
 * peer lowers HP and applies the push. The owner then broadcasts KillThis, and Die removes the
 * object one physics step later.
 */
using UnityEngine;
using System.Collections;

public class AsteroidScript : MonoBehaviour {
	public float HP;
	private bool isDead = false;
	public GameObject ChildAsteroid;
	
	private void Start () {
		
	}
	
	// Update is called once per frame
	private void Update () {
		
	}
	
	/// <summary>
	/// Relays hit info to all peers, including this one.
	/// </summary>
	private void Damage(HelperClasses.BeamHelper info) {
		float damage = info.damage;
		float impact = info.impact;
		Vector3 point = info.point;
		Vector3 angle = info.angle;
		networkView.RPC("NetDamage", RPCMode.All, damage, impact, point, angle);
	}
	
	[RPC]
	private void NetDamage(float damage, float impact, Vector3 point, Vector3 angle) {
		HP -= damage;
		if(HP <= 0) {
			// isDead stops KillThis from being sent again while Die is pending.
			if(!isDead && networkView.isMine) {
				networkView.RPC("KillThis", RPCMode.All);
			}
			Debug.Log("Object destroyed");
		}
		if(rigidbody) {
			rigidbody.AddForceAtPosition(-angle * impact, point);
		}
	}
	
	[RPC]
	private void KillThis() {
		if(!isDead) {
			StartCoroutine(Die());
		}
	}
	
	private IEnumerator Die() {
		isDead = true;
		yield return new WaitForFixedUpdate();
		if(networkView.isMine) {
			Network.Destroy(gameObject);
			Network.RemoveRPCs(networkView.owner, networkView.group);
		}
	}
	
	private void OnCollisionEnter(Collision collision) {
		if(networkView.isMine) {
			HelperClasses.BeamHelper damage = new HelperClasses.BeamHelper();
			// A relative speed of 20 deals 2 damage; impact stays 0, so the push is zero.
			damage.damage = collision.relativeVelocity.magnitude / 10.0f;
			Damage(damage);
		}
	}
}
