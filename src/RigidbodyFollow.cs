using UnityEngine;

public class RigidbodyFollow : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	void FixedUpdate() {
		// MovePosition keeps the body on its parent within the physics step.
		rigidbody.MovePosition(transform.parent.position);
	}
}
