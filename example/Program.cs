// The engine's part: starts the first scene and runs frames, taking the player's input as commands.
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		List<string> words = new List<string>();
		foreach (string a in args)
		{
			if (a.StartsWith("@")) foreach (string line in File.ReadAllLines(a.Substring(1))) words.AddRange(line.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries));
			else words.Add(a);
		}
		int at = 0;
		Start();
		while (at < words.Count)
		{
			string cmd = words[at++];
			List<string> rest = new List<string>();
			while (at < words.Count && !IsCommand(words[at])) rest.Add(words[at++]);
			string output = Run(cmd, rest.ToArray());
			if (output != null) Console.Write(output);
		}
		return 0;
	}

	static bool IsCommand(string w)
	{
		return Array.IndexOf(new[] { "frames", "press", "move", "release", "click", "load", "show", "prefs" }, w) >= 0;
	}

	/// <summary>Starts the game at the first scene with the scene table.</summary>
	public static void Start()
	{
		FreshStatics();
		Engine.SceneTable = Scenes.Build;
		Engine.Start("KiwiStart");
	}

	// A new start of the game: the scripts' static fields as they were when the program was
	// loaded (kept at the first start, arrays copied, so that a later start in the same process
	// begins as fresh).
	static List<KeyValuePair<FieldInfo, object>> sStatics;
	static void FreshStatics()
	{
		if (sStatics == null)
		{
			sStatics = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Type t in typeof(MainMenu).Assembly.GetTypes())
			{
				if (t.IsGenericTypeDefinition) continue;
				System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(t.TypeHandle);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsLiteral) sStatics.Add(new KeyValuePair<FieldInfo, object>(f, Copy(f.GetValue(null))));
			}
			return;
		}
		foreach (KeyValuePair<FieldInfo, object> p in sStatics)
		{
			if (!p.Key.IsInitOnly) p.Key.SetValue(null, Copy(p.Value));
			else if (p.Value is Array) Array.Copy((Array)p.Value, (Array)p.Key.GetValue(null), ((Array)p.Value).Length);
		}
	}
	static object Copy(object v) { return v is Array ? ((Array)v).Clone() : v; }

	/// <summary>Runs one command; show and prefs answer the text they print.</summary>
	public static string Run(string cmd, params string[] a)
	{
		switch (cmd)
		{
			case "frames": Frames(int.Parse(a[0])); break;
			case "press":
				Input.mousePosition = new Vector3(float.Parse(a[0]), float.Parse(a[1]), 0);
				Input.SetMouseButton(a.Length > 2 ? int.Parse(a[2]) : 0, true);
				break;
			case "move": Input.mousePosition = new Vector3(float.Parse(a[0]), float.Parse(a[1]), 0); break;
			case "release": Input.SetMouseButton(a.Length > 0 ? int.Parse(a[0]) : 0, false); break;
			case "click": Click(a[0]); break;
			case "load": Application.LoadLevel(a[0]); Frames(1); break;
			case "show": return Show(a.Length > 0 ? a[0] : "");
			case "prefs":
				StringBuilder sb = new StringBuilder();
				foreach (KeyValuePair<string, string> p in PlayerPrefs.All()) sb.Append(p.Key).Append(" = ").Append(p.Value).Append('\n');
				return sb.ToString();
			default: throw new ArgumentException("unknown command: " + cmd);
		}
		return null;
	}

	public static void Frames(int n)
	{
		for (int i = 0; i < n; i++) Engine.Frame();
	}

	/// <summary>NGUI's click on the active object of that name (or path end, or button sprite), then a frame.</summary>
	public static void Click(string name)
	{
		GameObject hit = null;
		foreach (GameObject o in Engine.Objects())
			if (o.activeInHierarchy && (o.name == name || PathOf(o).EndsWith("/" + name) || Shows(o, name)))
				if (hit == null || (hit.GetComponents<UIButtonMessage>().Length == 0 && o.GetComponents<UIButtonMessage>().Length > 0)) hit = o;
		if (hit == null) Console.WriteLine("click: no active object " + name);
		else hit.SendMessage("OnClick", null);
		Frames(1);
	}

	// A button is also named by the sprite or model texture it shows (the menu's footer buttons and
	// the costume buttons are copies of one prefab).
	static bool Shows(GameObject button, string sprite)
	{
		if (button.GetComponents<UIButtonMessage>().Length == 0) return false;
		foreach (UISprite s in button.GetComponentsInChildren<UISprite>()) if (s.spriteName == sprite) return true;
		foreach (Renderer r in button.GetComponentsInChildren<Renderer>()) if (r.material != null && r.material.mainTexture != null && r.material.mainTexture.name == sprite) return true;
		return false;
	}

	public static string PathOf(GameObject o)
	{
		return o.transform.parent == null ? o.name : PathOf(o.transform.parent.gameObject) + "/" + o.name;
	}

	/// <summary>The screen: each active object whose path holds text, with what a player would see of it.</summary>
	public static string Show(string text)
	{
		StringBuilder sb = new StringBuilder();
		sb.Append("scene ").Append(Application.loadedLevelName).Append('\n');
		foreach (GameObject o in Engine.Objects())
		{
			string path = PathOf(o);
			if (!o.activeInHierarchy || path.IndexOf(text, StringComparison.Ordinal) < 0) continue;
			sb.Append(path).Append(' ').Append(o.transform.position);
			foreach (UIWidget w in o.GetComponents<UIWidget>())
			{
				if (w is UISprite) sb.Append(" sprite=").Append(((UISprite)w).spriteName);
				if (w is UITexture && ((UITexture)w).mainTexture != null) sb.Append(" texture=").Append(((UITexture)w).mainTexture.name);
				sb.Append(" alpha=").Append(w.color.a.ToString("0.00"));
			}
			foreach (Renderer r in o.GetComponents<Renderer>())
				if (r.material != null && r.material.mainTexture != null) sb.Append(" texture=").Append(r.material.mainTexture.name);
			sb.Append('\n');
		}
		return sb.ToString();
	}
}
