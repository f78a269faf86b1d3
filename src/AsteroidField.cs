/*
 * On server start, spawns NumInField networked copies of the Asteroid prefab at random points
 * within FieldRadius. Each copy gets a random rotation and scale and the set rigidbody density,
 * and all are parented under one new object.
 */
using UnityEngine;

public class AsteroidField : MonoBehaviour {
	public GameObject Asteroid;
	public int NumInField = 100;
	public float FieldRadius = 1000.0f;
	public float SizeVariance = 0.5f;
	public float AsteroidDensity = 10.0f;
		
	private void Start () {
		
	}
	
	private void OnServerInitialized() {
		GameObject asteroids = new GameObject();
		asteroids.name = "Asteroids";
		for(int x = 0; x < NumInField; x++) {
			Vector3 NewPos = Random.insideUnitSphere * FieldRadius;
			Quaternion NewRot = Random.rotation;
			// Scale falls evenly in 1 ± SizeVariance/2, so 0.5 gives 0.75 to 1.25.
			float NewScale = 1.0f + SizeVariance/2.0f - Random.value * SizeVariance;
			GameObject NewAsteroid = (GameObject) Network.Instantiate(Asteroid, NewPos, NewRot, 1000+x*10);
			NewAsteroid.transform.localScale *= NewScale;
			NewAsteroid.transform.parent = asteroids.transform;
			NewAsteroid.rigidbody.SetDensity(AsteroidDensity);
		}
	}
	
	// Update is called once per frame
	private void Update () {
		
	}
}
