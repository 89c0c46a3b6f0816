/*
 * Static helpers for drawing number glyphs, colons, hyphens and a filled rectangle from the shared
 * texture mTexture, which must be assigned before any draw call. Pixel positions in top-down
 * texture coordinates are converted to Unity's bottom-up normalized source rects. ConvertNum and
 * ConvertTime turn values into digit arrays. DrawNumbersCore lays those digits out left, centred
 * or right of a point, with a narrower advance than the glyph cell. The wrappers only fix the
 * alignment or the glyph row.
 */
using UnityEngine;

public class MenuUtilEx
{
	//数値の文字列などを画面描画.
	public static Rect CreateSourceRect(Vector2 p0, Vector2 p1)
	{
		// p0 is the top-left and p1 the bottom-right corner in top-down pixels. Both axes divide
		// by TEX_WIDTH, so the texture is taken as square. For p0 (0,0) and p1 (64,64) this gives
		// x 0, y 0.9375 and size 0.0625.
		Rect src = new Rect(0,0,0,0);
		float rate_x = 1 / TEX_WIDTH;

		src.x = p0.x * rate_x;
		src.y = 1.0f - p1.y * rate_x;

		src.width = (p1.x - p0.x) * rate_x;
		src.height = (p1.y - p0.y) * rate_x;

		return src;
	}

	public static Rect ConvUnitRect(float xx, float yy, float ww, float hh)
	{
		// Same conversion from position plus size: the bottom edge yy+hh is flipped to UV, so
		// (0,0,64,64) also gives y 0.9375.
		float rate_x = 1 / TEX_WIDTH;
		
		float pixH = hh * rate_x;

		float bottom = yy * rate_x + pixH;

		return new Rect(xx * rate_x, 1.0f - bottom, ww * rate_x, pixH);
	}
///--------------------------------------------.
	public static void DrawNumber(int no, Rect rect)
	{
		// Digits 0-10 sit side by side in the row whose UV bottom is 0.8125, that is pixels
		// 128-192 from the top. Index 10 is at x 640, which is also where the slash helper draws
		// from.
		Rect src = new Rect(no*NUM_SIZE, NUM_NORMAL_Y, NUM_SIZE, NUM_SIZE);

		// Colon and hyphen come from the cell row one step up in UV (pixels 64-128), at x 640 and
		// 576. Indices past 12 are not special-cased and keep the no*NUM_SIZE column.
		if(no == 11){
			src.x = NUM_COLON_X;
			src.y+= NUM_SIZE;
		}else 
		if(no == 12){
			src.x = NUM_HYPHEN_X;
			src.y+= NUM_SIZE;
		}
		
		Graphics.DrawTexture(rect, mTexture, src, 0, 0, 0, 0);
	}
	public static void DrawBlackNumber(int no, Rect rect)
	{
		// Black glyphs use the row at pixels 192-256 and have no colon/hyphen remapping.
		Rect src = new Rect(no*NUM_SIZE, NUM_BLACK_Y, NUM_SIZE, NUM_SIZE);

		Graphics.DrawTexture(rect, mTexture, src, 0, 0, 0, 0);
	}
	//指定した高さの場合の矩形の幅を取得.
	public static float GetRectWidth(float hh, float dig_num)
	{
		// Width taken by dig_num glyphs at advance 0.6*hh, so a height of 50 with 3 digits gives
		// 90.
		return hh * NUM_WIDTH_RATE * dig_num;
	}
	//数値をﾋﾞｯﾄﾏｯﾌﾟ配列にｺﾝﾊﾞｰﾄ.
	// zero_flag: true で上の桁まで0で埋める.
	public static byte[] ConvertNum(int num, int dig_max, bool zero_flag)
	{
		// Clamps input: at least one digit, and negatives are shown as 0.
		if(dig_max <= 0){
			dig_max = 1;
		}
		if(num < 0)
		{
			num = 0;
		}
		byte[] num_buf = new byte [dig_max];

		// Values that do not fit in dig_max digits show as all nines, so 12345 with 4 digits
		// becomes 9999.
		int nn = (int)Mathf.Pow(10, dig_max);
		if(num >= nn)
		{
			for(int i=0; i<num_buf.Length; i++){
				num_buf[i] = 9;
			}
		}else{
			// Digits are stored least significant first. For 42 with 4 digits the result is
			// [2,4,0,0] with zero_flag, or [2,4] without it, because the array is cut to i+1
			// entries. An input of 0 yields [0].
			int tmp_num = num;
			for(int i=0; i<num_buf.Length; i++){
				if(tmp_num < 10){
					num_buf[i] = (byte)tmp_num;
					if(zero_flag){
						for(int j=i+1; j<num_buf.Length; j++){
							num_buf[j] = 0;
						}
					}else{
						byte[] tmp = new byte [i+1];
						for(int j=0; j<=i; j++){
							tmp[j] = num_buf[j];
						}
						num_buf = tmp;
					}
					break;
				}
				num_buf[i] = (byte)(tmp_num % 10);
				tmp_num /= 10;
			}
		}
		return num_buf;
	}
	//指定の番号を指定の位置に表示　(０〜１０まで).
	public static void DrawNumbers(int num, int dig_max, bool zero_flag, float px, float py, float letter_size, ePosID pos)
	{
		byte[] num_buf = ConvertNum(num, dig_max, zero_flag);
		DrawNumbersCore(num_buf, px, py, letter_size, pos, false);
	}
	public static void DrawNumbersLeft(int num, int dig_max, bool zero_flag, float px, float py, float letter_size)
	{
		DrawNumbers(num, dig_max, zero_flag, px, py, letter_size, ePosID.Left);
	}
	public static void DrawNumbersCenter(int num, int dig_max, bool zero_flag, float px, float py, float letter_size)
	{
		DrawNumbers(num, dig_max, zero_flag, px, py, letter_size, ePosID.Center);
	}
	public static void DrawNumbersRight(int num, int dig_max, bool zero_flag, float px, float py, float letter_size)
	{
		DrawNumbers(num, dig_max, zero_flag, px, py, letter_size, ePosID.Right);
	}
	//記号の表示.
	public static void DrawNumbers_Slash(float px, float py, float letter_size, ePosID pos)
	{
		DrawNumbersCore(new byte [] { 10 }, px, py, letter_size, pos, false);
	}
	public static void DrawNumbers_Colon(float px, float py, float letter_size, ePosID pos)
	{
		DrawNumbersCore(new byte [] { 11 }, px, py, letter_size, pos, false);
	}
	public static void DrawNumbers_Hyphen(float px, float py, float letter_size, ePosID pos)
	{
		DrawNumbersCore(new byte [] { 12 }, px, py, letter_size, pos, false);
	}


