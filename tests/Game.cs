using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>A test's game: a clean save and an unpaid store, then the first scene, run through the
/// example's scene table.</summary>
public abstract class Game
{
	protected Game()
	{
		File.Delete(PlayerPrefs.FileName);
		GoogleIAB.SetSupportedForTest(true);
		GoogleIAB.SetOwnedForTest(null);
	}

	protected static void Start() { Program.Start(); }
	protected static void Frames(int n) { Program.Frames(n); }
	protected static void Click(string name) { Program.Click(name); }
	protected static string Show(string text = "") { return Program.Show(text); }

	/// <summary>Start, then tap the title: the main menu.</summary>
	protected static void ToMainMenu()
	{
		Start();
		Frames(5);
		Program.Run("press", "512", "384");
		Frames(2);
		Program.Run("release");
		Frames(40);
	}
}
