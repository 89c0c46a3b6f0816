/*
 * Shows single-digit numbers as sprites for the extra stage select.
 */
using UnityEngine;

/// <summary>
/// おまけステージ選択用の便利関数
/// </summary>
public class StageSelectUtil
{
	public static string[] SPRITE_NAME_Number = new string[]{
		"kiwi_StageNumS0", "kiwi_StageNumS1", "kiwi_StageNumS2", "kiwi_StageNumS3", "kiwi_StageNumS4",
		"kiwi_StageNumS5", "kiwi_StageNumS6", "kiwi_StageNumS7", "kiwi_StageNumS8", "kiwi_StageNumS9"
	};
	/// <summary>
	/// 数値をスプライトに変換して設定
	/// </summary>
	public static void SetNumber(UISprite p_spr, int num)
	{
		// Only 0 to 9 have a sprite; any other value, such as 12, hides the sprite instead.
		if (num < 0 || num >= 10)
		{
			p_spr.gameObject.SetActive(false);
		}
		else
		{
			p_spr.gameObject.SetActive(true);
			p_spr.spriteName = SPRITE_NAME_Number[num];
			p_spr.MakePixelPerfect();
		}
	}
}
