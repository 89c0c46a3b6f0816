/*
 * Hands out numeric task IDs and maps them back to CTask objects through a singleton holding a
 * fixed-size array kept sorted by ID. Initialize creates the instance and its table once, and
 * FinalizeEx drops them. SetTaskID takes the next counter value, moving past values it finds in
 * use and wrapping to 0 before uint.MaxValue, then inserts the entry at its sorted place by
 * shifting later entries with memmove_a. ReleaseTaskID and GetTaskID locate entries by recursive
 * binary search over the filled part. uint.MaxValue marks empty slots and is returned when no ID
 * can be given.
 */
using UnityEngine;

class CTaskIDManager : PjGlobal
{
    struct STaskIDWork
    {
        public TASK_ID		ID;			// ユーザが設定したID
        public CTask		ptr;			// ターゲットのポインタ

        STaskIDWork(TASK_ID a_id, CTask a_ptr)
        {
            ID = a_id;
            ptr = a_ptr;
        }
    }
    /// <summary>
    /// GetInstance returns null before Initialize and after FinalizeEx; CTask checks for that.
    /// </summary>
    static CTaskIDManager sInstance = null;

    STaskIDWork[]	mpTaskIDWork;
	/// <summary>
	/// Entries 0 to mTaskManageNum-1 are filled in ascending ID order; the rest hold uint.MaxValue
	/// and null.
	/// </summary>
	uint			mTaskManageNum;
	uint			mTaskManageMax;
    /// <summary>
    /// Next ID to try; it advances after each grant, so IDs rise until they wrap to 0.
    /// </summary>
    TASK_ID mGenerateID;


	private CTaskIDManager()
	{
        mpTaskIDWork		= null;
		mTaskManageMax		= 0;
		mTaskManageNum		= 0;
        mGenerateID = 0;
	}

	/// <summary>
	/// Copies count entries from src_idx to dst_idx; moving toward higher indices it copies back to
	/// front so no entry is overwritten before it is read. E.g. dst 1, src 0, count 3 copies 2 to
	/// 3, 1 to 2, then 0 to 1.
	/// </summary>
	private void memmove_a( uint dst_idx, uint src_idx, uint count )
	{
		if( mpTaskIDWork != null )
		{
			if( dst_idx == src_idx )	return;
			if( src_idx < dst_idx )
			{
				dst_idx += count;
				src_idx += count;
				for( uint n = 0 ; n < count ; n++ )
				{
                    dst_idx--;
                    src_idx--;
                    mpTaskIDWork[dst_idx] = mpTaskIDWork[src_idx];
                }
			}else
			{
				for( uint n = 0 ; n < count ; n++ ){
					mpTaskIDWork[dst_idx] = mpTaskIDWork[src_idx];
					dst_idx++;
					src_idx++;
				}
			}
		}
	}

    /** 実態の生成
      */
    public static bool Initialize(uint taskWorkMax) {
        // A second Initialize returns false and keeps the existing table and size.
        if( sInstance == null ){
            sInstance = new CTaskIDManager();
            if( sInstance != null )
            {
                return sInstance.CreateTaskIDWork(taskWorkMax);
            }
        }
        return false;
    }

    /** 実態の削除は内部でやってくれる
      */
    public static void FinalizeEx()
    {
        if( sInstance != null ){
            sInstance.DeleteTaskIDWork();
        }
       	sInstance = null;
    }

    /** 唯一のインスタンスのポインタ
      * @return self*
      */
    public static CTaskIDManager	GetInstance()
    {
        return sInstance;
    }


	/**
	  * @param  taskWorkMax 同時に登録出来るTaskの数を決めると自動的に必要な分のワークを確保
	  * @retval
	  * 引数の数字のTaskIDが管理できるようにワークを確保する。
	  */
	public bool	CreateTaskIDWork( uint taskWorkMax )
	{
        mpTaskIDWork = new STaskIDWork[taskWorkMax];
        if( mpTaskIDWork == null ) {                              // アロ－ケーションしっぱ～い
			PSTM_ASSERT(false);
			return false;
		}

		// Every slot starts empty, matching the uint.MaxValue and null that released slots are
		// reset to.
		for( uint n = 0 ; n < taskWorkMax ; n++ ) {
			mpTaskIDWork[n].ID	= uint.MaxValue;
			mpTaskIDWork[n].ptr	= null;
		}
		mTaskManageMax = taskWorkMax;
		mTaskManageNum = 0;

		return true;
	}



	/**
	  * @param
	  * @retval
	  * テーブル削除
	  */
	public void	DeleteTaskIDWork()
	{
		mpTaskIDWork		= null;
	}


