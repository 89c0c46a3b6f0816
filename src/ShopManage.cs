/*
 * Handles in-app purchases through the GoogleIAB plugin as a persistent singleton component.
 * Callers use the static entry points: RequestBuy or RequestDialog sets a flag, Update moves a
 * state machine through the matching steps, and the caller polls ExecBuy or ExecDialog and then
 * reads the result. Plugin events report billing support, restore owned items from the inventory
 * query into GlobalDataManage, and end purchases. Only one request is accepted at a time, and none
 * before billing support has been reported.
 */
using UnityEngine;
using System.Collections.Generic;

public class ShopManage : MonoBehaviour
{
	private AndroidJavaClass activityClass;
	private AndroidJavaObject activityInst;

	/// <summary>
	/// eItem index of the pending purchase; the failure handler also uses it to check what was
	/// being bought.
	/// </summary>
	private int mBuyItemIdx;
	private bool mBuyExec = false;
	private bool mBuyResult = false;
	private bool mDialogExec = false;
	private bool mDialogResult = false;
	private bool mErrorExec = false;
	public enum eBuyState
	{
		None = 0,
		Exec,
		Success,
		Failed
	}

	//***プロダクト種類***
	public enum eItem		//ゲーム内のアイテム番号
	{
		None = -1,
		ExtraStage = 0,		//おまけステージ
		Costume0,			//コスチューム
		Costume1,			//
		Costume2,			//
		Costume3,			//
		Costume4,			//
		Costume5,			//
		FullGame,			//全機能解放

		Max
	};
	/// <summary>
	/// Product IDs indexed by eItem for the full app type; mItemIDBufLite holds the IDs for the
	/// other app type in the same order.
	/// </summary>
	string [] mItemIDBuf =
	{
		"prmkiwi_extrastage","prmkiwi_costume0","prmkiwi_costume1","prmkiwi_costume2",
		"prmkiwi_costume3","prmkiwi_costume4","prmkiwi_costume5","prmkiwi_fullgame",
	};
	string [] mItemIDBufLite =
	{
		"kiwi_extrastage","kiwi_costume0","kiwi_costume1","kiwi_costume2",
		"kiwi_costume3","kiwi_costume4","kiwi_costume5","kiwi_fullgame",
	};
	string mCommodityID = "IvyTheKiwi";
	string mPublicKey = "YOUR_GOOGLE_PLAY_PUBLIC_KEY";
	string mPublicKeyLite = "YOUR_GOOGLE_PLAY_PUBLIC_KEY_LITE";

	public Transform gpStoreKitManager;
 	static ShopManage gpInst = null;
	/// <summary>
	/// Keeps the first instance across scene loads and destroys the GameObject of any later copy,
	/// so the static methods reach a single instance.
	/// </summary>
	void Awake()
	{
		if( gpInst != null ){
			Destroy(this.gameObject);
		} else {
			gpInst = this;
			DontDestroyOnLoad(gpInst);
		}
	}

	/// <summary>
	/// 初期化済みかどうかを返す
	/// </summary>
	/// <returns></returns>
	public static bool IsInitialized()
	{
		// With no instance, each static entry point reports a neutral outcome: true here and in
		// the methods below, and false only from GetDialogResult.
		if (gpInst != null) {
			return gpInst.isInitialized ();
		} else {
			return true;
		}
	}
	/// <summary>
	/// 課金リクエスト
	/// </summary>
	/// <param name="item_id">eItem型の番号</param>
	/// <returns>リクエスト正常か</returns>
	public static bool RequestBuy( eItem item_id )
	{
		if (gpInst != null) {
			return gpInst.requestBuy (item_id);
		} else {
			return true;
		}
	}
	/// <summary>
	/// 課金処理実行
	/// </summary>
	/// <returns>実行中は true、完了すれば false</returns>
	public static bool ExecBuy()
	{
		// Returns true once neither a purchase nor an error dialog is pending, so callers keep
		// polling while it is false.
		if (gpInst != null) {
			return gpInst.execBuy ();
		} else {
			return true;
		}
	}
	/// <summary>
	/// 課金結果取得
	/// </summary>
	/// <returns>課金成功:true 課金失敗:false</returns>
	public static bool GetBuyResult()
	{
		if (gpInst != null) {
			return gpInst.getBuyResult ();
		} else {
			return true;
		}
	}

