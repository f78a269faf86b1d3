/*
 * Trigger overlaps set network scope. Views in group 1000 or higher are visible to the owner of
 * the grandparent's view while inside the trigger, and hidden on exit.
 */
using UnityEngine;

public class RelevanceTest : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnTriggerEnter(Collider other) {
		if(other.networkView && other.networkView.group >= 1000) {
			other.networkView.SetScope(transform.parent.parent.networkView.owner,true);
		}
	}
	
	void OnTriggerExit(Collider other) {
		if(other.networkView && other.networkView.group >= 1000) {
			other.networkView.SetScope(transform.parent.parent.networkView.owner,false);
		}
	}
}
