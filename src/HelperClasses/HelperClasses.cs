/*
 * Serializable data passed through SendMessage. ShooterInfo gives a shot its shooter, gun and view
 * ID, and BeamHelper carries one hit.
 */
using UnityEngine;

namespace HelperClasses {
	[System.Serializable]
	public class ShooterInfo {
		public GameObject shooter;
		public Transform gun;
		public NetworkViewID ID;
	}
}

namespace HelperClasses {
	[System.Serializable]
	public class BeamHelper {
		public Vector3 point = Vector3.zero;
		public Vector3 angle = Vector3.zero;
		public float damage;
		public float impact;
		public NetworkViewID NetID;
		public GameObject shooter;
	}
}
