//----------------------------------------------------------------------------
//  CActMode.
//	動作モード管理(初期化→判定&遷移→実行→終了).
//----------------------------------------------------------------------------
struct CActMode
{
	int		mMode;		// 現在のモード.
	int		mReqMode;	// 遷移要求モード.
	bool	mReq;		// 遷移要求あり.

	public void Clear()
	{
		mMode		= 0;
		mReqMode	= 0;
		mReq		= false;
	}

	// 初期化: モードを設定してInitを実行.
	public void Init( IActModeInterface owner, int mode )
	{
		mMode	= mode;
		mReq	= false;
		// Init runs no Exit for whatever mode was current before; it only sets the new mode and
		// drops any pending request.
		owner.ActExec( mMode, PjGlobal.eAct_Init );
	}

	// 毎フレーム: 判定&遷移 → (遷移要求があれば 旧Exit → 新Init) → 実行.
	public void Exec( IActModeInterface owner )
	{
		// Check runs first so that a ChangeReq made inside it takes effect in this same frame: the
		// old mode's Exit, then the new mode's Init, and Exec already runs in the new mode.
		owner.ActExec( mMode, PjGlobal.eAct_Check );
		if( mReq )
		{
			mReq = false;
			owner.ActExec( mMode, PjGlobal.eAct_Exit );
			mMode = mReqMode;
			owner.ActExec( mMode, PjGlobal.eAct_Init );
		}
		owner.ActExec( mMode, PjGlobal.eAct_Exec );
	}

	// 終了: 現在のモードのExitを実行.
	public void Exit( IActModeInterface owner )
	{
		owner.ActExec( mMode, PjGlobal.eAct_Exit );
	}

	// 遷移要求(判定&遷移の中から呼ぶ).
	public void ChangeReq( int mode )
	{
		// A second request before the next Exec overwrites the first, so only the last requested
		// mode is entered.
		mReqMode	= mode;
		mReq		= true;
	}

	public int GetMode()
	{
		return mMode;
	}
}
