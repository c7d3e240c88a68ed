// Stand-in for the Unity engine: the members that the game's scripts call, and the engine's own part
// (Awake/OnEnable, Start, Update, Invoke, coroutines, deferred Destroy, Instantiate, scene loads),
// driven by the host through Engine.Frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		public static readonly List<GameObject> objects = new List<GameObject> ();
		public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		internal static double time;
		internal static bool bLoading;
		internal static string strPendingScene;
		internal static readonly List<GameObject> destroyQueue = new List<GameObject> ();
		internal static readonly List<Invocation> invokes = new List<Invocation> ();
		internal static readonly List<KeyValuePair<MonoBehaviour, IEnumerator>> coroutines = new List<KeyValuePair<MonoBehaviour, IEnumerator>> ();

		const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		// One frame: Start for new behaviours, Update, due Invokes, coroutine steps, then the
		// frame's scene load and destroys.
		public static void Frame (float fDeltaTime)
		{
			time += fDeltaTime;
			foreach (MonoBehaviour b in Behaviours ().Where (b => !b.bStarted)) {
				b.bStarted = true;
				Call (b, "Start");
			}
			foreach (MonoBehaviour b in Behaviours ().Where (b => b.bStarted))
				Call (b, "Update");
			foreach (Invocation inv in invokes.ToArray ()) {
				if (!invokes.Contains (inv) || inv.fTime > time)
					continue;
				if (inv.fRepeat > 0)
					inv.fTime += inv.fRepeat;
				else
					invokes.Remove (inv);
				if (inv.target)
					Call (inv.target, inv.strMethod);
			}
			// Each coroutine steps once a frame whatever it yielded, unlike Unity, which waits out
			// a yielded instruction such as WaitForSeconds.
			foreach (KeyValuePair<MonoBehaviour, IEnumerator> c in coroutines.ToArray ()) {
				bool bMore = false;
				if (c.Key.isActiveAndEnabled)
					Run (() => bMore = c.Value.MoveNext ());
				if (!bMore)
					coroutines.Remove (c);
			}
			Input.held.Clear ();
			if (strPendingScene != null)
				Load ();
			foreach (GameObject obj in destroyQueue.ToArray ())
				DestroyNow (obj);
			destroyQueue.Clear ();
		}

		// Unity's SendMessage to every active behaviour, as PUN sends its callbacks.
		public static void Broadcast (string strMethod)
		{
			foreach (MonoBehaviour b in Behaviours ())
				Call (b, strMethod);
		}

		// A script's exception is logged, and the frame goes on.
		public static void Run (Action action)
		{
			try {
				action ();
			} catch (Exception e) {
				Debug.Log ("Exception: " + (e is TargetInvocationException ? e.InnerException : e));
			}
		}

		internal static void Call (object target, string strMethod)
		{
			MethodInfo method = target.GetType ().GetMethod (strMethod, Members, Type.EmptyTypes);
			if (method != null)
				Run (() => method.Invoke (target, null));
		}

		static MonoBehaviour[] Behaviours ()
		{
			return objects.SelectMany (o => o.components.OfType<MonoBehaviour> ()).Where (b => b.isActiveAndEnabled).ToArray ();
		}

		static void Load ()
		{
			string strName = strPendingScene;
			strPendingScene = null;
			Action build = scenes [strName];
			foreach (GameObject obj in objects.Where (o => o.transform.parent == null).ToArray ())
				DestroyNow (obj);
			invokes.Clear ();
			coroutines.Clear ();
			Debug.Log ("Scene loaded: " + strName);
			bLoading = true;
			try {
				build ();
			} finally {
				bLoading = false;
			}
			foreach (GameObject obj in objects.ToArray ())
				if (obj.activeInHierarchy)
					obj.Wake ();
		}

		/// <summary>
		/// Destroyed objects get no OnDisable or OnDestroy call in this stub, unlike Unity, which
		/// calls both.
		/// </summary>
		internal static void DestroyNow (GameObject obj)
		{
			obj.transform.parent = null;
			foreach (GameObject o in obj.Tree ()) {
				o.destroyed = true;
				o.components.ForEach (c => c.destroyed = true);
				objects.Remove (o);
			}
		}

		// Clones a whole object tree; references inside the tree point at their clones.
		internal static GameObject Clone (GameObject original, Transform parent)
		{
			Dictionary<Object, Object> map = new Dictionary<Object, Object> ();
			GameObject clone = Copy (original, parent, map);
			clone.name += "(Clone)";
			foreach (MonoBehaviour b in map.Values.OfType<MonoBehaviour> ())
				for (Type t = b.GetType (); t != typeof (MonoBehaviour); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields (Members | BindingFlags.DeclaredOnly))
						if (f.GetValue (b) is Object o && map.ContainsKey (o))
							f.SetValue (b, map [o]);
			if (!bLoading && clone.activeInHierarchy)
				clone.WakeTree ();
			return clone;
		}

		static GameObject Copy (GameObject original, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject copy = new GameObject (original.name);
			copy.activeSelf = original.activeSelf;
			copy.transform.parent = parent;
			copy.transform.localPosition = original.transform.localPosition;
			copy.transform.localScale = original.transform.localScale;
			copy.transform.forward = original.transform.forward;
			map [original] = copy;
			map [original.transform] = copy.transform;
			foreach (Component c in original.components) {
				Component n = (Component)typeof (object).GetMethod ("MemberwiseClone", Members).Invoke (c, null);
				n.gameObject = copy;
				if (n is MonoBehaviour b)
					b.bAwoken = b.bOn = b.bStarted = false;
				copy.components.Add (n);
				map [c] = n;
			}
			foreach (Transform child in original.transform.children)
				Copy (child.gameObject, copy.transform, map);
			return copy;
		}
	}

	internal class Invocation
	{
		public MonoBehaviour target;
		public string strMethod;
		public double fTime;
		public float fRepeat;
	}

	public class Object
	{
		internal bool destroyed;

		public virtual string name { get; set; }

		public static implicit operator bool (Object obj)
		{
			return obj != null && !obj.destroyed;
		}

		public static Object Instantiate (Object original, Transform parent = null)
		{
			return Engine.Clone ((GameObject)original, parent);
		}

		public static void Destroy (Object obj)
		{
			// Only a GameObject can be destroyed in this stub: a component fails the cast and
			// throws, while Unity removes just that component.
			Engine.destroyQueue.Add ((GameObject)obj);
		}

		public static T[] FindObjectsOfType<T> () where T : Object
		{
			return Engine.objects.Where (o => o.activeInHierarchy).SelectMany (o => o.components.OfType<T> ()).ToArray ();
		}
	}

	public class GameObject : Object
	{
		public readonly Transform transform;
		internal readonly List<Component> components = new List<Component> ();

		public GameObject (string strName = "New Game Object")
		{
			name = strName;
			transform = new Transform { gameObject = this };
			Engine.objects.Add (this);
		}

		public bool activeSelf { get; internal set; } = true;

		public bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		public void SetActive (bool bValue)
		{
			if (activeSelf == bValue)
				return;
			activeSelf = bValue;
			// Switching an object off calls no OnDisable in this stub, unlike Unity.
			if (!bValue)
				foreach (GameObject o in Tree ())
					o.components.OfType<MonoBehaviour> ().ToList ().ForEach (b => b.bOn = false);
			else if (activeInHierarchy && !Engine.bLoading)
				WakeTree ();
		}

		public T AddComponent<T> () where T : Component, new ()
		{
			T component = new T { gameObject = this };
			components.Add (component);
			if (activeInHierarchy && !Engine.bLoading)
				Wake ();
			return component;
		}

		public T GetComponent<T> ()
		{
			return components.OfType<T> ().FirstOrDefault ();
		}

		public T[] GetComponents<T> ()
		{
			return components.OfType<T> ().ToArray ();
		}

		internal IEnumerable<GameObject> Tree ()
		{
			yield return this;
			foreach (Transform child in transform.children.ToArray ())
				foreach (GameObject o in child.gameObject.Tree ())
					yield return o;
		}

		// Awake once, then OnEnable, for each behaviour that is not on yet.
		internal void Wake ()
		{
			foreach (MonoBehaviour b in components.OfType<MonoBehaviour> ().Where (b => !b.bOn).ToArray ()) {
				b.bOn = true;
				if (!b.bAwoken) {
					b.bAwoken = true;
					Engine.Call (b, "Awake");
				}
				Engine.Call (b, "OnEnable");
			}
		}

		internal void WakeTree ()
		{
			foreach (GameObject o in Tree ())
				if (o.activeInHierarchy)
					o.Wake ();
		}
	}

	public class Component : Object
	{
		public GameObject gameObject;

		public Transform transform { get { return gameObject.transform; } }

		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

		public T GetComponent<T> ()
		{
			return gameObject.GetComponent<T> ();
		}

		public T GetComponentInChildren<T> ()
		{
			// Inactive children are searched too, whereas Unity's GetComponentInChildren skips
			// inactive objects unless asked to include them.
			return gameObject.Tree ().Select (o => o.GetComponent<T> ()).FirstOrDefault (c => c != null);
		}
	}

	public class MonoBehaviour : Component
	{
		internal bool bAwoken, bOn, bStarted;

		public bool isActiveAndEnabled { get { return bOn && !destroyed; } }

		public void Invoke (string strMethod, float fTime)
		{
			InvokeRepeating (strMethod, fTime, 0);
		}

		public void InvokeRepeating (string strMethod, float fTime, float fRepeat)
		{
			Engine.invokes.Add (new Invocation { target = this, strMethod = strMethod, fTime = Engine.time + fTime, fRepeat = fRepeat });
		}

		public void CancelInvoke (string strMethod)
		{
			Engine.invokes.RemoveAll (i => i.target == this && i.strMethod == strMethod);
		}

		// Runs to the first yield at once; each later step comes one frame after the last.
		public void StartCoroutine (IEnumerator routine)
		{
			Engine.Run (() => {
				if (routine.MoveNext ())
					Engine.coroutines.Add (new KeyValuePair<MonoBehaviour, IEnumerator> (this, routine));
			});
		}
	}

	// Positions add up through the parents; forward is the object's facing.
	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform> ();
		Transform parentTransform;
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 forward = Vector3.forward;

		public Transform parent {
			get { return parentTransform; }
			set {
				parentTransform?.children.Remove (this);
				parentTransform = value;
				parentTransform?.children.Add (this);
			}
		}

		public Vector3 position {
			// Position here is the sum of the parents' positions; Unity also applies each parent's
			// rotation and scale.
			get { return parent == null ? localPosition : parent.position + localPosition; }
			set { localPosition = parent == null ? value : value - parent.position; }
		}

		public int childCount { get { return children.Count; } }

		public Transform GetChild (int nIndex)
		{
			return children [nIndex];
		}

		public Vector3 TransformDirection (Vector3 direction)
		{
			return new Vector3 (forward.z * direction.x, direction.y, -forward.x * direction.x) + forward * direction.z;
		}
	}

	public struct Vector3
	{
		public float x, y, z;

		public Vector3 (float x, float y, float z)
		{
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 one { get { return new Vector3 (1, 1, 1); } }
		public static Vector3 forward { get { return new Vector3 (0, 0, 1); } }
		public float magnitude { get { return (float)Math.Sqrt (Dot (this, this)); } }
		/// <summary>
		/// A zero vector gives NaN parts in this stub; Unity returns the zero vector for one too
		/// short to normalize.
		/// </summary>
		public Vector3 normalized { get { return this * (1 / magnitude); } }

		public static Vector3 operator + (Vector3 a, Vector3 b) { return new Vector3 (a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator - (Vector3 a, Vector3 b) { return new Vector3 (a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator * (Vector3 a, float f) { return new Vector3 (a.x * f, a.y * f, a.z * f); }

		public static float Dot (Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static float Distance (Vector3 a, Vector3 b) { return (a - b).magnitude; }

		public override string ToString () { return "(" + x + ", " + y + ", " + z + ")"; }
	}

	public struct Color
	{
		public float r, g, b, a;

		public Color (float r, float g, float b, float a = 1)
		{
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}

		public static Color white { get { return new Color (1, 1, 1); } }
		public static Color black { get { return new Color (0, 0, 0); } }
		public static Color red { get { return new Color (1, 0, 0); } }
		public static Color grey { get { return new Color (0.5f, 0.5f, 0.5f); } }
	}

	// Keeps ints for the run.
	public static class PlayerPrefs
	{
		/// <summary>
		/// Values live only in memory for the run and only as ints; Unity's PlayerPrefs are saved
		/// between runs and also hold floats and strings.
		/// </summary>
		static readonly Dictionary<string, int> values = new Dictionary<string, int> ();

		public static int GetInt (string strKey, int nDefault = 0) { return values.TryGetValue (strKey, out int n) ? n : nDefault; }
		public static void SetInt (string strKey, int nValue) { values [strKey] = nValue; }
		public static void DeleteAll () { values.Clear (); }
	}

	// Serves what the host registered; a registered object leaves the scene, as a prefab.
	public static class Resources
	{
		static readonly Dictionary<string, Object> assets = new Dictionary<string, Object> ();

		public static void Register (string strPath, GameObject prefab)
		{
			assets [strPath] = prefab;
			foreach (GameObject o in prefab.Tree ())
				Engine.objects.Remove (o);
		}

		public static Object Load (string strPath) { return assets.GetValueOrDefault (strPath); }
		public static T Load<T> (string strPath) where T : Object { return Load (strPath) as T; }
	}

	public enum KeyCode { Escape }

	// Keys held for the next frame, set by the host.
	public static class Input
	{
		public static readonly HashSet<KeyCode> held = new HashSet<KeyCode> ();

		public static bool GetKey (KeyCode key) { return held.Contains (key); }
	}

	public static class Debug
	{
		public static void Log (object message) { Console.WriteLine (message); }
	}

	public static class Mathf
	{
		public static float Abs (float f) { return Math.Abs (f); }
	}

	public static class Time
	{
		public static float time { get { return (float)Engine.time; } }
	}

	public enum SystemLanguage { English, Korean }

	public static class Application
	{
		public static SystemLanguage systemLanguage {
			// Only Korean or English comes back in this stub; Unity reports many more languages.
			get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "ko" ? SystemLanguage.Korean : SystemLanguage.English; }
		}
	}

	public static class Random
	{
		static readonly System.Random random = new System.Random ();

		public static int Range (int nMin, int nMax) { return random.Next (nMin, nMax); }
	}

	public class Sprite : Object { }

	public class AudioClip : Object { }

	public class AudioSource : Component
	{
		public AudioClip clip;
		public bool isPlaying;

		/// <summary>
		/// Play only sets the flag, which nothing clears; Unity plays the clip, and its isPlaying
		/// turns false when the clip ends.
		/// </summary>
		public void Play () { isPlaying = true; }
	}

	// No renderer: a point's screen position is its offset across and up from the camera, and its
	// depth along the camera's facing.
	public class Camera : Component
	{
		public Vector3 WorldToScreenPoint (Vector3 position)
		{
			Vector3 offset = position - transform.position;
			Vector3 forward = transform.forward;
			// The result is in world units along and across the camera's facing, not the projected
			// pixel coordinates that Unity returns.
			return new Vector3 (offset.x * forward.z - offset.z * forward.x, offset.y, Vector3.Dot (offset, forward));
		}
	}
}

namespace UnityEngine.UI
{
	public class Text : Component
	{
		public string text = "";
		public Color color = Color.white;

		public bool IsActive () { return gameObject.activeInHierarchy; }
	}

	public class Image : Component
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class Slider : Component
	{
		public float maxValue;
		public float value;
	}
}

namespace UnityEngine.SceneManagement
{
	// The scene is loaded at the end of the frame, by the builder that the host registered.
	public static class SceneManager
	{
		public static void LoadScene (string strName) { Engine.strPendingScene = strName; }
	}
}
