using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

/// <summary>A test's stage: the game started as a player starts it, then a stage of KiwiMainGame,
/// played with the mouse through the example's commands. World points are turned into screen
/// pixels through the stage's camera, as a player aims at what the screen shows.</summary>
public abstract class Stage : Game
{
	internal static CObjectKiwi Kiwi { get { return CKiwiGame.GetPlayer(0); } }
	internal static float X { get { return Kiwi.GetPosition().x; } }
	internal static float Y { get { return Kiwi.GetPosition().y; } }
	internal static bool Dead { get { return Kiwi.GetLife() <= 0; } }

	/// <summary>Start, then KiwiMainGame with stage n (0: as `load KiwiMainGame` after the start);
	/// the opening runs, the tutorial plate (if any) is closed with a click, and Ready/Start pass:
	/// the kiwi is running.</summary>
	protected static void Play(int stage)
	{
		Start();
		Frames(5);
		if (stage != 0)
		{
			MainGameInfo.mSelectStageNo = stage;
			MainGameInfo.mSelectStageFlag = true;
		}
		Program.Run("load", "KiwiMainGame");
		Assert.True(WaitFor(() => TutorialShown || (Kiwi != null && !Kiwi.CheckStatus(PjGlobal.eKiwiStat_Pause)), 2000));
		if (TutorialShown)
		{
			Tap(500, 300);
			Assert.False(TutorialShown);
		}
		Assert.True(WaitFor(() => !Kiwi.CheckStatus(PjGlobal.eKiwiStat_Pause), 600), "the kiwi starts running after Ready/Start");
	}

	internal static bool TutorialShown { get { return GameMenu.gpInst != null && GameMenu.gpInst.m_NodeTutorial.activeInHierarchy; } }

	protected static bool WaitFor(Func<bool> cond, int max_frames)
	{
		for (int i = 0; i < max_frames; i++)
		{
			if (cond()) return true;
			Frames(1);
		}
		return cond();
	}

	/// <summary>Runs frames until the kiwi has reached x (running right).</summary>
	protected static void RunTo(float x)
	{
		Assert.True(WaitFor(() => X >= x, 3000), "the kiwi reaches x=" + x + " (at " + X + ")");
	}

	protected static void Tap(float px, float py)
	{
		Program.Run("press", Px(px), Px(py));
		Frames(1);
		Program.Run("release");
		Frames(1);
	}

	static string Px(float v) { return v.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture); }

	/// <summary>The screen pixel (origin bottom left) showing world point (x, y), where ivy is drawn.</summary>
	internal static Vector2 ScreenOf(float x, float y)
	{
		Camera c = CRenderManage.GetCamera();
		Vector3 cp = c.transform.position;
		float d = Mathf.Abs(cp.z) - 0.51f;
		float hh = d * Mathf.Tan(c.fieldOfView * 0.5f * Mathf.Deg2Rad), hw = hh * c.aspect;
		return new Vector2(512 + (x - cp.x) / hw * 512, 384 + (y - cp.y) / hh * 384);
	}

	static void Pointer(string cmd, float x, float y)
	{
		Vector2 p = ScreenOf(x, y);
		Assert.InRange(p.x, 0, 1024);
		Assert.InRange(p.y, 0, 768);
		Program.Run(cmd, Px(p.x), Px(p.y));
	}

	/// <summary>Draws ivy: press at world (x0, y0), drag to (x1, y1) over some frames, release.</summary>
	protected static void DrawIvy(float x0, float y0, float x1, float y1, int frames = 12)
	{
		Pointer("press", x0, y0);
		Frames(1);
		for (int i = 1; i <= frames; i++)
		{
			float t = Math.Min(1f, i / (frames * 0.5f));
			Pointer("move", x0 + (x1 - x0) * t, y0 + (y1 - y0) * t);
			Frames(1);
		}
		Program.Run("release");
		Frames(1);
	}

	/// <summary>Presses on an ivy's middle at world (x, y), pulls it to (x, y - depth) for some
	/// frames and lets go.</summary>
	protected static void PullIvy(float x, float y, float depth, int frames = 8)
	{
		Pointer("press", x, y);
		Frames(1);
		for (int i = 0; i < frames; i++)
		{
			Pointer("move", x, y - depth);
			Frames(1);
		}
		Program.Run("release");
		Frames(1);
	}

	internal static CObjectString[] Ivies { get { return CObjectStringManage.GetInstance(0).mString; } }

	/// <summary>The number a row of digit sprites shows (prefix0 is the lowest digit).</summary>
	protected static int Number(string path)
	{
		int value = 0, scale = 1;
		for (int i = 0; ; i++, scale *= 10)
		{
			GameObject o = Find(path + i);
			if (o == null) return value;
			string s = o.GetComponent<UISprite>().spriteName;
			value += (s[s.Length - 1] - '0') * scale;
		}
	}

	/// <summary>The active object whose path ends with path, or null.</summary>
	protected static GameObject Find(string path)
	{
		foreach (GameObject o in Engine.Objects())
			if (o.activeInHierarchy && ("/" + Program.PathOf(o)).EndsWith("/" + path)) return o;
		return null;
	}

	protected static bool Shown(string path) { return Find(path) != null; }

	protected const string Result = "m_TopPanel/m_PrefResultMenu(Clone)/";
	protected const string Menu = "m_TopPanel/m_PrefPauseMenu(Clone)";
}

