/*
 * Turns the mouse into the pad state of the single input slot on each Exec call, which
 * CKiwiGame.Exec makes before running the players. The left button drives two button bits and the
 * right button two others; updateBit derives hold, trigger and release edges from the previous
 * hold bits. Triggers that start on the pause button are thrown away, disabled bits are masked
 * out, and while a button is down the pointer is turned into a world position. The getters just
 * read the stored state, returning zero or false for an index outside the range.
 */
using UnityEngine;

class CKiwiInputManage : PjGlobal
{
	public const int REMOCON_MAX = 1; // リモコンの接続可能数
	public const uint PLAYER_NUM = REMOCON_MAX; // プレイヤー数
	public const uint eTriangleButton = SKiwiInputStatus.BUTTON_STRING; // ひも描き（左ボタン）
	public const uint eCrossButton = SKiwiInputStatus.BUTTON_PULL; // 引っ張り（左ボタン）

	/// <summary>
	/// One status per input slot; REMOCON_MAX is 1, so only index 0 is valid.
	/// </summary>
	public static SKiwiInputStatus[] mStatus	= new SKiwiInputStatus[REMOCON_MAX];
	/// <summary>
	/// Bits set here are removed from hold, trigger and release on every Exec call until they are
	/// cleared again.
	/// </summary>
	public static uint gDisableButtonBit = 0;
	/// <summary>
	/// 初期化
	/// </summary>
	/// <returns></returns>
	public static bool Initialize()
	{
		for (int i = 0; i < REMOCON_MAX; i++) {
			mStatus[i].mHold = mStatus[i].mTrig = mStatus[i].mRelease = 0;
			Vec2Clear(out mStatus[i].mPosition);
			Vec2Clear(out mStatus[i].mHorizon);
		}
		/* 操作無効ビット */
		gDisableButtonBit = 0;
		return true;
	}
	/// <summary>
	/// 破棄処理
	/// </summary>
	public static void FinalizeEx()
	{
	}
	/// <summary>
	/// Edge example: on the first pressed call hold is clear, so trig is set and hold is set; on
	/// the next pressed call trig is cleared; on the first released call release is set and hold is
	/// cleared.
	/// </summary>
	static void updateBit( bool inp_flg, ref uint hold_val, ref uint trig_val, ref uint release_val, uint btn_bit )
	{
		if (inp_flg)	// 入力有
		{
			if (PSTM_TEST_BIT(hold_val, btn_bit)) {
				PSTM_CLEAR_BIT(ref trig_val, btn_bit);
			}
			else {
				PSTM_SET_BIT( ref trig_val, btn_bit );
			}
			PSTM_SET_BIT( ref hold_val, btn_bit );
			PSTM_CLEAR_BIT( ref release_val, btn_bit );
		}
		else	// 入力無
		{
			if (PSTM_TEST_BIT(hold_val, btn_bit)) {
				PSTM_SET_BIT( ref release_val, btn_bit );
			}
			else {
				PSTM_CLEAR_BIT( ref release_val, btn_bit );
			}
			PSTM_CLEAR_BIT( ref trig_val, btn_bit );
			PSTM_CLEAR_BIT( ref hold_val, btn_bit );
		}
	}
	/// <summary>
	/// 実行処理
	/// </summary>
	public static void Exec()
	{
		for (uint i = 0; i < REMOCON_MAX; i++) {
			// Edges last one call: they are cleared before the new ones are computed.
			mStatus[i].mTrig = 0;
			mStatus[i].mRelease = 0;
			// The slot is always reported as connected, so the block below runs on every call.
			mStatus[i].mIsConnect = true;
			mStatus[i].mIsSensorLost = true;
			if (mStatus[i].mIsConnect) {
				bool l_button = Input.GetMouseButton(0);
				bool r_button = Input.GetMouseButton(1);

				// Each mouse button drives two button bits, so code testing either bit of a pair
				// sees the same button.
				updateBit( l_button, ref mStatus[i].mHold, ref mStatus[i].mTrig, ref mStatus[i].mRelease, (uint)CKiwiInput.InputButton.kLeft );
				updateBit( l_button, ref mStatus[i].mHold, ref mStatus[i].mTrig, ref mStatus[i].mRelease, (uint)CKiwiInput.InputButton.kUp );
				updateBit( r_button, ref mStatus[i].mHold, ref mStatus[i].mTrig, ref mStatus[i].mRelease, (uint)CKiwiInput.InputButton.kRight );
				updateBit( r_button, ref mStatus[i].mHold, ref mStatus[i].mTrig, ref mStatus[i].mRelease, (uint)CKiwiInput.InputButton.kDown );

				// ポーズボタン入力無効
				if (mStatus[i].mTrig != 0) {
					Rect r = PauseMenu.GetPauseButtonRect();
					float x = Input.mousePosition.x;
					// Input.mousePosition counts y from the bottom, while the pause rect counts
					// from the top, so y is flipped before the rect test.
					float y = Screen.height - Input.mousePosition.y;
					if (x >= r.x && y >= r.y) {
						x -= r.x;
						if (x <= r.width) {
							y -= r.y;
							if (y <= r.height)
							{
								mStatus[i].mTrig = 0;
							}
						}
					}
				}

				// [ボタンマスク]
				PSTM_CLEAR_BIT(ref mStatus[i].mHold, gDisableButtonBit);
				// Hold is masked too, so a button held while disabled has no hold bit; when the
				// mask is lifted, the next call reports a new trigger even though the button never
				// went up.
				PSTM_CLEAR_BIT(ref mStatus[i].mTrig, gDisableButtonBit);
				PSTM_CLEAR_BIT(ref mStatus[i].mRelease, gDisableButtonBit);

				// The sensor counts as lost whenever neither button is down.
				mStatus[i].mIsSensorLost = (!(l_button || r_button));
				
				// [ハンドポインター]
				if (!mStatus[i].mIsSensorLost) {
					// Updated only while a button is down, so position and world position keep the
					// last pressed point after release.
					mStatus[i].mPosition.x = Input.mousePosition.x;
					mStatus[i].mPosition.y = Input.mousePosition.y;
					Camera camera = CRenderManage.GetCamera();
					Vector3 pos;
					pos.x = mStatus[i].mPosition.x;
					pos.y = mStatus[i].mPosition.y;
					// The depth given to ScreenToWorldPoint is the camera's distance along z minus
					// a fixed offset, which sets the plane the pointer lands on.
					pos.z = Mathf.Abs(camera.transform.position.z);
					pos.z -= 0.51f;
					pos = camera.ScreenToWorldPoint(pos);
					mStatus[i].mWorldPos = pos;
				}
				

			}
		}
	}
	/// <summary>
	///  ボタンホールド取得
	/// </summary>
	/// <param name="idx"></param>
	/// <returns></returns>
	public static uint GetButtonHold( uint idx )
	{
		// An index outside the range returns 0 instead of failing.
		if (idx < 0 || idx >= REMOCON_MAX) {
			return 0;
		}
		return mStatus[idx].mHold;
	}
	/// <summary>
	///  ボタントリガ取得
	/// </summary>
	/// <param name="idx"></param>
	/// <returns></returns>
	public static uint GetButtonTrig( uint idx )
	{
		if (idx < 0 || idx >= REMOCON_MAX) {
			return 0;
		}
		return mStatus[idx].mTrig;
	}
	/// <summary>
	///  ボタンリリース取得
	/// </summary>
	/// <param name="idx"></param>
	/// <returns></returns>
	public static uint GetButtonRelease( uint idx )
	{
		if (idx < 0 || idx >= REMOCON_MAX) {
			return 0;
		}
		return mStatus[idx].mRelease;
	}

