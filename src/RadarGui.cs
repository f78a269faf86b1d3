/*
 * Draws a targeting HUD for every object tagged Player. Each one gets a screen marker showing its
 * distance and either its name or a flashing incoming-fire warning, faded by distance, plus a dot
 * on a 200-pixel radar panel near the bottom-left. AddShotWarning adds or refreshes a warning with
 * WarnTime seconds. Update counts each warning down and removes expired ones, and OnGUI checks
 * each target against the warning list. The radar dot comes from the target's angle off this
 * transform's forward axis, horizontally and vertically, and CircledSquare pulls corner positions
 * inward.
 */
using UnityEngine;



public class RadarGui : MonoBehaviour {

	
	
	public Camera playerCamera;
	public Texture2D TargetTex;
	public Texture2D RadarTex;
	public Texture2D RadarTarget;
	/// <summary>
	/// These are parallel arrays where index i of each describes the same threat. AddElements and
	/// RemoveElements are the only places that resize them, and they always resize both together.
	/// </summary>
	GameObject[] threats = new GameObject[0];
	float[] threatTimers = new float[0];
	/// <summary>
	/// These are viewport z values, the distance in front of the camera. Markers are fully opaque
	/// at FadeStart or beyond and fade linearly to clear at FadeEnd.
	/// </summary>
	public float FadeStart;
	public float FadeEnd;

	public float WarnTime;
	// Use this for initialization
	void Start () {
		if(transform.parent.networkView.isMine)
		{
		
		}
	}
	
	// Update is called once per frame
	void Update () {
		// A removal shifts later entries down, so i-- re-checks the same index. With timers [2,
		// 0.1, 3] and deltaTime 0.2, index 1 is removed and the 3 moves to index 1, where it is
		// then decremented.
		for(int i = 0; i < threatTimers.Length; i++)
		{
			threatTimers[i] -= Time.deltaTime;
			if(threatTimers[i] <= 0)
			{
				RemoveElements(i);
				i--;
			}
		}
	}
	
	void OnGUI () {
		
		GameObject[] targets = GameObject.FindGameObjectsWithTag("Player");
		
		
		float theR;
		float theB;
		float theG;
		Vector2 playerCenter = new Vector2(150, Screen.height - 150);
		
		
		Rect Background = new Rect(playerCenter.x - 100, playerCenter.y - 100, 200, 200);
		GUI.Box(Background, RadarTex);
		
		foreach(GameObject target in targets)
		{
			bool checkWarn = false;
			foreach(GameObject theThreat in threats)
			{
				if(theThreat == target)
				{
					checkWarn = true;
				}
			}
			if(checkWarn)
			{
				theR = 1.0f;
				theG = (Mathf.Sin(Time.time * 3) + 1) / 2;
				theB = (Mathf.Sin(Time.time * 3) + 1) / 2;
			}
			else
			{
				theR = 1;
				theG = 1;
				theB = 1;
			}
			
			
			Vector3 temp = playerCamera.WorldToViewportPoint(target.transform.position);
			// Targets closer than FadeEnd, including those behind the camera with negative z, fall
			// to the last branch and get only a name.
			if(temp.z >= FadeStart)
			{
				// For a threat, red stays 1 and green and blue pulse between 0 and 1.
				Color SquareColor = new Color(theR, theG, theB, 1);
				GUI.color = SquareColor;
			
			
				temp = ScreenCoords(temp);
			
				Rect Butt = new Rect(temp.x - 30, temp.y - 30, 60,60);
				GUI.Label(Butt, TargetTex);
				Rect labelDisplay = new Rect(temp.x - 30, temp.y + 40, 60, 20);
				GUI.Label(labelDisplay, temp.z.ToString());
			
				if(checkWarn)
				{
					Rect WarnDisplay = new Rect(temp.x - 30, temp.y -80, 60, 30);
					GUI.Label(WarnDisplay, "WARNING!!!");
					Rect IncomingDisplay = new Rect(temp.x - 30, temp.y - 55, 100, 30);
					GUI.Label(IncomingDisplay, "INCOMING FIRE");
				}
				else
				{
					Rect NameDisplay = new Rect(temp.x - 30, temp.y - 55, 60, 30);
					GUI.Label(NameDisplay, target.GetComponent<PlayerController>().GetName());
				}
				
				
				
			}
			else if(temp.z >= FadeEnd)
			{
				
				// With FadeStart 50, FadeEnd 10 and z 30, alpha is (30-10)/40 = 0.5.
				float percent = (temp.z - FadeEnd) / (FadeStart - FadeEnd);
				Color SquareColor = new Color(theR, theG, theB, percent);
				GUI.color = SquareColor;

				temp = ScreenCoords(temp);
			
				Rect Butt = new Rect(temp.x - 30, temp.y - 30, 60,60);
				GUI.Label(Butt, TargetTex);
				Rect labelDisplay = new Rect(temp.x - 30, temp.y + 40, 60, 20);
				GUI.Label(labelDisplay, temp.z.ToString());
				
				
				if(checkWarn)
				{
					Rect WarnDisplay = new Rect(temp.x - 30, temp.y -80, 60, 30);
					GUI.Label(WarnDisplay, "WARNING!!!");
					Rect IncomingDisplay = new Rect(temp.x - 30, temp.y - 55, 100, 30);
					GUI.Label(IncomingDisplay, "INCOMING FIRE");
				}
				else
				{
					Rect NameDisplay = new Rect(temp.x - 30, temp.y - 55, 60, 30);
					GUI.Label(NameDisplay, target.GetComponent<PlayerController>().GetName());
				}
				
			}
			else
			{
				temp = ScreenCoords(temp);
				Rect NameDisplay = new Rect(temp.x - 30, temp.y - 55, 60, 30);
				GUI.Label(NameDisplay, target.GetComponent<PlayerController>().GetName());
			}
			
			
			
			Color white = new Color(1,1,1,1);
			GUI.color = white;
			
			// The radar uses this object's local space, and only targets in front of it (z > 0)
			// get a dot.
			Vector3 temp2 = transform.InverseTransformPoint(target.transform.position);
			
			if(temp2.z > 0)
			{
				Vector3 RadarX = new Vector3(temp2.x, 0, temp2.z);
				Vector3 RadarY = new Vector3(0, temp2.y, temp2.z);
			
				// For targets in front, each angle lies between 0 and 90, so dividing by 90 gives
				// 0 to 1 and the sign restores the side. For example, (1,0,1) gives 45 degrees, so
				// resultX is 0.5.
				float dotTestX = Vector3.Angle(RadarX, Vector3.forward);
				float dotTestY = Vector3.Angle(RadarY, Vector3.forward);
			
				float resultX = (dotTestX / 90) * Mathf.Sign(temp2.x);
				float resultY = (dotTestY / 90) * Mathf.Sign(temp2.y);
			
				float[] roundSquare = CircledSquare(resultX, resultY);
			
				// Averaging the raw and rounded positions pulls corner dots only halfway toward
				// the circle.
				float resultX2 = (roundSquare[0] + resultX) / 2;
				float resultY2 = (roundSquare[1] + resultY) / 2;
			
			
				// Panel y grows downward, so resultY2 is subtracted. Offsets of ±1 reach 100 px
				// from the centre.
				Rect radarTarget = new Rect(playerCenter.x + (resultX2 * 100) - 15, playerCenter.y - (resultY2 * 100) - 15, 30, 30);
				GUI.Label(radarTarget, RadarTarget);
			}
		}
	}
	
