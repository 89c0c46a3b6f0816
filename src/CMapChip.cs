/*
 * Collision handlers that CMap picks per chip id: given the object's previous and moved positions,
 * its half-sizes and the chip's centre, each corrects the moved position on one axis, cancels
 * velocity pointing into the chip and reports what was hit in chipType. The base class reports no
 * hit, CMapChipBlock pushes the object flush against the face it came from, and the two damage
 * classes do the same but treat one face as a damage zone inset by DMG_SPACE. The result is -1
 * when pushed toward smaller coordinates, 1 toward larger and 0 when nothing moved.
 */
using UnityEngine;

internal class CMapChip : PjGlobal
{
	//マップチップ の当たり判定
	enum eMapChipType
	{
		e_TYPE_NONE = -1			,
		e_TYPE_BLOCK				,
		e_TYPE_DAMAGE				,
		e_TYPE_GOAL					,
		e_TYPE_BROKEN_BLOCK
		,
		e_TYPE_MAX
	};

	/// <summary>
	/// Values written to chipType; CMap returns at once on TYPE_DAMAGE and keeps a TYPE_GOAL it
	/// already held.
	/// </summary>
	public const int TYPE_NONE		= -1;

	public const int TYPE_BLOCK		= 0;

	public const int TYPE_DAMAGE	= 1;

	public const int TYPE_GOAL		= 2;
	public const int TYPE_BROKEN_BLOCK	= 3;

	public const int TYPE_MAX		= 4;

	/// <summary>
	/// How far an object may sink into a damage face before it is stopped: 0.4 of a 1.0 cell.
	/// </summary>
	public const float DMG_SPACE	= 0.4f;

	/// <summary>
	/// Kept equal to CMap's value so handlers and the grid agree on chip bounds.
	/// </summary>
	public const float CHIP_HALF	= CMap.CHIP_HALF;	//チップの半分.

	//ゴールスコア加算の種類数(下の表の長さ)
	public const int KIND_MAP	= 5;

	//ゴールスコア加算の点数
	public static readonly uint[]	sScoreNormal	=
	//							, 地面		, きりみ	小木材		,大木材		,ボーダー
								{ 100		,100		,100		,300		,500 };

	/// <summary>
	/// Both score tables must keep KIND_MAP entries each.
	/// </summary>
	public static readonly uint[]	sScoreKirimomi	= 
	//							, 地面		,きりみ	小木材		,大木材		,ボーダー
								{ 300		,500		,800		,1500		,3000 };

	public	CMapChip()
	{
	}


	/// <summary>
	/// Default for ids with no special handling: leaves position and velocity alone and reports
	/// TYPE_NONE.
	/// </summary>
	public virtual int CollisionObjectX(ref Vector3 old
																	 ,ref Vector3 pos
																	 ,ref Vector2 vel
																	 ,float hw
																	 ,float hh
																	 ,float chipX
																	 ,float chipY
																	 ,ref int chipType
																	)
	{
		chipType = TYPE_NONE;
		return 0;
	}
	public virtual int CollisionObjectY(ref Vector3 old
																	 ,ref Vector3 pos
																	 ,ref Vector2 vel
																	 ,float hw
																	 ,float hh
																	 ,float chipX
																	 ,float chipY
																	 ,ref int chipType
																)
	{
		chipType = TYPE_NONE;
		return 0;
	}
};


//-------------------------------------------------------

//マップチップ の当たり判定のクラス


//-------------------------------------------------------
//ブロック
internal class CMapChipBlock : CMapChip
{
	public CMapChipBlock() : base()
	{
	}

	public override int CollisionObjectX(ref Vector3 old
																	 ,ref Vector3 pos
																	 ,ref Vector2 vel
																	 ,float hw
																	 ,float hh
																	 ,float chipX
																	 ,float chipY
																	 ,ref int chipType
																	)
	{

		// Example: chip at x 5 with hw 0.3, approached from the left, gets pos.x 4.2, putting the
		// object's right edge on the chip's left face, and ret -1. When old.x equals chipX nothing
		// moves and ret stays 0, though chipType is still TYPE_BLOCK.
		chipType =  TYPE_BLOCK;

		int ret = 0 ;

		//左から突っ込んだ時
		if( old.x < chipX )
		{
			//当たった座標 をオブジェクトの位置補正にする。
			pos.x = chipX - CHIP_HALF - hw;
			ret = -1;
		}
		//右から突っ込んだ時
		else if( old.x > chipX )
		{
			//当たった座標 をオブジェクトの位置補正にする。
			pos.x = chipX + CHIP_HALF + hw;
			ret = 1;
		}

		//速度ベクトルが進行方向とは逆向きならば横速度をすべて相殺する。
		if( 0>ret*vel.x )
		{
			// ret*vel.x is negative only when velocity points into the chip, such as ret -1 with
			// vel.x 2; velocity moving away is kept.
			vel.x=0;
		}
		return ret;
	}

	public override int CollisionObjectY(ref Vector3 old
																	 ,ref Vector3 pos
																	 ,ref Vector2 vel
																	 ,float hw
																	 ,float hh
																	 ,float chipX
																	 ,float chipY
																	 ,ref int chipType
																	)
	{

		// Same as the horizontal pass on y, with y growing upward: coming from below puts the
		// object's top on the chip's bottom face.
		chipType =  TYPE_BLOCK;

		int ret = 0 ;

		//下から突っ込んだ時
		if( old.y < chipY )
		{
			//当たった座標 をオブジェクトの位置補正にする。
			pos.y = chipY - CHIP_HALF - hh;
			ret = -1;
		}
		//上から突っ込んだ時
		else if( old.y > chipY )
		{
			//当たった座標 をオブジェクトの位置補正にする。
			pos.y = chipY + CHIP_HALF + hh;
			ret = 1;
		}

		//速度ベクトルが進行方向とは逆向きならば縦速度をすべて相殺する。
		if( 0>ret*vel.y )
		{
			vel.y=0;
		}
		return ret;
	}

};

