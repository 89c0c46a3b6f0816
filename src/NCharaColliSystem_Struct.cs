/*
 * Data structures behind the character collision system. Each collision object keeps a bounding
 * sphere, mCircumscribe, that covers its shape, and holds the shape itself as a boxed SShapeSphere
 * or SShapeCylinder behind SShapeBase. Every change to the shape is followed by refreshing that
 * sphere. An object takes a collision ID from NCharaColliSystem when constructed and gives it back
 * in Dispose, after unlinking itself from the doubly linked list kept for each tree type through
 * prev and next. Pushes from other objects collect in an SResponce and are averaged when read.
 */
using UnityEngine;

class NCharaColliSystem_Struct : NCharaColliSystem_Define
{
	public struct SShapeSphere : SShapeBase
	{
		public void SetCircumscribe(out CSphere sphere)
		{
			sphere = mSphere;
		}

		public void SetCenter(Vector3 center)
		{
			mSphere.C = center;
		}

		/// <summary>
		/// The sphere rests on the given point: a bottom at y 0 with radius 0.5 puts the center at
		/// y 0.5.
		/// </summary>
		public bool SetBottom(Vector3 bottom)
		{
			mSphere.C = bottom;
			mSphere.C.y += mSphere.r;
			return true;
		}

		public bool SetBottom(Vector3 bottom, out Vector3 center)
		{
			SetBottom(bottom);
			center = mSphere.C;
			return true;
		}

		public SShapeSphere(Vector3 center, float radius)
		{
			mSphere.C = center;
			mSphere.r = radius;
		}

		/// <summary>
		/// Only the radius changes, and it is written into both the shape and the caller's bounding
		/// sphere so the two stay equal.
		/// </summary>
		public void SetShape(ref CSphere sphere, float radius)
		{
			mSphere.r = radius;
			sphere.r = radius;
		}

		public CSphere mSphere;
	}

	public struct SShapeCylinder : SShapeBase
	{
		public void SetCircumscribe(out CSphere sphere)
		{
			// The bounding sphere sits at the segment midpoint with radius sqrt(half height² +
			// radius²). Height 2 and radius 1 give sqrt(2) ≈ 1.414, which reaches the rim of both
			// end caps.
			float lh = (mCylinder.S.P1.y - mCylinder.S.P0.y) * 0.5f;
			sphere.C = (mCylinder.S.P0 + mCylinder.S.P1) * 0.5f;
			sphere.r = PjGlobal.FltSqrt(lh * lh + (mCylinder.r * mCylinder.r));
		}

		public void SetCenter(Vector3 center)
		{
			// Height is read from the current segment before both ends are overwritten, so moving
			// the column keeps its height.
			float lh = (mCylinder.S.P1.y - mCylinder.S.P0.y) * 0.5f;
			mCylinder.S.P0 = mCylinder.S.P1 = center;
			mCylinder.S.P0.y -= lh;
			mCylinder.S.P1.y += lh;
		}

		public bool SetBottom(Vector3 bottom)
		{
			// The given point becomes the bottom end P0, and the top end is placed the full height
			// above it.
			float height = mCylinder.S.P1.y - mCylinder.S.P0.y;
			mCylinder.S.P0 = mCylinder.S.P1 = bottom;
			mCylinder.S.P1.y += height;
			return true;
		}

		public bool SetBottom(Vector3 bottom, out Vector3 center)
		{
			// Height has to be read before SetBottom rewrites the ends; the reported center is
			// half that height above the bottom.
			float height = mCylinder.S.P1.y - mCylinder.S.P0.y;
			SetBottom(bottom);

			center = bottom;
			center.y += height * 0.5f;
			return true;
		}

		public SShapeCylinder(Vector3 center, float radius, float height)
		{
			float half_h = height * 0.5f;
			mCylinder.S.P0 = mCylinder.S.P1 = center;
			mCylinder.S.P0.y -= half_h;
			mCylinder.S.P1.y += half_h;
			mCylinder.r = radius;
		}

		public void SetShape(ref CSphere sphere, float radius, float height)
		{
			// Rebuilds the segment around its current mid height, so x and z stay put while height
			// and radius change. Only the bounding radius is updated, not the bounding center.
			float half_h = height * 0.5f;
			float base_y = (mCylinder.S.P0.y + mCylinder.S.P1.y) * 0.5f;
			mCylinder.S.P0.y = base_y - half_h;
			mCylinder.S.P1.y = base_y + half_h;
			mCylinder.r = radius;

			float lh = (mCylinder.S.P1.y - mCylinder.S.P0.y) * 0.5f;
			sphere.r = PjGlobal.FltSqrt(lh * lh + (mCylinder.r * mCylinder.r));
		}

		public void GetCylinderInfo(out CCylinder info)
		{
			info.r = mCylinder.r;
			// The absolute value keeps the reported height non-negative even when P1 lies below
			// P0.
			info.h = PjGlobal.PSTM_ABS(mCylinder.S.P1.y - mCylinder.S.P0.y);
		}