	//黒文字数値　表示.
	public static void DrawBlackNumbers(int num, int dig_max, bool zero_flag, float px, float py, float letter_size, ePosID pos)
	{
		byte[] num_buf = ConvertNum(num, dig_max, zero_flag);
		DrawNumbersCore(num_buf, px, py, letter_size, pos, true);
	}

	public static void DrawBlackNumbersLeft(int num, int dig_max, bool zero_flag, float px, float py, float letter_size)
	{
		DrawBlackNumbers(num, dig_max, zero_flag, px, py, letter_size, ePosID.Left);
	}
	public static void DrawBlackNumbersCenter(int num, int dig_max, bool zero_flag, float px, float py, float letter_size)
	{
		DrawBlackNumbers(num, dig_max, zero_flag, px, py, letter_size, ePosID.Center);
	}


	//表示コア処理.
	public static void DrawNumbersCore(byte[] num_buf, float px, float py, float letter_size, ePosID pos, bool black_flag)
	{
		//半角空ける.
		float ww = letter_size * NUM_WIDTH_RATE;
		// Each glyph is drawn in a letter_size square but advanced by only ww. diff is half the
		// unused side space, removed so the visible glyph, not the cell, meets the anchor.
		float diff = (letter_size - ww) * 0.5f;

		float xx;
		if(pos == ePosID.Left){
			// Left alignment puts the first glyph at px.
			xx = px - diff;
		}else{
			// Total advance of all glyphs. With letter_size 40 (ww 24, diff 8), three
			// right-aligned digits at px 200 start at x 120.
			float size = ww * num_buf.Length;
			if(pos == ePosID.Center){
				xx = px;
				xx -= size * 0.5f;
				xx -= diff;
			}else{
				xx = px;
				xx -= size;
				xx -= diff;
			}
		}

		Rect rect = new Rect(0, 0, letter_size, letter_size);
		rect.x = xx;
		rect.y = py;
		// Walks from the last index so the most significant digit from ConvertNum is drawn
		// leftmost.
		for(int i=num_buf.Length-1; i>=0; i--)
		{
			if(black_flag){
				DrawBlackNumber(num_buf[i], rect);
			}else{
				DrawNumber(num_buf[i], rect);
			}
			rect.x += ww;
		}
	}
///--------------------------------------------.
	//時間を表示用に変換.
	public static int[] ConvertTime(int src_msec)
	{
		// 6,000,000 ms is 100 minutes, so values clamp to at most 99:59.999.
		int TIME_MAX_MMSS = 6* 1000* 1000;	//0-99:59:999

		//タイムをはみ出す値なら切り捨てる.
		if(src_msec < 0){
			src_msec = 0;
		}else
		if(src_msec >= TIME_MAX_MMSS){
			src_msec = TIME_MAX_MMSS-1;
		}

		int[] dst_buf = new int [6];
		int val, msec;

		//分(２桁).
		val = src_msec / 60000;
		// The result holds minutes tens and units, seconds tens and units, then the 100 ms and 10
		// ms digits. 83,456 ms gives [0,1,2,3,4,5], and the last millisecond digit is dropped.
		src_msec -= val * 60000;
		dst_buf[0] = val/10;	//10(分).
		dst_buf[1] = val%10;	//1(分).

		//秒(２桁).
		val = src_msec / 1000;
		src_msec -= val * 1000;
		dst_buf[2] = val/10;	//10(秒).
		dst_buf[3] = val%10;	//1(秒).

		//１０ミリ秒(２桁).
		msec = src_msec / 10;

		dst_buf[4] = msec/ 10;	//100(msec).
		dst_buf[5] = msec% 10;	//10(msec).

		return dst_buf;
	}

