/*
 * Keeps character collision objects in doubly linked lists, one per tree type, all hanging off one
 * sentinel node, and resolves overlaps between them. EntryColliTree and ReleaseColliTree link and
 * unlink nodes. CalcJostle pairs the nodes of the pushed list and dispatches on the two shapes to
 * sphere and cylinder intersection routines, which feed push vectors through CalcResponce into
 * each object's response, split by weight. ClearResponce zeroes the response counts so the next
 * CalcJostle pass starts each response over instead of merging with the last one. CheckHit scans
 * one list against a single object without pushing and fills a fixed-size hit store that GetHitNum
 * and GetHitInfo read until the next CheckHit.
 */
using UnityEngine;

/// <summary>
/// キャリコリの一括管理クラス.
/// </summary>
class CCharaColliManager : NCharaColliSystem_Struct, System.IDisposable
{
//------------------------------------------------------
//! @name CharaColliManager用定義
//! @{
//====================================
/// キャラコリエラー定義
	private const int CC_GROUPCOLLI_NO_ONE = -1;
//////////////////////////////////////////////////////
//m
///	キャラコリッショングループベースクラス
	private NCharaColliSystem_Struct.SCharaColliTreeBase mCollisionTree;

///	接触判定配列
	private NCharaColliSystem_Define.SCheckHitWork[] mpCheckHitWork;

///	接触判定総数
	private uint mCheckHitNum;
///	接触判定最大数
	private uint mCheckHitMax;
//! @}


//------------------------------------------------------
//! @name メンバー関数群
//! @{
//====================================
/// コンストラクタ
	public CCharaColliManager()
	{
		mpCheckHitWork = null;
		mCheckHitNum = 0;
		mCheckHitMax = 0;

		// The sentinel never carries a shape; Dispose releases it.
		mCollisionTree = new NCharaColliSystem_Struct.SCharaColliTreeBase();
	}


//====================================
/// インスタンス生成
	public static CCharaColliManager Create( uint check_max )
	{	
		// Returns null when check_max is 0, because CreateCheckHitWork refuses a zero-length store
		// and the half-built object is deleted.
		CCharaColliManager obj = new CCharaColliManager();
		if( obj == null )
		{
			PjGlobal.NW4R_NULL_ASSERT(obj);
			
			return null;
		}
		
		if( !obj.CreateCheckHitWork( check_max ) )
		{
			PjGlobal.PSTM_SAFE_DELETE( obj );
			
			return null;
		}
		
		return obj;
	}
	
	
/// インスタンス破棄
	public static void Delete( CCharaColliManager pManager )
	{
		PjGlobal.PSTM_SAFE_DELETE( pManager );
	}
	
	
/// デストラクタ
	~CCharaColliManager()
	{
	}
	
	
/// 解放
	public void Dispose()
	{
		// After this the sentinel is null, so any later list call such as EntryColliTree or
		// CalcJostle throws NullReferenceException on mCollisionTree.
		mpCheckHitWork = null;
		
		PjGlobal.PSTM_SAFE_DELETE( mCollisionTree );
		mCollisionTree = null;
	}
	
	
/// 接触判定配列作成
	public bool CreateCheckHitWork( uint check_max )
	{
		// Zero is refused; Create relies on this false result to discard the object.
		if( check_max == 0 )
		{
			return false;
		}
		
		mpCheckHitWork = new NCharaColliSystem_Define.SCheckHitWork[check_max];
		
		if( mpCheckHitWork == null )
		{
			PjGlobal.NW4R_NULL_ASSERT( mpCheckHitWork );
			return false;
		}
		
		// Capacity equals the array length; SetHitInfo drops any hit beyond it.
		mCheckHitMax = check_max;
		
		return true;
	}
//////////////////////////////////////////////////////
//mCollisionTree
///	ツリー生成リスト追加
	public bool EntryColliTree( NCharaColliSystem_Struct.SCharaColliTreeBase pColli, NCharaColliSystem_Define.ETreeType entry_type )
	{
		// Returns false for a null node or an out-of-range type, and true both when newly linked
		// and when already linked.
		if( pColli == null )
		{
			return false;
		}
		
		if( entry_type >= CC_TREETYPE_MAX )
		{
			return false;
		}
		
		// Linking always sets prev, at least to the sentinel, so a non-null prev means the node is
		// already in this list; linking it again would break the chain.
		if( pColli.prev[entry_type] != null )
		{
			/* リストに繋がっているので */
			return true;
		}

		// Inserts at the front, just after the sentinel: with sentinel→A, entering B yields
		// sentinel→B→A, and A.prev becomes B.
		if( mCollisionTree.next[entry_type] != null )
		{
			pColli.next[entry_type] = mCollisionTree.next[entry_type];
			pColli.prev[entry_type] = mCollisionTree;
			mCollisionTree.next[entry_type].prev[entry_type] = pColli;
			mCollisionTree.next[entry_type] = pColli;
		}
		else
		{
			// Empty list: the node becomes the only element and its next is left as it is, so it
			// must already be null, as ReleaseColliTree leaves it, for the list to end here.
			mCollisionTree.next[entry_type] = pColli;
			pColli.prev[entry_type] = mCollisionTree;
		}
		
		return true;
	}
//////////////////////////////////////////////////////
///	ツリー生成リストから削除
	public void ReleaseColliTree( NCharaColliSystem_Struct.SCharaColliTreeBase pColli, NCharaColliSystem_Define.ETreeType release_type )
	{
		// Splices prev to next, then clears the node's links so EntryColliTree sees it as
		// unlinked; a node whose prev is null is left untouched.
		if( pColli && release_type < CC_TREETYPE_MAX && pColli.prev[release_type] )
		{
			pColli.prev[release_type].next[release_type] = pColli.next[release_type];
			
			if( pColli.next[release_type] )
			{
				pColli.next[release_type].prev[release_type] = pColli.prev[release_type];
				pColli.next[release_type] = null;
			}
			
			pColli.prev[release_type] = null;
		}
	}
//////////////////////////////////////////////////////
///	全衝突判定作成＆生成ツリーのリセット
	public void ClearResponce()
	{	
		// Walks only the pushed list. Every node there must be an SCharaColliSingle, or the cast
		// throws InvalidCastException.
		NCharaColliSystem_Struct.SCharaColliTreeBase pColli = mCollisionTree.next[CC_TREETYPE_PUSHED];
		while( pColli )
		{
			((NCharaColliSystem_Struct.SCharaColliSingle)pColli).mResponce.res_num = 0;
			pColli = pColli.next[CC_TREETYPE_PUSHED];
		}
	}


//////////////////////////////////////////////////////
///	衝突判定	押し合いの判定
	public void CalcJostle()
	{
		// Visits each unordered pair of the pushed list once, because the inner walk starts after
		// the outer node: with A→B→C the pairs are AB, AC and BC.
		NCharaColliSystem_Struct.SCharaColliTreeBase pColli = mCollisionTree.next[CC_TREETYPE_PUSHED];
		NCharaColliSystem_Struct.SCharaColliTreeBase pColliNext = null;
		while( pColli )
		{
			// Nodes at CC_PUSHLEVEL_LOWEST or above are never the outer node, and nodes at
			// CC_PUSHLEVEL_FIXED or below are never the inner node; each can still meet others in
			// the other role.
			if( pColli.mPushLevel < CC_PUSHLEVEL_LOWEST )
			{
				pColliNext = pColli.next[CC_TREETYPE_PUSHED];
				while( pColliNext )
				{
					// The cheap filters run first: the contact masks must share a bit and the
					// circumscribing spheres must meet before the exact shape test runs.
					if( (pColliNext.mPushLevel > CC_PUSHLEVEL_FIXED) &&
							PjGlobal.PSTM_TEST_BIT(pColli.mContact,pColliNext.mContact) &&
							PjGlobal.IntersectionCSphere(pColli.mCircumscribe,pColliNext.mCircumscribe) )
					{
						// Equal levels push both sides. Otherwise only the one with the higher
						// (lighter) level, the src of SinglePushSingle, receives the push.
						if( pColli.mPushLevel == pColliNext.mPushLevel )
						{
							SingleJostleSingle( (NCharaColliSystem_Struct.SCharaColliSingle)pColli, (NCharaColliSystem_Struct.SCharaColliSingle)pColliNext );
						}
						else if( pColli.mPushLevel < pColliNext.mPushLevel )
						{
							SinglePushSingle( (NCharaColliSystem_Struct.SCharaColliSingle)pColli, (NCharaColliSystem_Struct.SCharaColliSingle)pColliNext );
						}
						else
						{
							SinglePushSingle( (NCharaColliSystem_Struct.SCharaColliSingle)pColliNext, (NCharaColliSystem_Struct.SCharaColliSingle)pColli );
						}
					}
					
					pColliNext = pColliNext.next[CC_TREETYPE_PUSHED];
				}
			}
			
			// Runs for every node in the list, including those skipped as outer, after that node
			// has been compared with all nodes after it.
			pColli.CalcOldPos();
			
			pColli = pColli.next[CC_TREETYPE_PUSHED];
		}
	}
	
	
//////////////////////////////////////////////////////
///	衝突判定	接触時の判定
	public bool CheckHit( CHARACOLLI_ID checkColliID, uint checkCategory, NCharaColliSystem_Define.ETreeType checkTree )
	{
		// Returns false when the ID resolves to nothing or the tree type is out of range. The
		// store then keeps its earlier results, because clearing comes later.
		NCharaColliSystem_Struct.SCharaColliTreeBase pCheckColli = NCharaColliSystem.GetCharaColliPtr(checkColliID);
		
		if( !pCheckColli )
		{
			return false;
		}
		
		if( checkTree >= CC_TREETYPE_MAX )
		{
			return false;
		}
		
		// Results of any earlier check are discarded here, so GetHitInfo sees only the hits from
		// this call.
		ClearCheckHitWork();
		
		NCharaColliSystem_Struct.SCharaColliTreeBase pColli = mCollisionTree.next[checkTree];
		
		bool isHit = false;
		while( pColli )
		{
			// The checked object itself is skipped by ID, and the candidate's category must share
			// a bit with checkCategory.
			if( (pColli.GetCharaColliID() != checkColliID) &&
					PjGlobal.PSTM_TEST_BIT(pColli.GetCategory(),checkCategory) &&
					PjGlobal.PSTM_TEST_BIT(pCheckColli.mContact,pColli.mContact) &&
					PjGlobal.IntersectionCSphere(pCheckColli.mCircumscribe,pColli.mCircumscribe) )
			{

				if( SingleHitCheckSingle( (NCharaColliSystem_Struct.SCharaColliSingle)pCheckColli, (NCharaColliSystem_Struct.SCharaColliSingle)pColli ) )
				{
					// isHit stays true after any hit, including one that SetHitInfo dropped
					// because the store was full, so GetHitNum can be smaller than the real number
					// of hits.
					isHit = true;
				}
			}
			
			pColli = pColli.next[checkTree];
		}
		
		return isHit;
	}
	
	
//////////////////////////////////////////////////////
///	接触判定数取得
	public uint GetHitNum()
	{
		return mCheckHitNum;
	}
	