	/**
	  * @param	pTask	ユーザである CTask を入れて下さい
	  * @retval
	  * ユニークにＩＤを生み出し返します。
	  * 内部でもリンクを張って管理しています。
	  * 引っ付け直しも自動的に行ってくれます。
	  * TaskWorkMax-1  まで。
	  */
	public TASK_ID	SetTaskID( CTask pTask )
	{
		// A null task or a full table asserts and returns uint.MaxValue, the value CTask treats as
		// having no ID.
		if( !pTask )
		{
			PSTM_ASSERT( false );
			return	uint.MaxValue;
		}
		if( mTaskManageNum >= mTaskManageMax ){
			PSTM_ASSERT( false );
			return	uint.MaxValue;
		}

		if( mTaskManageNum == 0 )
		{
			mpTaskIDWork[ 0 ].ID	= mGenerateID;
			mpTaskIDWork[ 0 ].ptr	= pTask;
			mTaskManageNum ++;
		}else
		if( mTaskManageNum == 1 ){
			{
				// On a collision the counter moves past the single entry, then the new entry goes
				// before or after it. E.g. entry 5 and counter 5: the counter becomes 6 and ID 6
				// lands in slot 1.
				if( mpTaskIDWork[ 0 ].ID == mGenerateID )
				{
					mGenerateID++;
					if( mGenerateID >= uint.MaxValue )
					{
						mGenerateID = new TASK_ID( 0 );
					}
				}

				if( mpTaskIDWork[ 0 ].ID > mGenerateID )
				{
					mpTaskIDWork[ 1 ] = mpTaskIDWork[ 0 ];
					mpTaskIDWork[ 0 ].ID	= mGenerateID;
					mpTaskIDWork[ 0 ].ptr	= pTask;
				}else
				{
					mpTaskIDWork[ 1 ].ID	= mGenerateID;
					mpTaskIDWork[ 1 ].ptr	= pTask;
				}
				mTaskManageNum ++;
			}
		}else
		//ゴッドでないかぎり最後のより大きいのはないから次のやつ
		if( mpTaskIDWork[ mTaskManageNum-1 ].ID < mGenerateID ){
			mpTaskIDWork[ mTaskManageNum ].ID	= mGenerateID;
			mpTaskIDWork[ mTaskManageNum ].ptr	= pTask;
			mTaskManageNum ++;
		}else
		//ゴッドでないかぎり先頭のやつより小さいのはない
		if( mpTaskIDWork[ 0 ].ID > mGenerateID )
		{
			memmove_a( 1, 0, mTaskManageNum );
			mpTaskIDWork[ 0 ].ID	= mGenerateID;
			mpTaskIDWork[ 0 ].ptr	= pTask;
			mTaskManageNum ++;
		}else
		//先頭でなく、末尾でない場合はなかにあるので入れるほうを探す方へ処理を移行
		{
			// The counter lies within the stored range, so ReflexSetTaskID searches for its slot
			// and may advance mGenerateID past IDs in use.
			ReflexSetTaskID( pTask, 0, mTaskManageNum - 1 );
   		}

		// The value actually stored, since the search may have advanced mGenerateID.
		TASK_ID retID = mGenerateID;
        mGenerateID++;
		// Wraps to 0 so uint.MaxValue is never issued as an ID.
		if( mGenerateID >= uint.MaxValue )
		{
			mGenerateID = new TASK_ID( 0 );
		}

		return	retID;
	}

    /**
      * @param		TASK_ID		release_id	解放したいＩＤ
      * @retval
      */
    public bool	ReleaseTaskID( TASK_ID release_id )
	{
		// uint.MaxValue marks no ID, so it is never searched for.
		if( release_id >= uint.MaxValue )	return	false;

		if( mTaskManageNum > 1 ){
			return	ReflexReleaseTaskID( release_id, 0, mTaskManageNum - 1 );
		}else
		if( (mTaskManageNum == 1) && (mpTaskIDWork[ 0 ].ID == release_id) )
		{			//最後の1つだったら
			// With one entry, that entry is cleared when it holds the ID passed.
			mpTaskIDWork[ 0 ].ID	= uint.MaxValue;
			mpTaskIDWork[ 0 ].ptr	= null;
			mTaskManageNum --;
			return	true;
		}
		return	false;//ない
	}

	/**
	  * @param	TASK_ID	取得したいITターゲットのＩＤ
	  * @retval	取得したIDターゲットのポインタ	取得にしっぱーしたらnull
	  */
    public CTask	GetTaskID( TASK_ID task_id )
	{
		if( task_id >= uint.MaxValue )	return	null;

		if( mTaskManageNum > 1 ){
			return	ReflexGetTaskID( task_id, 0, mTaskManageNum - 1 );
		}else
		if( (mTaskManageNum == 1) && (mpTaskIDWork[ 0 ].ID == task_id) ){
			return	mpTaskIDWork[ 0 ].ptr;
		}
		
		return	null;
	}






