/*
 * Records which map cells hold blocks or damage chips in per-row bitmaps, and builds one model per
 * recorded cell for each render division. Entry sets a bit and raises the entered flag. The next
 * Exec then releases all models and rebuilds them by scanning the whole 256 by 256 grid, so
 * entries made between two Exec calls cost one rebuild. Only player 0 is handled, through one task
 * found by the static task ID. Static helpers push draw and cull-check state to every built model.
 */
using System;
using UnityEngine;

class CBlockManage : CTask
{
	/// <summary>
	/// One row of one cell type: 256 columns packed 8 per byte into 32 bytes, where bit x%8 of byte
	/// x/8 marks column x.
	/// </summary>
	class SColData
	{
		public byte[] data = new byte[DATA_COL_ELEMENT_NUM];

		public SColData()
		{
		}
	}
	
	class SModelData : IDisposable
	{
		public CObjectModelEx mModel;
		public Vector3 mPosition;
		public int mCullCheckInterval;
		
		public SModelData()
		{
			mModel = new CObjectModelEx();
			mPosition = Vector3.zero;
			mCullCheckInterval = 0;
		}
		
		~SModelData()
		{
		}
		
		public void Dispose()
		{
			PjGlobal.PSTM_SAFE_DELETE(mModel);
			mModel = null;
		}
	};
	
	enum eBlockManageState
	{	
		e_eState_Entried		= (1 << 0),
	};

	enum eBlockManageType
	{	
		e_eType_Block			= 0,
		e_eType_DamageLeft		= 1,
		e_eType_DamageRight		= 2,
		e_eType_DamageTop		= 3,
		e_eType_DamageDown		= 4,
		e_eType_Max				= 5,
	};

	enum eBlockManageModel
	{	
		e_eModel_BlockA			= 0,
		e_eModel_BlockB			= 1,
		e_eModel_BlockRenga_A	= 2,
		e_eModel_BlockRenga_B	= 3,
		e_eModel_BlockRock_A	= 4,
		e_eModel_BlockRock_B	= 5,
		e_eModel_Damage			= 6,
		e_eModel_Max			= 7,
	};

	private const float	CHIP_SIZE = CMap.CHIP_SIZE;

	private const int 	WIDTH_MAX = 256;
	private const int 	HEIGHT_MAX = 256;

	public const int	eState_Entried			= 1;

	public const int	eModel_BlockA			= 0;
	public const int	eModel_BlockB			= 1;
	public const int	eModel_BlockRenga_A		= 2;
	public const int	eModel_BlockRenga_B		= 3;
	public const int	eModel_BlockRock_A		= 4;
	public const int	eModel_BlockRock_B		= 5;
	public const int	eModel_Damage			= 6;
	public const int	eModel_Max				= 7;

	public const int	eType_Block				= 0;
	public const int	eType_DamageLeft		= 1;
	public const int	eType_DamageRight		= 2;
	public const int	eType_DamageTop			= 3;
	public const int	eType_DamageDown		= 4;
	public const int	eType_Max				= 5;

	private const int 	DATA_WIDTH = 256;

	private const int	DATA_COL_BIT_SIZE		= 8;
	private const int	DATA_COL_ELEMENT_NUM	= (DATA_WIDTH / DATA_COL_BIT_SIZE);

	/// <summary>
	/// Per-type offset added to the cell position; only plain blocks are lowered, by half of
	/// SCALE_1.
	/// </summary>
	private static readonly Vector3[]	
	trans_offset_tbl = {
		new Vector3(0, -PjGlobal.SCALE_1 * 0.5f, 0),
		new Vector3(0, 0, 0),
		new Vector3(0, 0, 0),
		new Vector3(0, 0, 0),
		new Vector3(0, 0, 0),
	};

	/// <summary>
	/// Per-type Z rotation indexed like the type constants: damage-left and damage-right turn by
	/// plus and minus 90 degrees, damage-down by 180. Plain blocks take their rotation from
	/// GetBlockModelResID instead.
	/// </summary>
	private static readonly Vector3[]	
	rotate_offset_tbl = {
		new Vector3(0, 0, 0),
		new Vector3(0, 0, 90),
		new Vector3(0, 0, -90),
		new Vector3(0, 0, 0),
		new Vector3(0, 0, 180),
	};
	
	private uint mStatus; 
	private uint mEntryNum;
	private uint mModelNum;
	private uint mEntryAllNum;