	public bool GetHitInfo(ref NCharaColliSystem_Define.SCheckHitWork info, uint hit_no)
	{
		// Valid indices run from 0 to GetHitNum()-1; any other index, or a missing store, returns
		// false and leaves info unchanged.
		if( mpCheckHitWork == null )
		{
			return false;
		}
		
		if( hit_no >= mCheckHitNum )
		{
			return false;
		}
		
		info = mpCheckHitWork[hit_no];
		
		return true;
	}
//! @}
	

//------------------------------------------------------
//! @name 当たり判定メイン関数群
//! @{
//====================================	
//////////////////////////////////////////////////////
///	当たり判定メイン	押し合い
	public void SinglePushSingle( NCharaColliSystem_Struct.SCharaColliInfoBase pColliDst,
	                              NCharaColliSystem_Struct.SCharaColliInfoBase pColliSrc )
	{
		// Only dst's shape picks the handler, and the handler then switches on src's shape; an
		// unknown shape on either side pushes nothing.
		switch( pColliDst.mShapeType )
		{
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_SPHERE:
				SpherePushCollision( pColliDst, pColliSrc );
				break;
				
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_COLUMN:
				CylinderPushCollision( pColliDst, pColliSrc );
				break;
				
		default:
				break;
		}
	}
	
//////////////////////////////////////////////////////
///	当たり判定メイン	ごり押し
	public void SingleJostleSingle( NCharaColliSystem_Struct.SCharaColliInfoBase pColliDst,
	                               NCharaColliSystem_Struct.SCharaColliInfoBase pColliSrc )
	{
		// Unlike the push handlers, these pass both responses, so both objects get a share through
		// CalcResponce.
		switch( pColliDst.mShapeType )
		{
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_SPHERE:
				SphereJostleCollision( pColliDst, pColliSrc );
				break;
				
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_COLUMN:
				CylinderJostleCollision( pColliDst, pColliSrc );
				break;
				
			default:
				break;
		}
	}
	
//////////////////////////////////////////////////////
///	当たり判定メイン	単体チェック　CCharaColliSingle範囲内　自オブジェクトとの判定は行っている為注意
	public bool SingleHitCheckSingle( NCharaColliSystem_Struct.SCharaColliSingle pColliDst,
	                                  NCharaColliSystem_Struct.SCharaColliSingle pColliSrc )
	{
		// A hit records src, the candidate from CheckHit, with its ID and centre, not dst, which
		// is the object being checked.
		if( SingleHitCheckSingleMain( pColliDst, pColliSrc ) )
		{
			Vector3 colli_center;
			pColliSrc.GetCenter(out colli_center);
			
			SetHitInfo( pColliSrc.mColliId, CCharaColliManager.CC_GROUPCOLLI_NO_ONE, colli_center, CCharaColliManager.CC_GROUPCOLLI_NO_ONE );
			
			return true;
		}
		
		return false;
	}
	
//////////////////////////////////////////////////////
///	当たり判定メイン	単体チェック　SCharaColli範囲　自オブジェクトとの判定は行っている為注意
	public bool SingleHitCheckSingleMain( NCharaColliSystem_Struct.SCharaColliInfoBase pColliDst,
	                                      NCharaColliSystem_Struct.SCharaColliInfoBase pColliSrc )
	{
		// An unknown dst shape counts as a hit here, while the push handlers return false for it.
		switch( pColliDst.mShapeType )
		{
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_SPHERE:
				return SphereHitCheckCollision( pColliDst, pColliSrc );
				
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_COLUMN:
				return CylinderHitCheckCollision( pColliDst, pColliSrc );
			
			default:
				break;
		}
		
		return true;
	}
//! @}
	

//------------------------------------------------------
//! @name 各モードの当たり判定群
//! @{
//====================================

//////////////////////////////////////////////////////
///	球と???の当たり判定　押し押され
	public bool SpherePushCollision( NCharaColliSystem_Struct.SCharaColliInfoBase pColliDst,
	                                 NCharaColliSystem_Struct.SCharaColliInfoBase pColliSrc )
	{
		// Only src's response is passed and dst's slot is null, so only src gets pushed.
		switch( pColliSrc.mShapeType )
		{
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_SPHERE:
				return IntersectionSphere( ((NCharaColliSystem_Struct.SShapeSphere)pColliDst.mpShape).mSphere,
                                          ((NCharaColliSystem_Struct.SShapeSphere)pColliSrc.mpShape).mSphere, null, pColliSrc.mResponce );
				
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_COLUMN:
				return IntersectionSphereCylinder( ((NCharaColliSystem_Struct.SShapeSphere)pColliDst.mpShape).mSphere,
                                                  ((NCharaColliSystem_Struct.SShapeCylinder)pColliSrc.mpShape).mCylinder, null, pColliSrc.mResponce );
				
			default:
				break;
		}
		
		return false;
	}
	
//////////////////////////////////////////////////////
///	円柱と???の当たり判定　押し押され
	public bool CylinderPushCollision( NCharaColliSystem_Struct.SCharaColliInfoBase pColliDst,
	                                   NCharaColliSystem_Struct.SCharaColliInfoBase pColliSrc )
	{
		switch( pColliSrc.mShapeType )
		{
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_SPHERE:
				// IntersectionSphereCylinder takes the sphere first, so when src is the sphere the
				// shapes are swapped and src's response goes into the sphere slot.
				return IntersectionSphereCylinder( ((NCharaColliSystem_Struct.SShapeSphere)pColliSrc.mpShape).mSphere,
                                                  ((NCharaColliSystem_Struct.SShapeCylinder)pColliDst.mpShape).mCylinder, pColliSrc.mResponce, null );
				
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_COLUMN:
				return IntersectionCylinder( ((NCharaColliSystem_Struct.SShapeCylinder)pColliDst.mpShape).mCylinder,
                                            ((NCharaColliSystem_Struct.SShapeCylinder)pColliSrc.mpShape).mCylinder, null, pColliSrc.mResponce );
				
			default:
				break;
		}
		
		return false;
	}
	
//////////////////////////////////////////////////////
///	球と???の当たり判定　相互の押し合い
	public bool SphereJostleCollision( NCharaColliSystem_Struct.SCharaColliInfoBase pColliDst,
	                                   NCharaColliSystem_Struct.SCharaColliInfoBase pColliSrc )
	{
		switch( pColliSrc.mShapeType )
		{
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_SPHERE:
				// Both responses are passed, so CalcResponce splits the push between the two
				// objects by weight.
				return IntersectionSphere( ((NCharaColliSystem_Struct.SShapeSphere)pColliDst.mpShape).mSphere,
                                          ((NCharaColliSystem_Struct.SShapeSphere)pColliSrc.mpShape).mSphere, pColliDst.mResponce, pColliSrc.mResponce );
				
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_COLUMN:
				return IntersectionSphereCylinder( ((NCharaColliSystem_Struct.SShapeSphere)pColliDst.mpShape).mSphere,
                                                  ((NCharaColliSystem_Struct.SShapeCylinder)pColliSrc.mpShape).mCylinder, pColliDst.mResponce, pColliSrc.mResponce );
				
			default:
				break;
		}
		
		return false;
	}
	
//////////////////////////////////////////////////////
///	円柱と???の当たり判定　相互の押し合い
	public bool CylinderJostleCollision( NCharaColliSystem_Struct.SCharaColliInfoBase pColliDst,
	                                     NCharaColliSystem_Struct.SCharaColliInfoBase pColliSrc )
	{
		switch( pColliSrc.mShapeType )
		{
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_SPHERE:
				// Same swap as CylinderPushCollision: the sphere-side response is src's and the
				// cylinder-side response is dst's.
				return IntersectionSphereCylinder( ((NCharaColliSystem_Struct.SShapeSphere)pColliSrc.mpShape).mSphere,
                                                  ((NCharaColliSystem_Struct.SShapeCylinder)pColliDst.mpShape).mCylinder, pColliSrc.mResponce, pColliDst.mResponce );
				
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_COLUMN:
				return IntersectionCylinder( ((NCharaColliSystem_Struct.SShapeCylinder)pColliDst.mpShape).mCylinder,
                                            ((NCharaColliSystem_Struct.SShapeCylinder)pColliSrc.mpShape).mCylinder, pColliDst.mResponce, pColliSrc.mResponce );
				
			default:
				break;
		}
		
		return false;
	}
	
	
//////////////////////////////////////////////////////
///	球と???の当たり判定
	public bool SphereHitCheckCollision( NCharaColliSystem_Struct.SCharaColliInfoBase pColliDst,
	                                     NCharaColliSystem_Struct.SCharaColliInfoBase pColliSrc )
	{
		switch( pColliSrc.mShapeType )
		{
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_SPHERE:
				// Both responses are null, so the intersection routines only test overlap and
				// change nothing.
				return IntersectionSphere( ((NCharaColliSystem_Struct.SShapeSphere)pColliDst.mpShape).mSphere, ((NCharaColliSystem_Struct.SShapeSphere)pColliSrc.mpShape).mSphere, null, null );
				
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_COLUMN:
				return IntersectionSphereCylinder( ((NCharaColliSystem_Struct.SShapeSphere)pColliDst.mpShape).mSphere, ((NCharaColliSystem_Struct.SShapeCylinder)pColliSrc.mpShape).mCylinder, null, null );
				
			default:
				break;
		}
		
		return false;
	}
	
//////////////////////////////////////////////////////
///	円柱と???の当たり判定
	public bool CylinderHitCheckCollision( NCharaColliSystem_Struct.SCharaColliInfoBase pColliDst,
	                                       NCharaColliSystem_Struct.SCharaColliInfoBase pColliSrc )
	{
		switch( pColliSrc.mShapeType )
		{
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_SPHERE:
				return IntersectionSphereCylinder( ((NCharaColliSystem_Struct.SShapeSphere)pColliSrc.mpShape).mSphere, ((NCharaColliSystem_Struct.SShapeCylinder)pColliDst.mpShape).mCylinder, null, null );
				
			case NCharaColliSystem_Define.EShapeType.e_CC_SHAPETYPE_COLUMN:
				return IntersectionCylinder( ((NCharaColliSystem_Struct.SShapeCylinder)pColliDst.mpShape).mCylinder, ((NCharaColliSystem_Struct.SShapeCylinder)pColliSrc.mpShape).mCylinder, null, null );
				
			default:
				break;
		}
		
		return false;
	}
//! @}
	

//////////////////////////////////////////////////////
///	球同士の当たり判定
	public bool IntersectionSphere( CSphere pSphereDst, CSphere pSphereSrc, NCharaColliSystem_Struct.SResponce pResponceDst, NCharaColliSystem_Struct.SResponce pResponceSrc )
	{
		// Always returns true with no distance test of its own; overlap is judged only by the
		// callers' circumscribing-sphere filter, and with both responses null nothing is computed.
		if( pResponceDst || pResponceSrc )
		{
			Vector3 diff = pSphereDst.C - pSphereSrc.C;
			float diff_len = PjGlobal.Vec3Len( diff );
			float r = pSphereDst.r + pSphereSrc.r;
	
			if( diff_len > 0.0f )
			{
				// res_vec points from src to dst with a length equal to the overlap: dst at
				// (3,0,0), src at the origin and radii 2 and 2 give diff_len 3, imtsct 1 and
				// res_vec (1,0,0).
				float imtsct = ( r - diff_len );
				Vector3 res_vec = diff * imtsct / diff_len;
				
				CalcResponce( pResponceDst, pResponceSrc, res_vec );
				
			}
			else
			{
				// Coincident centres give no direction, so the push is straight up by the full
				// radius sum.
				Vector3 res_vec = Vector3.up * r;
				
				CalcResponce( pResponceDst, pResponceSrc, res_vec );
			}
		}
		
		return true;
	}
	
	
//////////////////////////////////////////////////////
///	球と円柱の当たり判定
	public bool IntersectionSphereCylinder( CSphere pSphere, NCharaColliSystem_Struct.SCylinder pCylinder, NCharaColliSystem_Struct.SResponce pResponceSphere, NCharaColliSystem_Struct.SResponce pResponceCylinder )
	{
		// t stays 0 for a sphere below the base, so P0 is taken as the axis point.
		float t = 0;
		float r = pSphere.r + pCylinder.r;
		
		float y_val = pSphere.C.y;

		// Above or below the cylinder ends, only the sphere radius is compared with the vertical
		// gap, and t is the end's place on the axis (0 base, 1 top). Between the ends, the squared
		// distance to the axis segment is tested against the squared radius sum, which sets t.
		if( y_val < pCylinder.S.P0.y )
		{
			if( (pCylinder.S.P0.y - y_val) > pSphere.r )
			{
				return false;
			}
		}
		else if( y_val > pCylinder.S.P1.y )
		{
			if( (y_val - pCylinder.S.P1.y) > pSphere.r )
			{
				return false;
			}
			t = 1.0f;
		}
		else
		{
			if( PjGlobal.DistSqCPoint3ToCSegment3( pSphere.C, pCylinder.S, out t ) > (r*r) )
			{
				return false;
			}
		}
		
		if( pResponceSphere || pResponceCylinder )
		{
			// p1 is the axis point at t, and res_vec runs from the sphere centre to it.
			Vector3 vsv1v0, p1;
			vsv1v0 = pCylinder.S.P1 - pCylinder.S.P0;
			
			p1 = vsv1v0 * t;
			p1 = pCylinder.S.P0 + p1;
			
			Vector3 res_vec, res_nml;
			res_vec = p1 - pSphere.C;
			float res_len = PjGlobal.Vec3Len( res_vec );
			PjGlobal.Vec3Normalize( out res_nml, res_vec );
			
			Vector3 vec = new Vector3(0.0f,0.0f,0.0f);
			
			// Between the ends the push is horizontal, measured from P0's x and z, and moves the
			// sphere's offset out to the radius sum: with P0 at the origin, the sphere at x 1, z 0
			// and a sum of 3, ang is 0 and vec becomes (2,0,0).
			if( t > 0.0f && t < 1.0f )
			{
				float x = pSphere.C.x - pCylinder.S.P0.x;
				float z = pSphere.C.z - pCylinder.S.P0.z;
				float ang = PjGlobal.TAtan2Deg( z, x );
				vec.x = PjGlobal.TCosDeg( ang ) * r - x;
				vec.z = PjGlobal.TSinDeg( ang ) * r - z;
			}
			else
			{
				// At an end the push lies along the line from the centre to the axis point.
				// res_len minus the sum is negative when they overlap, so the vector points from
				// the axis point toward the sphere; a distance of 2 and a sum of 3 give a length
				// of 1.
				vec = res_nml * (res_len - (pSphere.r + pCylinder.r));
			}
			
			CalcResponce( pResponceSphere, pResponceCylinder, vec );
		}
		
		return true;
	}
	
	
//////////////////////////////////////////////////////
///	円柱同士の当たり判定
	public bool IntersectionCylinder( NCharaColliSystem_Struct.SCylinder pCylinderDst, NCharaColliSystem_Struct.SCylinder pCylinderSrc, NCharaColliSystem_Struct.SResponce pResponceDst, NCharaColliSystem_Struct.SResponce pResponceSrc )
	{
		float r = pCylinderDst.r + pCylinderSrc.r;
		
		// Height ranges are tested first, with PSTD_ZERO_SCALE as tolerance; the horizontal
		// distance then uses each cylinder's P0 x and z.
		if( ( pCylinderDst.S.P0.y - pCylinderSrc.S.P1.y ) > PSTD_ZERO_SCALE ||
		      ( pCylinderDst.S.P1.y - pCylinderSrc.S.P0.y ) < PSTD_ZERO_SCALE )
		{
			return false;
		}
		
		float jx = pCylinderDst.S.P0.x - pCylinderSrc.S.P0.x;
		float jz = pCylinderDst.S.P0.z - pCylinderSrc.S.P0.z;
		
		// Squared values are compared, so the square root is taken only when a response is needed.
		float jyoryou = PjGlobal.FltPow( jx, 2.0f ) + PjGlobal.FltPow( jz, 2.0f );
		
		if( jyoryou > PjGlobal.FltPow( r, 2.0f ) )
		{
			return false;
		}
		
		
		if( pResponceDst || pResponceSrc )
		{
			float imtsct;
			
			// res_y is the signed vertical shift that separates the height ranges, and imtsct is
			// the horizontal overlap.
			float res_y = CalcResponceSegmentSegment( pCylinderDst.S.P0.y, pCylinderDst.S.P1.y, pCylinderSrc.S.P0.y, pCylinderSrc.S.P1.y );
			float jlen = PjGlobal.FltSqrt( jyoryou );
			imtsct = r - jlen;

			Vector3 res_vec = new Vector3(0.0f,0.0f,0.0f);
			
			// The smaller separation wins: a horizontal distance of 3 with a sum of 4 gives imtsct
			// 1, and against res_y 2 the push is horizontal, (jx,jz)/3, one unit from src toward
			// dst.
			if( imtsct <= PjGlobal.FltAbs( res_y ) )
			{
				if( jlen > 0.0f )
				{
					float res = imtsct / jlen;
					res_vec.x = jx * res;
					res_vec.z = jz * res;
				}
				else
				{
					// Coincident axes give no horizontal direction, so the push goes along +z.
					res_vec.z = imtsct;
				}
			}
			else
			{
				res_vec.y = res_y;
			}
			
			CalcResponce( pResponceDst, pResponceSrc, res_vec );
		}
		
		return true;
	}
	
	
//////////////////////////////////////////////////////
///	押し合いパラメータ計算　SResponceに直接加算を行わない
	public void CalcResponceOne( NCharaColliSystem_Struct.SResponce pResponce, Vector3 responceVec )
	{
		// On the ground a downward push turns horizontal and keeps its length. A purely vertical
		// one takes the direction of the parent's move vector, or +x if that has no horizontal
		// part, so (0,-2,0) with no movement becomes (2,0,0).
		if( PjGlobal.PSTM_TEST_BIT(pResponce.parent.mStatus, CC_STATUS_GROUND) )
		{
			if( responceVec.y < 0.0f )
			{
				float len = PjGlobal.Vec3Len( responceVec );
				
				if( responceVec.x == 0.0f && responceVec.z == 0.0f )
				{
					Vector3 moveVec;
					
					pResponce.parent.GetMoveVec( out moveVec );
					
					responceVec = moveVec;
					
					if( responceVec.x == 0.0f && responceVec.z == 0.0f )
					{
						responceVec.x = 1.0f;
					}
				}
				
				responceVec.y = 0.0f;
				PjGlobal.Vec3Normalize( out responceVec, responceVec );
				responceVec = responceVec * len;
			}
		}
		
		// res_num 0 means nothing is stored yet this round, so the vector is stored whole.
		if( pResponce.res_num == 0 )
		{
			pResponce.responce = responceVec;
			pResponce.res_num = 1;
		}
		else
		{
///	負荷対策
			if( pResponce.responce.x * responceVec.x > 0.0f )
			{
				// Same sign on this axis: the larger magnitude is kept, so pushes in one direction
				// don't stack; stored 2 with a new 3 gives 3.
				if( PjGlobal.FltAbs( pResponce.responce.x ) < PjGlobal.FltAbs( responceVec.x ) )
				{
					pResponce.responce.x = responceVec.x;
				}
			}
			else
			{
				// Opposite signs or a zero add, so opposing pushes cancel: stored 2 with a new -1
				// gives 1. The y and z axes follow the same rule.
				pResponce.responce.x += responceVec.x;
			}
			
			if( pResponce.responce.y * responceVec.y > 0.0f )
			{
				if( PjGlobal.FltAbs( pResponce.responce.y ) < PjGlobal.FltAbs( responceVec.y ) )
				{
					pResponce.responce.y = responceVec.y;
				}
			}
			else
			{
				pResponce.responce.y += responceVec.y;
			}
			
			if( pResponce.responce.z * responceVec.z > 0.0f )
			{
				if( PjGlobal.FltAbs( pResponce.responce.z ) < PjGlobal.FltAbs( responceVec.z ) )
				{
					pResponce.responce.z = responceVec.z;
				}
			}
			else
			{
				pResponce.responce.z += responceVec.z;
			}
		}
	}
	
	
//////////////////////////////////////////////////////
///	押し合いパラメータ計算
	public void CalcResponce( NCharaColliSystem_Struct.SResponce pResponceDst, NCharaColliSystem_Struct.SResponce pResponceSrc, Vector3 responceVec )
	{
		// A zero or negative weight takes no share. With both weights positive, each side gets a
		// share in proportion to its own weight, and src's share is negated: weights 1 and 3 with
		// a vector of (4,0,0) give dst (1,0,0) and src (-3,0,0).
		if( pResponceDst && (pResponceDst.weight > 0.0f) )
		{
			if( pResponceSrc && (pResponceSrc.weight > 0.0f) )
			{
				Vector3 paramDst = responceVec / (pResponceDst.weight + pResponceSrc.weight);
				
				Vector3 resDst = pResponceDst.weight * paramDst;
				Vector3 resSrc = -(pResponceSrc.weight * paramDst);

				CalcResponceOne( pResponceDst, resDst );
				CalcResponceOne( pResponceSrc, resSrc );
			}
			else
			{
				// Only dst can move, so it takes the full vector.
				CalcResponceOne( pResponceDst, responceVec );
			}
		}
		else if( pResponceSrc && (pResponceSrc.weight > 0.0f) )
		{
			CalcResponceOne( pResponceSrc, -responceVec );
		}
	}
	
	
//////////////////////////////////////////////////////
///	線分と線分の押し合いパラメータ計算
	public float CalcResponceSegmentSegment( float dstMin, float dstMax, float srcMin, float srcMax )
	{
		// Returns the signed shift for dst that separates the ranges, taking the shorter way when
		// one range lies inside the other. dst [2,5] and src [0,4] give 2, moving dst to [4,7].
		// dst [1,2] inside src [0,4] has more room above, 2 against 1, so the result is -2, moving
		// dst to [-1,0].
		if( dstMin >= srcMin )
		{
			if( dstMax >= srcMax )
			{
				return srcMax - dstMin;
			}
			else if( (srcMax - dstMax) > (dstMin - srcMin) )
			{
				return srcMin - dstMax;
			}
			else
			{
				return srcMax - dstMin;
			}
		}
		else
		{
			if( dstMax <= srcMax )
			{
				return srcMin - dstMax;
			}
			else if( (dstMax - srcMax) > (srcMin - dstMin) )
			{
				return srcMax - dstMin;
			}
			else
			{
				return srcMin - dstMax;
			}
		}
	}
	
	
//////////////////////////////////////////////////////
///	接触判定配列をクリア
	public void ClearCheckHitWork()
	{
		// Only the count is reset; old entries stay in the array but fall outside the range
		// GetHitInfo reads.
		mCheckHitNum = 0;
	}
	
	
//////////////////////////////////////////////////////
///	接触判定配列に情報を挿入
	public void SetHitInfo( CHARACOLLI_ID hit_colli_id, int hit_colli_no, Vector3 hit_colli_pos, int search_colli_no )
	{
		// The short form records an intersection of 0.
		SetHitInfo( hit_colli_id, hit_colli_no, hit_colli_pos, search_colli_no, 0.0f );
	}
	public void SetHitInfo( CHARACOLLI_ID hit_colli_id, int hit_colli_no, Vector3 hit_colli_pos, int search_colli_no, float intersection )
	{
		// When the store is full the hit is dropped without notice and the count stays at
		// mCheckHitMax.
		if( mpCheckHitWork != null && mCheckHitMax > mCheckHitNum )
		{
			mpCheckHitWork[mCheckHitNum].hit_id = hit_colli_id;
			mpCheckHitWork[mCheckHitNum].hit_no = hit_colli_no;
			mpCheckHitWork[mCheckHitNum].hit_pos = hit_colli_pos;
			mpCheckHitWork[mCheckHitNum].search_no = search_colli_no;
			mpCheckHitWork[mCheckHitNum].intersection = intersection;
			
			++mCheckHitNum;
		}
		else
		{
		}
	}
	
//	============================================================================
	public static implicit operator bool( CCharaColliManager ptr )
	{
		// Lets a manager reference be tested directly in a condition, such as if (manager), which
		// is true whenever it is non-null.
		return ( ptr != null );
	}
}
	
//! @}
