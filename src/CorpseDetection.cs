/*
 * Breaks a wreck apart. Until ExplodeIn fires, Update pins the child bodies to the root's position
 * and motion. ExplodeIn then detaches the children, schedules them for destruction, and pushes
 * nearby bodies outward. After that, the root follows the children's average position.
 */
using UnityEngine;
using System.Collections;

public class CorpseDetection : MonoBehaviour {
	
	Transform[] children;
	Rigidbody[] childBodies;
	bool Connected = true;

	private void Start () {
		// Both lookups include this object's own transform and rigidbody.
		children = gameObject.GetComponentsInChildren<Transform>();
		childBodies = gameObject.GetComponentsInChildren<Rigidbody>();
		StartCoroutine(ExplodeIn(0.01f));
	}
	
	// Update is called once per frame
	private void Update () {
		if(Connected) {
			foreach(Rigidbody child in childBodies) {
				child.position = rigidbody.position;
				child.velocity = rigidbody.velocity;
				child.angularVelocity = rigidbody.angularVelocity;
			}
		}
		else {
			transform.position = AvgPos();
		}
	}
	
	private Vector3 AvgPos() {
		float AvgX = 0;
		float AvgY = 0;
		float AvgZ = 0;
		Vector3 AvgPos = Vector3.zero;
		int count = 0;
		// Destroyed children compare equal to null and are skipped.
		foreach(Transform child in children) {
			if(child==null)
				continue;
			count++;
			AvgX += child.position.x;
			AvgY += child.position.y;
			AvgZ += child.position.z;
		}
		// An all-zero sum, as when no children remain, keeps the current position instead of
		// dividing by count.
		if(AvgX == 0 && AvgY == 0 && AvgZ == 0) {
			AvgPos = transform.position;
		}
		else {
			AvgPos = new Vector3(AvgX, AvgY, AvgZ);
			AvgPos = AvgPos / count;
		}
		if(AvgPos == Vector3.zero) {
			return transform.position;
		}
		else {
			return AvgPos;
		}
	}
	
	private IEnumerator ExplodeIn(float timer) {
		yield return new WaitForSeconds(timer);
		foreach(Transform child in transform) {
			// Each child lives 30 to 60 more seconds.
			Destroy (child.gameObject, 30.0f + 30.0f * Random.value);
		}
		transform.DetachChildren();
		Connected = false;
		
		yield return new WaitForSeconds(timer);
		
		Collider[] hitColliders = Physics.OverlapSphere(transform.position, 30.0f);
		int i = 0;
		while (i < hitColliders.Length) {
			Collider hitCollider = hitColliders[i];
			if(hitCollider.attachedRigidbody) {
				hitCollider.attachedRigidbody.AddExplosionForce(500, transform.position, 30);
			}
			i++;
		}
	}
}
