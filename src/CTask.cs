/*
 * Implements a tree of tasks that is walked each frame: every CTask links to its parent, first
 * child and siblings, and ExecChild and DispChild recurse through it calling the virtual Exec and
 * Disp on tasks whose signal bits allow it. Removal is staged: Kill sets KillOk on a whole
 * subtree, CheckKillChild adds Delete to a killed task on one pass and disposes it on a later one,
 * and Dispose unlinks the task, disposes its children and releases its ID in CTaskIDManager. Pause
 * requests are counted per task and pushed down the subtree. TASK_ID wraps a uint with implicit
 * conversions so IDs pass freely between the two types.
 */
using UnityEngine;

//=============================================================================
// Task-Id タイプ定義
//=============================================================================
struct TASK_ID
{
    private uint id;
    /// <summary>
    /// Both names hold the same constant; CTask itself marks an unassigned ID with uint.MaxValue.
    /// </summary>
    public const uint Null = PjGlobal.TID_NONE;           // タスクなし
    public const uint TASK_ID_NONE = PjGlobal.TID_NONE;   // タスクなし

    // コンストラクタ
    public TASK_ID( uint vv ) {
        id = vv;
    }

    // インクリメント
    public static TASK_ID operator ++( TASK_ID vv ) {
        // The struct arrives by value, so incrementing vv and returning it hands the caller the
        // next ID.
        vv.id += 1;
        return vv;
    }

    // uintへの暗黙の型変換
    public static implicit operator uint( TASK_ID vv ) {
        return vv.id;
    }

    // TASK_IDへの暗黙の型変換
    public static implicit operator TASK_ID( uint vv ) {
        return new TASK_ID( vv );
    }
}

/// <summary>
/// A node in the task tree; derived classes override Exec and Disp, and the parent's walk calls
/// them.
/// </summary>
class CTask : PjGlobal, System.IDisposable
{
	private const int Msg_None		= 0;
	private const int Msg_KillOk	= ( 1 << 0 );
	private const int Msg_Delete	= ( 1 << 1 );
	private const int Msg_Disable	= ( 1 << 2 );
	private const int Msg_Zombie	= ( 1 << 3 );
	private const int Msg_ExecStop	= ( 1 << 4 );
	private const int Msg_DispStop	= ( 1 << 5 );
	private const int Msg_Kill		= ( Msg_KillOk + Msg_Delete + Msg_Zombie );
	private const int Msg_ExecOff	= ( Msg_Kill + Msg_Disable + Msg_ExecStop );
	private const int Msg_DispOff	= ( Msg_Kill + Msg_Disable + Msg_DispStop );

	enum eTaskMsg
	{
		e_Msg_None			= 0,						// none
		e_Msg_KillOk		= ( 1 << 0 ),				// 殺したのでDelete()可能
		e_Msg_Delete		= ( 1 << 1 ),				// Delete()していいよ
		e_Msg_Disable		= ( 1 << 2 ),				// untouchable

		e_Msg_Zombie		= ( 1 << 3 ),				// Warning 普通に存在してなければ使用しないでください

		e_Msg_ExecStop		= ( 1 << 4 ),				// 実行の一時停止
		e_Msg_DispStop		= ( 1 << 5 ),				// 描画の一時停止

		e_Msg_Kill			= ( e_Msg_KillOk + e_Msg_Delete + e_Msg_Zombie ),
		e_Msg_ExecOff		= ( e_Msg_Kill + e_Msg_Disable + e_Msg_ExecStop ),
		e_Msg_DispOff		= ( e_Msg_Kill + e_Msg_Disable + e_Msg_DispStop ),
	};
	CTask							mpParent;			// 親ポインタ
	CTask							mpChild;			// 子ポインタ
	/// <summary>
	/// For the first child, mpPrev points at the last sibling, while mpNext ends in null at the
	/// tail; appends use this to reach the tail without walking the list.
	/// </summary>
	CTask							mpPrev;				// 兄弟のひとつ前
	CTask							mpNext;				// 兄弟の次