	/// <summary>
	/// ダイアログ表示のリクエスト
	/// </summary>
	/// <returns>リクエスト正常か</returns>
	public static bool RequestDialog()
	{
		if (gpInst != null) {
			return gpInst.requestDialog ();
		} else {
			return true;
		}
	}
	/// <summary>
	/// ダイアログ表示処理実行
	/// </summary>
	/// <returns>実行中は true、完了すれば false</returns>
	public static bool ExecDialog()
	{
		if (gpInst != null) {
			return gpInst.execDialog ();
		} else {
			return true;
		}
	}
	/// <summary>
	/// ダイアログ結果取得
	/// </summary>
	/// <returns>表示したら true</returns>
	public static bool GetDialogResult()
	{
		if (gpInst != null) {
			return gpInst.getDialogResult ();
		} else {
			return false;
		}
	}

	void DebugLog(string text)
	{
	}

	void Start() {
		// Attaches this thread to the JVM before the Java calls, fetches the activity's static
		// s_Inst and passes it this GameObject's name.
		AndroidJNI.AttachCurrentThread();

		activityClass 	= new AndroidJavaClass( "com.dalvador.kiwi.DialogActivity" );
		activityInst  	= activityClass.GetStatic<AndroidJavaObject>( "s_Inst" );
		
		activityInst.Call( "InitSendMessage", this.gameObject.name );



		//---------------------
		//inappbilling初期化
		mInitFlag = false;
		mSupportFlag = false;
		mBuyItemIdx = -1;
		mBuyExec = false;
		mBuyResult = false;
		mDialogExec = false;
		mDialogResult = false;
		mErrorExec = false;
		// Update stays in Start mode until a billing support callback sets mInitFlag.
		mMode = eMode.Start;

		GoogleIABManager.billingSupportedEvent +=ShopManage_Supported;
		GoogleIABManager.billingNotSupportedEvent +=ShopManage_NotSupported;
		GoogleIABManager.queryInventorySucceededEvent +=ShopManage_InventorySuccess;
		GoogleIABManager.queryInventoryFailedEvent +=ShopManage_InventoryFailed;
		GoogleIABManager.purchaseSucceededEvent +=ShopManage_PurchaseSuccess;
		GoogleIABManager.purchaseFailedEvent +=ShopManage_PurchaseFailed;

		// The public key and product list depend on the app type; the inventory and purchase
		// handlers repeat the same check, so their indices line up with eItem.
		if( GlobalDataManage.IsAppTypeFull() ){
			GoogleIAB.init( mPublicKey );
			GoogleIAB.queryInventory( mItemIDBuf );
		} else {
			GoogleIAB.init( mPublicKeyLite );
			GoogleIAB.queryInventory( mItemIDBufLite );
		}
	}
	
	/// <summary>
	/// Removes the same handlers added in Start so a destroyed instance gets no plugin events.
	/// </summary>
	void OnDestroy()
	{
		GoogleIABManager.billingSupportedEvent -=ShopManage_Supported;
		GoogleIABManager.billingNotSupportedEvent -=ShopManage_NotSupported;
		GoogleIABManager.queryInventorySucceededEvent -=ShopManage_InventorySuccess;
		GoogleIABManager.queryInventoryFailedEvent -=ShopManage_InventoryFailed;
		GoogleIABManager.purchaseSucceededEvent -=ShopManage_PurchaseSuccess;
		GoogleIABManager.purchaseFailedEvent -=ShopManage_PurchaseFailed;
	}

