/*
 * Keeps a fixed-capacity array of collider and id pairs sorted in ascending id order, handing out
 * ids from a counter that wraps to zero. Registration appends when the counter is above the last
 * id and prepends when it is below the first. Otherwise a recursive bisection finds the insertion
 * slot, skipping ids found at the range ends. Release and lookup bisect the same sorted range.
 * Create allocates the array, and Dispose deletes every stored collider.
 */
using System;

internal class CCharaColliIDManager : PjGlobal, IDisposable
{
	public CCharaColliIDManager()
	{
		mpEntryWork = null;
		mEntryNum = 0u;
		mEntryMax = 0u;
		mGenerateID = 0u;
	}

	/// <summary>
	/// Moves count entries from src_idx to dst_idx. It copies back to front when moving right and
	/// front to back when moving left, so overlapping entries are read before they are overwritten.
	/// </summary>
	private void memmove_a(uint dst_idx, uint src_idx, uint count)
	{
		if (mpEntryWork != null)
		{
			if (dst_idx == src_idx)
			{
				return;
			}
			if (src_idx < dst_idx)
			{
				// Starts past the end of both ranges, so the last entry is copied first. For dst
				// 1, src 0, count 3 it copies [2]->[3], [1]->[2], [0]->[1].
				dst_idx += count;
				src_idx += count;
				for (uint ii = 0u; ii < count; ii++)
				{
					dst_idx--;
					src_idx--;
					mpEntryWork[dst_idx] = mpEntryWork[src_idx];
				}
			}
			else
			{
				for (uint ii = 0u; ii < count; ii++)
				{
					mpEntryWork[dst_idx] = mpEntryWork[src_idx];
					dst_idx++;
					src_idx++;
				}
			}
		}
	}

	/// <summary>
	/// Returns null when the array cannot be set up, deleting the partly built object.
	/// </summary>
	public static CCharaColliIDManager Create(uint entry_max)
	{
		CCharaColliIDManager cCharaColliIDManager = new CCharaColliIDManager();
		if (cCharaColliIDManager == null)
		{
			return null;
		}
		if (!cCharaColliIDManager.CreateEntryWork(entry_max))
		{
			PSTM_SAFE_DELETE(cCharaColliIDManager);
			return null;
		}
		return cCharaColliIDManager;
	}

	public static void Delete(CCharaColliIDManager pManager)
	{
		PSTM_SAFE_DELETE(pManager);
	}

	~CCharaColliIDManager()
	{
	}

	public void Dispose()
	{
		ReleaseEntryWork();
	}

	/// <summary>
	/// The array length becomes the capacity, and mEntryNum stays zero.
	/// </summary>
	private bool CreateEntryWork(uint entry_max)
	{
		mpEntryWork = new SCharaColliEntryWork[entry_max];
		if (mpEntryWork == null)
		{
			return false;
		}
		mEntryMax = entry_max;
		return true;
	}

	private void ReleaseEntryWork()
	{
		if (0u < mEntryNum)
		{
			// Only slots below mEntryNum hold live entries.
			for (uint ii = 0u; ii < mEntryNum; ii++)
			{
				PSTM_SAFE_DELETE(mpEntryWork[ii].colli_ptr);
			}
		}
		mpEntryWork = null;
		mEntryNum = 0u;
		mEntryMax = 0u;
	}

	/// <summary>
	/// Returns the new id, or CHARACOLLI_ID_NULL when there is no array or no free slot.
	/// </summary>
	public CHARACOLLI_ID EntryCharaColliID(NCharaColliSystem_Struct.SCharaColliTreeBase pColli)
	{
		if (mpEntryWork == null)
		{
			return CHARACOLLI_ID.CHARACOLLI_ID_NULL;
		}
		if (mEntryNum >= mEntryMax)
		{
			return CHARACOLLI_ID.CHARACOLLI_ID_NULL;
		}
		CHARACOLLI_ID result = mGenerateID;
		if (mEntryNum == 0)
		{
			mpEntryWork[mEntryNum].colli_ptr = pColli;
			mpEntryWork[mEntryNum].colli_id = mGenerateID;
		}
		else
		{
			uint last_no = mEntryNum - 1;
			// The counter is above the largest id, so appending keeps the order.
			if (mpEntryWork[last_no].colli_id < mGenerateID)
			{
				mpEntryWork[mEntryNum].colli_ptr = pColli;
				mpEntryWork[mEntryNum].colli_id = mGenerateID;
			}
			else if (mpEntryWork[0].colli_id > mGenerateID)
			{
				// After wraparound the counter can be below the smallest id, so every entry shifts
				// right one slot.
				memmove_a(1u, 0u, mEntryNum);
				mpEntryWork[0].colli_ptr = pColli;
				mpEntryWork[0].colli_id = mGenerateID;
			}
			else
			{
				// The helper may advance mGenerateID past ids that are in use, so its return value
				// is the real id.
				result = EntryCharaColliIDReflex(pColli, 0u, last_no);
			}
		}
		mEntryNum++;
		mGenerateID++;
		// The counter wraps at uint.MaxValue, so that value is never issued.
		if (mGenerateID >= uint.MaxValue)
		{
			mGenerateID = 0u;
		}
		return result;
	}

	public void ReleaseCharaColliID(CHARACOLLI_ID c_id)
	{
		// The count drops only when the helper found and removed the id.
		if (mpEntryWork != null && mEntryNum > 0 && ReleaseCharaColliIDReflex(c_id, 0u, mEntryNum - 1))
		{
			mEntryNum--;
		}
	}

	public NCharaColliSystem_Struct.SCharaColliTreeBase GetCharaColliPtr(CHARACOLLI_ID c_id)
	{
		if (mpEntryWork == null || mEntryNum == 0)
		{
			return null;
		}
		return GetCharaColliPtrReflex(c_id, 0u, mEntryNum - 1);
	}

