/*
 * Keeps a stack of camera algorithms that all write one shared SCameraInfo: EntryTop pushes an
 * algorithm, runs its Init and hands back a fresh id; Disp updates only the top entry; Release
 * removes by id wherever the entry sits, so the one below becomes top again.
 */
using System.Collections.Generic;

//----------------------------------------------------------------------------
//  CCameraGoblin.
//	カメラアルゴリズムのスタック(一番上のものが動く).
//----------------------------------------------------------------------------
class CCameraGoblin : System.IDisposable
{
	class SEntry
	{
		public CAM_ENTRY_ID			mID;
		public ICameraAlgorithm		mAlg;
	}

	List<SEntry>	mStack		= new List<SEntry>();
	SCameraInfo		mCameraInfo	= new SCameraInfo();
	/// <summary>
	/// Ids count up from 1 and are never handed out twice by one instance.
	/// </summary>
	int				mNextID		= 1;

	// 一番上に積んで初期化する.
	public CAM_ENTRY_ID EntryTop( ICameraAlgorithm alg )
	{
		SEntry entry = new SEntry();
		entry.mID	= (CAM_ENTRY_ID)mNextID++;
		entry.mAlg	= alg;
		mStack.Add( entry );
		alg.Init( mCameraInfo );
		return entry.mID;
	}

	// 指定のエントリーを外す.
	public void Release( CAM_ENTRY_ID id )
	{
		mStack.RemoveAll( e => e.mID == id );
	}

	// 一番上のアルゴリズムを更新.
	public void Disp()
	{
		if( mStack.Count > 0 )
		{
			mStack[ mStack.Count - 1 ].mAlg.Update( mCameraInfo );
		}
	}

	public SCameraInfo GetCameraInfo()
	{
		return mCameraInfo;
	}

	public void Dispose()
	{
		mStack.Clear();
	}
}
