/*
 * Faces along the target's velocity, using the parent as the default target; at zero velocity the
 * last rotation is kept.
 */
using UnityEngine;

public class DirectionRotator : MonoBehaviour {
	public GameObject target;
	
	private void Start () {
		if(!target) {
			target = transform.parent.gameObject;
		}
	}
	
	private void Update () {
		if(target.rigidbody.velocity != Vector3.zero) {
			transform.rotation = Quaternion.LookRotation(target.rigidbody.velocity);
		}
	}
}
