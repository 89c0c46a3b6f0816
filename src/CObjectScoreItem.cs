/** @file      CObjectScoreItem.cs
 *  @version   0.0
 *  @date      2015.5.28
 *  @brief     CObjectScoreItem
 */

/* ======================================================================= */
/* include                                                                 */
/* ======================================================================= */
using UnityEngine;

/* ---------------------------------------------------------------
    class CObjectScoreItem
    @brief : CObjectScoreItemクラス
*/
class CObjectScoreItem : CObjectChipBase {
	// 半径
	const float RADIUS = 0.5f;
	// あたりID
	private CHARACOLLI_ID mCharaColliID;

	/*
	    関数名   CObjectScoreItem
	    @brief  : コンストラクタ
	    @return : なし
	    @param  : なし
	*/
	public CObjectScoreItem(CTask pParent, SObjectParam obj_param) : base(pParent, obj_param) {
		// タスクIDを割り当てます
		SetTaskID();
		// モデルの作成
		mModel.MakeModel(KiwiResource.GetPref((int)KiwiResource.Path.OBJ_SCORE_ITEM));
		// キャラクター当たりを登録
		SEntryColliInfo Shp = CCM_SHAPE_SPHERE(mPosition.x, mPosition.y, mPosition.z, RADIUS, 1f);
		// It is registered in the event category, not a category of its own, so hit handlers see
		// it as an event.
		mCharaColliID = NCharaColliSystem.EntryCharacterCollision(Shp, GetTaskID(), CHARACOLLI_CATEGORY.cv_CC_CATEGORY_EVENT);
		// It is collectable from the moment it is created, with no delay as the extra-life item
		// has.
		NCharaColliUtil.SetValid_Search(mPlayerID, mCharaColliID, true);
		// 行列算出
		CalcMatrix(false);
	}
	/*
	    関数名   ~CObjectScoreItem
	    @brief  : デストラクタ
	    @return : なし
	    @param  : なし
	*/
	~CObjectScoreItem() {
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
	}
	/*
	    関数名   Disp
	    @brief  : 描画
	    @return : なし
	    @param  : なし
	*/
	public override void Disp() {
		// The matrix is computed once in the constructor, so if the item moves, Disp does not
		// redraw it in the new place.
		ExecCull();
	}
}