	bool isInitialized()
	{
		return mInitFlag;
	}
	bool requestBuy( eItem item_id )
	{
		// Rejected while uninitialized or while any purchase, dialog or error is in progress;
		// false means the request was not taken.
		if( !mInitFlag
			|| mBuyExec
			|| mDialogExec
			|| mErrorExec ){
			return false;
		}

		//サポートされていない場合は失敗
		if (!mSupportFlag) {
			// When billing is unsupported, the request is accepted but becomes an error dialog;
			// ExecBuy stays false until that dialog closes, and GetBuyResult then returns false.
			mErrorExec = true;
			mBuyExec = false;
			mBuyResult = false;
			return true;
		}

		//リクエスト
		int item_idx = (int)item_id;

		// The range check excludes None and Max, which have no product ID.
		if( item_idx < 0 || item_idx >= (int)eItem.Max ){
			return false;
		}

		mBuyItemIdx = item_idx;
		mBuyExec = true;
		mBuyResult = false;
		return true;
	}
	bool execBuy()
	{
		return !mBuyExec && !mErrorExec;
	}
	bool getBuyResult()
	{
		return mBuyResult;
	}

	bool requestDialog()
	{
		if( !mInitFlag
			|| mBuyExec
			|| mDialogExec
			|| mErrorExec ){
			return false;
		}

		mDialogExec = true;
		mDialogResult = false;
		return true;
	}
	bool execDialog()
	{
		// True once the dialog flow has finished.
		return !mDialogExec;
	}
	bool getDialogResult()
	{
		return mDialogResult;
	}

	void Update()
	{
		switch( mMode )
		{
		case eMode.Start:
			if( mInitFlag ){
				mMode = eMode.Exec;
			}
			break;
		case eMode.Exec:
			// A purchase is handled before a dialog, and a dialog before an error, when more than
			// one flag is set.
			if( mBuyExec ){
				mMode = eMode.Buy_Start;
			} else if( mDialogExec ){
				mMode = eMode.Dialog_Start;
			} else if( mErrorExec ){
				mMode = eMode.Error_Start;
			}
			break;

		case eMode.Buy_Start:
			{
				mBuyResult = false;
				mMode = eMode.Buy_Payment;
			}
			break;
		case eMode.Buy_Payment:
			{
				// ShopManage_PurchaseProduct returns true, so the flow waits in Buy_Issue until a
				// purchase callback sets Buy_End.
				if( ShopManage_PurchaseProduct( mBuyItemIdx ) ){
					mMode = eMode.Buy_Issue;
				} else {
					mMode = eMode.Buy_End;
				}
			}
			break;
		case eMode.Buy_Issue:
			break;
		// Clearing mBuyExec here is what lets ExecBuy report completion.
		case eMode.Buy_End:
			mMode = eMode.Exec;
			mBuyExec = false;
			break;

		case eMode.Dialog_Start:
			mDialogResult = false;
			mMode = eMode.Dialog_Wait;
			break;
		// The dialog flow shows nothing itself; it passes through three Update calls and then
		// reports the dialog as shown.
		case eMode.Dialog_Wait:
			mDialogResult = true;
			mMode = eMode.Dialog_End;
			break;
		case eMode.Dialog_End:
			mMode = eMode.Exec;
			mDialogExec = false;
			break;

		// Shows a localized failure message through the Java activity; Error_Wait then polls until
		// the activity reports that it has closed.
		case eMode.Error_Start:
			if( GlobalDataManage.IsLanguageJP() ){
				activityInst.Call<bool>( "DispDialog", string.Empty, "リクエストを完了できませんでした。" );
			} else {
				activityInst.Call<bool>( "DispDialog", string.Empty, "We could not complete your request." );
			}
			mMode = eMode.Error_Wait;
			break;
		case eMode.Error_Wait:
			if( !CheckDialogOpen() ){
				mMode = eMode.Error_End;
			}
			break;
		case eMode.Error_End:
			mMode = eMode.Exec;
			mErrorExec = false;
			break;
		case eMode.End:
			break;
		}
	}

	private bool CheckDialogOpen()
	{
		return activityInst.Call<bool>( "CheckDialogOpen" );
	}

