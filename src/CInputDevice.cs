/*
 * Turns the left and right mouse buttons into two bit masks, one for held and one for just
 * pressed. Server rebuilds both masks and the two getters read them, so Server should run once per
 * frame before those reads. Initialize zeroes both masks.
 */
using UnityEngine;

class CInputDevice : PjGlobal
{
	public const uint BUTTON_A = 0x00000010;
	public const uint BUTTON_B = 0x00000020;
	public const uint INP_A = BUTTON_A;

	static uint mBtnHold = 0;
	static uint mBtnTrig = 0;

	/*---------------------------------------------------------------------*/

	public static bool Initialize()
	{
		mBtnHold = 0;
		mBtnTrig = 0;

		return true;
	}

	public static void FinalizeEx()
	{
	}

	public static void Server()
	{
		// Button index 0 maps to BUTTON_A and index 1 to BUTTON_B; Unity reports these indices as
		// the left and right mouse buttons.
		for (int ii = 0; ii < 2; ii++)
		{
			bool bPush = Input.GetMouseButton(ii);
			uint uButton = 0;
			switch (ii)
			{
				case 0:
					uButton = BUTTON_A;
					break;
				case 1:
					uButton = BUTTON_B;
					break;
			}

			if (bPush)
			{
				// Trigger bit is set on the first frame of a press only; hold stays set while held.
				if (!PjGlobal.PSTM_TEST_BIT(mBtnHold, uButton))
				{
					PjGlobal.PSTM_SET_BIT(ref mBtnTrig, uButton);
				}
				else
				{
					PjGlobal.PSTM_CLEAR_BIT(ref mBtnTrig, uButton);
				}

				PjGlobal.PSTM_SET_BIT(ref mBtnHold, uButton);
			}
			else
			{
				PjGlobal.PSTM_CLEAR_BIT(ref mBtnTrig, uButton);
				PjGlobal.PSTM_CLEAR_BIT(ref mBtnHold, uButton);
			}
		}
	}

	public static uint GetButtonHold() { return mBtnHold; }
	public static uint GetButtonTrigger() { return mBtnTrig; }
}