	//矩形描画.
	public static void DrawRect(Rect rect)
	{
		// Source is a single-texel square at pixel (128,512), stretched over the whole target
		// rect.
		Rect uv = new Rect(RECT_SRC_X, RECT_SRC_Y, 1 / TEX_WIDTH, 1 / TEX_WIDTH);

		Graphics.DrawTexture(rect, mTexture, uv, 0, 0, 0, 0);
	}

///--------------------------------------------.

	//テクスチャサイズ.
	public const float TEX_WIDTH = 1024.0f;
	/// <summary>
	/// Only RECT_SRC_Y uses this; every other conversion in the class divides both axes by
	/// TEX_WIDTH.
	/// </summary>
	public const float TEX_HEIGHT= 1024.0f;

	//数字一文字のサイズ.
	public const float NUM_SIZE = ((1024.0f / 16.0f) / 1024.0f);

	//数字一個あたりのUV.
	public const float NUM_NORMAL_Y = ((1024.0f - 192.0f) / 1024.0f);
	/// <summary>
	/// Black glyph row: its UV bottom 0.75 is pixel 256 from the top, one 64-pixel cell below the
	/// normal row.
	/// </summary>
	public const float NUM_BLACK_Y = ((1024.0f - 256.0f) / 1024.0f);

	//数値の文字列の文字の幅.
	public const float NUM_WIDTH_RATE = 0.6f;

	//配置位置.
	public enum ePosID
	{
		Left,		//基準：左.	
		Center,		//基準：中央.
		Right,		//基準：右.
	};

	//使っているインスタンス.
	public static Texture mTexture;//数値テクスチャ.

	/// <summary>
	/// Pixel x positions of the colon and hyphen cells, used with the row above the normal digits.
	/// </summary>
	private const float NUM_COLON_X = (640.0f / TEX_WIDTH);//コロン.
	private const float NUM_HYPHEN_X = (576.0f / TEX_WIDTH);//ハイフン.

	//矩形値.
	private const float RECT_SRC_X = (128.0f / TEX_WIDTH);
	private const float RECT_SRC_Y = (512.0f / TEX_HEIGHT);
};
