/*
 * Pulls listed rigidbodies toward the world origin. A body leaving the trigger is added to the
 * list, and one entering it is removed. Update accelerates every listed body and prunes destroyed
 * ones.
 */
using UnityEngine;

public class GravityField : MonoBehaviour {
	/// <summary>
	/// Newest body first; destroyed bodies read as null.
	/// </summary>
	Rigidbody[] Gravitised = new Rigidbody[0];

	private void Start () {
		
	}
	
	private void OnTriggerExit(Collider other) {
		if(other.attachedRigidbody) {
			AddElements(other.attachedRigidbody);
		}
	}
	
	private void OnTriggerEnter(Collider other) {

		if(other.attachedRigidbody) {
			// Adding never checks for duplicates, so every match is removed, stepping x back after
			// each.
			for(int x = 0; x < Gravitised.Length; x++) {
				if(Gravitised[x] == other.attachedRigidbody) {
					RemoveElements(x);
					x--;
				}
			}
		}
		
	}
	
	// Update is called once per frame
	private void Update () {
		for(int x = 0; x < Gravitised.Length; x++) {
			if(Gravitised[x] == null) {
				RemoveElements(x);
				x--;
			}
			else {
				// Acceleration is -0.2 times position, so a body at (100,0,0) gets (-20,0,0).
				Gravitised[x].AddForce (-Gravitised[x].position * 0.20f, ForceMode.Acceleration);
			}	
		}
	}
	
	private void AddElements(Rigidbody newBody) {
		Rigidbody[] newGrav = new Rigidbody[Gravitised.Length + 1];
		for(int x = 0; x < newGrav.Length; x++) {
			if(x == 0) {
				newGrav[x] = newBody;
			}
			else {
				newGrav[x] = Gravitised[x-1];
			}
		}
		Gravitised = newGrav;
	}
	
	private void RemoveElements(int index) {
		Rigidbody[] newGrav = new Rigidbody[Gravitised.Length-1];
		for(int x = 0; x < newGrav.Length; x++) {
			if(x < index) {
				newGrav[x] = Gravitised[x];
			}
			else {
				newGrav[x] = Gravitised[x+1];
			}
		}
		Gravitised = newGrav;
	}
}
