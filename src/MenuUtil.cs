/*
 * Draws one 64-pixel glyph cell from a 16-column grid on a caller-supplied texture, picking the
 * column from the number and the row from a fixed pixel offset.
 */
using UnityEngine;

public class MenuUtil
{
	//戦闘ﾑﾋﾞｰ数値ｺﾝﾊﾞｰﾄ.
	public static void DrawNumber(Texture texture, int no, Rect rect)
	{
		// Integer division gives 64, so ww is 0.0625 of the texture, used as both source width and
		// height.
		float unit = 1024 / 16;
		float ux = no * unit;
		float ww = unit / 1024.0f;
		float uy = 192;

		Graphics.DrawTexture(rect, texture, new Rect(ux / texture.width, (texture.height-uy) / texture.height, ww, ww), 0, 0, 0, 0);
	}
	public static void DrawBlackNumber(Texture texture, int no, Rect rect)
	{
		float unit = 1024 / 16;
		float ux = no * unit;
		float ww = unit / 1024.0f;
		float uy = 256;

		Graphics.DrawTexture(rect, texture, new Rect(ux / texture.width, (texture.height-uy) / texture.height, ww, ww), 0, 0, 0, 0);
	}
	public static void DrawBlackHyphen(Texture texture, Rect rect)
	{
		DrawBlackNumber(texture, 10, rect);
	}
};
