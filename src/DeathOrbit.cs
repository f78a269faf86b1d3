/*
 * Runs a death camera: it orbits a target while backing away and shows a death screen with a
 * respawn countdown. Start records the starting angles and, after a one-second delay, starts the
 * countdown and shows the cursor. Update counts down, LateUpdate moves the camera, and OnGUI draws
 * the screen and, once the countdown ends, a respawn button. Pressing it asks the NetworkControl
 * passed to setNetControl to spawn a player, then destroys this camera and the target.
 */
using UnityEngine;
using System.Collections;

public class DeathOrbit : MonoBehaviour {
	public Transform target;
	public float distance = 10.0f;
	private float x = 0.0f;
	private float y = 0.0f;
	public GUIStyle DeathLetters;
	private float RespawnTimer = 5.0f;
	private bool RespawnTiming = false;
	public GameObject NetController;
	private NetworkControl spawnScript;
	private bool Respawning = false;

	// Use this for initialization
	void Start () {
		x = this.transform.eulerAngles.y;
		y = this.transform.eulerAngles.x;
		
		if (rigidbody) {
			rigidbody.freezeRotation = true;
		}
		StartCoroutine(StartResScreen(1.0f));
	}

	void Update () {
		if (RespawnTiming == true) {
			RespawnTimer -= Time.deltaTime;
		}
	}

	IEnumerator StartResScreen(float timer) {
		yield return new WaitForSeconds(timer);
		RespawnTiming = true;
		Screen.showCursor = true;
	}
	
	/// <summary>
	/// Unity runs LateUpdate after every Update, so the camera follows the target's final position
	/// for the frame.
	/// </summary>
	void LateUpdate () {
		if (target) {
			x += Time.deltaTime*50;
			distance += Time.deltaTime*10;
			
			Quaternion rotation = Quaternion.Euler(y,x,0);
			// The offset lies along the rotated back axis, so the camera sits behind the target
			// and faces it. At 50°/s and 10 units/s, after 2 s it has turned 100° and sits 20
			// units farther out.
			Vector3 position = rotation * new Vector3(0.0f, 0.0f, -distance) + target.position;
			
			transform.rotation = rotation;
			transform.position = position;
		}
	}
	
	static float ClampAngle (float angle, float min, float max) {
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;			
		return Mathf.Clamp (angle, min, max);
	}

	void  OnGUI (){
		if (RespawnTiming == true) {
			Rect box = new Rect( Screen.width/2 - 200,  Screen.height/2 - 75, 400, 150);
			GUI.Box(box, " ");

			Rect Label = new Rect(Screen.width/2 - 100, Screen.height/2 - 50, 200, 50);
			GUI.Label(Label, "YOU ARE DEAD.", DeathLetters);

			// Rounding makes the label count 5 down to 1, and the button replaces it once the
			// rounded value reaches 0.
			if (Mathf.Round(RespawnTimer) > 0) {
				Rect Time = new Rect(Screen.width/2 - 100, Screen.height/2 + 10, 200, 50);
				GUI.Label(Time, "Respawn in " + Mathf.Round(RespawnTimer), DeathLetters);
			} else {
				Rect respawn = new Rect(Screen.width/2 - 60, Screen.height/2 + 10, 120, 50);
				// Destroy takes effect at the end of the frame, so the Respawning flag stops a
				// repeated OnGUI pass from spawning a second player.
				if (GUI.Button(respawn, "RESPAWN") && Respawning == false) {
					// The spawn point is a random point within 100 units of a spot 500 units up.
					Vector3 position = Random.insideUnitSphere * 100f +new Vector3(0,500,0);
					Quaternion rotation = Random.rotation;
					spawnScript.SpawnPlayer(position, rotation);
					Destroy(this.gameObject);
					Destroy(target.gameObject);
					Respawning = true;
				}	
			}
		}
	}

	/// <summary>
	/// This must be called before the button is pressed, because the respawn click calls
	/// spawnScript.
	/// </summary>
	public void setNetControl(NetworkControl NetCont) {
		spawnScript = NetCont;
	}
}
