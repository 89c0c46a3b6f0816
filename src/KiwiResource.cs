/*
 * Registers one scene component as the static holder of inspector-assigned prefab Transforms and,
 * in Start, copies them into gPrefBuf in the order of the private ePrefID enum. Other code fetches
 * prefabs through GetPref, using the public integer constants whose values match that order, or
 * through GetPref_Block. Both getters return null until a KiwiResource has run Start, because
 * gpInst is assigned there.
 */
using UnityEngine;

public class KiwiResource : MonoBehaviour {

    /// <summary>
    /// Indices into gPrefBuf; each value must equal the position of the same-named ePrefID member,
    /// because Start fills the buffer by that enum. For example ePref_Star is 20 and
    /// ePrefID.ePref_Star is also 20, so GetPref(20) returns gPref_Star.
    /// </summary>
    public const int ePref_Block = 0;
    public const int ePref_BlockRenga = 1;
    public const int ePref_BlockIwa = 2;
    public const int ePref_LineStart = 3;
    public const int ePref_LineBody = 4;
    public const int ePref_LineEnd = 5;
    public const int ePref_Kiwi = 6;
    public const int ePref_GoalBlock = 7;
    public const int ePref_Toge = 8;
    public const int ePref_Iwa = 9;
    public const int ePref_Renga = 10;
    public const int ePref_HibiBlock = 11;
    public const int ePref_Nezumi = 12;
    public const int ePref_Feather = 13;
    public const int ePref_Water = 14;
    public const int ePref_Karasu = 15;
    public const int ePref_WaterCeiling = 16;
    public const int ePref_OneUp = 17;
    public const int ePref_Key = 18;
    public const int ePref_KeyBlock = 19;
    public const int ePref_Star = 20;
    public const int ePref_BlockBreakEffect = 21;
    public const int ePref_HardBlock = 22;
    public const int ePref_Saku = 23;
    public const int ePref_EffInvincible = 24;
    public const int ePref_EffGet = 25;
    public const int ePref_EffSuiteki = 26;
    public const int ePref_EffKirimomi = 27;
    public const int ePref_EffDeath = 28;
    /// <summary>
    /// A slot count rather than a prefab, so valid indices run from 0 to 28.
    /// </summary>
    public const int ePref_Max = 29;

    // 別名.
    public const int ePref_Goal = ePref_GoalBlock;
    /// <summary>
    /// Each of these shares the slot of the constant it names; ePref_map_tamaiwa, for instance, is
    /// 11 and returns gPref_HibiBlock.
    /// </summary>
    public const int ePref_itemKey = ePref_Key;
    public const int ePref_map_tamaiwa = ePref_HibiBlock;
    public const int ePref_map_tamaiwa_hard = ePref_HardBlock;
    public const int ePref_eff_iwatubuteyu = ePref_BlockBreakEffect;
    /// <summary>
    /// Path values reuse the slot constants, so casting one to int gives a GetPref index;
    /// OBJ_ROUND_ROCK becomes 9 and selects gPref_Iwa.
    /// </summary>
    public enum Path {
        OBJ_STAR = ePref_Star,
        OBJ_ROUND_ROCK = ePref_Iwa,
        OBJ_SCORE_ITEM = ePref_Feather,
        OBJ_ONE_UP = ePref_OneUp,
    };

    /// <summary>
    /// Start fills gPrefBuf in this order. Adding or moving a member shifts every later slot, so
    /// the public constants above must be changed with it.
    /// </summary>
    private enum ePrefID {
        ePref_Block,    //ブロック
        ePref_BlockRenga,    //レンガブロック
        ePref_BlockIwa,    //ブロック岩
        ePref_LineStart,
        ePref_LineBody ,
        ePref_LineEnd,
        ePref_Kiwi,
        ePref_GoalBlock,
        ePref_Toge,
        ePref_Iwa,
        ePref_Renga,
        ePref_HibiBlock,    //ひびブロック
        ePref_Nezumi ,
        ePref_Feather,  //アイテム：羽
        ePref_Water,    //オブジェクト：水
        ePref_Karasu,
        ePref_WaterCeiling, //水天井
        ePref_OneUp,
        ePref_Key,
        ePref_KeyBlock,
        ePref_Star,
        ePref_BlockBreakEffect,
        ePref_HardBlock,
        ePref_Saku,
        ePref_EffInvincible,
        ePref_EffGet,
        ePref_EffSuiteki,
        ePref_EffKirimomi,
        ePref_EffDeath,

        /// <summary>
        /// Last member, so its value of 29 equals the member count and sizes gPrefBuf.
        /// </summary>
        ePref_Max
    };
    /// <summary>
    /// Assigned in the inspector; a field left empty leaves a null in its gPrefBuf slot.
    /// </summary>
    public Transform gPref_Kiwi;
    public Transform gPref_Block;
    public Transform gPref_BlockRenga;
    public Transform gPref_BlockIwa;
    public Transform gPref_LineStart;
    public Transform gPref_LineBody;
    public Transform gPref_LineEnd;
    public Transform gPref_GoalBlock;
    public Transform gPref_Toge;
    public Transform gPref_Iwa;
    public Transform gPref_Renga;
    public Transform gPref_HibiBlock;
    public Transform gPref_Nezumi;
    public Transform gPref_Feather;
    public Transform gPref_Water;
    public Transform gPref_Karasu;
    public Transform gPref_WaterCeiling;
    public Transform gPref_OneUp;
    public Transform gPref_Key;
    public Transform gPref_KeyBlock;
    public Transform gPref_Star;
    public Transform gPref_BlockBreakEffect;
    public Transform gPref_HardBlock;
    public Transform gPref_Saku;
    public Transform gPref_EffInvincible;
    public Transform gPref_EffGet;
    public Transform gPref_EffSuiteki;
    public Transform gPref_EffKirimomi;
    public Transform gPref_EffDeath;

