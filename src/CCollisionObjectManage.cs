/*
 * Singleton registry of collision objects, held in a fixed array of 256 slots. Objects register
 * and unregister through the static Ex methods. Server, when not paused, runs string collision for
 * every registered object and then map collision for each. ReleaseObject shifts later slots down
 * so live entries stay packed at the front, which lets both loops stop at mObjectNum. Initialize
 * must run first, or the Ex methods return false.
 */
using System;
using UnityEngine;

class CCollisionObjectManage : PjGlobal, IDisposable
{
	private const int OBJECT_WORK_SIZE = 256;
	
	private struct SObjWork
	{
		public ICollisionObject mpItem;
		private SObjWork(ICollisionObject p_item)
		{
			mpItem = null;
		}
	};
	
	/// <summary>
	/// Created by Initialize and dropped by FinalizeEx; null before and between.
	/// </summary>
	protected static CCollisionObjectManage sInstance;

	private SObjWork[] mpObjectWork;
	private uint mObjectMax;
	private uint mObjectNum;
	private bool mPause;

	private CCollisionObjectManage()
	{
		//--- ワーク領域参照.
		mpObjectWork = null;
		// オブジェクト管理ワーク
		if(!CreateWork(OBJECT_WORK_SIZE))
		{
			PjGlobal.PROJECT_ASSERT("CCollisionObjectManage : Can't Create ObjectWork...");
			return;
		}

	}
	
	//---------------------------------------------------
	// コリジョンシステム：初期化
	public static void Initialize()
	{
		if (sInstance != null)
		{
			return;
		}
		
		sInstance = new CCollisionObjectManage();
		if (sInstance == null)
		{
			PjGlobal.PROJECT_ASSERT("CCollisionObjectManage : Can't Create Instance...");
			return;
		}
		
		return;
	}
	
	//---------------------------------------------------
	// コリジョンシステム：破棄
	public static void FinalizeEx()
	{
		// Clearing the reference lets a later Initialize build a fresh instance, since Initialize
		// returns early while one exists.
		PjGlobal.PSTM_SAFE_DELETE(sInstance);
		sInstance = null;
		
		return;
	}

	~CCollisionObjectManage()
	{
	}
	
	public void Dispose()
	{
		//--- ワーク領域を解放.
		ReleaseWork();
	}

	//---------------------------------------------------
	// コリジョンシステムのメイン実行関数
	public static void Server()
	{
		CCollisionObjectManage ins = GetInstance();
		if (ins == null)
		{
			return;
		}

		if (ins.mPause)
		{
			return;
		}

		// String collision runs for all objects before any map collision.
		ins.ExecCollisionString();
		ins.ExecCollisionMap();
	}
	
	//---------------------------------------------------
	// コリジョンシステムのインスタンス参照
	public static CCollisionObjectManage GetInstance()
	{
		return CCollisionObjectManage.sInstance;
	}
	
	public static void SetPause(bool sw)
	{
		CCollisionObjectManage ins = GetInstance();
		if (ins == null)
		{
			return;
		}
		
		ins.mPause = sw;
	}

	// コリジョンオブジェクトの登録エリア参照(もろもろ).
	public static bool EntryObjectEx(ICollisionObject pObj)
	{
		if (sInstance != null)
			return sInstance.EntryObject(pObj);
		return false;
	}
	
	// コリジョンオブジェクトの登録解除(もろもろ).
	public static bool ReleaseObjectEx(ICollisionObject pObj)
	{
		if (sInstance != null)
			return sInstance.ReleaseObject(pObj);
		return false;
	}
	
	// オブジェクト管理配列へのセット.
	public bool EntryObject(ICollisionObject pObj)
	{
		if (pObj == null)
		{
			return false;
		}
		
		// 最大数チェック.
		if (mObjectNum >= mObjectMax)	
		{
			PjGlobal.PROJECT_ASSERT("CCollisionObjectManage : mpObjectWork is Overflow...");
			return false;
		}
		// Because slots stay packed, the first null slot found is at index mObjectNum. Adding the
		// same object twice fills two slots, and ReleaseObject removes only the first.
		for (uint i = 0; i < mObjectMax; i++)
		{
			if (mpObjectWork[i].mpItem == null)
			{
				mpObjectWork[i].mpItem = pObj;
				mObjectNum++;
				return true;
			}
		}
		return false;
	}
	
	// オブジェクトの削除(ReleaseObject).
	public bool ReleaseObject(ICollisionObject pObj)
	{
		if (pObj == null)
		{
			return false;
		}

		// Once the match is cleared, every later slot is copied one place down, closing the gap.
		// Releasing B from A, B, C leaves A, C followed by empty slots.
		bool moveFlag = false;
		for (uint i = 0; i < mObjectMax; i++)
		{
			if (moveFlag)
			{
				// The last slot is cleared after the loop, so a full array keeps no second copy of its
				// last entry.
				mpObjectWork[i - 1] = mpObjectWork[i];
			}
			else if (pObj == mpObjectWork[i].mpItem)
			{
				mpObjectWork[i].mpItem = null;
				mObjectNum--;
				moveFlag = true;
			}
		}
		
		if (moveFlag)
		{
			mpObjectWork[mObjectMax - 1].mpItem = null;
			return true;
		}
		
		return false;
	}

	// 文字とのコリジョン判定.
	public void ExecCollisionString()
	{
		// Stops at mObjectNum, which relies on entries being packed from index 0.
		for (uint i = 0; i < mObjectNum; i++)
		{
			ICollisionObject item = mpObjectWork[i].mpItem;
			if (item != null)
			{
				item.CollisionString();
			}
		}
	}
	
	// マップとのコリジョン判定.
	public void ExecCollisionMap()
	{
		for (uint i = 0; i < mObjectNum; i++)
		{
			ICollisionObject item = mpObjectWork[i].mpItem;
			if (item != null)
			{
				item.CollisionMap();
			}
		}
	}
	
	//=============================================================
	//  ワーク領域の作成.
	//=============================================================
	private bool CreateWork(uint work_size)
	{
		if (mpObjectWork != null)
		{
			return false;
		}
		
		//=================================
		// ワーク領域の確保
		mpObjectWork = new SObjWork[work_size];
		if (mpObjectWork == null)
		{
			PjGlobal.PROJECT_ASSERT("Memory Dryness to Work of CCollisionObjectManage...");
			return false;
		}
		
		// SObjWork is a struct, so each slot starts with a null item.
		for (int i = 0; i < mpObjectWork.Length; i++)
		{
			mpObjectWork[i] = new SObjWork();
		}
		//=================================
		// 初期化
		
		mObjectMax = work_size;		//作成オブジェクト数
		mObjectNum = 0;				//オブジェクト管理数
		
		return true;
	}
	
	//=============================================================
	//  ワーク領域の解放.
	//=============================================================
	private void ReleaseWork()
	{
		if (mpObjectWork == null)
		{
			return;
		}
		
		// Drops every item reference before the array itself; mObjectMax and mObjectNum are left
		// unchanged.
		for (uint i = 0; i < mObjectMax; i++)
		{
			mpObjectWork[i].mpItem = null;
		}
		
		mpObjectWork = null;
	}
};
