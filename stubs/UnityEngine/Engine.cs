// Stand-in for the Unity engine's player loop and scene loading (no UnityEngine counterpart by this
// name): runs frames (Awake, Start, Update, OnGUI, OnDestroy), destroys at the end of a frame, loads
// scenes from the table the host program (example/) gives, and fills serialized fields left null
// with blank placeholders, as the scene files that are not in the source would.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Builds the scene of that name with AddToScene; false when the name is unknown.</summary>
		public static Func<string, bool> SceneTable;
		internal static List<GameObject> sObjects = new List<GameObject>();
		internal static bool sBuilding;
		static List<Object> sDestroyQueue = new List<Object>();
		static List<Component> sNewComponents = new List<Component>();
		static string sPendingLevel;
		static List<Action> sLater = new List<Action>();
		static List<KeyValuePair<string, AsyncOperation>> sPendingAdditive = new List<KeyValuePair<string, AsyncOperation>>();
		const BindingFlags kAll = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		/// <summary>Starts afresh: no objects, time 0, clean input and PlayerPrefs, then the first scene.</summary>
		public static void Start(string scene)
		{
			foreach (GameObject o in sObjects.ToArray()) DestroyNow(o);
			sObjects.Clear();
			sDestroyQueue.Clear();
			sPendingAdditive.Clear();
			sPendingLevel = null;
			sLater.Clear();
			Time.Reset();
			Input.Reset();
			PlayerPrefs.Reload();
			Load(scene, false);
		}

		/// <summary>One frame: time advances, scripts get Start, Update and OnGUI, then destroys and scene loads.</summary>
		public static void Frame()
		{
			Time.Advance();
			Action[] later = sLater.ToArray();
			sLater.Clear();
			foreach (Action a in later) a();
			List<Component> live = LiveBehaviours();
			foreach (Component c in live) if (!c.mAwoken && Live(c)) Awake(c);
			foreach (Component c in live) if (!c.mStarted && Live(c)) { c.mStarted = true; Call(c, "Start"); }
			foreach (Component c in live) if (c.mStarted && Live(c)) Call(c, "Update");
			foreach (Component c in live) if (c.mStarted && Live(c)) Call(c, "OnGUI");
			EndOfFrame();
			Input.EndFrame();
		}

		static void EndOfFrame()
		{
			while (sDestroyQueue.Count > 0)
			{
				Object[] queue = sDestroyQueue.ToArray();
				sDestroyQueue.Clear();
				foreach (Object o in queue) DestroyNow(o);
			}
			if (sPendingLevel != null)
			{
				string level = sPendingLevel;
				sPendingLevel = null;
				foreach (GameObject o in sObjects.ToArray())
					if (!o.mDestroyed && o.transform.parent == null && !o.mKept) DestroyNow(o);
				Load(level, false);
			}
			foreach (KeyValuePair<string, AsyncOperation> p in sPendingAdditive.ToArray())
			{
				sPendingAdditive.Remove(p);
				Load(p.Key, true);
				p.Value.isDone = true;
			}
		}

		static void Load(string scene, bool additive)
		{
			Console.WriteLine("scene: " + scene + (additive ? " (additive)" : ""));
			if (!additive) Application.loadedLevelName = scene;
			sBuilding = true;
			sNewComponents.Clear();
			bool known = SceneTable != null && SceneTable(scene);
			sBuilding = false;
			if (!known) Console.WriteLine("scene not in the table: " + scene);
			foreach (Component c in sNewComponents.ToArray()) if (c.gameObject.activeInHierarchy) Awake(c);
			sNewComponents.Clear();
		}

		/// <summary>For the scene table: a root object named after T holding a T, its serialized fields
		/// left null given blank placeholders; setup then sets what placeholders cannot guess.</summary>
		public static T AddToScene<T>(Action<T> setup = null) where T : Component
		{
			GameObject go = new GameObject(typeof(T).Name);
			T c = go.AddComponent<T>();
			FillPlaceholders(c);
			if (setup != null) setup(c);
			return c;
		}

		/// <summary>A named child holding a T, for the scene table (HUD digits and the like).</summary>
		public static T AddChild<T>(Transform parent, string name) where T : Component
		{
			GameObject go = new GameObject(name);
			go.transform.SetParentRaw(parent);
			return go.AddComponent<T>();
		}

		internal static Component Attach(GameObject go, Type type)
		{
			Component c = (Component)Activator.CreateInstance(type, true);
			c.mGameObject = go;
			go.mComponents.Add(c);
			if (sBuilding) sNewComponents.Add(c);
			return c;
		}

		internal static void Awake(Component c)
		{
			if (c.mAwoken) return;
			c.mAwoken = true;
			Call(c, "Awake");
		}

		static bool Live(Component c)
		{
			return !c.mDestroyed && !c.mBlank && ((Behaviour)c).enabled && c.gameObject.activeInHierarchy;
		}

		static List<Component> LiveBehaviours()
		{
			List<Component> list = new List<Component>();
			foreach (GameObject o in sObjects.ToArray())
				if (!o.mDestroyed)
					foreach (Component c in o.mComponents)
						if (c is MonoBehaviour && !c.mBlank) list.Add(c);
			return list;
		}

		static void Call(Component c, string method)
		{
			for (Type t = c.GetType(); t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				MethodInfo m = t.GetMethod(method, kAll | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
				if (m != null) { m.Invoke(c, null); return; }
			}
		}

		/// <summary>A blank placeholder object (child of parent, when given); its Find and GetComponent
		/// hand out blank children and components.</summary>
		internal static GameObject Placeholder(string name, Transform parent)
		{
			GameObject go = new GameObject(name);
			go.mPlaceholder = true;
			if (parent != null) go.transform.SetParentRaw(parent);
			return go;
		}

		internal static T Blank<T>(GameObject go) where T : Component
		{
			return typeof(T).IsAbstract ? null : (T)Blank(go, typeof(T));
		}

		static void FillPlaceholders(Component c)
		{
			for (Type t = c.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(kAll | BindingFlags.DeclaredOnly))
				{
					if (f.IsStatic || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
					if (f.GetValue(c) != null) continue;
					object v = null;
					if (f.FieldType == typeof(GameObject)) v = Placeholder(f.Name, c.transform);
					else if (f.FieldType == typeof(Transform)) v = Placeholder(f.Name, c.transform).transform;
					else if (typeof(Component).IsAssignableFrom(f.FieldType)) v = Blank(Placeholder(f.Name, c.transform), f.FieldType);
					else if (typeof(Texture).IsAssignableFrom(f.FieldType)) v = new Texture2D { name = f.Name };
					else if (f.FieldType == typeof(AudioClip)) v = new AudioClip { name = f.Name };
					else if (f.FieldType == typeof(Material)) v = new Material { name = f.Name };
					else if (f.FieldType == typeof(GUISkin)) v = new GUISkin { name = f.Name };
					if (v != null) f.SetValue(c, v);
				}
		}

		static Component Blank(GameObject go, Type type)
		{
			Component c = Attach(go, type);
			c.mBlank = true;
			return c;
		}

		internal static void Destroy(Object o)
		{
			if (!ReferenceEquals(o, null) && !sDestroyQueue.Contains(o)) sDestroyQueue.Add(o);
		}

		static void DestroyNow(Object o)
		{
			if (o.mDestroyed) return;
			GameObject go = o as GameObject;
			if (go == null)
			{
				Component c = (Component)o;
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				c.mDestroyed = true;
				if (c.mAwoken) Call(c, "OnDestroy");
				c.gameObject.mComponents.Remove(c);
				return;
			}
			foreach (Transform child in go.transform) DestroyNow(child.gameObject);
			foreach (Component c in go.mComponents.ToArray())
				if (!(c is Transform)) DestroyNow(c);
			go.mDestroyed = true;
			go.transform.mDestroyed = true;
			go.transform.SetParentRaw(null);
			sObjects.Remove(go);
		}

		internal static void Keep(Object o)
		{
			GameObject go = o is GameObject ? (GameObject)o : ((Component)o).gameObject;
			go.transform.root.gameObject.mKept = true;
		}

		internal static Object Instantiate(Object o)
		{
			GameObject src = o is GameObject ? (GameObject)o : o is Component ? ((Component)o).gameObject : null;
			if (src == null) return o.CloneObject();
			GameObject copy = Copy(src, null);
			if (o is GameObject) return copy;
			int idx = src.mComponents.IndexOf((Component)o);
			return copy.mComponents[idx];
		}

		static GameObject Copy(GameObject src, Transform parent)
		{
			GameObject go = new GameObject(parent == null ? src.name + "(Clone)" : src.name);
			go.mPlaceholder = src.mPlaceholder;
			go.mActive = src.mActive;
			go.layer = src.layer;
			go.transform.SetParentRaw(parent);
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.mComponents)
			{
				if (c is Transform) continue;
				Component n = (Component)c.CloneObject();
				n.mGameObject = go;
				n.mAwoken = n.mStarted = false;
				go.mComponents.Add(n);
			}
			foreach (Transform child in src.transform) Copy(child.gameObject, go.transform);
			if (parent == null && go.activeInHierarchy) AwakeTree(go);
			return go;
		}

		static void AwakeTree(GameObject go)
		{
			foreach (Component c in go.mComponents.ToArray()) if (c is MonoBehaviour && !c.mBlank) Awake(c);
			foreach (Transform child in go.transform) AwakeTree(child.gameObject);
		}

		/// <summary>Runs a call of an outside service (the billing plug-in) at the start of the next frame.</summary>
		internal static void Later(Action a) { sLater.Add(a); }

		internal static void LoadLevel(string name) { sPendingLevel = name; }
		internal static void LoadAdditive(string name, AsyncOperation op) { sPendingAdditive.Add(new KeyValuePair<string, AsyncOperation>(name, op)); }

		/// <summary>The live objects, roots first, depth first, for printing the screen.</summary>
		public static IEnumerable<GameObject> Objects()
		{
			foreach (GameObject o in sObjects.ToArray())
				if (!o.mDestroyed && o.transform.parent == null)
					foreach (GameObject d in Tree(o)) yield return d;
		}
		static IEnumerable<GameObject> Tree(GameObject o)
		{
			yield return o;
			foreach (Transform c in o.transform)
				foreach (GameObject d in Tree(c.gameObject)) yield return d;
		}
	}
}
