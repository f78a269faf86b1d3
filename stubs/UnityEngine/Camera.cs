// Stand-in for the Unity engine: the camera's projection, and renderers that keep the values they are given
// (there is no renderer here).
using System;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>Perspective, 60 degrees of vertical field of view, the screen's aspect, looking down its +z.</summary>
	public class Camera : Behaviour {
		static readonly float tanHalf = (float)Math.Tan(30 * Math.PI / 180);
		static float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>The first camera in the scene tagged "MainCamera".</summary>
		public static Camera main { get {
			foreach(GameObject g in Engine.scene) {
				Camera c = g.tag == "MainCamera" ? g.GetComponent<Camera>() : null;
				if(c != null) return c;
			}
			return null;
		} }

		/// <summary>x and y 0 to 1 across the view, from the bottom left; z the depth in front of the camera.</summary>
		public Vector3 WorldToViewportPoint(Vector3 position) {
			Vector3 v = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			return new Vector3(0.5f + v.x / (v.z * tanHalf * aspect) / 2, 0.5f + v.y / (v.z * tanHalf) / 2, v.z);
		}

		/// <summary>The ray from the camera through a screen point (origin at the bottom left).</summary>
		public Ray ScreenPointToRay(Vector3 position) {
			Vector3 d = new Vector3((position.x / Screen.width * 2 - 1) * tanHalf * aspect, (position.y / Screen.height * 2 - 1) * tanHalf, 1);
			return new Ray(transform.position, transform.rotation * d);
		}
	}

	public class Material {
		internal Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>(), scales = new Dictionary<string, Vector2>();
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public void SetTextureScale(string propertyName, Vector2 scale) { scales[propertyName] = scale; }
	}

	public class LineRenderer : Component {
		internal Color startColor, endColor;
		internal Vector3[] positions = new Vector3[2];
		Material own;
		/// <summary>This renderer's own material.</summary>
		public Material material { get { return own ?? (own = new Material()); } }
		public void SetColors(Color start, Color end) { startColor = start; endColor = end; }
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class Projector : Behaviour {
		public float farClipPlane = 100;
	}
}
