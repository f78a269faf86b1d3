/*
 * Keeps networked hit points for an object and replicates each hit to all peers. Damage turns a
 * BeamHelper into a NetDamage RPC, and every peer subtracts HP and pushes the rigidbody. Once HP
 * reaches zero, the owner broadcasts KillThis, whose Die coroutine network-destroys the object and
 * clears its buffered RPCs.
 */
using UnityEngine;
using System.Collections;
using HelperClasses;

public class ShotListener : MonoBehaviour {
	
	public float HP;
	bool isDead = false;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void Damage(BeamHelper info) {
		float damage = info.damage;
		float impact = info.impact;
		Vector3 point = info.point;
		Vector3 angle = info.angle;
		networkView.RPC("NetDamage",RPCMode.All,damage,impact,point,angle);
	}
	
	[RPC]
	void NetDamage(float damage, float impact, Vector3 point, Vector3 angle) {
		HP -= damage;
		if(HP <= 0) {
			// die
			if(!isDead && networkView.isMine) {
				networkView.RPC("KillThis",RPCMode.All);
			}
			Debug.Log("Object destroyed");
		}
		
		
		
		if(rigidbody) {
			rigidbody.AddForceAtPosition(-angle*impact,point);
		}
	}
	
	[RPC]
	void KillThis() {
		
		// Die sets isDead before its first yield, so later KillThis calls do nothing.
		if(!isDead)StartCoroutine(Die());
	}
	
	IEnumerator Die() {
		isDead = true;
		if(networkView.isMine) {
			Network.Destroy(gameObject);
			Network.RemoveRPCs(networkView.viewID);
		}
		
		yield return new WaitForFixedUpdate();
	}
	
	void OnCollisionEnter(Collision collision) {
		if(networkView.isMine) {
			BeamHelper info2 = new BeamHelper();
			// A collision at 30 units per second deals 3 damage.
			info2.damage = collision.relativeVelocity.magnitude/10.0f;
			Damage(info2);
		}
	}
	
}