	/// <summary>
	/// 操作無効ビット設定
	/// </summary>
	/// <param name="bit"></param>
	public static void SetDisableButtonBit( uint bit )
	{
		// Bits add up; ClearDisableButtonBit removes only the given ones.
		PSTM_SET_BIT( ref gDisableButtonBit, bit );
	}
	/// <summary>
	/// 操作無効ビット解除
	/// </summary>
	/// <param name="bit"></param>
	public static void ClearDisableButtonBit(uint bit)
	{
		PSTM_CLEAR_BIT(ref gDisableButtonBit, bit);
	}


	/// <summary>
	/// ハンドポインター座標取得
	/// </summary>
	/// <param name="idx"></param>
	/// <param name="pPosition"></param>
	public static bool GetPosition( uint idx, out Vector2 pos )
	{
		if (idx < 0 || idx >= REMOCON_MAX) {
			pos.x = pos.y = 0.0f;
			return false;
		}
		pos = mStatus[idx].mPosition;
		return true;
	}
	/// <summary>
	/// ハンドポインター水平方向ベクトル取得
	/// </summary>
	/// <param name="idx"></param>
	/// <param name="pPosition"></param>
	public static bool GetHorizon(uint idx, out Vector2 hori)
	{
		if (idx < 0 || idx >= REMOCON_MAX) {
			hori.x = hori.y = 0.0f;
			return false;
		}
		hori = mStatus[idx].mHorizon;
		return true;
	}
	/// <summary>
	/// ハンドポインター座標位置取得
	/// </summary>
	/// <param name="idx"></param>
	/// <param name="pPosition"></param>
	public static bool GetPointerWorldPos(uint idx, uint screen_id, out Vector3 pos)
	{
		if (idx < 0 || idx >= REMOCON_MAX) {
			PjGlobal.Vec3Clear( out pos );
			return false;
		}
		pos = mStatus[idx].mWorldPos;
		return true;
	}
	/// <summary>
	/// ハンドポインターのスクリーンＩＤを取得
	/// </summary>
	/// <param name="idx"></param>
	/// <returns></returns>
	public static uint GetPointerScreenID(uint idx)
	{
		if (idx < 0 || idx >= REMOCON_MAX) {
			return 0;
		}
		return mStatus[idx].mScreenID;
	}
	/// <summary>
	/// 接続状態を取得
	/// </summary>
	/// <param name="idx"></param>
	/// <returns></returns>
	public static bool IsConnect(uint idx)
	{
		if (idx < 0 || idx >= REMOCON_MAX) {
			return false;
		}
		return mStatus[idx].mIsConnect;
	}
	/// <summary>
	/// センサーロスト状態を取得
	/// </summary>
	/// <param name="idx"></param>
	/// <returns></returns>
	public static bool IsSensorLost(uint idx)
	{
		if (idx < 0 || idx >= REMOCON_MAX) {
			return false;
		}
		return mStatus[idx].mIsSensorLost;
	}

	public static void ClearButtonBitString()
	{
		for (int i = 0; i < REMOCON_MAX; i++) {
			// Clears the chat bit in all three states, so nothing pending from it survives;
			// Start_TutorialScene calls this.
			PSTM_CLEAR_BIT(ref mStatus[i].mHold, (uint)CKiwiInput.eInputItemString.kChatNow);
			PSTM_CLEAR_BIT(ref mStatus[i].mTrig, (uint)CKiwiInput.eInputItemString.kChatNow);
			PSTM_CLEAR_BIT(ref mStatus[i].mRelease, (uint)CKiwiInput.eInputItemString.kChatNow);
		}
	}
}
