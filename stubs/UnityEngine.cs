// Stand-in for the Unity engine, which can't be had here: only the members that the game, the example
// and the tests call, and Host, the engine's loop, that the example drives one frame at a time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public class Object {
		bool destroyed;
		public virtual string name { get; set; }

		static bool Dead (Object o) { return (object)o == null || o.destroyed; }
		public static bool operator == (Object a, Object b) { return Dead(a) ? Dead(b) : (object)a == b; }
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return !Dead(o); }

		// A GameObject is copied with its components, field by field; for a Component the copy's is returned.
		public static Object Instantiate (Object original) {
			GameObject from = original as GameObject ?? ((Component)original).gameObject;
			GameObject copy = (GameObject)from.MemberwiseClone();
			copy.components = new List<Component>();
			// The copy is always active here, while Unity gives a clone the active state of its
			// original.
			copy.SetActive(true);
			foreach( Component c in from.components ) { c.CopyTo(copy); }
			return original is GameObject ? copy : copy.components[from.components.IndexOf((Component)original)];
		}

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) {
			// The rotation is ignored, and a Component original fails this cast, where Unity would
			// return the cloned component.
			GameObject copy = (GameObject)Instantiate(original);
			copy.transform.position = position;
			return copy;
		}

		public static void Destroy (Object o) {
			// Destruction is immediate here: the object tests as null and leaves the component
			// lists at once, while Unity destroys it only after the current Update loop.
			o.destroyed = true;
			if( o is Component c ) {
				c.gameObject.components.Remove(c);
				Host.components.Remove(c);
				return;
			}
			GameObject go = (GameObject)o;
			go.transform.parent = null;
			foreach( Transform t in go.transform ) { Destroy(t.gameObject); }
			foreach( Component k in go.components ) {
				k.destroyed = true;
				Host.components.Remove(k);
			}
		}
	}

	public class GameObject : Object {
		internal List<Component> components = new List<Component>();
		bool active = true;

		public GameObject (string name) {
			this.name = name;
			AddComponent<Transform>();
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive (bool value) { active = value; }
		public T GetComponent<T> () where T : Component { return components.OfType<T>().FirstOrDefault(); }

		public T AddComponent<T> () where T : Component, new() {
			T c = new T();
			Add(c);
			return c;
		}

		internal void Add (Component c) {
			c.gameObject = this;
			components.Add(c);
			Host.components.Add(c);
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public T GetComponent<T> () where T : Component { return gameObject.GetComponent<T>(); }

		internal virtual Component CopyTo (GameObject copy) {
			Component c = (Component)MemberwiseClone();
			copy.Add(c);
			return c;
		}
	}

	public class Transform : Component, IEnumerable {
		Vector3 localPosition;
		Transform parentTransform;
		List<Transform> children = new List<Transform>();
		public Vector3 localScale = Vector3.one;

		public Vector3 position {
			// Position is only the sum of parent offsets; unlike Unity, parent rotation and scale
			// are ignored.
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public Transform parent {
			get { return parentTransform; }
			set {
				Vector3 keep = position;
				if( parentTransform != null ) { parentTransform.children.Remove(this); }
				parentTransform = value;
				if( value != null ) { value.children.Add(this); }
				position = keep;
			}
		}

		public int childCount { get { return children.Count; } }
		public Transform GetChild (int i) { return children[i]; }
		public IEnumerator GetEnumerator () { return children.ToList().GetEnumerator(); }

		internal override Component CopyTo (GameObject copy) {
			Transform t = (Transform)base.CopyTo(copy);
			t.localPosition = position;
			t.parentTransform = null;
			// Unlike Unity, which clones the whole hierarchy, the copy gets no children; it keeps
			// the world position and has no parent.
			t.children = new List<Transform>();
			return t;
		}
	}

	public class Renderer : Component {
		public Material material = new Material();

		internal override Component CopyTo (GameObject copy) {
			Renderer r = (Renderer)base.CopyTo(copy);
			r.material = new Material { color = material.color };
			return r;
		}
	}

	public class Material {
		public Color color = Color.white;
	}

	public class Collider : Component { }

	// The sound device: what plays is printed.
	public class AudioSource : Component {
		public void Play () { Console.WriteLine("play: " + name); }
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public void StartCoroutine (IEnumerator routine) { Host.Resume(this, routine); }

		internal override Component CopyTo (GameObject copy) {
			MonoBehaviour b = (MonoBehaviour)base.CopyTo(copy);
			b.started = false;
			return b;
		}
	}

	// The engine's loop: the host sets the mouse and calls Frame.
	public static class Host {
		public static bool mouseHeld;
		internal static List<Component> components = new List<Component>();
		static List<(MonoBehaviour owner, IEnumerator routine, float due, int frame)> routines = new List<(MonoBehaviour, IEnumerator, float, int)>();
		static int frame;
		static bool wasHeld;
		static GameObject pressed;

		public static void Frame (float seconds) {
			frame++;
			Time.time += seconds;
			foreach( MonoBehaviour b in Live() ) {
				if( !b.started ) {
					b.started = true;
					Send(b, "Start");
				}
			}
			if( mouseHeld && !wasHeld ) {
				pressed = UnderMouse();
				Send(pressed, "OnMouseDown");
			}
			if( mouseHeld ) {
				Send(pressed, "OnMouseDrag");
			} else if( wasHeld ) {
				Send(pressed, "OnMouseUp");
			}
			wasHeld = mouseHeld;
			foreach( MonoBehaviour b in Live() ) {
				if( b.started ) { Send(b, "Update"); }
			}
			foreach( var r in routines.ToList() ) {
				// Only a destroyed owner ends a routine here; Unity also stops a behaviour's
				// coroutines when its GameObject is deactivated.
				if( !r.owner ) {
					routines.Remove(r);
				} else if( r.due <= Time.time && r.frame < frame ) {
					routines.Remove(r);
					Resume(r.owner, r.routine);
				}
			}
		}

		internal static void Resume (MonoBehaviour owner, IEnumerator routine) {
			if( routine.MoveNext() ) {
				WaitForSeconds wait = routine.Current as WaitForSeconds;
				routines.Add((owner, routine, Time.time + (wait == null ? 0 : wait.seconds), frame));
			}
		}

		static IEnumerable<MonoBehaviour> Live () {
			return components.OfType<MonoBehaviour>().ToList().Where(b => b && b.gameObject.activeInHierarchy);
		}

		// The nearest collider under the mouse, as a ray from the camera would find it.
		static GameObject UnderMouse () {
			Vector3 m = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			GameObject hit = null;
			foreach( Collider c in components.OfType<Collider>() ) {
				Vector3 p = c.transform.position;
				Vector3 s = c.transform.localScale;
				if( c.gameObject.activeInHierarchy && Math.Abs(p.x - m.x) <= s.x / 2 && Math.Abs(p.y - m.y) <= s.y / 2 && Camera.main.WorldToScreenPoint(p).z <= Camera.main.farClipPlane
					&& (hit == null || p.z < hit.transform.position.z) ) {
					hit = c.gameObject;
				}
			}
			return hit;
		}

		static void Send (Object target, string message) {
			if( target is GameObject go ) {
				foreach( MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList() ) { Send(b, message); }
			} else if( target ) {
				target.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(target, null);
			}
		}
	}

	// Orthographic, at z -10, 50 pixels a world unit, on a 1200x600 screen centred on the origin.
	public class Camera {
		/// <summary>
		/// One fixed camera object, not found by its tag as in Unity.
		/// </summary>
		public static readonly Camera main = new Camera();
		public float farClipPlane = 1000f;

		public Vector3 ScreenToWorldPoint (Vector3 p) { return new Vector3((p.x - 600) / 50, (p.y - 300) / 50, p.z - 10); }
		public Vector3 WorldToScreenPoint (Vector3 p) { return new Vector3(p.x * 50 + 600, p.y * 50 + 300, p.z + 10); }
	}

	public static class Input {
		public static Vector3 mousePosition;
	}

	public static class Time {
		public static float time { get; internal set; }
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
		public static Vector3 one { get { return new Vector3(1, 1, 1); } }
		public static Vector3 right { get { return new Vector3(1, 0, 0); } }
		public static Vector3 up { get { return new Vector3(0, 1, 0); } }
		public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator / (Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		/// <summary>
		/// Comparison is exact, unlike Unity's, which treats very close vectors as equal.
		/// </summary>
		public static bool operator == (Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
		public static bool operator != (Vector3 a, Vector3 b) { return !(a == b); }

		// Exact at both ends, so that a finished lerp equals its target.
		public static Vector3 Lerp (Vector3 a, Vector3 b, float t) {
			t = Math.Clamp(t, 0, 1);
			return a * (1 - t) + b * t;
		}
	}

	public struct Quaternion {
		public static Quaternion identity;
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b) {
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1;
		}

		public static Color black { get { return new Color(0, 0, 0); } }
		public static Color white { get { return new Color(1, 1, 1); } }
		public static Color red { get { return new Color(1, 0, 0); } }
	}

	public static class Mathf {
		public static float Abs (float f) { return Math.Abs(f); }
		public static int Clamp (int value, int min, int max) { return Math.Clamp(value, min, max); }
		public static float Pow (float f, float p) { return (float)Math.Pow(f, p); }
		public static int RoundToInt (float f) { return (int)Math.Round(f); }
	}

	public static class Random {
		static System.Random random = new System.Random();
		public static int Range (int min, int max) { return random.Next(min, max); }
	}

	public static class Debug {
		public static void LogError (object message) { Console.WriteLine("error: " + message); }
		public static void LogWarning (object message) { Console.WriteLine("warning: " + message); }
	}

	public class GUILayoutOption { }

	public static class GUILayout {
		public static GUILayoutOption Width (float width) { return new GUILayoutOption(); }
		public static GUILayoutOption Height (float height) { return new GUILayoutOption(); }
	}

	public class SerializeField : Attribute { }

	public class WaitForSeconds {
		internal float seconds;
		public WaitForSeconds (float seconds) { this.seconds = seconds; }
	}

	// Int values kept in PlayerPrefs.txt in the working directory, key=value a line.
	public static class PlayerPrefs {
		const string file = "PlayerPrefs.txt";
		static Dictionary<string, int> values = File.Exists(file) ? File.ReadAllLines(file).Select(l => l.Split('=')).ToDictionary(kv => kv[0], kv => int.Parse(kv[1])) : new Dictionary<string, int>();

		public static bool HasKey (string key) { return values.ContainsKey(key); }
		public static int GetInt (string key) { return values.GetValueOrDefault(key); }
		public static void SetInt (string key, int value) { values[key] = value; }
		public static void DeleteKey (string key) { values.Remove(key); }
		public static void Save () { File.WriteAllLines(file, values.Select(kv => kv.Key + "=" + kv.Value)); }
	}
}
