using UnityEngine;

/// <summary>
/// 入力ステータス情報
/// </summary>
struct SKiwiInputStatus
{
	/// <summary>
	/// ダイナミック作成時にスクリーン座標をワールド座標に変換する
	/// </summary>
	public Vector3 mWorldPos;
	public Vector2 mPosition;
	public Vector2 mHorizon;
	public uint mScreenID;

	/// <summary>
	/// ボタンがリリースされるまで継続して取得する（押しっぱなし判定）
	/// </summary>
	public uint mHold;
	/// <summary>
	/// ボタンの押し始めの瞬間のみ取得する（押した瞬間判定)
	/// </summary>
	public uint mTrig;
	/// <summary>
	/// ボタンが離された時に取得する（押すのをやめた瞬間判定）
	/// </summary>
	public uint mRelease;

	public bool mIsConnect;
	public bool mIsSensorLost;

	/// <summary>
	/// 入力の種類のタイプ
	/// </summary>
	private enum eKiwiInputStatus
	{
		/// <summary>
		/// Single-bit flags, so mHold, mTrig and mRelease can each hold several buttons OR'ed
		/// together, for example A|B is 3.
		/// </summary>
		e_BUTTON_A		= 1,			//(bit for 0) ボタンA
		e_BUTTON_B		= 2,			//(bit for 1) ボタンB
		e_BUTTON_STRING	= 4,			//(bit for 2) 紐オブジェクト
		e_BUTTON_PULL	= 8,			//(bit for 3) 引っ張りセンサ
	};

	//共有クラスに持たせたい情報
	public const uint BUTTON_A = (uint)eKiwiInputStatus.e_BUTTON_A;
	public const uint BUTTON_B = (uint)eKiwiInputStatus.e_BUTTON_B;
	public const uint BUTTON_STRING = (uint)eKiwiInputStatus.e_BUTTON_STRING;
	public const uint BUTTON_PULL = (uint)eKiwiInputStatus.e_BUTTON_PULL;
};