    /**
    * @param    pTask   登録したいターゲット
    * @param    min     配列探索のための最小要素数
    * @param    max     配列探索のための最後の要素数
    * @retval   *
    * TaskIDの登録を行うためだけのもの
    */
    private bool	ReflexSetTaskID( CTask pTask, uint min, uint max )
	{
		// A hit on the ID at max, min or mid advances mGenerateID by one and searches again from
		// that index onward; a wrap to 0 searches the whole range.
		if( mpTaskIDWork[ max ].ID == mGenerateID )
		{
            //増えた時の処理は下で
            mGenerateID++;
			if( mGenerateID >= uint.MaxValue )
			{
				mGenerateID = new TASK_ID( 0 );
				return	ReflexSetTaskID( pTask, 0, mTaskManageNum - 1 );
			}else
			{
				return	ReflexSetTaskID( pTask, max, mTaskManageNum - 1 );
			}
		}else
		if( mpTaskIDWork[ min ].ID == mGenerateID )
		{
			mGenerateID++;
			if( mGenerateID >= uint.MaxValue )
			{
				mGenerateID = new TASK_ID( 0 );
				return	ReflexSetTaskID( pTask, 0, mTaskManageNum - 1 );
			}else
			{
				return	ReflexSetTaskID( pTask, min, mTaskManageNum - 1 );
			}
		}else
		{	//いきなり
			uint mid = ( max + min ) / 2;
            //増えたとき対応
			if( mpTaskIDWork[ mid ].ID == mGenerateID )
			{
				mGenerateID++;
				if( mGenerateID >= uint.MaxValue )
				{
					mGenerateID = new TASK_ID( 0 );
					return	ReflexSetTaskID( pTask, 0, mTaskManageNum - 1 );
				}else
				{
					return	ReflexSetTaskID( pTask, mid, mTaskManageNum - 1 );
				}
			}else
			if( mpTaskIDWork[ mid ].ID > mGenerateID )
			{	//いきなり中間だったらキープしながら入れるところを探す
				// If the entry below mid is smaller, the counter fits just before mid: shift mid
				// to the end up one slot and insert at mid.
				if( mpTaskIDWork[ mid-1 ].ID < mGenerateID )
				{
					memmove_a( mid+1, mid, mTaskManageNum-mid );
					mpTaskIDWork[ mid ].ID = mGenerateID;
					mpTaskIDWork[ mid ].ptr = pTask;
					mTaskManageNum ++;
					return	true;
				}else{
					return	ReflexSetTaskID( pTask, min, mid-1 );
				}
			}else
			{
				// E.g. IDs 2, 4, 9 with counter 7: mid is 1 (ID 4), the next ID 9 is larger, so 9
				// moves to slot 3 and 7 goes into slot 2.
				if( mpTaskIDWork[ mid+1 ].ID > mGenerateID )
				{
					memmove_a( mid+2, mid+1, mTaskManageNum-mid-1 );
					mpTaskIDWork[ mid+1 ].ID = mGenerateID;
					mpTaskIDWork[ mid+1 ].ptr = pTask;
					mTaskManageNum ++;
					return	true;
				}else{
					return	ReflexSetTaskID( pTask, mid+1, max );
				}
			}
		}
	}
	//Release
	~CTaskIDManager () {
		DeleteTaskIDWork( );
	}



	/**
	  * @param  release_id	登録削除のためのＩＤ
	  * @param  min			配列探索のための最小要素数
	  * @param  max			配列探索のための最大要素数
	  * @retval
	  */
	private bool	ReflexReleaseTaskID( TASK_ID release_id, uint min, uint max )
	{
		// A match at min or max closes the gap by shifting later entries down one, then clears the
		// old last slot.
		if( mpTaskIDWork[ min ].ID == release_id )
		{
			memmove_a( min, min+1, mTaskManageNum - min - 1 );
			mpTaskIDWork[ mTaskManageNum - 1 ].ID	= uint.MaxValue;
			mpTaskIDWork[ mTaskManageNum - 1 ].ptr	= null;
			mTaskManageNum --;

			return	true;
		}else
		if( mpTaskIDWork[ max ].ID == release_id )
		{
			memmove_a( max, max+1, mTaskManageNum - max - 1 );
			mpTaskIDWork[ mTaskManageNum - 1 ].ID	= uint.MaxValue;
			mpTaskIDWork[ mTaskManageNum - 1 ].ptr	= null;
			mTaskManageNum --;

			return	true;
		}

		// One entry, or two adjacent ones, both checked without a match: the ID is not registered.
		if( min >= max )	return	false;	//もう無い

		uint mid = ( min + max ) / 2;

		if( min == mid )	return	false;

		// mid stays in both halves because it is not compared for equality here; the next call
		// checks it as its min or max.
		if( mpTaskIDWork[ mid ].ID > release_id ){
			return	ReflexReleaseTaskID( release_id, min, mid );
		}

		return	ReflexReleaseTaskID( release_id, mid, max );
	}


	/**
	  * @param  task_id
	  * @param  min
	  * @param  max
	  * @retval
	  */
    private CTask	ReflexGetTaskID( TASK_ID task_id, uint min, uint max )
	{
		// Same search as ReflexReleaseTaskID, returning the stored task instead of removing the
		// entry.
		if( mpTaskIDWork[ min ].ID == task_id )
		{
			return	mpTaskIDWork[ min ].ptr;
		}else
		if( mpTaskIDWork[ max ].ID == task_id )
		{
			return	mpTaskIDWork[ max ].ptr;
		}

		if( min >= max )	return	null;

		uint mid = ( min + max ) / 2;

		if( min == mid )	return	null;

		if( mpTaskIDWork[ mid ].ID > task_id ){
			return	ReflexGetTaskID( task_id, min, mid );
		}

		return	ReflexGetTaskID( task_id, mid, max );
	}


}