//-------------------------------------------------------
//	左 ダメージ
internal class CMapChipDamage_Left : CMapChipBlock
{
	public CMapChipDamage_Left() : base()
	{
	}

	public override int CollisionObjectX(ref Vector3 old
																	 ,ref Vector3 pos
																	 ,ref Vector2 vel
																	 ,float hw
																	 ,float hh
																	 ,float chipX
																	 ,float chipY
																	 ,ref int chipType
																	)
	{
		chipType =  TYPE_BLOCK;

		int ret = 0 ;

		//左から突っ込んだ時 ダメージ
		if( old.x < chipX )
		{
			// The damage face sits DMG_SPACE inside the left edge: with chipX 5 the object is
			// corrected only if it overlaps 4.9 to 5.5, and is then placed with its right edge at
			// 4.9. Without that overlap pos is left alone and chipType stays TYPE_BLOCK.
			if( pos.x-hw  < chipX + CHIP_HALF  && pos.x+hw  > chipX - CHIP_HALF +DMG_SPACE )
			{
				//当たった座標 をオブジェクトの位置補正にする。
				pos.x = chipX - CHIP_HALF - hw +DMG_SPACE;
				ret = -1;
				chipType =  TYPE_DAMAGE;
			}
		}
		//右から突っ込んだ時 ブロック
		else if( old.x > chipX )
		{
			//当たった座標 をオブジェクトの位置補正にする。
			pos.x = chipX + CHIP_HALF + hw;
			ret = 1;
		}

		//速度ベクトルが進行方向とは逆向きならば横速度をすべて相殺する。
		if( 0>ret*vel.x )
		{
			vel.x=0;
		}
		return ret;

	}

	public override int CollisionObjectY(ref Vector3 old
																	,ref Vector3 pos
																	,ref Vector2 vel
																	,float hw
																	,float hh
																	,float chipX
																	,float chipY
																	,ref int chipType
																   )
	{
		//左 ダメージ
		//上下からの侵入は当たり判定無しにする。
		if( pos.x-hw  < chipX + CHIP_HALF  && pos.x+hw  > chipX - CHIP_HALF +DMG_SPACE )
		{
			// Solid vertically only while the object overlaps the narrowed x range; otherwise
			// TYPE_NONE is reported and the object passes.
			return base.CollisionObjectY(ref old ,ref pos ,ref vel ,hw ,hh ,chipX ,chipY,ref chipType);
		}
		chipType =  TYPE_NONE;

		return 0 ;
	}



};


//-------------------------------------------------------
//	右ダメージ
internal class CMapChipDamage_Right : CMapChipBlock
{
	public CMapChipDamage_Right() : base()
	{
	}


	public override int CollisionObjectX(ref Vector3 old
																	 ,ref Vector3 pos
																	 ,ref Vector2 vel
																	 ,float hw
																	 ,float hh
																	 ,float chipX
																	 ,float chipY
																	 ,ref int chipType
																	)
	{
		// Mirror of CMapChipDamage_Left: the damage face is on the right, inset by DMG_SPACE, so
		// with chipX 5 an object coming from the right stops with its left edge at 5.1, while from
		// the left the chip is a plain block.
		chipType =  TYPE_BLOCK;

		int ret = 0 ;

		//左から突っ込んだ時
		if( old.x < chipX )
		{
			//当たった座標 をオブジェクトの位置補正にする。
			pos.x = chipX - CHIP_HALF - hw;
			ret = -1;
		}
		//右から突っ込んだ時
		else if( old.x > chipX )
		{
			//右側のダメージ分を考慮して判定する。
			if( pos.x-hw  < chipX + CHIP_HALF - DMG_SPACE && pos.x+hw  > chipX - CHIP_HALF )
			{
				//当たった座標 をオブジェクトの位置補正にする。
				pos.x = chipX + CHIP_HALF + hw -DMG_SPACE;
				ret = 1;
				//チップ情報をダメージに変更
				chipType =  TYPE_DAMAGE;
			}
		}

		//速度ベクトルが進行方向とは逆向きならば横速度をすべて相殺する。
		if( 0>ret*vel.x )
		{
			vel.x=0;
		}
		return ret;

	}

	public override int CollisionObjectY(ref Vector3 old
																	,ref Vector3 pos
																	,ref Vector2 vel
																	,float hw
																	,float hh
																	,float chipX
																	,float chipY
																	,ref int chipType
																   )
	{
		//右 ダメージ
		//上下からの侵入は当たり判定無しにする。

		if( pos.x-hw  < chipX + CHIP_HALF - DMG_SPACE && pos.x+hw  > chipX - CHIP_HALF )
		{
			// Vertical contact uses the same inset range, x 4.5 to 5.1 for chipX 5.
			return base.CollisionObjectY(ref old ,ref pos ,ref vel ,hw ,hh ,chipX ,chipY,ref chipType);
		}

		chipType =  TYPE_NONE;
		return 0 ;
	}
};
