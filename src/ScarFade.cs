/*
 * Shrinks a projector's far clip plane linearly to zero over FadeLength, then destroys the object
 * locally.
 */
using UnityEngine;

[RequireComponent(typeof(Projector))]
public class ScarFade : MonoBehaviour {
	
	public float FadeLength;
	
	float CurrentFade;
	Projector render;
	float startingClip;
	
	// Use this for initialization
	void Start () {
		CurrentFade = FadeLength;
		render = GetComponent<Projector>();
		startingClip = render.farClipPlane;
	}
	
	// Update is called once per frame
	void Update () {
		
		CurrentFade -= Time.deltaTime;
		
		// With FadeLength 4, after one second the clip is three quarters of its starting value.
		render.farClipPlane = (CurrentFade/FadeLength)*startingClip;
		
		if(CurrentFade <= 0) {
			Destroy(gameObject);
			
		}
	}
}
