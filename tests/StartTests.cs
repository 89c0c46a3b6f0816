/*
 * Runs the game from its first scene, then simulates a press and release, checking the title
 * panel's contents, the main panel's position before and after, which menu entries appear, and
 * that save data exists.
 */
using Xunit;

public class StartTests : Game
{
	[Fact]
	public void FirstSceneReachesTitleAndTapOpensMainMenu()
	{
		Start();
		Frames(5);
		Assert.Equal("KiwiMainMenu", UnityEngine.Application.loadedLevelName);
		Assert.Contains("Sprite_Logo (0.0, 0.0, 0.0) sprite=title_logoEN", Show("m_PanelTitle"));
		Assert.Contains("Sprite_Start", Show("m_PanelTitle"));
		Assert.Contains("m_PanelMain/TrialGame (0.0, 347.4", Show("m_PanelMain"));	// above the screen

		Program.Run("press", "512", "384");
		Frames(2);
		Program.Run("release");
		Frames(40);
		// Only a prefix of the y value is matched, so digits after it may differ.
		Assert.Contains("m_PanelMain/TrialGame (0.0, -37.9", Show("m_PanelMain"));
		Assert.Contains("m_PanelMain/FullVersion", Show("m_PanelMain"));
		Assert.DoesNotContain("m_PanelMain/MainGame", Show("m_PanelMain"));
		Assert.True(UnityEngine.PlayerPrefs.HasKey("kiwi_save_data"));
	}
}