/// <summary>The parts of a stage, each played as a player plays it.</summary>
public class StageTests : Stage
{
	/// <summary>Stage 0 played to the goal: the ivy bridge over the spike pit, the result menu,
	/// then the save (best score, time, items, the next trial stage open) that a new run keeps.</summary>
	[Fact]
	public void PlayStage0ToTheGoalShowsTheResultAndSavesTheBest()
	{
		Play(0);
		RunTo(8.5f);
		DrawIvy(10.3f, 1.6f, 14.7f, 1.6f);
		Assert.True(WaitFor(() => CKiwiGame.CheckPlayerGoalAll(), 600), "the kiwi reaches the goal");
		Assert.False(Dead);
		int score = (int)Kiwi.GetScoreStage();
		int rest = (int)CKiwiGame.GetRestTimeSec();
		Assert.Equal(5 * 500 + 100, score);		// five feathers and the breakable rock
		Assert.Equal(5, (int)Kiwi.GetScoreItemNumStage());

		// The result menu counts up (a held button skips), then offers Select, Retry and Next.
		Assert.True(WaitFor(() => Shown(Result + "ScoreA_0"), 600), "the result menu opens");
		Assert.True(WaitFor(() => Shown(Menu + "/Button_Retry"), 1200), "the result buttons appear");
		Assert.Equal(score, Number(Result + "ScoreG_"));
		Assert.Equal(rest, Number(Result + "Time_"));
		Assert.Equal(30 * rest, Number(Result + "ScoreT_"));
		Assert.Equal(score + 30 * rest, Number(Result + "ScoreA_"));
		Assert.Equal(score + 30 * rest, Number(Result + "ScoreH_"));	// the new best
		Assert.True(Shown(Result + "New_Score"));
		Assert.True(Shown(Result + "New_Time"));
		Assert.Equal(5, Number(Result + "Item_"));
		string show = Show(Menu);
		Assert.Contains("sprite=kiwi_menuStageBtn", show);
		Assert.Contains("sprite=kiwi_menuReplayBtn", show);
		Assert.Contains("sprite=kiwi_menuNextBtn", show);

		// The save: best score, time, all items, the next trial stage (1) open, and a valid hash.
		Assert.Equal((score + 30 * rest).ToString(), PlayerPrefs.GetString("high_score_00", ""));
		Assert.Equal("1", PlayerPrefs.GetString("comp_00", ""));
		Assert.NotEqual("0", PlayerPrefs.GetString("time_00", "0"));
		Assert.Equal("0", PlayerPrefs.GetString("high_score_01", ""));
		string saved = PlayerPrefs.GetString("position", "");

		// Next: the next trial stage, 1.
		Click("kiwi_menuNextBtn");
		Assert.True(WaitFor(() => Application.loadedLevelName == "KiwiMainGame" && Kiwi != null && CGameManage.GetStageNo() == 1, 300));

		// A new run loads the save as it is (no reset to defaults).
		Start();
		Frames(3);
		Assert.Equal(score + 30 * rest, GlobalDataManage.GetScore(0));
		Assert.Equal(saved, PlayerPrefs.GetString("position", ""));
		Assert.Equal((score + 30 * rest).ToString(), PlayerPrefs.GetString("high_score_00", ""));
	}

	/// <summary>Stage 0 left alone: the kiwi falls into the spike pit, Miss shows, then the
	/// game-over menu (Retry, Select); Retry plays the stage again without the tutorial.</summary>
	[Fact]
	public void AMissShowsTheGameOverMenu()
	{
		Play(0);
		Assert.True(WaitFor(() => Dead, 600), "the kiwi misses in the spike pit");
		Assert.InRange(X, 10.5f, 13.5f);
		Assert.True(WaitFor(() => Show("m_NodeInfo").Contains("sprite=kiwi_gameMiss"), 120));
		Assert.True(WaitFor(() => Shown(Menu + "/Button_Retry"), 600), "the game-over menu opens");
		string show = Show(Menu);
		Assert.Contains("sprite=kiwi_menuStageBtn", show);
		Assert.Contains("sprite=kiwi_menuReplayBtn", show);
		Assert.DoesNotContain("kiwi_menuPlayBtn", show);
		Assert.Equal(0, GlobalDataManage.GetScore(0));	// open, never cleared

		Click("kiwi_menuReplayBtn");
		Assert.True(WaitFor(() => Kiwi != null && Kiwi.GetLife() == 1 && X < 3, 120), "Retry reloads the stage");
		Assert.False(WaitFor(() => TutorialShown, 400), "no tutorial on a retry");
		Assert.True(WaitFor(() => !Kiwi.CheckStatus(PjGlobal.eKiwiStat_Pause), 400));

		// Select from the game-over menu leads to the stage select.
		Assert.True(WaitFor(() => Shown(Menu + "/Button_Retry"), 1200));
		Click("kiwi_menuStageBtn");
		Assert.True(WaitFor(() => Application.loadedLevelName == "KiwiStageSelect2", 120));
	}

