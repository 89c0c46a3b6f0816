// Stand-in for the Unity engine's object model (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform): the transform hierarchy, components and script messages as
// the engine keeps them; a destroyed object compares equal to null.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		internal bool mDestroyed;
		string mName = "";
		public virtual string name { get { return mName; } set { mName = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.mDestroyed; }
		public static bool operator ==(Object a, Object b)
		{
			if (IsNull(a) || IsNull(b)) return IsNull(a) && IsNull(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return this == o as Object; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object o) { Engine.Destroy(o); }
		/// <summary>
		/// The delay t is ignored and the object goes at once, while Unity destroys it after t
		/// seconds.
		/// </summary>
		public static void Destroy(Object o, float t) { Engine.Destroy(o); }
		public static void DontDestroyOnLoad(Object o) { Engine.Keep(o); }
		public static T Instantiate<T>(T o) where T : Object { return (T)Engine.Instantiate(o); }
		internal virtual Object CloneObject() { return (Object)MemberwiseClone(); }
	}

	public class Component : Object
	{
		internal GameObject mGameObject;
		internal bool mBlank, mAwoken, mStarted;
		public GameObject gameObject { get { return mGameObject; } }
		public Transform transform { get { return mGameObject.transform; } }
		public override string name { get { return mGameObject.name; } set { mGameObject.name = value; } }
		public T GetComponent<T>() where T : Component { return mGameObject.GetComponent<T>(); }
		public T[] GetComponentsInChildren<T>() where T : Component { return mGameObject.GetComponentsInChildren<T>(); }
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
	}

	public class GameObject : Object
	{
		internal List<Component> mComponents = new List<Component>();
		internal bool mActive = true, mPlaceholder, mKept;
		Transform mTransform;
		public int layer;

		public GameObject(string name)
		{
			this.name = name;
			mTransform = new Transform();
			mTransform.mGameObject = this;
			mComponents.Add(mTransform);
			Engine.sObjects.Add(this);
		}
		public Transform transform { get { return mTransform; } }
		public bool activeInHierarchy { get { return mActive && (mTransform.parent == null || mTransform.parent.gameObject.activeInHierarchy); } }
		public void SetActive(bool value) { mActive = value; }
		public GameObject gameObject { get { return this; } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type type)
		{
			Component c = Engine.Attach(this, type);
			if (!Engine.sBuilding && activeInHierarchy) Engine.Awake(c);
			return c;
		}
		public T GetComponent<T>() where T : Component { return FirstOrBlank(GetComponents<T>()); }
		public T[] GetComponents<T>() where T : Component
		{
			List<T> list = new List<T>();
			foreach (Component c in mComponents) if (c is T && !c.mDestroyed) list.Add((T)c);
			return list.ToArray();
		}
		public T GetComponentInChildren<T>() where T : Component { return FirstOrBlank(GetComponentsInChildren<T>()); }
		// The first found; none on a placeholder gives a blank one, as its scene would have held.
		T FirstOrBlank<T>(T[] found) where T : Component
		{
			// On a placeholder object, a missing component is made on demand instead of the null
			// Unity gives.
			return found.Length > 0 ? found[0] : mPlaceholder ? Engine.Blank<T>(this) : null;
		}
		public T[] GetComponentsInChildren<T>() where T : Component
		{
			List<T> list = new List<T>();
			Collect(list);
			return list.ToArray();
		}
		void Collect<T>(List<T> list) where T : Component
		{
			if (!activeInHierarchy) return;
			foreach (Component c in mComponents) if (c is T && !c.mDestroyed) list.Add((T)c);
			foreach (Transform t in mTransform) t.gameObject.Collect(list);
		}

		public void SendMessage(string method, object arg)
		{
			foreach (Component c in mComponents.ToArray())
			{
				if (!(c is MonoBehaviour) || c.mDestroyed) continue;
				MethodInfo m = c.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
				// A method that no script has is skipped silently, while Unity by default logs an
				// error for a message with no receiver.
				if (m != null) m.Invoke(c, m.GetParameters().Length == 0 ? null : new object[] { arg });
			}
		}

		public static GameObject Find(string name)
		{
			// Only whole names are compared; Unity also reads a name containing '/' as a path
			// through the hierarchy.
			foreach (GameObject o in Engine.sObjects)
				if (!o.mDestroyed && o.activeInHierarchy && o.name == name) return o;
			return null;
		}
	}

	public class Transform : Component, IEnumerable
	{
		internal List<Transform> mChildren = new List<Transform>();
		Transform mParent;
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent
		{
			get { return mParent; }
			set
			{
				Vector3 pos = position;
				Quaternion rot = rotation;
				SetParentRaw(value);
				position = pos;
				rotation = rot;
			}
		}
		internal void SetParentRaw(Transform p)
		{
			if (mParent != null) mParent.mChildren.Remove(this);
			mParent = p;
			if (p != null) p.mChildren.Add(this);
		}
		public Transform root { get { return mParent == null ? this : mParent.root; } }
		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }

		public Vector3 position
		{
			get { return mParent == null ? localPosition : mParent.TransformPoint(localPosition); }
			set { localPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return mParent == null ? localRotation : mParent.rotation * localRotation; }
			set { localRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}
		public Vector3 localEulerAngles { set { localRotation = Quaternion.Euler(value); } }
		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = localPosition + localRotation * Vector3.Scale(localScale, p);
			return mParent == null ? v : mParent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			if (mParent != null) p = mParent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(localRotation) * (p - localPosition);
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}

		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string part in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.mChildren) if (c.name == part && !c.gameObject.mDestroyed) { next = c; break; }
				// Below a placeholder, a missing child is created under that name, where Unity's
				// Find returns null.
				if (next == null && t.gameObject.mPlaceholder) next = Engine.Placeholder(part, t).transform;
				if (next == null) return null;
				t = next;
			}
			return t;
		}
	}
}
