/*
 * Implements a locked gate of fence pieces on the map chip grid. Init gets a cell range from the
 * hedge creator, builds one fence model for each cell in the range except the block's own cell,
 * and registers a fixed column collision at the block. Exec waits until a kiwi holding the key
 * touches that collision. On the next frame it releases every model, clears each map chip in the
 * range and kills the task. Dispose releases the models and the collision.
 */
using UnityEngine;

internal class CObjectKeyBlock : CObjectChipBase
{
	private const int STATE_WAIT = 0;

	private const int STATE_SETUP_BREAK = 1;

	private const int STATE_BREAK = 2;

	private CObjectModelEx[] mModelHedge;

	private CHARACOLLI_ID mCharaColliID;

	private int mMdlNum;

	private int mX;

	private int mY;

	private int mMinX;

	private int mMinY;

	private int mMaxX;

	private int mMaxY;

	private int mIdx;

	private int mBreakIdx;

	private int mBreakCount;

	private int mX1;

	private int mY1;

	private int mX2;

	private int mY2;

	private int mCount;

	private int mState;

	private enum eState
	{
		e_STATE_WAIT,
		e_STATE_SETUP_BREAK,
		e_STATE_BREAK
	}

	public CObjectKeyBlock(CTask pParent, SObjectParam obj_param)
		: base(pParent, obj_param)
	{
		mModelHedge = null;
		SetTaskID();
		mModel.MakeModel(KiwiResource.GetPref(KiwiResource.ePref_KeyBlock));
		// The grid cell is the world position divided by CHIP_SIZE and truncated. Init skips this
		// cell when it places fence pieces.
		mX = (int)(mPosition.x / CMap.CHIP_SIZE);
		mY = (int)(mPosition.y / CMap.CHIP_SIZE);
		CalcMatrix(false);
		mState = STATE_WAIT;
		mCount = 0;
	}

	~CObjectKeyBlock()
	{
	}

	public override void Dispose()
	{
		CKiwiGame.UnlockUnPause();
		mModel.ReleaseModel();
		NCharaColliSystem.ReleaseCharacterCollision(mCharaColliID);
		if (mModelHedge != null)
		{
			for (uint i = 0u; i < mMdlNum; i++)
			{
				mModelHedge[i].ReleaseModel();
			}
			mModelHedge = null;
		}
		base.Dispose();
	}

	public void Init(CCreateHedge pFunc)
	{
		pFunc.Create(out var minX, out var minY, out var maxX, out var maxY, this);
		if (minX > maxX)
		{
			int tmp = minX;
			minX = maxX;
			maxX = tmp;
		}
		if (minY > maxY)
		{
			int tmp = minY;
			minY = maxY;
			maxY = tmp;
		}
		// The sum of both spans counts the cells of a single row or column, minus the block's own
		// cell. For example, minX=3, maxX=6 and minY=maxY=2 give 3 pieces for cells 3 to 6.
		mMdlNum = maxX - minX + (maxY - minY);
		// A count of zero, or of 256 or more, kills the block before any model or collision
		// exists.
		if (0 >= mMdlNum || 256 <= mMdlNum)
		{
			mMdlNum = 0;
			Kill();
			return;
		}
		mModelHedge = new CObjectModelEx[mMdlNum];
		if (mModelHedge == null)
		{
			PjGlobal.PROJECT_ASSERT("can't create model.\n");
			return;
		}
		for (int i = 0; i < mMdlNum; i++)
		{
			mModelHedge[i] = new CObjectModelEx();
		}
		int piece = 0;
		for (int j = minY; j <= maxY; j++)
		{
			for (int k = minX; k <= maxX; k++)
			{
				if (j != mY || k != mX)
				{
					mModelHedge[piece].MakeModel(KiwiResource.GetPref(KiwiResource.ePref_Saku));
					PjGlobal.Vec3Set(out var vec, k * CMap.CHIP_SIZE, j * CMap.CHIP_SIZE, mPosition.z);
					float rotZ = 0f;
					// When the range runs horizontally, the fences are rotated 90 degrees about Z.
					if (minX != maxX)
					{
						rotZ = 90f;
					}
					mModelHedge[piece].SetMatrix(vec, new Vector3(mRotation.x, mRotation.y, mRotation.z + rotZ), mScale);
					piece++;
				}
			}
		}
		float header = 2f;
		float footer = 1f;
		PjGlobal.Vec3Set(out var vec2, (maxX - minX) * CMap.CHIP_SIZE * 0.5f + minX * CMap.CHIP_SIZE, (maxY - minY) * CMap.CHIP_SIZE * 0.5f + minY * CMap.CHIP_SIZE, 0f);
		SEntryColliInfo entryCollisionInfo = PjGlobal.CCM_SHAPE_COLUMN(mPosition.x, mPosition.y, mPosition.z, header, footer, 1f);
		mCharaColliID = NCharaColliSystem.EntryCharacterCollision(entryCollisionInfo, TASK_ID.TASK_ID_NONE, CHARACOLLI_CATEGORY.FIXED);
		NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, true);
		NCharaColliSystem.SetPushLevel(mCharaColliID, NCharaColliSystem_Define.EPushLevel.cv_CC_PUSHLEVEL_FIXED);
		mX1 = minX;
		mY1 = minY;
		mX2 = maxX;
		mY2 = maxY;
	}

	public override void Exec()
	{
		switch (mState)
		{
		case STATE_WAIT:
		{
			uint colTaskId = NCharaColliSystem.CheckHit(mCharaColliID, CHARACOLLI_CATEGORY.CHARACOLLI_CATEGORY_KIWI, NCharaColliUtil.GetSearchTreeType(mPlayerID));
			// A nonzero ID means a kiwi touched the block. Without the key status nothing changes,
			// and the check repeats on the next Exec.
			if (0 < colTaskId)
			{
				CObjectKiwi player = CKiwiGame.GetPlayer(mPlayerID);
				if (player != null && player.CheckStatus(eKiwiStat_GetKey))
				{
					CKiwiGame.UnlockPause(0.4f);
					CSoundManage.Play(SND_JNG_KEYOPEN);
					mState = STATE_SETUP_BREAK;
				}
			}
			break;
		}
		case STATE_SETUP_BREAK:
		{
			// This runs one Exec after the key hit. It removes the models and then clears every
			// chip in the stored rectangle.
			for (int i = 0; i < mMdlNum; i++)
			{
				mModelHedge[i].ReleaseModel();
			}
			mModel.ReleaseModel();
			for (int j = mY1; j <= mY2; j++)
			{
				for (int k = mX1; k <= mX2; k++)
				{
					CMap map = CKiwiGame.GetMap(mPlayerID);
					if (map != null)
					{
						map.SetMapChipNone(k, j);
					}
				}
			}
			CSoundManage.Play(E_SOUND_CATEGORY_PLAYER, SND_PC_BREAKROCK);
			Kill();
			mState = STATE_BREAK;
			break;
		}
		case STATE_BREAK:
			mCount--;
			break;
		}
	}

	public override void Disp()
	{
		ExecCull();
	}
}
