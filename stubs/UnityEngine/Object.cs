// Stand-in for the Unity engine: objects, their lifetime and cloning, game objects, components and messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		internal Type type;
		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}

	public class Object {
		public string name = "";
		internal bool destroyed;

		/// <summary>A destroyed object compares equal to null, and tests false.</summary>
		public static bool operator ==(Object a, Object b) {
			bool aNull = ReferenceEquals(a, null) || a.destroyed, bNull = ReferenceEquals(b, null) || b.destroyed;
			if(aNull || bNull) return aNull && bNull;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object && this == (Object)o; }
		public override int GetHashCode() { return base.GetHashCode(); }

		/// <summary>Goes at the end of this frame.</summary>
		public static void Destroy(Object obj) { Destroy(obj, 0); }
		public static void Destroy(Object obj, float t) { Engine.destroys.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }

		/// <summary>A deep clone of a GameObject and its children; references into the original's
		/// hierarchy point into the clone's.</summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			// Only a GameObject can be cloned in this stub; any other Object throws on this cast.
			// Unity, by contrast, also accepts a component, clones that component's whole object
			// and returns the copied component.
			GameObject source = (GameObject)original;
			Dictionary<object, object> map = new Dictionary<object, object>();
			GameObject clone = CloneTree(source, null, map);
			clone.name = source.name + "(Clone)";
			foreach(KeyValuePair<object, object> pair in map) {
				if(pair.Key is Transform || !(pair.Key is Component)) continue;
				for(Type t = pair.Key.GetType(); t != typeof(Component); t = t.BaseType) {
					// This stub copies every instance field from the original, private ones
					// included. Unity copies only serialized fields and leaves the others at the
					// values a new instance starts with.
					foreach(FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						field.SetValue(pair.Value, CopyValue(field.GetValue(pair.Key), map));
					}
				}
				if(pair.Value is MonoBehaviour) ((MonoBehaviour)pair.Value).started = false;
			}
			clone.transform.position = position;
			clone.transform.rotation = rotation;
			return clone;
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<object, object> map) {
			GameObject copy = new GameObject(source.name);
			copy.tag = source.tag;
			map[source] = copy;
			map[source.transform] = copy.transform;
			copy.transform.SetParentLocal(parent, source.transform);
			foreach(Component c in source.components) {
				if(c is Transform) continue;
				Component n = (Component)Activator.CreateInstance(c.GetType(), true);
				n.gameObject = copy;
				copy.components.Add(n);
				map[c] = n;
			}
			foreach(Transform child in source.transform) CloneTree(child.gameObject, copy.transform, map);
			return copy;
		}

		static object CopyValue(object value, Dictionary<object, object> map) {
			if(value == null) return null;
			object mapped;
			if(map.TryGetValue(value, out mapped)) return mapped;
			if(value is Array) {
				Array array = (Array)((Array)value).Clone();
				for(int i = 0; i < array.Length; i++) array.SetValue(CopyValue(array.GetValue(i), map), i);
				return array;
			}
			if(value is IList && value.GetType().IsGenericType) {
				IList list = (IList)Activator.CreateInstance(value.GetType());
				foreach(object item in (IList)value) list.Add(CopyValue(item, map));
				return list;
			}
			return value;
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		internal List<Component> components = new List<Component>();
		internal bool prefab;
		Transform _transform;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name) {
			this.name = name;
			_transform = new Transform();
			_transform.gameObject = this;
			components.Add(_transform);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return _transform; } }
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public NetworkView networkView { get { return GetComponent<NetworkView>(); } }
		internal bool inScene { get { return !destroyed && !prefab; } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		Component AddComponent(Type type) {
			foreach(RequireComponent need in type.GetCustomAttributes(typeof(RequireComponent), true)) {
				if(GetComponent(need.type) == null) AddComponent(need.type);
			}
			Component c = (Component)Activator.CreateInstance(type, true);
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		internal Component GetComponent(Type type) {
			foreach(Component c in components) {
				if(type.IsInstanceOfType(c) && !c.destroyed) return c;
			}
			return null;
		}

		public T GetComponent<T>() where T : Component { return (T)GetComponent(typeof(T)); }

		/// <summary>This object's first, then its children's, depth first.</summary>
		public T[] GetComponentsInChildren<T>() where T : Component {
			List<T> found = new List<T>();
			foreach(GameObject g in Tree()) {
				foreach(Component c in g.components) {
					if(c is T && !c.destroyed) found.Add((T)c);
				}
			}
			return found.ToArray();
		}

		internal List<GameObject> Tree() {
			List<GameObject> all = new List<GameObject>();
			all.Add(this);
			foreach(Transform child in transform) all.AddRange(child.gameObject.Tree());
			return all;
		}

		public static GameObject[] FindGameObjectsWithTag(string tag) {
			// A tag that is not defined gives an empty array in this stub, unlike Unity, which
			// throws.
			return Array.FindAll(Engine.scene, g => g.tag == tag);
		}

		public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) {
			Engine.Deliver(new List<GameObject> { this }, methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) {
			List<GameObject> chain = new List<GameObject>();
			for(Transform t = transform; t != null; t = t.parent) chain.Add(t.gameObject);
			Engine.Deliver(chain, methodName, value, options);
		}

		public void BroadcastMessage(string methodName, object value) {
			Engine.Deliver(Tree(), methodName, value, SendMessageOptions.RequireReceiver);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Rigidbody rigidbody { get { return gameObject.rigidbody; } }
		public NetworkView networkView { get { return gameObject.networkView; } }
		public T GetComponent<T>() where T : Component { return gameObject.GetComponent<T>(); }
		public void SendMessage(string methodName, object value) { gameObject.SendMessage(methodName, value); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { gameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName, object value) { gameObject.BroadcastMessage(methodName, value); }
	}

	public class Behaviour : Component { }

	public class MonoBehaviour : Behaviour {
		internal bool started;

		/// <summary>Runs to the first yield now; the rest as design.md's frame says.</summary>
		public void StartCoroutine(IEnumerator routine) { Engine.Resume(new Engine.Coroutine { owner = this, routine = routine }); }
	}

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForFixedUpdate { }
}
