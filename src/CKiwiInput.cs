//----------------------------------------------------------------------------
//  CKiwiInput.
//	入力ビット定義(SKiwiInputStatus のボタンビットと同じ).
//----------------------------------------------------------------------------
class CKiwiInput
{
	public enum InputButton : uint
	{
		/// <summary>
		/// Each value is one of SKiwiInputStatus's own button bits, not an index.
		/// </summary>
		kLeft	= SKiwiInputStatus.BUTTON_STRING,	// 左ボタン: ひも描き(eTriangleButton).
		kUp		= SKiwiInputStatus.BUTTON_PULL,		// 左ボタン: 引っ張り(eCrossButton).
		kRight	= SKiwiInputStatus.BUTTON_A,		// 右ボタン.
		kDown	= SKiwiInputStatus.BUTTON_B,		// 右ボタン.
	};

	public enum eInputItemString : uint
	{
		/// <summary>
		/// kChatNow shares its bit with kLeft, so testing one bit answers both names.
		/// </summary>
		kChatNow	= SKiwiInputStatus.BUTTON_STRING,	// ひも描きビット.
	};
}
