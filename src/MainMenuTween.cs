using UnityEngine;

/*!
 * @brief シンプルなツイーンクラス
 */
public	class MainMenuTween
{
	private enum eMode
	{
		Stop = 0,	//!< 停止中
		Wait,		//!< 待ち時間
		Move,		//!< ツイーン中
	}

	/// スタートからゴールに移動するときの時間のデフォルト
	public const float DEFAULT_MOVE_SEC = 0.5f;

	public	Vector3 mPosition;	//!< その時点の座標
	public	Vector3 mStartPos;	//!< 始点座標
	public	Vector3 mEndPos;	//!< 終点座標

	public	float mWaitSec;		//!< 待ち時間

	private	float mMoveSpd;			//!< 移動速度
	private	float mMoveRate;		//!< 移動率
	/// <summary>
	/// mMoveRate goes from 0 at the start to 1 at the end; direction is the sign of each step.
	/// </summary>
	private	float mMoveDirection;	//!< 移動する方向 始点からゴールなら１、ゴールから始点なら−１
	private	eMode mMode;			//!< 状態
	private	float mCnt;				//!< 汎用カウンタ
	private Transform mpTrans = null;	//!< トランスポーネント

	/*!
	 * @brief コンストラクタ
	 * @param[in] start_pos	始点座標
	 * @param[in] end_pos ゴール座標
	 * @param[in] p_tra アタッチするトランスフォーム
	 */
	public	MainMenuTween( Vector3 start_pos, Vector3 end_pos, Transform p_tra )
	{
		Init( start_pos, end_pos, p_tra );
	}

	/*!
	 * @brief コンストラクタ
	 * @param[in] start_pos	始点座標
	 * @param[in] end_pos ゴール座標
	 */
	public	MainMenuTween( Vector3 start_pos, Vector3 end_pos )
	{
		Init( start_pos, end_pos, null );
	}
	
	private	void Init( Vector3 start_pos, Vector3 end_pos, Transform p_tra )
	{
		mPosition = start_pos;
		mStartPos = start_pos;
		mEndPos = end_pos;

		mMoveSpd = (1.0f / DEFAULT_MOVE_SEC);
		mMoveRate = 0.0f;
		mMoveDirection = 1.0f;
		mWaitSec = 0.0f;

		mMode = eMode.Stop;
		mCnt = 0.0f;
		mpTrans = p_tra;
		if( mpTrans != null )
		{
			mpTrans.localPosition = mPosition;
		}
	}

	/*!
	 * @brief 移動時間設定関数。
	 * @details デフォルトでは 0.5f 秒で設定されている
	 * @param[in] sec 秒数
	 */
	public	void SetMoveSpeedSec( float sec )
	{
		// A non-positive duration falls back to 1 second.
		if( sec > 0f )
		{
			mMoveSpd = 1.0f / sec;
		}
		else
		{
			mMoveSpd = 1.0f;
		}
	}

	/*!
	 * @brief 停止しているか
	 * @return 停止中なら true
	 */
	public	bool IsStop()
	{
		return ( mMode == eMode.Stop );
	}
	
	/*!
	 * @brief スタートか
	 * @return スタート地点なら true
	 */
	public	bool IsStart()
	{
		return ( mMode == eMode.Stop && mMoveRate <= 0.0f );
	}
	
	/*!
	 * @brief ゴールか
	 * @return ゴールなら true
	 */
	public	bool IsEnd()
	{
		return ( mMode == eMode.Stop && mMoveRate >= 1.0f );
	}
	
	/*!
	 * @brief 前進
	 */
	public	void MoveFwd()
	{
		MoveFwd( 0.0f );
	}
	
	/*!
	 * @brief 前進
	 * @param[in] wait_sec	移動開始までの時間
	 */
	public	void MoveFwd( float wait_sec )
	{
		mWaitSec = wait_sec;
		ChangeMove( 1.0f );
	}
	
	/*!
	 * @brief 後進
	 */
	public	void MoveBack()
	{
		MoveBack( 0.0f );
	}
	
	/*!
	 * @brief 後進
	 * @param[in] wait_sec	移動開始までの時間
	 */
	public	void MoveBack( float wait_sec )
	{
		mWaitSec = wait_sec;
		ChangeMove( -1.0f );
	}

	private void ChangeMove( float move_dir )
	{
		// 止まっている時だけにして
		if( mMode == eMode.Stop )
		{
			// 始点中とか終点にいるとき以外は和制しない
			if( (move_dir<0.0f&&mMoveRate>=1.0f) || (move_dir>=0.0f&&mMoveRate<1.0f) )
			{
				mMoveDirection = move_dir;
				if( mWaitSec > 0.0f )
				{
					mCnt = mWaitSec;
					mMode = eMode.Wait;
				}
				else
				{
					mMode = eMode.Move;
				}
			}
		}
		else
		{
			mMoveDirection = move_dir;
		}
	}

	/*!
	 * @brief 二次曲線
	 * @param[in] tt	秒
	 * @return
	 */
	public	static	float InterpQuadSmooth( float tt )
	{
		float x = 0.0f;
		if( tt < 0.5f )
		{
			x = tt*tt*2.0f;
		}
		else
		{
			tt = 1.0f - tt;
			x = 1.0f - tt*tt*2.0f;
		}
		return x;
	}

	/*!
	 * @brief 毎フレーム処理
	 * @return ストップしていたら true
	 */
	public	bool Exec()
	{
		bool stop_flag = true;

		float delta = Time.smoothDeltaTime;

		switch( mMode )
		{
		case eMode.Stop:
			break;

		case eMode.Wait:
			mCnt -= delta;
			if( mCnt <= 0.0f )
			{
				mMode = eMode.Move;
			}
			break;

		case eMode.Move:
			// Returns false only while moving; Wait counts as stopped.
			stop_flag = false;
			mMoveRate += mMoveSpd * delta * mMoveDirection;
			if( mMoveRate <= 0.0f )
			{
				mMoveRate = 0.0f;
				mMode = eMode.Stop;
				mPosition = mStartPos;
			}
			else if( mMoveRate >= 1.0f )
			{
				mMoveRate = 1.0f;
				mMode = eMode.Stop;
				mPosition = mEndPos;
			}
			else
			{
				float move = InterpQuadSmooth( mMoveRate );
				mPosition = mEndPos * move + mStartPos * (1.0f-move);
			}
			if( mpTrans != null )
			{
				mpTrans.localPosition = mPosition;
			}
			break;
		}

		return stop_flag;
	}
}