		public SCylinder mCylinder;
	}

	/// <summary>
	/// The shape structs implement this interface; storing one in a field of the interface type
	/// boxes it.
	/// </summary>
	public interface SShapeBase
	{
		void SetCircumscribe(out CSphere sphere);
		void SetCenter(Vector3 center);
		bool SetBottom(Vector3 bottom);
		bool SetBottom(Vector3 bottom, out Vector3 center);
	}

	public class SCharaColliBase : PjGlobal, System.IDisposable
	{
		public SCharaColliBase()
		{
			mStatus = 0;
			mOldPos = Vector3.zero;
			mCircumscribe.C = Vector3.zero;
			mCircumscribe.r = 0.0f;
		}

		~SCharaColliBase()
		{
		}

		public virtual void Dispose()
		{
		}

		/// <summary>
		/// Records the bounding center; GetMoveVec reports how far that center has moved since this
		/// call.
		/// </summary>
		public void CalcOldPos()
		{
			mOldPos = mCircumscribe.C;
		}

		public void GetMoveVec(out Vector3 move_vec)
		{
			move_vec = mCircumscribe.C - mOldPos;
		}

		public virtual bool CalcCircumscribe() { return false; }

		/// <summary>
		/// Lets callers write if (!ptr) as a null test.
		/// </summary>
		public static implicit operator bool(SCharaColliBase ptr)
		{
			return ptr == null ? false : true;
		}

		public CSphere mCircumscribe;
		public Vector3 mOldPos;
		public uint mStatus;
	}

	public class SResponce
	{
		public SResponce()
		{
		}

		public static implicit operator bool(SResponce ptr)
		{
			return ptr == null ? false : true;
		}

		/// <summary>
		/// responce holds the sum of the pushes and res_num counts them; GetResponce divides the
		/// sum by the count.
		/// </summary>
		public Vector3 responce;
		public uint res_num;
		public float weight;
		public SCharaColliBase parent;
	}

	public class SCharaColliTreeBase : SCharaColliBase
	{
		public SCharaColliTreeBase()
		{
			// Building any tree-based object takes an ID from the ID manager at once, and Dispose
			// gives it back.
			mContact = 1;
			mCategory = CC_CATEGORY_NONE;
			mTaskId = TASK_ID.TASK_ID_NONE;
			mPushLevel = EPushLevel.cv_CC_PUSHLEVEL_MIDDLE;
			mColliId = NCharaColliSystem.EntryCharaColliID(this);

			for (uint ii = 0; ii < CC_TREETYPE_MAX; ii++)
			{
				prev[ii] = null;
				next[ii] = null;
			}
		}

		~SCharaColliTreeBase()
		{
		}

		public override void Dispose()
		{
			// Each tree type has its own list. The neighbours are joined around this node before
			// its own links are cleared, so every list stays connected.
			for (uint ii = 0; ii < CC_TREETYPE_MAX; ii++)
			{
				if (prev[ii] != null)
				{
					prev[ii].next[ii] = next[ii];
				}
				if (next[ii] != null)
				{
					next[ii].prev[ii] = prev[ii];
				}

				prev[ii] = null;
				next[ii] = null;
			}

			NCharaColliSystem.ReleaseCharaColliID(mColliId);
			mColliId = CHARACOLLI_ID.CHARACOLLI_ID_NULL;

			base.Dispose();
		}

		public CHARACOLLI_ID GetCharaColliID() { return mColliId; }

		public void SetTaskID(TASK_ID task_id) { mTaskId = task_id; }
		public TASK_ID GetTaskID() { return mTaskId; }

		public void SetCategory(CHARACOLLI_CATEGORY category)
		{
			mCategory = category;
		}

		public CHARACOLLI_CATEGORY GetCategory()
		{
			return mCategory;
		}

		public void AddCategory(CHARACOLLI_CATEGORY category)
		{
			// Copied through a uint local because the bit helpers take a ref uint.
			uint flg = mCategory;
			PjGlobal.PSTM_SET_BIT(ref flg, category);
			mCategory = flg;
		}

		public void SubCategory(CHARACOLLI_CATEGORY category)
		{
			uint flg = mCategory;
			PjGlobal.PSTM_CLEAR_BIT(ref flg, category);
			mCategory = flg;
		}

		public bool CheckCategory(CHARACOLLI_CATEGORY category)
		{
			return PjGlobal.PSTM_TEST_BIT(mCategory, category);
		}

		public CHARACOLLI_ID mColliId;
		public TASK_ID mTaskId;
		public CHARACOLLI_CATEGORY mCategory;
		public EPushLevel mPushLevel;
		public uint mContact;

		public SCharaColliTreeBase[] prev = new SCharaColliTreeBase[CC_TREETYPE_MAX];
		public SCharaColliTreeBase[] next = new SCharaColliTreeBase[CC_TREETYPE_MAX];
	}

