// Stand-in for Unity's Android Java bridge (AndroidJavaClass, AndroidJavaObject, AndroidJNI): there
// is no Java side here; a call on a bridge object is printed and answers the default of its type.
using System;

namespace UnityEngine
{
	public class AndroidJavaObject
	{
		public void Call(string method, params object[] args) { Print(method, args); }
		public T Call<T>(string method, params object[] args) { Print(method, args); return default(T); }
		static void Print(string method, object[] args)
		{
			string[] s = new string[args.Length];
			for (int i = 0; i < args.Length; i++) s[i] = args[i] is string ? "\"" + args[i] + "\"" : Convert.ToString(args[i]);
			Console.WriteLine("android: " + method + "(" + string.Join(", ", s) + ")");
		}
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string name) { }
		public T GetStatic<T>(string field) where T : new() { return new T(); }
	}

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
	}
}
