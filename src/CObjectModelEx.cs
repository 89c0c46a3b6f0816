/*
 * Owns one instantiated copy of a source Transform and drives it. MakeModel clones the source and
 * caches the first Animation and Renderer found in its children, and ReleaseModel destroys the
 * clone. The remaining methods play clips by name, switch drawing and set local position, rotation
 * and scale. mEnableFlag marks that a clone is owned, so ReleaseModel, which both MakeModel and
 * Dispose call, destroys it only once.
 */
using UnityEngine;

class CObjectModelEx : PjGlobal, System.IDisposable
{
	public CObjectModelEx()
	{
		mEnableFlag = false;

		mpMdl = null;
		mpAnm = null;
     mpRender = null;
        
		mCurrentMtnName = string.Empty;
	}

	~CObjectModelEx()
	{
	}

	public virtual void Dispose()
	{
		ReleaseModel();
	}

	public void MakeModel(Transform p_src_trans)
	{
		// Any clone already held is destroyed first, so repeated calls leave no orphaned copy; a
		// null source leaves the object empty.
		ReleaseModel();
      
      if (p_src_trans != null)
      {
			Transform p_new_trans = (Transform)Object.Instantiate(p_src_trans);
			mpMdl = p_new_trans.gameObject;
			mpAnm = mpMdl.GetComponentInChildren<Animation>();
			mpRender = mpMdl.GetComponentInChildren<Renderer>();
			mCurrentMtnName = string.Empty;

			mEnableFlag = true;
		}
	}

	public void ReleaseModel()
	{
      if (mEnableFlag)
      {
			mEnableFlag = false;
			Object.Destroy(mpMdl);

			mpMdl = null;
			mpAnm = null;
			mpRender = null;
			mCurrentMtnName = null;
        }
    }

	public bool IsValid()
	{
      // Unity's null test also treats a destroyed GameObject as null.
      return (mpMdl != null);
    }

	public void SetDrawSwitch(bool flg)
	{
		if(mpRender!=null)
			mpRender.enabled = flg;

		if(mpAnm!=null)
			mpAnm.enabled = flg;
	}

	public void SetMotionFrame(float frm)
	{
    }

	public float GetMotionFrame()
	{
		if(mpAnm)
		{
			AnimationState AS_cur = mpAnm[mCurrentMtnName];
			if (AS_cur == null) return 0;
			float curFrm = AS_cur.normalizedTime;
			// Wraps looping time back into one cycle, then converts it to frames: normalizedTime
			// 2.25 on a 2 s clip at 30 fps gives 0.25 × 2 × 30 = 15. A value of exactly 1 becomes
			// 0.
			if (curFrm >= 1f) curFrm -= Mathf.Floor(curFrm);
        	curFrm *= AS_cur.length * AS_cur.clip.frameRate;

			return curFrm;

		}
      
      return 0;
	}

	public void ChangeMotion(int mtn_id)
	{
	}

	public void ChangeMotion(string mtn_name)
	{
		ChangeMotion(mtn_name, 0.0f, false);
	}

	public void ChangeMotion(string mtn_name, float link_sec, bool sync)
	{
		if (mpAnm != null)
		{
			// A zero or negative blend time switches clips at once, while a positive one
			// cross-fades over that many seconds. The name is recorded only when an Animation
			// exists, and GetMotionFrame looks the clip up by it.
			if (link_sec <= 0f)
			{
				mpAnm.Play(mtn_name);
			}
			else
			{
				mpAnm.CrossFade(mtn_name, link_sec);
			}

			mCurrentMtnName = mtn_name;
		}
	}

	public void ChangeMotionUpdateRate(float spd)
	{
	}

	public void SetMotionUpdateRate(float rate)
	{
	}

	public bool CheckMotionEnd()
	{
		if (mpAnm != null)
		{
			return !mpAnm.isPlaying;
		}

		return false;
	}

	public void CalcMotion()
	{
	}

	public void SetMatrix(Matrix4x4 mtx)
	{
	}

	public void SetMatrix(Vector3 pos, Vector3 rot, Vector3 scl)
	{
		if(mpMdl)
		{
			Transform trans = mpMdl.transform;

			trans.localPosition = pos;
			// Euler angles are assigned directly only when z is zero or x and y are both zero;
			// every other rotation is built through PjGlobal.QuatMakeRotXYZDeg.
			if (rot.z == 0.0f || (rot.y == 0.0f && rot.x == 0.0f))
			{
				trans.localEulerAngles = rot;
			}
			else
			{
				Quaternion q;
				PjGlobal.QuatMakeRotXYZDeg(out q, rot);
				trans.localRotation = q;
			}

			trans.localScale = scl;
		}
	}

	public void SetMatrix(Vector3 pos, Vector3 rot)
	{
		if (mpMdl)
		{
			Transform trans = mpMdl.transform;
			Quaternion q;
			PjGlobal.QuatMakeRotXYZDeg(out q, rot);

			trans.localPosition = pos;
			trans.localRotation = q;
		}
	}

	public void SetMatrix(Vector3 pos)
	{
		if (mpMdl)
		{
			mpMdl.transform.localPosition = pos;
		}
	}

	public bool mEnableFlag;
	public GameObject mpMdl;
	public Animation mpAnm;
	public Renderer mpRender;

	public string mCurrentMtnName = string.Empty;
}