	/// <summary>Stage 6 left alone: the kiwi runs between the wall and the round rock until the
	/// time is up; Time Up shows, then the game-over menu.</summary>
	[Fact]
	public void TimeUpEndsTheStage()
	{
		Play(6);
		Assert.InRange((int)CKiwiGame.GetRestTimeSec(), 298, 300);
		// The stage clock counts two of its seconds for each second of play.
		Frames(60 * 60);
		Assert.False(Dead);
		Assert.InRange((int)CKiwiGame.GetRestTimeSec(), 178, 181);
		Assert.True(WaitFor(() => Dead, 60 * 100), "time-up");
		Assert.Equal(0, (int)CKiwiGame.GetRestTimeSec());
		Assert.True(WaitFor(() => Show("m_NodeInfo").Contains("sprite=kiwi_gameTimeup"), 120));
		Assert.True(WaitFor(() => Shown(Menu + "/Button_Retry"), 600), "the game-over menu opens");
		Assert.True(GlobalDataManage.GetScore(6) <= 0, "no score saved");
	}

	/// <summary>Press, drag and release draw an ivy where the pointer went; the kiwi runs along it
	/// over the spike pit.</summary>
	[Fact]
	public void DrawingIvyBridgesThePit()
	{
		Play(0);
		RunTo(8.5f);
		DrawIvy(10.3f, 1.6f, 14.7f, 1.6f);
		CObjectString ivy = Array.Find(Ivies, s => (s.GetFlag() & CObjectString.FLAG_CREATE_END) != 0);
		Assert.NotNull(ivy);
		Vector3 a = ivy.GetJoint(0).GetPosition(), b = ivy.GetJoint(CObjectString.JOINT_NUM - 1).GetPosition();
		Assert.InRange(a.x, 10.1f, 10.5f);
		Assert.InRange(a.y, 1.4f, 1.8f);
		Assert.InRange(b.x, 13.8f, 14.9f);
		Assert.InRange(b.y, 1.4f, 1.8f);
		// Over the pit the kiwi is carried by the ivy, above the floor line.
		RunTo(12f);
		Assert.InRange(Y, 2.05f, 2.6f);
		RunTo(16f);
		Assert.False(Dead);
		Assert.Equal(2f, Y, 2);
	}

	/// <summary>An ivy's middle pulled down under the kiwi and let go throws the kiwi into a spin
	/// dive, which breaks the hard rocks over stage 6's goal and lands it on the goal blocks.</summary>
	[Fact]
	public void PullAndReleaseSendsTheKiwiIntoASpinDive()
	{
		Play(6);
		RunTo(5f);
		DrawIvy(7.5f, 1.6f, 12.5f, 3.2f, 16);	// a ramp over the round rock
		RunTo(16f);
		DrawIvy(17f, 1.6f, 22f, 1.6f);			// an ivy on the ground
		RunTo(17.6f);
		Assert.False(Kiwi.IsKirimomi());
		uint before = Kiwi.GetScore();
		PullIvy(19.5f, 1.6f, 1.4f);
		Assert.True(WaitFor(() => Kiwi.IsKirimomi(), 30), "the spin dive starts");
		Assert.True(WaitFor(() => Y > 3.5f, 60), "the dive throws the kiwi up");
		Assert.True(WaitFor(() => CKiwiGame.CheckPlayerGoalAll(), 300), "the dive breaks the rocks and lands on the goal");
		// Hard rocks 100 each, the goal block landed on in the dive 800.
		uint gained = Kiwi.GetScore() - before;
		Assert.True(gained >= 800 + 100, "gained " + gained);
		Assert.Equal(0, (int)((gained - 800) % 100));
		CMap map = CKiwiGame.GetMap(0);
		Assert.Contains(map.mMap[1], c => c == CMap.CHIP_NONE);
	}