	private SModelData[] mModelArray;
	/// <summary>
	/// Indexed [y][type], giving 256 rows by 5 types of column bitmaps.
	/// </summary>
	private SColData[][] mDataArray = new SColData[HEIGHT_MAX][];

	private uint mPlayerID;
	/// <summary>
	/// ID of the single live instance, or TASK_ID_NONE. Create refuses a second instance, and
	/// Dispose or Delete reset the ID.
	/// </summary>
	public static TASK_ID	sTaskID = TASK_ID.TASK_ID_NONE;
	private static bool		gDrawSwitch = true;
	
	public CBlockManage(
		CTask pParent,
		uint player_id) : base(pParent)
	{
		mPlayerID = player_id;
		mStatus = 0;

		mEntryNum = 0;
		mEntryAllNum = 0;
		mModelArray = null;

		// Every row and type starts empty, so CheckEntryItem reports no entry until Entry sets a
		// bit.
		for (int y = 0; y < HEIGHT_MAX; y++)
		{
			mDataArray[y] = new SColData[eType_Max];
			for (int type = 0; type < eType_Max; type++)
			{	
				mDataArray[y][type] = new SColData();
				for (int i = 0; i < DATA_COL_ELEMENT_NUM; i++)
				{
					mDataArray[y][type].data[i] = 0;
				}
			}
		}

		gDrawSwitch = true;
	}
	
	public static bool GetDrawSwitch()
	{
		return gDrawSwitch;
	}

	public static bool Create(CTask pParent, uint player_id)
	{
		// Only player 0 gets a manager; any other ID reports success without creating anything.
		if (player_id != 0)
		{
			return true;
		}

		if (sTaskID != TASK_ID.TASK_ID_NONE)
		{
			return false;
		}

		CBlockManage ins = new CBlockManage(pParent, player_id);
		if (ins == null)
		{
			return false;
		}
		sTaskID = ins.SetTaskID();
		return true;
	}
	
	public static void Delete(uint player_id)
	{
		CBlockManage ins = GetInstance(player_id);
		if (ins)
		{
			ins.Kill();
		}

		sTaskID = TASK_ID.TASK_ID_NONE;
	}
	
	public static bool Entry(uint player_id, int chip_type, uint x, uint y)
	{
		if (player_id != 0)
		{
			return false;
		}

		CBlockManage ins = GetInstance(player_id);
		if (ins == null)
		{
			return false;
		}

		// A chip type not listed below keeps e_eType_Max, which SetEntryItem rejects, yet Entry
		// still returns true.
		uint type = (uint)eBlockManageType.e_eType_Max;
		
		switch (chip_type)
		{
		case CMap.CHIP_BLOCK:
			type = (uint)eBlockManageType.e_eType_Block;
			break;
		
		case CMap.CHIP_DAMAGE_LEFT:
			type = (uint)eBlockManageType.e_eType_DamageLeft;
			break;

		case CMap.CHIP_DAMAGE_RIGHT:
			type = (uint)eBlockManageType.e_eType_DamageRight;
			break;
		
		case CMap.CHIP_DAMAGE_TOP:
			type = (uint)eBlockManageType.e_eType_DamageTop;
			break;
			
		case CMap.CHIP_DAMAGE_BOTTOM:
			type = (uint)eBlockManageType.e_eType_DamageDown;
			break;
		}
		
		ins.SetEntryItem(type, x, y);

		return true;
	}

	public static uint GetBlockModelIndex( uint x, uint y )
	{
		int stage_no = CGameManage.GetStageNo();
		return GetModelIndex((uint)eBlockManageType.e_eType_Block, x, y, stage_no);
	}

	/// <summary>
	/// Maps a block model index to a prefab index and a rotation. rot_vec starts cleared. Only the
	/// default case, which covers BlockA and any unlisted index, turns it 180 degrees about Y, so A
	/// and B share one prefab and differ by that turn.
	/// </summary>
	public static int GetBlockModelResID( uint model_idx, out Vector3 rot_vec )
	{
		PjGlobal.Vec3Clear(out rot_vec);
		int res_idx;
		switch(model_idx)
		{
		default:
			rot_vec.y = 180.0f;
			res_idx = KiwiResource.ePref_Block;
			break;
		case (uint)eBlockManageModel.e_eModel_BlockB:
			res_idx = KiwiResource.ePref_Block;
			break;
		case (uint)eBlockManageModel.e_eModel_BlockRenga_A:
			res_idx = KiwiResource.ePref_BlockRenga;
			break;
		case (uint)eBlockManageModel.e_eModel_BlockRenga_B:
			res_idx = KiwiResource.ePref_BlockRenga;
			break;
		case (uint)eBlockManageModel.e_eModel_BlockRock_A:
			res_idx = KiwiResource.ePref_BlockIwa;
			break;
		case (uint)eBlockManageModel.e_eModel_BlockRock_B:
			res_idx = KiwiResource.ePref_BlockIwa;
			break;
		}
		return res_idx;
	}