	public class SCharaColliInfoBase : SCharaColliTreeBase {
		public SCharaColliInfoBase()
		{
			// e_CC_SHAPETYPE_MAX marks that no shape is set yet; the response starts at weight 1
			// with no pushes.
			mShapeType = EShapeType.e_CC_SHAPETYPE_MAX;
			mpShape = null;
			mResponce.responce = Vector3.zero;
			mResponce.res_num = 0;
			mResponce.weight = 1.0f;
			mResponce.parent = this;
		}

		~SCharaColliInfoBase()
		{
		}

		public override void Dispose()
		{
			mpShape = null;
			base.Dispose();
		}

		public bool SetSphere(float radius)
		{
			if (mpShape != null)
			{
				if (mShapeType == EShapeType.e_CC_SHAPETYPE_SPHERE)
				{
					// The shape is a boxed struct: it is resized as a copy and stored back.
					SShapeSphere sphere = (SShapeSphere)mpShape;
					sphere.SetShape(ref mCircumscribe, radius);
					mpShape = sphere;
					return true;
				}
				else
				{
					// A shape of another type is dropped, and a new sphere is built around the
					// current bounding center.
					mpShape = null;
				}
			}

			mpShape = new SShapeSphere(mCircumscribe.C, radius);
			if (mpShape == null)
			{
				return false;
			}

			mShapeType = EShapeType.e_CC_SHAPETYPE_SPHERE;
			// The bounding sphere is refreshed from the new shape; for a sphere it becomes the
			// shape's own sphere.
			mpShape.SetCircumscribe(out mCircumscribe);
			return true;
		}

		public bool SetCylinder(float radius, float height)
		{
			if (mpShape != null)
			{
				if (mShapeType == EShapeType.e_CC_SHAPETYPE_COLUMN)
				{
					// The same copy-and-store-back as in SetSphere.
					SShapeCylinder cylinder = (SShapeCylinder)mpShape;
					cylinder.SetShape(ref mCircumscribe, radius, height);
					mpShape = cylinder;
					return true;
				}
				else
				{
					mpShape = null;
				}
			}

			mpShape = new SShapeCylinder(mCircumscribe.C, radius, height);
			if (mpShape == null)
			{
				return false;
			}

			mShapeType = EShapeType.e_CC_SHAPETYPE_COLUMN;
			mpShape.SetCircumscribe(out mCircumscribe);
			return true;
		}

		public bool GetSphereInfo(ref CSphere info)
		{
			if (mpShape == null)
			{
				return false;
			}
			if (mShapeType != EShapeType.e_CC_SHAPETYPE_SPHERE)
			{
				return false;
			}

			info = ((SShapeSphere)mpShape).mSphere;
			return true;
		}

		public bool GetCylinderInfo(ref CCylinder info)
		{
			if (mpShape == null)
			{
				return false;
			}
			if (mShapeType != EShapeType.e_CC_SHAPETYPE_COLUMN)
			{
				return false;
			}

			((SShapeCylinder)mpShape).GetCylinderInfo(out info);
			return true;
		}

		public void GetCenter(out Vector3 center)
		{
			center = mCircumscribe.C;
		}

		public void SetCenter(Vector3 center)
		{
			// Moves both the bounding center and the shape so they stay in step.
			mCircumscribe.C = center;
			if (mpShape != null)
			{
				mpShape.SetCenter(center);
			}
		}

		public bool SetBottom(Vector3 bottom)
		{
			if (mpShape == null)
			{
				return false;
			}
			// The shape writes the new center straight into the bounding sphere; the bounding
			// radius is left unchanged.
			return mpShape.SetBottom(bottom, out mCircumscribe.C);
		}

		public EShapeType GetShapeType() {
			return mShapeType;
		}

		public bool GetResponce(ref Vector3 responce)
		{
			if (mResponce.res_num == 0)
			{
				return false;
			}

			if (mResponce.res_num > 1)
			{
				// Averages the pushes: a sum of (2,0,4) over 2 pushes gives (1,0,2). Returns false
				// when no push was added.
				responce = mResponce.responce / mResponce.res_num;
			}
			else
			{
				responce = mResponce.responce;
			}

			return true;
		}

		public override bool CalcCircumscribe()
		{
			if (mpShape != null)
			{
				mpShape.SetCircumscribe(out mCircumscribe);
				return true;
			}
			return false;
		}

		public EShapeType mShapeType;
		public SShapeBase mpShape;
		public SResponce mResponce = new SResponce();
	}

	public class SCharaColliSingle : SCharaColliInfoBase {
		public SCharaColliSingle()
		{
		}
	}

	public struct SAabbRot
	{
		CAabb aabb;
		Matrix4x4 Rotate;
		Matrix4x4 Invert;
	};

	public struct SCylinder
	{
		/// <summary>
		/// For a column, the segment runs from the bottom point P0 to the top point P1.
		/// </summary>
		public CSegment3 S;
		public float r;
	};
}
