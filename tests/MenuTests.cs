/*
 * Tests of the kiwi game's main menu, run through the test harness. Each test starts from Game's
 * constructor, with an empty save file and store ownership set through the GoogleIAB test setters.
 * It then drives the game with clicks and fixed frame counts. It checks the results in four
 * places: the scene dump from Show, Application.loadedLevelName, PlayerPrefs values or the save
 * file, and console output captured by Printed. Several tests call ToMainMenu a second time to
 * start a new run. That run reads the save file left by the first, because the file is deleted
 * only once, in the constructor.
 */
using System;
using System.IO;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class MenuTests : Game
{
	// What the game prints (opened addresses, Android bridge calls, Debug.Log) while a runs.
	static string Printed(Action a)
	{
		TextWriter was = Console.Out;
		StringWriter sw = new StringWriter();
		Console.SetOut(sw);
		// The old writer is put back in finally, so an action that throws does not leave later
		// output going into this StringWriter. The OpenURL and Debug.Log stubs print here, and
		// their lines are what the assertions match.
		try { a(); } finally { Console.SetOut(was); }
		return sw.ToString();
	}

	// A click, then the frames the menu takes to slide (or fade) to what it leads to.
	static void Open(string button, int frames = 90)
	{
		Click(button);
		Frames(frames);
	}

	/// <summary>
	/// Splitting on part gives one piece more than the number of times part occurs. For example,
	/// "xAyAz" split on "A" gives 3 pieces, so the count is 2.
	/// </summary>
	static int Count(string text, string part) { return text.Split(part).Length - 1; }

	// The costume button whose check mark shows (selected) holds a kiwi whose line ends so (its
	// texture; ")" after the position when it wears no costume).
	static bool Marked(string end)
	{
		// Each [^\n]* keeps a match inside one line. The check-mark line holding the equip sprite
		// must therefore come directly before the kiwi clone line in the dump, and that kiwi line
		// must end with the given text.
		return Regex.IsMatch(Show("m_PanelCostume"), @"Spr_Check [^\n]*sprite=kiwi_shopBtnEquip[^\n]*\n[^\n]*m_PrefKiwi\(Clone\) [^\n]*" + end + @"\n");
	}

	static float StartAlpha()
	{
		// Reading the alpha twice, 20 frames apart, is how the test sees the start sprite
		// blinking.
		return GameObject.Find("Sprite_Start").GetComponent<UISprite>().color.a;
	}

	[Fact]
	public void BackReturnsToTheBlinkingTitleAndMoreOpensTheAddress()
	{
		ToMainMenu();
		Assert.DoesNotContain("Sprite_Start", Show("m_PanelTitle"));
		Open("m_PanelBack/Button");
		Assert.Contains("m_PanelMain/TrialGame (0.0, 347.4", Show("m_PanelMain"));	// gone up
		Assert.Contains("Sprite_Logo (0.0, 0.0, 0.0) sprite=title_logoEN", Show("m_PanelTitle"));
		float a = StartAlpha();
		Frames(20);
		Assert.NotEqual(a, StartAlpha());
		Assert.Contains("open: http://www.gamestudio.example/index.html#lineup", Printed(() => Click("m_PanelMore/Button")));
	}

	[Theory]
	[InlineData("TrialGame", "KiwiStageSelect2")]
	[InlineData("kiwi_mainBtnBook", "KiwiLoading")]
	public void MainMenuButtonLeadsToItsScene(string button, string scene)
	{
		ToMainMenu();
		// 40 frames, not the default 90, are enough for the scene change to happen.
		Open(button, 40);
		Assert.Equal(scene, Application.loadedLevelName);
	}

	[Fact]
	public void FullVersionIsRefusedAndTheMenuStays()
	{
		ToMainMenu();
		Open("FullVersion", 10);
		Assert.False(GlobalDataManage.IsFullGame());
		// A refused purchase leaves this key at 0, the value NewSaveHoldsTheDefaults finds in a
		// new save.
		Assert.Equal(0, PlayerPrefs.GetInt("padding2"));
		Assert.Contains("m_PanelMain/FullVersion", Show("m_PanelMain"));
		Open("TrialGame", 40);		// the menu answers again
		Assert.Equal("KiwiStageSelect2", Application.loadedLevelName);
	}

	[Fact]
	public void OwnedFullGameShowsMainAndExtraAndExtraStaysClosed()
	{
		GoogleIAB.SetOwnedForTest("kiwi_fullgame");
		ToMainMenu();
		Assert.True(GlobalDataManage.IsFullGame());
		Assert.DoesNotContain("TrialGame", Show("m_PanelMain"));
		Assert.Contains("m_PanelMain/MainGame (0.0, -18.2", Show("m_PanelMain"));
		Assert.Contains("m_PanelMain/ExtraGame/Background (0.0, -19.5, 0.0) sprite=kiwi_mainBtnLextragameLock", Show("m_PanelMain"));

		Open("ExtraGame", 10);
		Assert.False(GlobalDataManage.CheckExtraStageOpen());
		// The locked extra button keeps the game on the main menu scene.
		Assert.Equal("KiwiMainMenu", Application.loadedLevelName);

		Open("MainGame", 40);
		Assert.Equal("KiwiStageSelect2", Application.loadedLevelName);
		Assert.False(TrialManage.IsTrialGame());
	}

	[Fact]
	public void SettingsToggleMusicAtOnceAndAreSavedForTheNextRun()
	{
		ToMainMenu();
		Open("kiwi_mainBtnSetting");
		Assert.Contains("TitleBgm", Show("TitleBgm"));
		Click("Btn_BGM");
		Assert.DoesNotContain("TitleBgm", Show("TitleBgm"));
		Click("Btn_BGM");
		Assert.Contains("TitleBgm", Show("TitleBgm"));
		Click("Btn_BGM");
		Click("Btn_SE");
		Assert.Contains("sprite=kiwi_setBtnLbgmOFF", Show("Btn_BGM"));
		Assert.Contains("sprite=kiwi_setBtnLseOFF", Show("Btn_SE"));
		Assert.Equal(1, PlayerPrefs.GetInt("setting_bgm"));	// not saved before Back
		Click("m_PanelBack/Button");
		Assert.Equal(0, PlayerPrefs.GetInt("setting_bgm"));
		Assert.Equal(0, PlayerPrefs.GetInt("setting_se"));

		// The second run reads the file written on Back, so both settings start off.
		ToMainMenu();
		Assert.DoesNotContain("TitleBgm", Show("TitleBgm"));
		Open("kiwi_mainBtnSetting");
		Assert.Contains("sprite=kiwi_setBtnLbgmOFF", Show("Btn_BGM"));
		Assert.Contains("sprite=kiwi_setBtnLseOFF", Show("Btn_SE"));
	}

	[Fact]
	public void LockedCostumeIsRefusedAndStaysLocked()
	{
		ToMainMenu();
		Open("kiwi_mainBtnCostume");
		// There are 7 costume buttons with 6 locks: only the no-costume entry is owned.
		Assert.Equal(7, Count(Show("m_PanelCostume"), "/m_PrefKiwi(Clone)"));
		Assert.Equal(6, Count(Show("m_PanelCostume"), "sprite=kiwi_shopBtnLock"));
		Assert.True(Marked(@"\)"));	// "none": owned and selected
		Open("Costume/kiwich_santa", 10);
		Assert.False(GlobalDataManage.CheckCostumeEnable(2));
		Assert.Equal(6, Count(Show("m_PanelCostume"), "sprite=kiwi_shopBtnLock"));
	}

	[Fact]
	public void OwnedCostumeIsSelectedSavedOnBackAndKeptNextRun()
	{
		GoogleIAB.SetOwnedForTest("kiwi_costume2");
		ToMainMenu();
		Open("kiwi_mainBtnCostume");
		Click("Costume/kiwich_santa");
		Assert.Equal(2, GlobalDataManage.GetCostumeIdx());
		Assert.Equal(-1, PlayerPrefs.GetInt("costume_select"));	// saved on Back
		Assert.True(Marked("texture=Costume/kiwich_santa"));
		// Owning the second costume removes one lock, so the count goes from 6 to 5.
		Assert.Equal(5, Count(Show("m_PanelCostume"), "sprite=kiwi_shopBtnLock"));
		Click("m_PanelBack/Button");
		Assert.Equal(2, PlayerPrefs.GetInt("costume_select"));

		ToMainMenu();
		Assert.Equal(2, GlobalDataManage.GetCostumeIdx());
	}

	[Fact]
	public void CostumeButtonBeforeItsSlideIsNotAtItsStart()
	{
		ToMainMenu();
		MainMenu mm = GameObject.Find("MainMenu").GetComponent<MainMenu>();
		// The button is built directly and run at once, before any frame has moved it.
		MainMenuCostumeButton btn = new MainMenuCostumeButton(mm.m_PanelCostume, mm.m_PrefCostume, mm.m_PrefKiwi, 0, true);
		Assert.False(btn.Exec());
		btn.Dispose();
	}

	[Fact]
	public void NewSaveHoldsTheDefaults()
	{
		ToMainMenu();
		Assert.Equal(0, PlayerPrefs.GetInt("high_score_00"));	// open
		Assert.Equal(-1, PlayerPrefs.GetInt("high_score_01"));	// closed
		Assert.Equal(0, PlayerPrefs.GetInt("padding2"));
		Assert.Equal(-1, PlayerPrefs.GetInt("costume_select"));
		Assert.Equal(1, PlayerPrefs.GetInt("setting_bgm"));
		Assert.Equal(1, PlayerPrefs.GetInt("setting_se"));
	}

	[Fact]
	public void EveryKeyWrittenIsKeptByTheNextRun()
	{
		GoogleIAB.SetOwnedForTest("kiwi_costume4");
		ToMainMenu();
		Open("kiwi_mainBtnSetting");
		Click("Btn_SE");
		Open("m_PanelBack/Button", 60);
		Open("kiwi_mainBtnCostume");
		Click("Costume/kiwich_gaga");
		Click("m_PanelBack/Button");
		// This snapshot is the file as written by the Back clicks. SaveAll must later reproduce it
		// exactly.
		string saved = File.ReadAllText(PlayerPrefs.FileName);

		GoogleIAB.SetOwnedForTest(null);	// what is kept now comes from the save alone
		// The reset case prints this text, as SaveChangedOutsideTheGameIsResetToDefaults shows, so
		// its absence means the save was accepted.
		Assert.DoesNotContain("global data manage", Printed(() => ToMainMenu()));
		Assert.Equal(4, GlobalDataManage.GetCostumeIdx());
		GlobalDataManage.SaveAll();			// writes back every key from what was loaded
		Assert.Equal(saved, File.ReadAllText(PlayerPrefs.FileName));
	}

	[Fact]
	public void SaveChangedOutsideTheGameIsResetToDefaults()
	{
		ToMainMenu();
		Open("kiwi_mainBtnSetting");
		Click("Btn_BGM");
		Click("m_PanelBack/Button");
		// The save holds one key, a tab, then the value on each line. A plain key passes through
		// Escape unchanged, so this text replacement edits one stored value.
		File.WriteAllText(PlayerPrefs.FileName, File.ReadAllText(PlayerPrefs.FileName).Replace("high_score_03\t-1", "high_score_03\t99999"));

		Assert.Contains("global data manage", Printed(() => ToMainMenu()));
		Assert.Equal(-1, PlayerPrefs.GetInt("high_score_03"));
		// The BGM setting was saved as 0, yet it comes back as 1: the whole save is reset, not
		// just the edited key.
		Assert.Equal(1, PlayerPrefs.GetInt("setting_bgm"));
	}

	[Theory]
	[InlineData("FullVersion")]
	[InlineData("kiwi_mainBtnCostume", "kiwi_shopBtn")]
	public void UnsupportedBillingEndsInTheDialogAndUnlocksNothing(params string[] buttons)
	{
		GoogleIAB.SetSupportedForTest(false);
		ToMainMenu();
		string printed = Printed(() => { foreach (string b in buttons) Open(b); });
		Assert.Contains("android: DispDialog(\"\", \"We could not complete your request.\")", printed);
		Assert.False(GlobalDataManage.IsFullGame());
		Assert.False(GlobalDataManage.CheckCostumeEnable(0));
	}
}
