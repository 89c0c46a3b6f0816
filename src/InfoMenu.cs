/*
 * Drives a fade-in, hold, fade-out sequence for an info plate shown through GameMenu. A Start_
 * method picks the plate and resets the state. Exec is then called once per frame until it returns
 * true. For ReadyStart, the Ready plate fades out and the Start plate then fades in, before the
 * final wait ends the sequence.
 */
using UnityEngine;

// Info外部への表示管理
public class InfoMenu : System.IDisposable {
	// フェード状態
	enum eMode {
		FadeIn = 0,
		InWait,
		FadeOut,
		OutWait,

		End,
	};

	// 確認パネル種類
	enum eType {
		ReadyStart = 0,
		Miss, // 失敗
		Goal, // 成功
		Timeup, // 制限時間切れ
	};

	// 定数群---------
	// フェード変化速度
	const float ALPHA_SPD = 0.1f;
	// 表示待ち時間
	const float IN_WAIT_SEC = 0.8f;
	const float OUT_WAIT_SEC = 0.5f;
	// メンバ変数--------
	// 現在のフェード状態
	private eMode mMode = eMode.FadeIn;
	// 表示待機時間計測
	private int mCnt = 0;
	// フェード表示操作用透明度
	private float mAlpha = 0.0f;
	// 表示中プレート番号
	private int mPlateIdx = 0;
	// 表示種類
	eType mType = eType.ReadyStart;

	//==========
	// 動作関数.
	//==========
	public InfoMenu() {
	}
	~InfoMenu() {
	}

	public virtual void Dispose() {
	}

	//=========
	// 外部関数.
	//=========
	// ReadySTART表示開始（プレイ開始時）
	public void Start_ReadyStart() {
		mType = eType.ReadyStart;
		mPlateIdx = 0;
		Start( GameMenu.eInfo.Ready );
	}

	// 失敗表示開始
	public void Start_Miss() {
		mType = eType.Miss;
		mPlateIdx = 0;
		Start( GameMenu.eInfo.Miss );
	}

	// 成功表示開始
	public void Start_Goal() {
		mType = eType.Goal;
		mPlateIdx = 0;
		Start( GameMenu.eInfo.Clear );
	}

	// タイムアップ表示開始
	public void Start_Timeup() {
		mType = eType.Timeup;
		mPlateIdx = 0;
		Start( GameMenu.eInfo.Timeup );
	}

	// 外部への表示開始
	void Start( GameMenu.eInfo info_id ) {
		mMode = eMode.FadeIn;
		mCnt = 0;
		mAlpha = 0.0f;
		GameMenu.ChangeInfo( info_id );
		GameMenu.SetInfoAlpha( 0.0f );
		GameMenu.ActiveInfo( true );
	}

	// 表示/非表示の処理
	public bool Exec() {
		switch( mMode ) {
		case eMode.FadeIn:
			// 表示の徐々に
			mAlpha += ALPHA_SPD;
			if( mAlpha > 1.0f ) {
				mAlpha = 1.0f;
				mMode = eMode.InWait;
				// The hold is kept as a count that drops by one each Exec call, converted from
				// seconds by PjGlobal.PROJECT_SEC_COUNT.
				mCnt = PjGlobal.PROJECT_SEC_COUNT( IN_WAIT_SEC );
			}
			break;
			
		case eMode.InWait:
			// 完了表示待機
			mCnt--;
			if( mCnt <= 0 ) {
				mMode = eMode.FadeOut;
			}
			break;
			
		case eMode.FadeOut:
			// 表示の徐々に消える
			mAlpha -= ALPHA_SPD;
			if( mAlpha <= 0.0f ) {
				mAlpha = 0.0f;
				// Only the first ReadyStart plate loops back to FadeIn. Raising mPlateIdx to 1
				// sends the Start plate down the else branch on its next fade-out.
				if( mType == eType.ReadyStart &&
					mPlateIdx == 0 ) {
					// ReadySTART
					// 次はSTARTへ
					mPlateIdx++;
					
					// 次のフェード開始
					mMode = eMode.FadeIn;
					GameMenu.ChangeInfo( GameMenu.eInfo.Start );
				} else {
					// 終了待機へ
					mMode = eMode.OutWait;
					mCnt = PjGlobal.PROJECT_SEC_COUNT( OUT_WAIT_SEC );
				}
			}
			break;
			
		case eMode.OutWait:
			// 次の表示待機
			mCnt--;
			if( mCnt <= 0 ) {
				mMode = eMode.End;
				GameMenu.ActiveInfo( false );
			}
			break;
		}
		
		// 透明度設定
		if( mMode != eMode.End ) {
			GameMenu.SetInfoAlpha( mAlpha );
		}
		
		return ( mMode == eMode.End );
	}
}