	/// <summary>
	/// Outstanding PauseExec requests; the ExecStop bit clears only when this drops to zero or
	/// below.
	/// </summary>
	int								mReqPauseExecCount;
	int								mReqPauseDispCount;
	uint							mTaskType;			// Task の種類を識別する
	uint							mSignal;			// killフラグ
	/// <summary>
	/// uint.MaxValue means no ID has been taken yet; SetTaskID fills it on its first successful
	/// call.
	/// </summary>
	TASK_ID							mTaskID;			// ゲーム内で一意に使われるTaskIDを保持しておく
	public CTask( CTask pParent )
	{
		//ゲーム用
		mpParent		= pParent;							// 親をきめて

		mpChild			= null;								// 子供はいません
		mpNext			= null;

		mReqPauseExecCount = 0;
		mReqPauseDispCount = 0;

		//基盤
		mSignal			= 0;
		mTaskID			= uint.MaxValue;

		// Appends this as the last child. E.g. with children A and B, this.mpPrev becomes B,
		// B.mpNext becomes this, and A.mpPrev moves from B to this.
		if( mpParent != null ) {								// 親がいた！！
			if( mpParent.mpChild == null ){						//
				mpParent.mpChild	= this;						// 親に子供ができました
				mpPrev				= this;						// 兄弟は自分だけです
			}else{
				mpPrev							= mpParent.mpChild.mpPrev;
				mpParent.mpChild.mpPrev.mpNext	= this;
				mpParent.mpChild.mpPrev			= this;
			}
		}else{												//
			mpPrev			= this;								// 親は居ないので自分だけの兄弟です
		}
	}

	// InternalDelete
	~CTask()
	{
		// The finalizer only clears references; unlinking from the tree is done by Dispose.
		mpParent		= null;
		mpChild			= null;
		mpPrev			= null;
		mpNext			= null;
	}

    //オブジェクト削除処理実装
    public virtual void Dispose()
    {
        // 二重処理チェック
        if( PSTM_TEST_BIT( mSignal, (uint)eTaskMsg.e_Msg_Zombie ) == true )
        {
            // A second Dispose on the same task is refused; the Zombie bit set below marks the
            // first.
            PSTM_ASSERT( false );
            return;
        }
        PSTM_SET_BIT( ref mSignal, (uint)eTaskMsg.e_Msg_Zombie );

        // Children are disposed first, while this task's links are still intact for them to unlink
        // from.
        DeleteChild();												// 子供を殺す

        if( mpParent ){
            // Removing the head: the next sibling becomes head and inherits the tail link held in
            // mpPrev.
            if( mpParent.mpChild == this ){
                mpParent.mpChild = mpNext;
                if( mpNext ){
                    mpNext.mpPrev = mpPrev;
                }
            }else{
                // Removing from the middle or tail; if this was the tail, the head's mpPrev is
                // moved back to the new tail.
                mpPrev.mpNext = mpNext;
                if( mpNext ){
                    mpNext.mpPrev = mpPrev;
                }
                else{
                    mpParent.mpChild.mpPrev = mpPrev;
                }

            }
        }

        // Runs even if no ID was ever taken; ReleaseTaskID rejects uint.MaxValue.
        CTaskIDManager iInstance = CTaskIDManager.GetInstance();
        if (iInstance != null)
        {
            iInstance.ReleaseTaskID(mTaskID);
        }

    }

    /// <summary>
    /// 実行時関数
    /// </summary>
    public virtual void Exec()
    {
    }

    /// <summary>
    /// 描画時関数
    /// </summary>
    public virtual void Disp()
    {

    }

    /// <summary>
    /// Only marks KillOk here and, through KillChild, on each descendant; nothing is unlinked until
    /// CheckKillChild runs on an ancestor.
    /// </summary>
    public void Kill()															// 自殺(用)
    {
        PSTM_SET_BIT( ref mSignal, (uint)eTaskMsg.e_Msg_KillOk );

        KillChild();														// 各子供達を殺す
    }

    //====================================
    //キルチェック追加後、実行時に処理を止めるための命令を追加
    //====================================
    public void PauseExec()
    {
        // Descendants are paused too, each incrementing its own counter.
        PSTM_SET_BIT(ref mSignal, (uint)eTaskMsg.e_Msg_ExecStop);

        PauseExecChild();

        mReqPauseExecCount++;
    }

    public void PauseDisp()
    {
        PSTM_SET_BIT(ref mSignal, (uint)eTaskMsg.e_Msg_DispStop);

        PauseDispChild();

        mReqPauseDispCount++;
    }

