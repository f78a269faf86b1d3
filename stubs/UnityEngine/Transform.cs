// Stand-in for the Unity engine: the transform hierarchy.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	public class Transform : Component, IEnumerable {
		Vector3 localPosition;
		Quaternion _localRotation = Quaternion.identity;
		Vector3 _localScale = new Vector3(1, 1, 1);
		Transform _parent;
		List<Transform> children = new List<Transform>();

		public Quaternion localRotation { get { return _localRotation; } set { _localRotation = value; } }
		public Vector3 localScale { get { return _localScale; } set { _localScale = value; } }

		public Vector3 position {
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}

		public Quaternion rotation {
			get { return _parent == null ? _localRotation : _parent.rotation * _localRotation; }
			set { _localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}

		/// <summary>
		/// This is internal in this stub, unlike Unity, where lossyScale is a public read-only
		/// property.
		/// </summary>
		internal Vector3 lossyScale { get { return _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } }
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		/// <summary>Setting it keeps the world position, rotation and scale.</summary>
		public Transform parent {
			get { return _parent; }
			set {
				Vector3 p = position, s = lossyScale;
				Quaternion r = rotation;
				SetParentLocal(value, null);
				position = p;
				rotation = r;
				Vector3 ps = value == null ? new Vector3(1, 1, 1) : value.lossyScale;
				_localScale = new Vector3(s.x / ps.x, s.y / ps.y, s.z / ps.z);
			}
		}

		/// <summary>Moves under a new parent keeping the local values, or taking those of like.</summary>
		internal void SetParentLocal(Transform value, Transform like) {
			if(_parent != null) _parent.children.Remove(this);
			_parent = value;
			if(value != null) value.children.Add(this);
			if(like != null) {
				localPosition = like.localPosition;
				_localRotation = like._localRotation;
				_localScale = like._localScale;
			}
		}

		public Vector3 TransformPoint(float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 TransformPoint(Vector3 v) {
			Vector3 p = localPosition + _localRotation * Vector3.Scale(_localScale, v);
			return _parent == null ? p : _parent.TransformPoint(p);
		}

		public Vector3 InverseTransformPoint(Vector3 v) {
			Vector3 p = _parent == null ? v : _parent.InverseTransformPoint(v);
			p = Quaternion.Inverse(_localRotation) * (p - localPosition);
			return new Vector3(p.x / _localScale.x, p.y / _localScale.y, p.z / _localScale.z);
		}

		/// <summary>
		/// A name with a slash matches nothing in this stub, unlike Unity, which follows it as a
		/// path down the hierarchy.
		/// </summary>
		public Transform Find(string name) {
			foreach(Transform child in this) {
				if(child.gameObject.name == name) return child;
			}
			return null;
		}

		public void DetachChildren() {
			foreach(Transform child in this) child.parent = null;
		}

		public IEnumerator GetEnumerator() { return children.FindAll(c => c != null).GetEnumerator(); }
	}
}