	/// <summary>
	/// Narrows the range while the counter stays between the ids at its ends. For ids 1,3,5,8 and
	/// counter 4 the range goes (0,3), (1,3), (1,2), then inserts at 2, giving 1,3,4,5,8.
	/// </summary>
	private CHARACOLLI_ID EntryCharaColliIDReflex(NCharaColliSystem_Struct.SCharaColliTreeBase pColli, uint start_no, uint end_no)
	{
		// The counter matches an id at one end, so it advances and the search retries.
		if (mpEntryWork[start_no].colli_id == mGenerateID || mpEntryWork[end_no].colli_id == mGenerateID)
		{
			mGenerateID++;
			// On wrap it restarts from zero with the same prepend test as the public method.
			if (mGenerateID >= uint.MaxValue)
			{
				mGenerateID = 0u;
				if (mpEntryWork[0].colli_id > mGenerateID)
				{
					memmove_a(1u, 0u, mEntryNum);
					mpEntryWork[0].colli_ptr = pColli;
					mpEntryWork[0].colli_id = mGenerateID;
					return mGenerateID;
				}
				return EntryCharaColliIDReflex(pColli, 0u, mEntryNum - 1);
			}
			if (mpEntryWork[mEntryNum - 1].colli_id < mGenerateID)
			{
				mpEntryWork[mEntryNum].colli_ptr = pColli;
				mpEntryWork[mEntryNum].colli_id = mGenerateID;
				return mGenerateID;
			}
			return EntryCharaColliIDReflex(pColli, start_no, mEntryNum - 1);
		}
		uint mid_no = (start_no + end_no) / 2;
		// The range is two adjacent slots, so the entry goes at end_no, between them.
		if (start_no == mid_no)
		{
			memmove_a(end_no + 1, end_no, mEntryNum - end_no);
			mpEntryWork[end_no].colli_ptr = pColli;
			mpEntryWork[end_no].colli_id = mGenerateID;
			return mGenerateID;
		}
		if (mpEntryWork[mid_no].colli_id < mGenerateID)
		{
			return EntryCharaColliIDReflex(pColli, mid_no, end_no);
		}
		return EntryCharaColliIDReflex(pColli, start_no, mid_no);
	}

	/// <summary>
	/// On a match the later entries shift left and the vacated last slot is cleared. Returns false
	/// when the id is absent.
	/// </summary>
	private bool ReleaseCharaColliIDReflex(CHARACOLLI_ID c_id, uint start_no, uint end_no)
	{
		if (mpEntryWork[start_no].colli_id == c_id)
		{
			memmove_a(start_no, start_no + 1, mEntryNum - start_no - 1);
			mpEntryWork[mEntryNum - 1].Init();
			return true;
		}
		if (mpEntryWork[end_no].colli_id == c_id)
		{
			memmove_a(end_no, end_no + 1, mEntryNum - end_no - 1);
			mpEntryWork[mEntryNum - 1].Init();
			return true;
		}
		// Because the array is sorted, an id outside the end ids cannot be present.
		if (mpEntryWork[start_no].colli_id < c_id && mpEntryWork[end_no].colli_id > c_id)
		{
			uint mid_no = (start_no + end_no) / 2;
			// With adjacent ends, mid equals start and no unchecked slot remains.
			if (start_no < mid_no)
			{
				if (mpEntryWork[mid_no].colli_id < c_id)
				{
					return ReleaseCharaColliIDReflex(c_id, mid_no, end_no);
				}
				return ReleaseCharaColliIDReflex(c_id, start_no, mid_no);
			}
		}
		return false;
	}

	/// <summary>
	/// Uses the same bisection as release and returns the stored collider or null.
	/// </summary>
	private NCharaColliSystem_Struct.SCharaColliTreeBase GetCharaColliPtrReflex(CHARACOLLI_ID c_id, uint start_no, uint end_no)
	{
		if (mpEntryWork[start_no].colli_id == c_id)
		{
			return mpEntryWork[start_no].colli_ptr;
		}
		if (mpEntryWork[end_no].colli_id == c_id)
		{
			return mpEntryWork[end_no].colli_ptr;
		}
		if (mpEntryWork[start_no].colli_id < c_id && mpEntryWork[end_no].colli_id > c_id)
		{
			uint mid_no = (start_no + end_no) / 2;
			if (start_no < mid_no)
			{
				if (mpEntryWork[mid_no].colli_id < c_id)
				{
					return GetCharaColliPtrReflex(c_id, mid_no, end_no);
				}
				return GetCharaColliPtrReflex(c_id, start_no, mid_no);
			}
		}
		return null;
	}

	/// <summary>
	/// Sorted ascending by colli_id over the first mEntryNum slots.
	/// </summary>
	private SCharaColliEntryWork[] mpEntryWork;

	private uint mEntryNum;

	private uint mEntryMax;

	/// <summary>
	/// Next candidate id, advanced after every registration.
	/// </summary>
	private uint mGenerateID;

	/// <summary>
	/// Init resets a slot to empty, with a null collider and CHARACOLLI_ID_NULL.
	/// </summary>
	private struct SCharaColliEntryWork
	{
		public SCharaColliEntryWork(NCharaColliSystem_Struct.SCharaColliTreeBase ptr, CHARACOLLI_ID id)
		{
			colli_ptr = ptr;
			colli_id = id;
		}

		public void Init()
		{
			colli_ptr = null;
			colli_id = CHARACOLLI_ID.CHARACOLLI_ID_NULL;
		}

		public NCharaColliSystem_Struct.SCharaColliTreeBase colli_ptr;

		public CHARACOLLI_ID colli_id;
	}
}
