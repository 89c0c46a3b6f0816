/*
 * SObjectParam carries placement data: the world transform, the chip cell x/y and a player id.
 * CObjectBase, a task, copies the transform and player id from it at construction and offers get
 * and set accessors. The chip cell is not stored here, so subclasses that need it read x and y
 * from the param themselves.
 */
using System;
using UnityEngine;

struct SObjectParam
{
    public Vector3 position; // 位置
    public Vector3 rotation; // 回転角度
    public Vector3 scale;    // スケール
    public Int32 x;          // 配置X座標
    public Int32 y;          // 配置Y座標
    public UInt32 mPlayerID;

    /// <summary>
    /// A default-constructed struct has zero scale. Init sets scale to one, zeroes position and
    /// rotation, and selects player 0.
    /// </summary>
    public void Init()
    {
        position = Vector3.zero;
        rotation = Vector3.zero;
        scale = Vector3.one;
        x = 0;
        y = 0;
        mPlayerID = (UInt32)eCharaInfoID.eCharaInfoID_Player0;
    }
}

////////////////////////////////////////////////////////////////////////////////
// 配置オブジェクト基本クラス
////////////////////////////////////////////////////////////////////////////////
class CObjectBase : CTask
{
    protected Vector3 mPosition; // 位置
    protected Vector3 mRotation; // 回転角度
    protected Vector3 mScale;    // スケール
    protected UInt32 mPlayerID;

    // コンストラクタ
    public CObjectBase(CTask pParent, SObjectParam obj_param) : base(pParent)
    {
        // The vectors are structs, so later changes to obj_param do not reach the object.
        mPosition = obj_param.position;
        mRotation = obj_param.rotation;
        mScale    = obj_param.scale;
        mPlayerID = obj_param.mPlayerID;
    }

    // 座標を取得
    public Vector3 GetPosition()
    {
        return mPosition;
    }
    // 回転を取得
    public Vector3 GetRotation()
    {
        return mRotation;
    }
    // スケールを取得
    public Vector3 GetScale()
    {
        return mScale;
    }

    // デストラクタ
    ~CObjectBase()
    {
    }

    // 座標を変更
    public void SetPosition(Vector3 pos)
    {
        mPosition = pos;
    }
    // 回転を変更
    public void SetRotation(Vector3 rot)
    {
        mRotation = rot;
    }
    // スケールを変更
    public void SetScale(Vector3 scl)
    {
        mScale = scl;
    }
}