    public void UnPauseExec()
    {
        // The counter drops first; nested pauses need matching unpauses before the bit clears. An
        // extra unpause leaves the count negative with the bit clear.
        mReqPauseExecCount--;
        if (0 >= mReqPauseExecCount)
        {
            PSTM_CLEAR_BIT(ref mSignal, (uint)eTaskMsg.e_Msg_ExecStop);
        }

        UnPauseExecChild();
    }

    public void UnPauseDisp()
    {
        mReqPauseDispCount--;
        if (0 >= mReqPauseDispCount)
        {
            PSTM_CLEAR_BIT(ref mSignal, (uint)eTaskMsg.e_Msg_DispStop);
        }

        UnPauseDispChild();
    }

    public bool CheckPauseExec()
    {
        return PSTM_TEST_BIT(mSignal, (uint)eTaskMsg.e_Msg_ExecStop);
    }

    public bool CheckPauseDisp()
    {
        return PSTM_TEST_BIT(mSignal, (uint)eTaskMsg.e_Msg_DispStop);
    }
    //=========================================================================

    public void DeleteChild()													// 子供を遠慮なく殺す
	{
		while( mpChild != null ){
			// Disposes the last child each time; its Dispose unlinks it and shrinks the list, so
			// the loop ends once mpChild becomes null.
			mpChild.mpPrev.Dispose( );
		}
	}

	public void ExecChild()														// 子供実行
	{
		for( CTask pTask = mpChild ; mpChild != null && pTask != null ; pTask = pTask.mpNext )
		{
			// A task matching the ExecOff mask is not run, but its children are still visited and
			// judged by their own bits.
			if( PSTM_TEST_BIT( pTask.mSignal, (uint)eTaskMsg.e_Msg_ExecOff ) == false )
			{
				pTask.Exec();
			}
			pTask.ExecChild( );
		}
	}

	public void DispChild()														// 子供描画
	{
		for( CTask pTask = mpChild ; mpChild != null && pTask != null ; pTask = pTask.mpNext )
		{
			if( PSTM_TEST_BIT( pTask.mSignal, (uint)eTaskMsg.e_Msg_DispOff ) == false )
			{
				pTask.Disp();
			}
			pTask.DispChild( );
		}
	}

	public void KillChild()														// 子供を小遠慮に殺す
	{
		for( CTask pTask = mpChild ; pTask != null ; pTask = pTask.mpNext )
		{
			// Kill calls KillChild on each child, so the whole subtree below is marked.
			pTask.Kill();
		}
	}


	public void PauseExecChild()
	{
		for (CTask pTask = mpChild; mpChild != null && pTask != null; pTask = pTask.mpNext)
		{
			pTask.PauseExec();
			pTask.PauseExecChild();
		}
	}

	public void PauseDispChild()
	{
		for (CTask pTask = mpChild; mpChild != null && pTask != null; pTask = pTask.mpNext)
		{
			pTask.PauseDisp();
			pTask.PauseDispChild();
		}
	}

	public void UnPauseExecChild()
	{
		for (CTask pTask = mpChild; mpChild != null && pTask != null; pTask = pTask.mpNext)
		{
			pTask.UnPauseExec();
			pTask.UnPauseExecChild();
		}
	}

	public void UnPauseDispChild()
	{
		for (CTask pTask = mpChild; mpChild != null && pTask != null; pTask = pTask.mpNext)
		{
			pTask.UnPauseDisp();
			pTask.UnPauseDispChild();
		}
	}


	public void CheckKillChild()												// 死んだのを削除する
	{
		for( CTask pTask = mpChild ; mpChild != null && pTask != null ; )
		{
			// The next sibling is read first because Dispose below unlinks pTask from this list.
			CTask pNext = pTask.mpNext;
			if( PSTM_TEST_BIT( pTask.mSignal, (uint)eTaskMsg.e_Msg_Kill ) )						// 死んでる
			{
				if( PSTM_TEST_BIT( pTask.mSignal, (uint)eTaskMsg.e_Msg_Delete ))
				{
					pTask.Dispose();
				}else
				{
					if( PSTM_TEST_BIT( pTask.mSignal, (uint)eTaskMsg.e_Msg_KillOk ) )
					{
						// First pass after a kill: mark the task deletable and process its
						// subtree, leaving the Dispose itself to a later pass.
						pTask.mSignal |= (uint)eTaskMsg.e_Msg_Delete;
						pTask.CheckKillChild();
					}
				}
			}else{
				// Live tasks are descended into so killed tasks deeper in the tree are also found.
				pTask.CheckKillChild( );
			}
			pTask = pNext;
		}
	}

