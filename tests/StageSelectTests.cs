/*
 * Drives the menus by clicking and running frames, then checks the loaded scene name and the
 * sprite paths and positions that Show prints. Save data is seeded through GlobalDataManage before
 * navigating: those tests start the game and run two frames first, then write scores or open
 * stages, so that the select screen and the book read them on entry. Stage buttons are copies of
 * one prefab, so they are told apart only by their screen x. Printed swaps the console writer to
 * read what a click printed.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StageSelectTests : Game
{
	/// <summary>
	/// Path suffix shared by every stage button copy. Five buttons sit 185 apart, from x = -370 to
	/// 370 at y = 106.8, so assertions pair this path with a position.
	/// </summary>
	const string Btn = "m_BottomPanel/m_Pref_StageButton(Clone)/Button";

	// Runs frames until the scene is loaded (at most 5 s), and no further: the next scene's first frame is its own.
	static void Until(string scene)
	{
		// The scene is checked before each frame, so a scene that is already loaded costs no
		// frame. On a timeout, the Assert reports which scene was loaded instead.
		for (int i = 0; i < 300 && Application.loadedLevelName != scene; i++) Frames(1);
		Assert.Equal(scene, Application.loadedLevelName);
	}

	// What the stand-ins printed (opened addresses, purchases) while a ran.
	static string Printed(Action a)
	{
		StringWriter w = new StringWriter();
		TextWriter old = Console.Out;
		Console.SetOut(w);
		// Console.Out is restored in finally, so a failing assertion inside a does not leave later
		// output captured.
		try { a(); } finally { Console.SetOut(old); }
		return w.ToString();
	}

	// The stage button at screen x (the buttons are copies of one prefab), clicked as NGUI would.
	static void ClickStageAt(float x)
	{
		// Exact float equality works because button x values are whole layout positions such as
		// 185. Only the first active match is clicked; an x with no button just runs the frame.
		foreach (GameObject g in Engine.Objects())
			if (g.activeInHierarchy && Program.PathOf(g).EndsWith(Btn) && g.transform.position.x == x) { g.SendMessage("OnClick", null); break; }
		Frames(1);
	}

	static void ToTrialSelect()
	{
		ToMainMenu();
		Click("TrialGame");
		Until("KiwiStageSelect2");
		Frames(40);
	}

	static void ToFullSelect(string button)
	{
		ToMainMenu();
		Click(button);
		Until("KiwiStageSelect2");
		Frames(40);
	}

	static void ToBook()
	{
		ToMainMenu();
		Click("kiwi_mainBtnBook");
		Until("KiwiLoading");
		// The book comes through the KiwiLoading scene; the 70 frames let it pass, which the book
		// test checks by the absence of LoadingScene.
		Frames(70);
	}

	// A page of the book turned: what its picture shows then.
	static string Turn(string arrow)
	{
		Click(arrow);
		Frames(2);
		return Show("m_NGUITextureImg");
	}

	// A scene loaded over the running game, as the stage's end loads it.
	static void Load(string scene)
	{
		Start();
		Frames(2);
		// Skips menu navigation: the game is started fresh and the scene is loaded directly by the
		// run command.
		Program.Run("load", scene);
	}

	// Stage results as the goal saves them (CSequenceGame).
	static void Cleared(int stage, int score, int time_msec)
	{
		GlobalDataManage.UpdateScore(stage, score);
		// A time of 0 or less is stored as not recorded. Cleared(0, 1230, 0) therefore leaves
		// stage 0 with a score but no time digits on its button.
		GlobalDataManage.UpdateTime(stage, time_msec > 0, time_msec);
		// Opens whichever stage follows in the trial list (stage 0 opens stage 1), not simply
		// stage + 1.
		GlobalDataManage.UpdateOpenTrialStage(TrialManage.GetTrialNextStageNo(stage));
		// Persists only this stage's entry after all three updates, matching the goal's order.
		GlobalDataManage.SaveStage(stage);
	}

	// Stage select in trial.
	[Fact]
	public void TrialSelectShowsFiveStagesOfWhichOnlyStageZeroIsOpen()
	{
		ToTrialSelect();
		string s = Show("StageSelect2");
		Assert.Contains(Btn + "/Background (-370.0, 106.8, 0.0) sprite=kiwi_stageBtnNon", s);
		Assert.Contains(Btn + "/chap_1 (-370.0, 106.8, 0.0) sprite=kiwi_StageNumS1", s);	// 1-1
		Assert.Contains(Btn + "/chap_2 (-370.0, 106.8, 0.0) sprite=kiwi_StageNumS1", s);
		// The four buttons right of stage 0 are all locked in a fresh trial.
		foreach (string x in new[] { "-185.0", "0.0", "185.0", "370.0" })
			Assert.Contains(Btn + "/Background (" + x + ", 106.8, 0.0) sprite=kiwi_stageBtnLock", s);
		Assert.DoesNotContain("m_Button_Right", s);
		Assert.DoesNotContain("m_Pref_TotalScore(Clone)", s);

		ClickStageAt(185f);		// locked: a sound only
		Frames(60);
		Assert.Equal("KiwiStageSelect2", Application.loadedLevelName);

		ClickStageAt(-370f);
		Until("KiwiPage1");
		// The first trial stage goes through the story page KiwiPage1, while a later one (1) goes
		// straight to KiwiMainGame.
		Assert.Equal(0, MainGameInfo.mSelectStageNo);
	}

	[Fact]
	public void ClearedTrialStageOpensTheNextInTheListWhichStartsWithoutStoryPage()
	{
		Start();
		Frames(2);
		Cleared(0, 1230, 0);
		ToTrialSelect();
		string s = Show("StageSelect2");
		// The best score 1230 appears as zero-padded digits: score_1 is 1 and score_4 is 0.
		Assert.Contains(Btn + "/score_4 (-370.0, 106.8, 0.0) sprite=kiwi_StageNumS0", s);	// best score 1230
		Assert.Contains(Btn + "/score_1 (-370.0, 106.8, 0.0) sprite=kiwi_StageNumS1", s);
		Assert.DoesNotContain(Btn + "/time_0 (-370.0", s);								// no time without all items
		Assert.Contains(Btn + "/Background (-185.0, 106.8, 0.0) sprite=kiwi_stageBtnNon", s);
		Assert.Contains(Btn + "/chap_2 (-185.0, 106.8, 0.0) sprite=kiwi_StageNumS2", s);	// 1-2
		Assert.Contains(Btn + "/Background (0.0, 106.8, 0.0) sprite=kiwi_stageBtnLock", s);	// stage 5

		ClickStageAt(-185f);
		Until("KiwiMainGame");
		Assert.Equal(1, MainGameInfo.mSelectStageNo);
	}

	[Fact]
	public void StageWithAllItemsShowsTimeAndMedalAndAllTrialStagesShowTheTotal()
	{
		Start();
		Frames(2);
		// Every trial stage cleared with 2000 gives the total 10000; 37500 ms appears as 00:37.50,
		// so time_2 is 3 and time_3 is 7.
		foreach (int stage in TrialManage.TRIAL_STAGE_IDX_BUF) Cleared(stage, 2000, 37500);
		ToTrialSelect();
		string s = Show("StageSelect2");
		Assert.Contains(Btn + "/Background (-370.0, 106.8, 0.0) sprite=kiwi_stageBtnGold", s);	// under 38 s in stage 0
		Assert.Contains(Btn + "/chap_1 (370.0, 106.8, 0.0) sprite=kiwi_StageNumS3", s);		// stage 10 is 3-1
		Assert.Contains(Btn + "/item_comp (-370.0", s);
		Assert.Contains(Btn + "/time_2 (-370.0, 106.8, 0.0) sprite=kiwi_StageNumS3", s);		// 00:37.50
		Assert.Contains(Btn + "/time_3 (-370.0, 106.8, 0.0) sprite=kiwi_StageNumS7", s);
		Assert.Contains("m_Pref_TotalScore(Clone)/Background (398.0, 647.5, 0.0) sprite=kiwi_stageTotalGold", s);
		Assert.Contains("m_Pref_TotalScore(Clone)/score_2 (398.0, 647.5, 0.0) sprite=kiwi_StageNumS1", s);	// 10000
	}

	[Fact]
	public void BackReturnsToTheMainMenu()
	{
		ToTrialSelect();
		Click("m_Button_Back");
		Until("KiwiMainMenu");
	}

	[Fact]
	public void FullGameHasTenChapterPagesTurnedByTheArrows()
	{
		// Ownership is set before the menu is reached, so the full-game select opens with chapter
		// pages.
		GoogleIAB.SetOwnedForTest("kiwi_fullgame");
		ToFullSelect("MainGame");
		Assert.Contains("StageName_A (0.0, 0.0, 0.0) sprite=kiwi_stageName01", Show("m_CenterPanel"));
		Assert.DoesNotContain("m_Button_Left", Show("StageSelect2"));
		// CHAPTER_MAX - 1 right turns from chapter 1 reach the last chapter, where the right arrow
		// is hidden.
		for (int i = 0; i < PjGlobal.CHAPTER_MAX - 1; i++)
		{
			Click("m_Button_Right");
			Frames(50);
		}
		Assert.Contains("StageName_A (0.0, 0.0, 0.0) sprite=kiwi_stageName10", Show("m_CenterPanel"));
		Assert.DoesNotContain("m_Button_Right", Show("StageSelect2"));
		Click("m_Button_Left");
		Frames(50);
		Assert.Contains("StageName_A (0.0, 0.0, 0.0) sprite=kiwi_stageName09", Show("m_CenterPanel"));
	}

	[Fact]
	public void FullGameChapterStartOpensItsStoryPage()
	{
		GoogleIAB.SetOwnedForTest("kiwi_fullgame");
		Start();
		Frames(2);
		for (int stage = 0; stage < PjGlobal.CHAPTER_STAGE_MAX; stage++)
		{
			// Clearing every stage of chapter 1 and raising the open maximum past each opens the
			// first stage of chapter 2.
			GlobalDataManage.UpdateScore(stage, 100);
			GlobalDataManage.UpdateOpenStageMax(stage + 1);
		}
		GlobalDataManage.SaveAll();
		ToFullSelect("MainGame");
		Click("m_Button_Right");
		Frames(50);
		Assert.Contains(Btn + "/chap_1 (-370.0, 106.8, 0.0) sprite=kiwi_StageNumS2", Show("StageSelect2"));	// 2-1
		ClickStageAt(-370f);
		Until("KiwiPage2");
		Assert.Equal(5, MainGameInfo.mSelectStageNo);
	}

	[Fact]
	public void ExtraStagesOpenWhenOwned()
	{
		GoogleIAB.SetOwnedForTest("kiwi_fullgame", "kiwi_extrastage");
		ToFullSelect("ExtraGame");
		Assert.Contains(Btn + "/Background (-370.0, 106.8, 0.0) sprite=kiwi_stageBtnNon", Show("StageSelect2"));
		ClickStageAt(-370f);
		Until("KiwiMainGame");
		// Extra stages start at stage number 50.
		Assert.Equal(50, MainGameInfo.mSelectStageNo);
	}

	// Chapter story pages.
	[Fact]
	public void StoryPageButtonTurnsThePageThenStartsTheStage()
	{
		ToTrialSelect();
		ClickStageAt(-370f);
		Until("KiwiPage1");
		Frames(40);
		Assert.Contains("m_Panel/TextureImg (NaN, NaN, NaN) texture=mPageTextures0", Show("PageScene"));
		Click("Button");
		Frames(20);
		Assert.Contains("texture=mPageTextures1", Show("PageScene"));
		Click("Button");
		Until("KiwiMainGame");
	}

	// The book.
	[Fact]
	public void BookFromTheMenuTurnsThePagesTheSaveAllowsAndBackReturns()
	{
		ToBook();
		string s = Show();
		Assert.DoesNotContain("LoadingScene", s);
		Assert.Contains("BookScene/m_NGUITextureImg (0.0, 0.0, 0.0) texture=mPageTextureTopEN", s);
		Assert.Contains("Anchor_Shop/Button_Buy", s);
		Assert.DoesNotContain("Anchor_Left", s);

		Assert.Contains("texture=KiwiBookPage00", Turn("Button_Right"));
		Assert.Contains("texture=KiwiBookPage01", Turn("Button_Right"));
		Assert.DoesNotContain("Button_Right", Show("BookScene"));	// stage 0 alone opens two pages
		Assert.Contains("texture=KiwiBookPage00", Turn("Button_Left"));

		Click("Button_Back");
		Until("KiwiMainMenu");
	}

	[Fact]
	public void BookBuyOnTheTitlePageOpensTheAddressAfterTheDialog()
	{
		ToBook();
		string printed = Printed(() => { Click("Button_Buy"); Frames(5); });
		Assert.Contains("open: http://www.amazon.co.jp/gp/product/4990521404", printed);
	}

	[Fact]
	public void BookShowsEveryPageToTheBackCoverOnceAllNormalStagesAreCleared()
	{
		Start();
		Frames(2);
		for (int stage = 0; stage < PjGlobal.NORMAL_STAGE_MAX; stage++) GlobalDataManage.UpdateScore(stage, 100);
		GlobalDataManage.SaveAll();
		ToBook();
		// From the title, 14 turns reach KiwiBookPage13, the back cover, once all normal stages
		// are cleared.
		for (int i = 0; i < 14; i++) Turn("Button_Right");
		string s = Show("BookScene");
		Assert.Contains("m_NGUITextureImg (0.0, 0.0, 0.0) texture=KiwiBookPage13", s);
		Assert.DoesNotContain("m_NGUITextureText", s);	// the back cover has no text
		Assert.DoesNotContain("Button_Right", s);
	}

	// End of the trial.
	[Fact]
	public void PrmGuideAsksForTheFullGameUnpaidAndBackReturnsToTheMenu()
	{
		Load("PrmGuide");
		Frames(40);
		Assert.Contains("m_Panel/TexturePage", Show("PrmGuide"));
		string printed = Printed(() => { Click("m_PrmBtn"); Frames(10); });
		// The purchase is only requested; the full game stays locked and the trial flag stays set.
		Assert.Contains("billing: purchaseProduct(\"kiwi_fullgame\")", printed);
		Assert.False(GlobalDataManage.IsFullGame());
		Assert.True(TrialManage.IsTrialGame());

		// These frames bring the total past three seconds, after which Back is taken.
		Frames(200);
		Click("m_BackBtn");
		Until("KiwiMainMenu");
	}

	[Fact]
	public void EndOfTrialBackIsOnlyTakenAfterThreeSeconds()
	{
		Load("PrmGuide");
		Frames(60);
		// At 60 frames the back button is still off screen at x = -513, so the click leaves the
		// scene unchanged.
		Assert.Contains("m_BackBtn (-513.0", Show("PrmGuide"));	// still out of the screen
		Click("m_BackBtn");
		Frames(60);
		Assert.Equal("PrmGuide", Application.loadedLevelName);
	}

	[Fact]
	public void TrialEndingShowsItsPageAndBackReturnsToTheMenu()
	{
		Load("TrialEnding");
		Frames(240);
		string s = Show("TrialEnding");
		Assert.Contains("m_Panel/TextureText (0.0, -230.4, -0.5) texture=m_TextTexture", s);
		Assert.Contains("m_BackBtn (-512.0, 375.8, 0.0)", s);
		Click("m_BackBtn");
		Until("KiwiMainMenu");
	}
}