	void AddShotWarning(GameObject enemy)
	{
		bool check = false;
		// Found entries get their timer reset. A new entry is added only when none matches, so
		// each enemy appears at most once.
		for(int i = 0; i < threats.Length; i++)
		{
			if(enemy == threats[i])
			{
				threatTimers[i] = WarnTime;
				check = true;
			}
		}
		if(!check)
		{
			AddElements(enemy);
		}
	}
	
	void RemoveElements(int index)
	{
		// The index must be valid and at least one element must exist.
		GameObject[] Array1 = new GameObject[threats.Length - 1];
		float[]		 Array2 = new float[threatTimers.Length - 1];
		for (int i = 0; i < Array1.Length; i++) 
		{
			if(i < index)
			{
				Array1[i] = threats[i];
				Array2[i] = threatTimers[i];
			}
			else
			{
				Array1[i] = threats[i + 1];
				Array2[i] = threatTimers[i + 1];
			}
		}
		threats = Array1;
		threatTimers = Array2;
	}
	
	void AddElements(GameObject newThreat)
	{
		GameObject[] Array1 = new GameObject[threats.Length + 1];
		float[]		 Array2 = new float[threatTimers.Length + 1];
		for (int i = 0; i < Array1.Length; i++) 
		{
			if(i < threats.Length)
			{
				Array1[i] = threats[i];
				Array2[i] = threatTimers[i];
			}
			else
			{
				Array1[i] = newThreat;
				Array2[i] = WarnTime;
			}
		}
		threats = Array1;
		threatTimers = Array2;
	}
	
	Vector3 ScreenCoords(Vector3 input)
	{
		// Converts viewport coordinates, with the origin at bottom-left, to GUI pixels with the
		// origin at top-left. For example, y 0.25 on an 800-pixel screen gives 600.
		float newX = input.x * Screen.width;
		float newY = Screen.height - input.y * Screen.height;
		Vector3 output = new Vector3(newX, newY, input.z);
		
		return output;
		
	}
	
	float[] CircledSquare(float x, float y)
	{
		float roundX;
		float roundY;
		float theta;
		float sinTheta;
		float cosTheta;
		float radius;
		
		// A point on the vertical axis is returned unchanged, which matches the general rule since
		// its length already equals |y|.
		if(x == 0)
		{
			roundX = x;
			roundY = y;
			theta = 0;
			cosTheta = 0;
			sinTheta = 0;
		}
		else
		{
			theta = Mathf.Atan2(y,x);
			sinTheta = Mathf.Sin(theta);
			cosTheta = Mathf.Cos(theta);
			
			radius = Mathf.Sqrt(Mathf.Pow(x, 2) + Mathf.Pow(y, 2));
			
			// Both branches keep the point's direction but set its length to the larger of |x| and
			// |y|, mapping the unit square onto the unit disc. For example, (0.5,0.5) becomes
			// roughly (0.354,0.354).
			if(Mathf.Abs(y) >= Mathf.Abs(x))
			{
				roundX = (cosTheta * radius * sinTheta);
				roundY = (sinTheta * radius * sinTheta);
			}
			else
			{
				roundX = (cosTheta * radius * cosTheta);
				roundY = (sinTheta * radius * cosTheta);
			}
			
			// The products above flip direction when the larger component is negative, and these
			// checks restore the original signs.
			if(x > 0 && !(roundX > 0) || x < 0 && !(roundX < 0))
			{
				roundX *= -1;
			}
			if(y > 0 && !(roundY > 0) || y < 0 && !(roundY < 0))
			{
				roundY *= -1;
			}
		}
		
		float[] result = new float[2];
		result[0] = roundX;
		result[1] = roundY;
		
		
		return result;
		
	}
}
