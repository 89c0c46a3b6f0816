// Stand-in for the Unity engine's static services (Time, Input, Screen, Application, PlayerPrefs,
// Resources, Debug) and their types (SerializeField, RuntimePlatform, SystemLanguage,
// AsyncOperation): a fixed 1/60 s frame, the mouse the host program sets, a 1024 x 768 screen,
// PlayerPrefs kept in a plain text file in the working folder, Resources read from files beside the
// program.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	[AttributeUsage(AttributeTargets.Field)]
	public class SerializeField : Attribute { }

	public enum RuntimePlatform { IPhonePlayer = 8, Android = 11 }
	public enum SystemLanguage { English = 10, Japanese = 22 }

	public static class Time
	{
		const float kFrame = 1f / 60f;
		public static float time, deltaTime, realtimeSinceStartup, timeScale = 1f;
		/// <summary>
		/// There is no smoothing: it is the last deltaTime, unlike Unity's averaged value.
		/// </summary>
		public static float smoothDeltaTime { get { return deltaTime; } }
		public static float fixedDeltaTime = 0.02f;
		internal static void Reset() { time = deltaTime = realtimeSinceStartup = 0; timeScale = 1f; }
		internal static void Advance()
		{
			deltaTime = kFrame * timeScale;
			time += deltaTime;
			// This advances by one fixed frame per step, not by wall-clock time as in Unity.
			realtimeSinceStartup += kFrame;
		}
	}

	public static class Input
	{
		static bool[] sHold = new bool[3], sDown = new bool[3], sUp = new bool[3];
		public static Vector3 mousePosition;
		public static bool GetMouseButton(int b) { return sHold[b]; }
		public static bool GetMouseButtonDown(int b) { return sDown[b]; }
		public static bool GetMouseButtonUp(int b) { return sUp[b]; }
		/// <summary>For the host program: mouse button b goes down (true) or up (false) this frame.</summary>
		public static void SetMouseButton(int b, bool down)
		{
			if (sHold[b] == down) return;
			sHold[b] = down;
			if (down) sDown[b] = true; else sUp[b] = true;
		}
		internal static void EndFrame() { for (int i = 0; i < 3; i++) sDown[i] = sUp[i] = false; }
		internal static void Reset() { EndFrame(); sHold = new bool[3]; mousePosition = Vector3.zero; }
	}

	public static class Screen
	{
		public static int width { get { return 1024; } }
		public static int height { get { return 768; } }
	}

	public static class Application
	{
		public static int targetFrameRate = 60;
		public static string loadedLevelName { get; internal set; }
		/// <summary>
		/// The platform and language are fixed, whatever machine runs the program.
		/// </summary>
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
		public static void LoadLevel(string name) { Engine.LoadLevel(name); }
		public static AsyncOperation LoadLevelAdditiveAsync(string name)
		{
			AsyncOperation op = new AsyncOperation();
			Engine.LoadAdditive(name, op);
			return op;
		}
		/// <summary>
		/// The address is printed rather than opened in a browser.
		/// </summary>
		public static void OpenURL(string url) { Console.WriteLine("open: " + url); }
	}

	public class AsyncOperation
	{
		public bool isDone { get; internal set; }
	}

	public static class PlayerPrefs
	{
		/// <summary>The file that keeps the saved values, in the working folder.</summary>
		public const string FileName = "PlayerPrefs.prefs";
		static Dictionary<string, string> sValues = new Dictionary<string, string>();

		internal static void Reload()
		{
			sValues.Clear();
			if (!File.Exists(FileName)) return;
			foreach (string line in File.ReadAllLines(FileName, Encoding.UTF8))
			{
				int tab = line.IndexOf('\t');
				if (tab > 0) sValues[Unescape(line.Substring(0, tab))] = Unescape(line.Substring(tab + 1));
			}
		}
		public static void Save()
		{
			StringBuilder sb = new StringBuilder();
			foreach (KeyValuePair<string, string> p in sValues) sb.Append(Escape(p.Key)).Append('\t').Append(Escape(p.Value)).Append('\n');
			File.WriteAllText(FileName, sb.ToString(), Encoding.UTF8);
		}
		static string Escape(string s) { return s.Replace("\\", "\\\\").Replace("\t", "\\t").Replace("\n", "\\n"); }
		static string Unescape(string s) { return s.Replace("\\n", "\n").Replace("\\t", "\t").Replace("\\\\", "\\"); }

		public static bool HasKey(string key) { return sValues.ContainsKey(key); }
		public static void DeleteAll() { sValues.Clear(); }
		public static void SetInt(string key, int v) { sValues[key] = v.ToString(); }
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int def)
		{
			string s;
			int v;
			return sValues.TryGetValue(key, out s) && int.TryParse(s, out v) ? v : def;
		}
		public static void SetString(string key, string v) { sValues[key] = v; }
		public static string GetString(string key, string def)
		{
			string s;
			return sValues.TryGetValue(key, out s) ? s : def;
		}
		/// <summary>For the host program: every saved key and value.</summary>
		public static IEnumerable<KeyValuePair<string, string>> All() { return sValues; }
	}

	public static class Resources
	{
		public static Object Load(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			if (!Directory.Exists(dir)) return null;
			foreach (string file in Directory.GetFiles(dir, Path.GetFileName(path) + ".*"))
			{
				string ext = Path.GetExtension(file);
				if (Path.GetFileNameWithoutExtension(file) != Path.GetFileName(path)) continue;
				if (ext == ".bytes" || ext == ".txt") return new TextAsset(File.ReadAllBytes(file)) { name = path };
				if (ext == ".png") return new Texture2D { name = path };
				if (ext == ".prefab")
				{
					GameObject go = Engine.Placeholder(Path.GetFileName(path), null);
					Engine.sObjects.Remove(go);	// an asset, not in the scene
					return go;
				}
			}
			return null;
		}
		/// <summary>
		/// Nothing is freed here, and the operation is already done when returned.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	public static class Debug
	{
		public static void Log(object msg) { Console.WriteLine(msg); }
		public static void Assert(bool cond) { if (!cond) Console.WriteLine("Assertion failed"); }
		public static void Assert(bool cond, string msg) { if (!cond) Console.WriteLine("Assertion failed: " + msg); }
	}
}
