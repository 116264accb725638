// Stand-in for the Unity engine's scene objects (UnityEngine): Object, GameObject, Component,
// Transform, Behaviour and MonoBehaviour with its coroutines. Called members only. The scene is a
// list of live GameObjects that Find and FindObjectsOfType search; components are plain objects
// held by their GameObject. Nothing is rendered.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Imitates Unity's scene objects: GameObjects sit in a static scene list that Find and
	/// FindObjectsOfType search, each keeps its components with its Transform first, and the host
	/// must call RunCoroutines to advance coroutines.
	/// </summary>
	public class Object
	{
		public string name { get; set; } = "";
		internal bool destroyed;

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		/// <summary>
		/// The delay t is ignored and removal happens at once, while Unity destroys after t
		/// seconds, at the end of the frame.
		/// </summary>
		public static void Destroy(Object obj, float t)
		{
			if (obj == null) return;
			obj.destroyed = true;
			if (obj is GameObject go) GameObject.scene.Remove(go);
			if (obj is Component c && c.gameObject != null) c.gameObject.components.Remove(c);
		}

		/// <summary>Every GameObject of type T, or component of type T on one, that is active in the scene.</summary>
		public static T[] FindObjectsOfType<T>() where T : Object
		{
			List<T> list = new List<T>();
			foreach (GameObject g in GameObject.scene.ToArray())
			{
				if (!g.activeInHierarchy) continue;
				if (g is T tg) list.Add(tg);
				foreach (Component c in g.components) if (c is T t) list.Add(t);
			}
			return list.ToArray();
		}

		/// <summary>Copies a GameObject with its components and children, named "name(Clone)".</summary>
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static Object Instantiate(Object original)
		{
			if (original is GameObject go) return GameObject.Copy(go, go.name + "(Clone)", null);
			// Copies only the object itself, while Unity, given a component, clones its whole
			// GameObject and returns the copy's component.
			return (Object)original.MemberwiseClone();
		}

		// A destroyed object compares equal to null, as in Unity.
		public static bool operator ==(Object a, Object b)
		{
			bool an = ReferenceEquals(a, null) || a.destroyed, bn = ReferenceEquals(b, null) || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return o != null; }
		public override bool Equals(object o) { return o is Object u ? this == u : base.Equals(o); }
		public override int GetHashCode() { return base.GetHashCode(); }
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }
		internal object Clone() { return MemberwiseClone(); }
	}

	public class Behaviour : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class MonoBehaviour : Behaviour
	{
		readonly List<IEnumerator> routines = new List<IEnumerator>();

		public Coroutine StartCoroutine(IEnumerator routine)
		{
			// Unity runs a new coroutine up to its first yield at once.
			if (Step(routine)) routines.Add(routine);
			return new Coroutine();
		}

		/// <summary>Host hook (Unity does this itself after Update): advances every coroutine whose wait is over.</summary>
		public void RunCoroutines()
		{
			foreach (IEnumerator r in routines.ToArray())
			{
				if (Waiting(r.Current)) continue;
				if (!Step(r)) routines.Remove(r);
			}
		}

		public int RunningCoroutines { get { return routines.Count; } }

		static bool Step(IEnumerator r) { return r.MoveNext(); }

		static bool Waiting(object current)
		{
			// A yielded Coroutine is never waited on here, unlike Unity, which resumes only after
			// the nested coroutine ends.
			if (current is WWW w) return !w.isDone;
			if (current is WaitForSeconds s) return Time.time < s.until;
			if (current is AsyncOperation op) return !op.isDone;
			return false;
		}
	}

	public class Coroutine { }

	public class YieldInstruction { }

	public class WaitForSeconds : YieldInstruction
	{
		internal float until;
		public WaitForSeconds(float seconds) { until = Time.time + seconds; }
	}

	public class AsyncOperation : YieldInstruction
	{
		/// <summary>
		/// Always done in this stub, while Unity's is done only once the operation finishes.
		/// </summary>
		public bool isDone { get { return true; } }
	}

	public class GameObject : Object
	{
		internal static readonly List<GameObject> scene = new List<GameObject>();
		internal readonly List<Component> components = new List<Component>();

		public GameObject() : this("New Game Object") { }
		public GameObject(string name)
		{
			this.name = name;
			Add(new Transform());
			scene.Add(this);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public GameObject gameObject { get { return this; } }
		public int layer { get; set; }
		public string tag { get; set; } = "Untagged";
		public bool activeSelf { get; internal set; } = true;
		public bool active { get { return activeSelf; } set { activeSelf = value; } }
		public bool activeInHierarchy { get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) { activeSelf = value; }
		public void SetActiveRecursively(bool value)
		{
			activeSelf = value;
			foreach (Transform t in transform.children) t.gameObject.SetActiveRecursively(value);
		}

		T Add<T>(T c) where T : Component { c.gameObject = this; components.Add(c); return c; }

		public T AddComponent<T>() where T : Component, new() { return Add(new T()); }

		public T GetComponent<T>()
		{
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}

		public Component GetComponent(string type)
		{
			return components.FirstOrDefault(c => c.GetType().Name == type);
		}

		public T[] GetComponentsInChildren<T>()
		{
			List<T> list = new List<T>();
			// Inactive children are included here, while Unity's default leaves them out.
			Collect(this, list);
			return list.ToArray();
		}

		static void Collect<T>(GameObject go, List<T> list)
		{
			foreach (Component c in go.components) if (c is T t) list.Add(t);
			foreach (Transform ch in go.transform.children) Collect(ch.gameObject, list);
		}

		internal static GameObject Copy(GameObject src, string name, Transform parent)
		{
			GameObject dst = new GameObject(name) { layer = src.layer, tag = src.tag, activeSelf = src.activeSelf };
			Transform t = dst.transform;
			t.localPosition = src.transform.localPosition;
			t.localRotation = src.transform.localRotation;
			t.localScale = src.transform.localScale;
			t.parent = parent;
			foreach (Component c in src.components)
				if (!(c is Transform)) { Component k = (Component)c.Clone(); k.gameObject = dst; dst.components.Add(k); }
			foreach (Transform ch in src.transform.children.ToArray()) Copy(ch.gameObject, ch.gameObject.name, t);
			return dst;
		}

		public static GameObject Find(string name)
		{
			// Checks only the exact name and activeSelf, while Unity also accepts a path and skips
			// objects under an inactive parent.
			return scene.FirstOrDefault(g => g.name == name && g.activeSelf);
		}
	}

	public class Transform : Component
	{
		internal readonly List<Transform> children = new List<Transform>();
		Transform _parent;
		public Vector3 localPosition { get; set; }
		public Quaternion localRotation { get; set; } = Quaternion.identity;
		public Vector3 localScale { get; set; } = Vector3.one;

		public Transform parent
		{
			get { return _parent; }
			set
			{
				if (_parent != null) _parent.children.Remove(this);
				_parent = value;
				if (_parent != null) _parent.children.Add(this);
			}
		}

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.position + _parent.rotation * Vector3.Scale(_parent.lossyScale, localPosition); }
			set
			{
				if (_parent == null) { localPosition = value; return; }
				Vector3 d = Inverse(_parent.rotation) * (value - _parent.position);
				Vector3 s = _parent.lossyScale;
				localPosition = new Vector3(s.x != 0 ? d.x / s.x : 0, s.y != 0 ? d.y / s.y : 0, s.z != 0 ? d.z / s.z : 0);
			}
		}

		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Inverse(_parent.rotation) * value; }
		}

		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 up { get { return rotation * Vector3.up; } set { rotation = FromTo(Vector3.up, value); } }
		public Vector3 forward { get { return rotation * Vector3.forward; } }

		public Transform Find(string n)
		{
			// Finds direct children by exact name only, while Unity's Transform.Find also accepts
			// a path.
			foreach (Transform c in children) if (c.gameObject.name == n) return c;
			return null;
		}

		public void Rotate(Vector3 euler) { localRotation = localRotation * Quaternion.Euler(euler); }
		public void Rotate(float x, float y, float z) { Rotate(new Vector3(x, y, z)); }

		public void LookAt(Vector3 target)
		{
			Vector3 f = (target - position).normalized;
			if (f == Vector3.zero) return;
			float yaw = Mathf.Atan2(f.x, f.z) * Mathf.Rad2Deg;
			float pitch = -(float)Math.Asin(Mathf.Clamp(f.y, -1, 1)) * Mathf.Rad2Deg;
			rotation = Quaternion.Euler(pitch, yaw, 0);
		}

		static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

		// The shortest rotation that turns direction a into direction b.
		static Quaternion FromTo(Vector3 a, Vector3 b)
		{
			a = a.normalized; b = b.normalized;
			Vector3 c = Vector3.Cross(a, b);
			float w = 1 + Vector3.Dot(a, b);
			if (w < 1e-6f) return new Quaternion(1, 0, 0, 0);
			float m = (float)Math.Sqrt(c.x * c.x + c.y * c.y + c.z * c.z + w * w);
			return new Quaternion(c.x / m, c.y / m, c.z / m, w / m);
		}
	}
}