	//inappbilling
	enum eMode
	{
		Start = 0,
		Exec,
		Buy_Start,
		Buy_Payment,
		Buy_Issue,
		Buy_End,
		Dialog_Start,
		Dialog_Wait,
		Dialog_End,
		Error_Start,
		Error_Wait,
		Error_End,
		End
	}

	eMode mMode;
	bool mInitFlag = false;
	bool mSupportFlag = false;

	/// <summary>
	/// Either support callback marks initialization as done, but only this one allows real
	/// purchases.
	/// </summary>
	public void ShopManage_Supported() {
		mInitFlag = true;
		mSupportFlag = true;
	}
	public void ShopManage_NotSupported( string error ) {
		mInitFlag = true;
		mSupportFlag = false;
	}
	/// <summary>
	/// Each owned product is matched against the ID list for the current app type and unlocked.
	/// FullGame and ExtraStage open their content, and any other index i is costume i - 1, so index
	/// 3 unlocks costume 2. Save data is written after each match.
	/// </summary>
	public void ShopManage_InventorySuccess( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus ) {

		foreach( var purchse in purchases ) {
			DebugLog( "purchase : " + purchse );

			if( GlobalDataManage.IsAppTypeFull() ){
				for( int i=0;i<mItemIDBuf.Length;i++ ){
					if( mItemIDBuf[i] == purchse.productId ){
						switch( (eItem)i ){
						case eItem.FullGame:
							GlobalDataManage.OpenFullGame();
							break;
						case eItem.ExtraStage:
							GlobalDataManage.OpenExtraStage();
							break;
						default:
							GlobalDataManage.SetCostumeEnable( i - 1 );
							break;
						}
						GlobalDataManage.SaveAll();

						break;
					}
				}
			} else {
				for( int i=0;i<mItemIDBufLite.Length;i++ ){
					if( mItemIDBufLite[i] == purchse.productId ){
						switch( (eItem)i ){
						case eItem.FullGame:
							GlobalDataManage.OpenFullGame();
							break;
						case eItem.ExtraStage:
							GlobalDataManage.OpenExtraStage();
							break;
						default:
							GlobalDataManage.SetCostumeEnable( i - 1 );
							break;
						}
						GlobalDataManage.SaveAll();

						break;
					}
				}
			}
		}
	}
	public void ShopManage_InventoryFailed( string error ) {
		DebugLog( "InventoryFailed : " + error );
	}

	public bool ShopManage_PurchaseProduct( int product_idx ) {
		DebugLog( "PurchaseProduct : " + product_idx );
		if( GlobalDataManage.IsAppTypeFull() ){
			GoogleIAB.purchaseProduct( mItemIDBuf[product_idx] );
		} else {
			GoogleIAB.purchaseProduct( mItemIDBufLite[product_idx] );
		}
		return true;
	}
	/// <summary>
	/// Setting Buy_End from the callback ends the Buy_Issue wait on the next Update.
	/// </summary>
	public void ShopManage_PurchaseSuccess( GooglePurchase purchase ) {
		DebugLog( "PurchaseSuccess : " + purchase );
		//購入にお金がかかった
		mMode = eMode.Buy_End;
		mBuyResult = true;
	}
	public void ShopManage_PurchaseFailed( string error ) {
		DebugLog( "PurchaseFailed : " + error );
		//購入にお金がかからなかった
		mMode = eMode.Buy_End;
		mBuyResult = false;
		// A failed purchase still counts as a success when GlobalDataManage already has the item
		// unlocked or the error text says it is already owned.
		switch( (eItem)mBuyItemIdx ){
		case eItem.FullGame:
			mBuyResult = GlobalDataManage.IsFullGame();
			break;
		case eItem.ExtraStage:
			mBuyResult = GlobalDataManage.CheckExtraStageOpen();
			break;
		default:
			mBuyResult = GlobalDataManage.CheckCostumeEnable( mBuyItemIdx - 1 );
			break;
		}
		if( error.Contains("Item Already Owned") ){
			mBuyResult = true;
		}
	}
}
