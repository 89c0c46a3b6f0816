/*
 * Holds one background model chosen by the stage's chapter and lets a shared static switch show or
 * drop it. SetDrawSwitch only records a request. The next Disp call applies it once: it builds the
 * model if none exists, or releases an existing one. Then it clears the request.
 */
using System;
using UnityEngine;

class CBgModel : CTask
{
	private CObjectModelEx mMdl;
	private int mStageID;
	private static bool gDrawFlag = true;
	private static bool gDrawSetting = false;

	public CBgModel(
		CTask pParent, 
		int stage_no) 
		: base(pParent)
	{
		mStageID = stage_no;

		// モデル生成.
		if (!CreateModel())
		{
			Kill();
		}
		
		// Both statics are shared by every instance, so a new background resets any pending
		// request and starts out visible.
		gDrawSetting = false;
		gDrawFlag = true;
	}

	public static void SetDrawSwitch(bool sw)
	{
		gDrawSetting = true;
		gDrawFlag = sw;
		return;
	}
	
	public static bool GetDrawSwitch()
	{
		return gDrawFlag;
	}
	
	~CBgModel()
	{
	}
	
	public override void Dispose()
	{
		// モデルの破棄.
		ReleaseModel();
		
		base.Dispose();
	}
	
	public override void Exec()
	{
	}
	
	public override void Disp()
	{		
		if (gDrawSetting)
		{
			gDrawSetting = false;
			if (gDrawFlag)
			{
				// モデル生成.
				if (mMdl == null)
				{
					CreateModel();
				}
			}
			else
			{
				// モデル破棄.
				if (mMdl != null)
				{
					ReleaseModel();
				}
			}
		}

		return;
	}
	
	public bool CreateModel()
	{
		mMdl = new CObjectModelEx();
		// The chapter index is the stage number folded into the normal-stage range, then divided
		// by the stages per chapter, so every stage of one chapter shares one background.
		int chap_no = mStageID % NORMAL_STAGE_MAX;
		chap_no /= CHAPTER_STAGE_MAX;
		mMdl.MakeModel(KiwiResourceMap.Get(chap_no));
		mMdl.SetMatrix(new Vector3(0, 0, 250f), new Vector3(0, 180f, 0), Vector3.one);
		return true;
	}

	public void ReleaseModel()
	{
		// モデル削除.
		PjGlobal.PSTM_SAFE_DELETE(mMdl);
		mMdl = null;
	}
	
	public void DisableDraw(String mdl_name, bool disable)
	{
	}
}