	public static uint GetBlockGroupID( uint x, uint y, int stage_no )
	{
		uint type = GetModelIndex((uint)eBlockManageType.e_eType_Block, x, y, stage_no);
		return 0;
	}

	public static void SetDrawSwitch(bool sw)
	{
		CBlockManage ins = GetInstance(0);
		if (ins == null)
		{
			return;
		}	
		
		gDrawSwitch = sw;
		ins.SetDrawSwitchCore(sw);
	}
	
	/// <summary>
	/// Walks the first mEntryAllNum slots, which covers every model CreateModel allocated.
	/// </summary>
	public void SetDrawSwitchCore(bool sw)
	{
		if (mModelArray != null)
		{
			for (uint i = 0; i < mEntryAllNum; i++)
			{
				SModelData data = mModelArray[i];
				data.mModel.SetDrawSwitch(sw);
			}
		}
	}
	
	public static void ClearCullCheckInterval()
	{
		CBlockManage ins = GetInstance(0);
		if (ins == null)
		{
			return;
		}	
		
		if (ins.mModelArray == null)
		{
			return;
		}
		
		for (uint i = 0; i < ins.mEntryAllNum; i++)
		{
			ins.mModelArray[i].mCullCheckInterval = 0;
		}
	}


	public static CBlockManage GetInstance(uint player_id)
	{
		// player_id plays no part; the lookup goes by sTaskID alone.
		return (CBlockManage)CTaskSystem.GetTaskPtr((uint)sTaskID);
	}
	
	~CBlockManage()
	{
	}
	
	public override void Dispose()
	{
		// モデルの破棄.
		ReleaseModel();
		
		sTaskID = TASK_ID.TASK_ID_NONE;

		base.Dispose();
	}
	
	public override void Exec()
	{
		// モデル解放、生成.
		if (PjGlobal.PSTM_TEST_BIT(mStatus, (uint)eBlockManageState.e_eState_Entried))
		{
			// Rebuilds from scratch instead of adding models, because the array size depends on
			// mEntryNum. Clearing the flag afterwards makes the rebuild run once per batch of
			// entries.
			ReleaseModel();
			CreateModel();
			PjGlobal.PSTM_CLEAR_BIT(ref mStatus, (uint)eBlockManageState.e_eState_Entried);
		}
	}
	
	public override void Disp()
	{
	}
	
	private bool SetEntryItem(uint type, uint x, uint y)
	{
		if (0 > type || (uint)eBlockManageType.e_eType_Max <= type)
		{
			return false;
		}
		
		SColData col_data = mDataArray[y][type];
		// Sets bit x%8 of byte x/8; for x = 13 that is byte 1, mask 1<<5 = 32. x and y are not
		// range-checked here, so both must be below 256.
		PjGlobal.PSTM_SET_BIT(ref col_data.data[x / (uint)DATA_COL_BIT_SIZE], (byte)(1 << (int)(x % (uint)DATA_COL_BIT_SIZE)));
		mEntryNum++;
		PjGlobal.PSTM_SET_BIT(ref mStatus, (uint)eBlockManageState.e_eState_Entried);

		return true;
	}
	
	private uint CheckEntryItem(uint x, uint y)
	{
		//--- 登録データからチェック.
		for (uint type = 0; type < (uint)eBlockManageType.e_eType_Max; type++)
		{
			// Types are checked in order, so a cell entered under two types reports the lower one.
			// An empty cell falls through to e_eType_Max.
			SColData col_data = mDataArray[y][type];
			if (PjGlobal.PSTM_TEST_BIT(col_data.data[x / (uint)DATA_COL_BIT_SIZE], (uint)(1 << (int)(x % (uint)DATA_COL_BIT_SIZE))))
			{
				return type;
			}
		}
		return (uint)eBlockManageType.e_eType_Max;
	}
	
