// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform): only what the game's scripts call, with Unity's rules.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool destroyed;
		string objectName;

		public virtual string name { get { return objectName; } set { objectName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) { return !(a == b); }

		public static implicit operator bool(Object o) { return !IsNull(o); }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && IsNull(this); }

		public override int GetHashCode() { return base.GetHashCode(); }

		public override string ToString() { return name; }

		public static void Destroy(Object o) { Host.QueueDestroy(o); }

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject go = o as GameObject ?? (o as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }

		public static Object Instantiate(Object original)
		{
			if (original is Component c)
			{
				GameObject copy = Host.Clone(c.gameObject);
				return copy.components[c.gameObject.components.IndexOf(c)];
			}
			return Host.Clone((GameObject)original);
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			return Host.Live.Where(go => go.activeInHierarchy).SelectMany(go => go.components).OfType<T>().ToArray();
		}
	}

	public class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool selfActive = true;
		internal bool keep;
		public string tag = "Untagged";

		public Transform transform { get; internal set; }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return selfActive; } }
		public bool activeInHierarchy { get { return !destroyed && selfActive && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }

		public GameObject() : this("New Game Object") { }

		public GameObject(string name)
		{
			this.name = name;
			Host.Attach(this, new Transform());
			Host.Register(this);
		}

		public void SetActive(bool value)
		{
			if (selfActive == value) return;
			List<Behaviour> running = Host.RunningIn(this);
			selfActive = value;
			Host.ActivationChanged(this, running);
		}

		public T AddComponent<T>() where T : Component, new() { return (T)Host.Add(this, new T()); }

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public Component GetComponent(string type) { return components.FirstOrDefault(c => c.GetType().Name == type); }

		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }

		public T[] GetComponentsInChildren<T>()
		{
			if (!activeInHierarchy) return new T[0];
			return components.OfType<T>().Concat(transform.children.Where(t => t.gameObject.selfActive).SelectMany(t => t.gameObject.GetComponentsInChildren<T>())).ToArray();
		}

		public static GameObject Find(string name) { return Host.Live.FirstOrDefault(go => go.name == name && go.activeInHierarchy); }
	}

	public class Component : Object
	{
		internal bool awoken, started;

		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } set { gameObject.name = value; } }
		public string tag { get { return gameObject.tag; } }

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
		public Component GetComponent(string type) { return gameObject.GetComponent(type); }
		public T GetComponentInChildren<T>() { return gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return gameObject.GetComponentsInChildren<T>(); }

		// engine components copy what a clone must not share
		internal virtual void Cloned() { }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled
		{
			get { return isEnabled; }
			set
			{
				if (isEnabled == value) return;
				bool was = Running;
				isEnabled = value;
				Host.EnabledChanged(this, was);
			}
		}

		internal bool Running { get { return isEnabled && !destroyed && gameObject.activeInHierarchy; } }
	}

	public class MonoBehaviour : Behaviour
	{
		public Coroutine StartCoroutine(IEnumerator routine) { return Host.StartRoutine(this, routine); }

		public void StopAllCoroutines() { Host.StopRoutines(this); }
	}

	public class Transform : Component
	{
		internal Transform parentTransform;
		internal List<Transform> children = new List<Transform>();
		Vector3 euler;

		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;

		public Vector3 localEulerAngles
		{
			get { return euler; }
			set { euler = new Vector3((value.x % 360 + 360) % 360, (value.y % 360 + 360) % 360, (value.z % 360 + 360) % 360); }
		}

		public Transform parent
		{
			get { return parentTransform; }
			set
			{
				Vector3 world = position;
				if (parentTransform != null) parentTransform.children.Remove(this);
				parentTransform = value;
				if (value != null) value.children.Add(this);
				position = world;
			}
		}

		public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

		/// <summary>
		/// Adds only the parent's world position and ignores the parent's rotation and scale, which
		/// Unity applies, so a child of a rotated or scaled parent lands somewhere other than in
		/// Unity.
		/// </summary>
		public Vector3 position
		{
			get { return parentTransform == null ? localPosition : parentTransform.position + localPosition; }
			set { localPosition = parentTransform == null ? value : value - parentTransform.position; }
		}

		/// <summary>
		/// Writes localEulerAngles from the world direction, where Unity sets the world rotation,
		/// so the two agree only for a transform whose parents have no rotation.
		/// </summary>
		public void LookAt(Transform target)
		{
			Vector3 d = target.position - position;
			float flat = Mathf.Sqrt(d.x * d.x + d.z * d.z);
			localEulerAngles = new Vector3(-Mathf.Atan2(d.y, flat) * Mathf.Rad2Deg, Mathf.Atan2(d.x, d.z) * Mathf.Rad2Deg, 0);
		}
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta = new Vector2(100, 100);
	}

	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class)]
	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu(string menuName) { }
	}
}