    /// <summary>
    /// Rebuilt in Start, so any value set in the inspector is replaced.
    /// </summary>
    public Transform[]  gPrefBuf = null;

    [SerializeField] public GameObject gPref_Block2 = null; //ブロック
    /// <summary>
    /// Most recently started instance; the static getters read through it.
    /// </summary>
    public static KiwiResource gpInst = null;
    /// <summary>
    /// Returns the block prefab from the registered instance, or null when none has started.
    /// </summary>
    public static Transform GetPref_Block(){
        if (gpInst)
        {
            return gpInst.gPref_Block;
        }

        return null;
    }

    /// <summary>
    /// Returns the prefab at idx from the registered instance, or null when none has started. idx
    /// must lie in 0 to ePref_Max - 1, since the array access has no guard.
    /// </summary>
    public static Transform GetPref(int idx)
    {
        if (gpInst)
        {
            return gpInst.gPrefBuf[idx];
        }

        return null;
    }

    // Use this for initialization
    void Start () {
        // A previously registered instance is destroyed so that gpInst refers to the newest one.
        if (KiwiResource.gpInst != null)
        {//すでに先に起動しているものがあれば破棄する
            GameObject.Destroy(KiwiResource.gpInst);
        }
        KiwiResource.gpInst = this;

        //プレハブバッファを作る
        gPrefBuf = new Transform[(int)(ePrefID.ePref_Max)];
        // Each slot is indexed by its ePrefID member, so the order of these lines does not matter.
        // Every member up to ePref_EffDeath must appear once, or its slot stays null.
        gPrefBuf[(int)(ePrefID.ePref_Block)] = this.gPref_Block;
        gPrefBuf[(int)(ePrefID.ePref_BlockRenga)] = this.gPref_BlockRenga;
        gPrefBuf[(int)(ePrefID.ePref_BlockIwa)] = this.gPref_BlockIwa;
        gPrefBuf[(int)(ePrefID.ePref_LineStart)] = this.gPref_LineStart;
        gPrefBuf[(int)(ePrefID.ePref_LineBody)] = this.gPref_LineBody;
        gPrefBuf[(int)(ePrefID.ePref_LineEnd)] = this.gPref_LineEnd;
        gPrefBuf[(int)(ePrefID.ePref_Kiwi)] = this.gPref_Kiwi;
        gPrefBuf[(int)(ePrefID.ePref_GoalBlock)] = this.gPref_GoalBlock;
        gPrefBuf[(int)(ePrefID.ePref_Toge)] = this.gPref_Toge;
        gPrefBuf[(int)(ePrefID.ePref_Iwa)] = this.gPref_Iwa;
        gPrefBuf[(int)(ePrefID.ePref_Renga)] = this.gPref_Renga;
        gPrefBuf[(int)(ePrefID.ePref_HibiBlock)] = this.gPref_HibiBlock;
        gPrefBuf[(int)(ePrefID.ePref_Nezumi)] = this.gPref_Nezumi;
        gPrefBuf[(int)(ePrefID.ePref_Feather)] = this.gPref_Feather;
        gPrefBuf[(int)(ePrefID.ePref_Water)] = this.gPref_Water;
        gPrefBuf[(int)(ePrefID.ePref_Karasu)] = this.gPref_Karasu;
        gPrefBuf[(int)(ePrefID.ePref_WaterCeiling)] = this.gPref_WaterCeiling;
        gPrefBuf[(int)(ePrefID.ePref_OneUp)] = this.gPref_OneUp;
        gPrefBuf[(int)(ePrefID.ePref_Key)] = this.gPref_Key;
        gPrefBuf[(int)(ePrefID.ePref_KeyBlock)] = this.gPref_KeyBlock;
        gPrefBuf[(int)(ePrefID.ePref_Star)] = this.gPref_Star;
        gPrefBuf[(int)(ePrefID.ePref_BlockBreakEffect)] = this.gPref_BlockBreakEffect;
        gPrefBuf[(int)(ePrefID.ePref_HardBlock)] = this.gPref_HardBlock;
        gPrefBuf[(int)(ePrefID.ePref_Saku)] = this.gPref_Saku;
        gPrefBuf[(int)(ePrefID.ePref_EffInvincible)] = this.gPref_EffInvincible;
        gPrefBuf[(int)(ePrefID.ePref_EffGet)] = this.gPref_EffGet;
        gPrefBuf[(int)(ePrefID.ePref_EffSuiteki)] = this.gPref_EffSuiteki;
        gPrefBuf[(int)(ePrefID.ePref_EffKirimomi)] = this.gPref_EffKirimomi;
        gPrefBuf[(int)(ePrefID.ePref_EffDeath)] = this.gPref_EffDeath;

    }

    // Update is called once per frame
    void Update () {
	
	}
}