	public void ChangeParent( CTask newParent )
	{
		// Detaches with the same unlinking as Dispose, then appends to newParent as the
		// constructor does; this task's own children move along with it.
		if( mpParent != null ){
			if( mpParent.mpChild == this ){
				mpParent.mpChild = mpNext;
				if( mpNext ){
					mpNext.mpPrev = mpPrev;
				}
			}else{
				mpPrev.mpNext = mpNext;
				if( mpNext ){
					mpNext.mpPrev = mpPrev;
				}else{
					mpParent.mpChild.mpPrev = mpPrev;
				}

			}
		}

		mpNext = null;

		//いいの親が来たら
		if( newParent ){
			mpParent = newParent;

			if( mpParent.mpChild == null ){
				mpParent.mpChild	= this;						// 親に子供ができました
				mpPrev				= this;						// 兄弟は自分だけです
			}else{
				mpPrev							= mpParent.mpChild.mpPrev;
				mpParent.mpChild.mpPrev.mpNext	= this;
				mpParent.mpChild.mpPrev			= this;
			}

		}else{
			// With no new parent the task becomes a lone root whose mpPrev points at itself.
			mpParent = null;
			mpPrev = this;
		}
	}

	//========
	public bool CheckAlive( )													// 自分自身がKillされたかチェック
	{
		// A task counts as dead when it or any ancestor matches the Kill mask.
		for( CTask pP = this ; pP != null ; pP = pP.mpParent )
		{
			if( PSTM_TEST_BIT( pP.mSignal, (uint)eTaskMsg.e_Msg_Kill ) )
			{																// 死んでる
				return false;
			}
		}
		return true;
	}
	public TASK_ID SetTaskID()
	{
		// An ID is requested only while none is held; if the manager is missing or full the value
		// stays uint.MaxValue and the next call tries again.
		if( mTaskID == uint.MaxValue )
		{
			CTaskIDManager iInstance = CTaskIDManager.GetInstance();
			if (iInstance != null)
			{
				mTaskID = iInstance.SetTaskID(this);
			}
		}
		return	mTaskID;
	}

	//TaskIDを取得
	public TASK_ID	GetTaskID()
	{
		return	mTaskID;
	}

	//兄弟を取得(自分を含む)
	public int GetSiblingCount()
	{
		int num = 0;

		// A root task reports 0, since the count walks the parent's child list.
		if( mpParent ){
			for( CTask pTask = mpParent.mpChild ; pTask != null ; pTask = pTask.mpNext )
			{
				num++;
			}
		}
		return	num;
	}

	//子供の数を取得（孫もいれて）
	public int GetChildCount()
	{
		int num = 0;

		for( CTask pTask = mpChild ; pTask != null ; pTask = pTask.mpNext )
		{
			// Counts each child plus its subtree. E.g. two children, one with three children of
			// its own, gives (0+1) + (3+1) = 5.
			num += pTask.GetChildCount() + 1;
		}
		return	num;
	}

	//子供の数(孫は入れない版)
	public int GetChildCountIgnoreGrand()
	{
		CTask pChild = GetChild();
		if( pChild == null )	return	0;

		int num = 0;

		for( CTask pTask = pChild ; pTask != null ; pTask = pTask.mpNext )
		{
			num += 1;
		}
		return	num;

	}


	//親を返す
	public CTask	GetParent()
	{
		return	mpParent;
	}

	//子供を返す
	public CTask	GetChild()
	{
		return	mpChild;
	}

	//次の兄弟を返す
	public CTask	GetNext()
	{
		return	mpNext;
	}



	/// <summary>
	/// Lets a CTask be tested like a pointer, as in if( mpParent ).
	/// </summary>
	public static implicit operator bool ( CTask tp ) {                     // ブール型はTrue か false か
		return ( tp == null ) ? false : true;                                   // このクラスは nullだったらfalse 違ったらtrueって返えすよ
	}

}