	private void CreateModel()
	{
		// With no entries nothing is allocated and mModelArray stays null.
		if (mEntryNum == 0)
		{
			return;
		}

		// One model per entry per render division.
		mEntryAllNum = mEntryNum * CRenderManage.GetDivideNum(); 
		mModelArray = new SModelData[mEntryAllNum];
		if (mModelArray == null)
		{
			return;
		}

		for (int i = 0; i < mEntryAllNum; i++)
		{
			mModelArray[i] = new SModelData();
		}

		CMap pMap = CKiwiGame.GetMap(mPlayerID);
		if (pMap == null)
		{
			return;
		}
		
		for (uint y = 0; y < HEIGHT_MAX; y++)
		{
			for (uint x = 0; x < WIDTH_MAX; x++)
			{
				uint type = CheckEntryItem(x, y);
				if (type == (uint)eBlockManageType.e_eType_Max)
				{
					continue;
				}
				
				uint model_idx = GetModelIndex(type, x, y, CGameManage.GetStageInfo().mID);
				uint divide_num = CRenderManage.GetDivideNum();
				for (uint div = 0; div < divide_num; div++)
				{
					// Slots are grouped by division: division d uses the block from d*mEntryNum up
					// to (d+1)*mEntryNum, and mModelNum is the cell's order in the scan. With 10
					// entries and 2 divisions, the fourth cell (mModelNum 3) fills slots 3 and 13.
					SModelData model_data = mModelArray[mModelNum + div * mEntryNum];
		
					CObjectModelEx pModel = model_data.mModel;
					if (pModel != null)
					{
						int res_idx;
						// Damage chips keep this table rotation; for blocks, GetBlockModelResID's
						// out parameter replaces it.
						Vector3 rot_vec = rotate_offset_tbl[type];
						if (model_idx == (uint)eBlockManageModel.e_eModel_Damage)
						{
							res_idx = (int)CCommon.EKiwiRes.eKiwiRes_SheetM;
						}
						else
						{
							res_idx = GetBlockModelResID(model_idx, out rot_vec);
						}
				
						// モデル生成.
						pModel.MakeModel(KiwiResource.GetPref(res_idx));
						// The world position is the cell index times CHIP_SIZE at z 0, plus the
						// type's offset.
						PjGlobal.Vec3Set(out model_data.mPosition, (float)x * CHIP_SIZE, (float)y * CHIP_SIZE, 0);
						PjGlobal.Vec3Add(out model_data.mPosition, model_data.mPosition, trans_offset_tbl[type]);
						pModel.SetMatrix(model_data.mPosition, rot_vec);
						model_data.mModel = pModel;
					}

					model_data.mCullCheckInterval = 0;
				}
				
				// Advances once per entered cell, not per division.
				mModelNum++;
			}
		}					
	}
	
	private void ReleaseModel()
	{
		if (mModelArray != null)
		{
			// Disposes every built model, and resetting mModelNum makes the next CreateModel
			// number cells from 0 again. mEntryNum and the bitmaps are kept, so earlier entries
			// survive a rebuild.
			for (uint i = 0; i < mEntryAllNum; i++)
			{
				if (mModelArray[i] != null)
				{
					mModelArray[i].Dispose();
					mModelArray[i] = null;
				}
			}
		}
		mModelArray = null;
		mModelNum = 0;
	}

	private static uint GetModelIndex(uint type, uint x, uint y, int stage_no)
	{
		uint model_idx = 0;
		switch (type)
		{
		// ダメージ.
		case (uint)eBlockManageType.e_eType_DamageTop:
		case (uint)eBlockManageType.e_eType_DamageDown:
		case (uint)eBlockManageType.e_eType_DamageLeft:
		case (uint)eBlockManageType.e_eType_DamageRight:
			model_idx = (uint)eBlockManageModel.e_eModel_Damage;
			break;
		// ブロック.
		case (uint)eBlockManageType.e_eType_Block:
			//ブロックタイプ.
			int bg = CKiwiMapLoader.ConvStageBg(stage_no);
			switch (bg)
			{
			case CKiwiMapLoader.eStage_BgRenga:
			case CKiwiMapLoader.eStage_BgDebune:
				model_idx = (uint)eBlockManageModel.e_eModel_BlockRenga_A + (x + y) % 2;
				break;
			case CKiwiMapLoader.eStage_BgRock:
			case CKiwiMapLoader.eStage_BgRockA:
			case CKiwiMapLoader.eStage_BgRockB:
				model_idx = (uint)eBlockManageModel.e_eModel_BlockRock_A + (x + y) % 2;
				break;
			default:
				model_idx = (uint)eBlockManageModel.e_eModel_BlockA + (x + y) % 2;
				break;
			}
			break;
		}
		return model_idx;
	}
}
