/** @file      CObjectOneUp.cs
 *  @version   0.0
 *  @date      2015.5.28
 *  @brief     CObjectOneUp
 */

/* ======================================================================= */
/* include                                                                 */
/* ======================================================================= */
using UnityEngine;

/* ---------------------------------------------------------------
    class CObjectOneUp
    @brief : CObjectOneUpクラス
*/
class CObjectOneUp : CObjectChipBase {
	// 半径
	const float RADIUS = 0.5f;
	// 時間
	const float SEC = 1f;
	// スケール
	const float SCALE = 1.5f;
	// スケール速度
	private Vector3 mSclVel;
	// あたりID
	private CHARACOLLI_ID mCharaColliID;
	// カウント
	private int mCount;

	/*
	    関数名   CObjectOneUp
	    @brief  : コンストラクタ
	    @return : なし
	    @param  : なし
	*/
	public CObjectOneUp(CTask pParent, SObjectParam obj_param) : base(pParent, obj_param) {
		// タスクIDを割り当てます
		SetTaskID();
		// モデルの作成
		mModel.MakeModel(KiwiResource.GetPref((int)KiwiResource.Path.OBJ_ONE_UP));
		// キャラクター当たりを登録
		SEntryColliInfo Shp = CCM_SHAPE_SPHERE(mPosition.x, mPosition.y, mPosition.z, RADIUS, 1f);
		// The sphere is registered at the spawn position; Exec moves it to mPosition every frame.
		mCharaColliID = NCharaColliSystem.EntryCharacterCollision(Shp, GetTaskID(), CHARACOLLI_CATEGORY.cv_CC_CATEGORY_ONEUP);
		// Searching starts disabled so the item cannot be collected during its first second; Exec
		// turns it on when mCount reaches zero.
		NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, false);
		// １秒
		mCount = PROJECT_SEC_COUNT(SEC);
		// スケール
		mScale.x = mScale.y = mScale.z = SCALE;
		// スケール速度
		Vec3Clear(out mSclVel);
	}
	/*
	    関数名   ~CObjectOneUp
	    @brief  : デストラクタ
	    @return : なし
	    @param  : なし
	*/
	~CObjectOneUp() {
	}
	/*
	    関数名   Dispose
	    @brief  : 廃棄処理
	    @return : なし
	    @param  : なし
	*/
	public override void Dispose() {
		// モデルの削除
		mModel.ReleaseModel();
		// キャラクター当たり削除
		NCharaColliSystem.ReleaseCharacterCollision(mCharaColliID);
		// 継承クラスの廃棄処理
		base.Dispose();
	}
	/*
	    関数名   Exec
	    @brief  : 実行
	    @return : なし
	    @param  : なし
	*/
	public override void Exec() {
		// キャラクター当たり位置更新
		NCharaColliSystem.SetPositionSingle(mCharaColliID, mPosition, false);
		// Damped spring pulling scale back to 1, e.g. from 1.5 the first step gives velocity
		// -0.375 and scale 1.125, then it overshoots and settles.
		float attenuation = 0.9f;
		float rate = 0.75f;
		Vec3Scale(out mSclVel, mSclVel,  attenuation);
		mSclVel.x += (1f - mScale.x) * rate;
		mSclVel.y += (1f - mScale.y) * rate;
		mSclVel.z += (1f - mScale.z) * rate;
		Vec3Add(out mScale, mScale, mSclVel);
		// 当たり有効化までのカウント
		if (mCount > 0) {
			// The count reaches zero exactly once, so searching is enabled only once.
			mCount--;
			if (mCount == 0) {
				NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, true);
			}
		} else {
			// The spin starts only after the item becomes collectable, at 5 degrees per frame.
			mRotation.y += 5f;
		}
	}
	/*
	    関数名   Disp
	    @brief  : 描画
	    @return : なし
	    @param  : なし
	*/
	public override void Disp() {
		// The matrix is recalculated each frame because scale and rotation keep changing.
		CalcMatrix(false);
		ExecCull();
	}
}
