// Stand-in for the Unity engine: the frame loop, coroutines, event and message dispatch, Time, Screen,
// Debug and PlayerPrefs. Engine is host-side: the host runs frames, resets the state and marks prefabs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine {
	public static class Engine {
		internal static List<GameObject> objects = new List<GameObject>();
		internal static List<KeyValuePair<Object, float>> destroys = new List<KeyValuePair<Object, float>>();
		static List<Coroutine> coroutines = new List<Coroutine>();
		internal static int frame, steps;
		static Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();

		internal class Coroutine {
			public MonoBehaviour owner;
			public IEnumerator routine;
			public object wait;
			public float due;
		}

		/// <summary>Host-side: one frame, in design.md's order.</summary>
		public static void Frame() {
			foreach(MonoBehaviour b in Behaviours(false)) {
				if(!b.started && b.gameObject.inScene) {
					b.started = true;
					Run(() => Call(b, "Start"));
				}
			}
			Broadcast("FixedUpdate");
			Physics.Step();
			steps++;
			ResumeWhere(c => c.wait is WaitForFixedUpdate && c.due <= steps);
			Network.DispatchEvents();
			Broadcast("Update");
			ResumeWhere(c => c.wait is WaitForSeconds ? c.due <= Time.time + 1e-4f : !(c.wait is WaitForFixedUpdate) && c.due <= frame);
			Broadcast("LateUpdate");
			GUI.Begin();
			Broadcast("OnGUI");
			GUI.End();
			Input.EndFrame();
			foreach(KeyValuePair<Object, float> d in destroys.FindAll(d => d.Value <= Time.time + 1e-4f)) {
				destroys.Remove(d);
				Remove(d.Key);
			}
			frame++;
		}

		/// <summary>Host-side: empties the scene and the engine's state.</summary>
		public static void Reset() {
			objects.Clear();
			destroys.Clear();
			coroutines.Clear();
			frame = steps = 0;
			Random.source = new System.Random(0);
			Screen.showCursor = true;
			Input.Clear();
			GUI.Clear();
			Physics.Clear();
			Network.Clear();
		}

		/// <summary>Host-side: the objects of the running scene, in the order they were made.</summary>
		public static GameObject[] scene { get { return objects.FindAll(g => g.inScene).ToArray(); } }

		/// <summary>Host-side: keeps the object and its children out of the running scene.</summary>
		public static void MakePrefab(GameObject g) {
			foreach(GameObject part in g.Tree()) part.prefab = true;
		}

		static void Remove(Object o) {
			if(o is GameObject) {
				GameObject g = (GameObject)o;
				if(g.destroyed) return;
				if(g.transform.parent != null) g.transform.SetParentLocal(null, null);
				foreach(GameObject part in g.Tree()) {
					part.destroyed = true;
					foreach(Component c in part.components) c.destroyed = true;
					objects.Remove(part);
				}
			}
			else if(o is Component) {
				o.destroyed = true;
				((Component)o).gameObject.components.Remove((Component)o);
			}
		}

		internal static List<MonoBehaviour> Behaviours(bool startedOnly) {
			List<MonoBehaviour> all = new List<MonoBehaviour>();
			foreach(GameObject g in scene) {
				foreach(Component c in g.components) {
					if(c is MonoBehaviour && (!startedOnly || ((MonoBehaviour)c).started)) all.Add((MonoBehaviour)c);
				}
			}
			return all;
		}

		/// <summary>Sends an event to every started behaviour in the scene.</summary>
		internal static void Broadcast(string name, params object[] args) {
			foreach(MonoBehaviour b in Behaviours(true)) {
				if(!b.destroyed && b.gameObject.inScene) Run(() => Call(b, name, args));
			}
		}

		internal static MethodInfo[] Methods(Type type, string name) {
			MethodInfo[] found;
			if(!methods.TryGetValue(type.FullName + "." + name, out found)) {
				List<MethodInfo> list = new List<MethodInfo>();
				for(Type t = type; t != typeof(MonoBehaviour); t = t.BaseType) {
					list.AddRange(Array.FindAll(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly), m => m.Name == name));
				}
				methods[type.FullName + "." + name] = found = list.ToArray();
			}
			return found;
		}

		/// <summary>Calls the method of that name whose parameters take the arguments; false when there is none.</summary>
		internal static bool Call(MonoBehaviour b, string name, params object[] args) {
			foreach(MethodInfo m in Methods(b.GetType(), name)) {
				ParameterInfo[] ps = m.GetParameters();
				if(ps.Length != args.Length) continue;
				bool fits = true;
				for(int i = 0; i < ps.Length; i++) {
					fits &= args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
				}
				if(!fits) continue;
				try {
					object result = m.Invoke(b, args);
					if(result is IEnumerator) b.StartCoroutine((IEnumerator)result);
				}
				catch(TargetInvocationException e) {
					ExceptionDispatchInfo.Capture(e.InnerException).Throw();
				}
				return true;
			}
			return false;
		}

		/// <summary>SendMessage and its kin: every behaviour of those objects that has the method.</summary>
		internal static void Deliver(List<GameObject> targets, string name, object value, SendMessageOptions options) {
			int received = 0;
			foreach(GameObject g in targets) {
				foreach(Component c in g.components.ToArray()) {
					if(c is MonoBehaviour && !c.destroyed && (Call((MonoBehaviour)c, name, value) || Call((MonoBehaviour)c, name))) received++;
				}
			}
			if(received == 0 && options == SendMessageOptions.RequireReceiver) {
				Debug.Log("Error: SendMessage " + name + " has no receiver!");
			}
		}

		internal static void Resume(Coroutine c) {
			if(!c.routine.MoveNext()) return;
			c.wait = c.routine.Current;
			if(c.wait is WaitForSeconds) c.due = Time.time + ((WaitForSeconds)c.wait).seconds;
			else if(c.wait is WaitForFixedUpdate) c.due = steps + 1;
			else c.due = frame + 1;
			coroutines.Add(c);
		}

		static void ResumeWhere(Predicate<Coroutine> due) {
			foreach(Coroutine c in coroutines.FindAll(due)) {
				coroutines.Remove(c);
				if(c.owner != null) Run(() => Resume(c));
			}
		}

		/// <summary>An exception in one script is logged and the frame goes on, as in the engine.</summary>
		internal static void Run(Action action) {
			try {
				action();
			}
			catch(Exception e) {
				Debug.Log("Error: " + e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
			}
		}
	}

	public static class Time {
		public static float deltaTime { get { return 0.02f; } }
		public static float time { get { return Engine.frame * 0.02f; } }
	}

	public static class Screen {
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
		public static bool showCursor = true;
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }
		/// <summary>Draws nothing: there is no renderer here.</summary>
		public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
	}

	/// <summary>Kept in a plain text file, a "key=value" line each, that outlives the run.</summary>
	public static class PlayerPrefs {
		static string path = "PlayerPrefs.txt";
		static Dictionary<string, string> values;

		/// <summary>Host-side: points the prefs at another file.</summary>
		public static string file { get { return path; } set { path = value; values = null; } }

		static Dictionary<string, string> Values() {
			if(values == null) {
				values = new Dictionary<string, string>();
				if(File.Exists(path)) {
					foreach(string line in File.ReadAllLines(path)) {
						int eq = line.IndexOf('=');
						if(eq > 0) values[line.Substring(0, eq)] = line.Substring(eq + 1);
					}
				}
			}
			return values;
		}

		static void Set(string key, string value) {
			Values()[key] = value;
			List<string> lines = new List<string>();
			foreach(KeyValuePair<string, string> pair in values) lines.Add(pair.Key + "=" + pair.Value);
			File.WriteAllLines(path, lines);
		}

		public static string GetString(string key) { string v; return Values().TryGetValue(key, out v) ? v : ""; }
		public static void SetString(string key, string value) { Set(key, value); }
		public static float GetFloat(string key) { string v; return Values().TryGetValue(key, out v) ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : 0; }
		public static void SetFloat(string key, float value) { Set(key, value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
	}
}