	/// <summary>A button held for some frames triggers on its first frame only.</summary>
	[Fact]
	public void AHeldButtonTriggersOnItsFirstFrameOnly()
	{
		Play(0);
		Program.Run("press", "512", "600");
		Frames(1);
		Assert.Equal(CInputDevice.BUTTON_A, CInputDevice.GetButtonTrigger());
		Frames(3);
		Assert.Equal(0u, CInputDevice.GetButtonTrigger());
		Assert.Equal(CInputDevice.BUTTON_A, CInputDevice.GetButtonHold());
		Program.Run("release");
		Frames(1);
		Assert.Equal(0u, CInputDevice.GetButtonHold());
	}

	/// <summary>The result's Select/Retry/Next menu is removed by its delete, and a forced pause
	/// is not taken while it is open.</summary>
	[Fact]
	public void ResultSelectMenuIsDeletedAndBlocksAForcedPause()
	{
		Play(49);
		Assert.True(WaitFor(() => Shown(Menu), 1800), "the result buttons");
		GameMenu.ForcePause();
		GameMenu.Exec();
		Assert.False(GameMenu.CheckButton(GameMenu.eBtn.Pause));
		GameMenu.DeleteResultSelectMenu();
		Frames(1);
		Assert.False(Shown(Menu));
	}

	/// <summary>The pause button stops the stage; Play goes on, Retry starts it again, Select goes
	/// to the stage select.</summary>
	[Fact]
	public void PauseMenuPlaysRetriesAndSelects()
	{
		Play(0);
		RunTo(4f);
		Click("Button_Pause");
		Assert.True(Shown(Menu + "/Button_Retry"));
		string show = Show(Menu);
		Assert.Contains("sprite=kiwi_menuPlayBtn", show);
		Assert.Contains("sprite=kiwi_menuReplayBtn", show);
		Assert.Contains("sprite=kiwi_menuStageBtn", show);
		float x = X;
		int rest = (int)CKiwiGame.GetRestTimeCount();
		Frames(120);
		Assert.Equal(x, X);
		Assert.Equal(rest, (int)CKiwiGame.GetRestTimeCount());
		Assert.Equal(0f, Time.timeScale);

		Click("kiwi_menuPlayBtn");
		Assert.False(Shown(Menu));
		Frames(10);
		Assert.True(X > x);

		Click("Button_Pause");
		Click("kiwi_menuReplayBtn");
		Assert.True(WaitFor(() => Kiwi != null && X < 3 && Kiwi.CheckStatus(PjGlobal.eKiwiStat_Pause), 120), "Retry reloads the stage");
		Assert.Equal(1f, Time.timeScale);

		Assert.True(WaitFor(() => !Kiwi.CheckStatus(PjGlobal.eKiwiStat_Pause), 600));
		Click("Button_Pause");
		Click("kiwi_menuStageBtn");
		Assert.True(WaitFor(() => Application.loadedLevelName == "KiwiStageSelect2", 120));
	}
}

/// <summary>The full game's last normal stage and the costume the kiwi wears in a stage.</summary>
public class FullGameStageTests : Stage
{
	/// <summary>With every other normal stage cleared, Next on stage 49's result is the ending: the
	/// book, whose Back leads to the main menu.</summary>
	[Fact]
	public void Stage49ClearedLastLeadsToTheEndingBook()
	{
		GoogleIAB.SetOwnedForTest("kiwi_fullgame");
		Start();
		Frames(3);
		for (int stage = 0; stage < PjGlobal.STAGE_NORMAL_LAST; stage++) GlobalDataManage.UpdateScore(stage, 100);
		GlobalDataManage.SaveAll();
		Play(49);
		Assert.Equal(49, CGameManage.GetStageNo());
		Assert.True(WaitFor(() => CKiwiGame.CheckPlayerGoalAll(), 300), "the kiwi reaches the goal");
		Assert.True(WaitFor(() => Shown(Menu), 1800), "the result buttons");
		Click("kiwi_menuNextBtn");
		Assert.True(WaitFor(() => Show("BookScene").Contains("Button_Back"), 300), "the book opens");
		Assert.True(GlobalDataManage.CheckEndingFinish());
		Frames(70);		// the book fades in
		Click("Button_Back");
		Assert.True(WaitFor(() => Application.loadedLevelName == "KiwiMainMenu", 120));
	}

	/// <summary>The costume chosen in the menu is what the kiwi wears in a stage.</summary>
	[Fact]
	public void TheKiwiWearsTheChosenCostume()
	{
		GoogleIAB.SetOwnedForTest("kiwi_costume2");
		Start();
		Frames(3);
		GlobalDataManage.SetCostumeIdx(2);
		GlobalDataManage.SaveAll();
		Play(0);
		Assert.Contains("texture=Costume/kiwich_santa", Show("gPref_Kiwi(Clone)"));
	}
}
