using UnityEngine;

/// <summary>
/// 動作モードのインターフェース
/// </summary>
interface IActModeInterface
{
	/// <summary>
	/// 内部のモードに応じた処理を実行する。
	/// </summary>
	/// <param name="mode">対象の更新モード</param>
	/// <param name="act">対象のアクションモード</param>
	void ActExec(int mode, PjGlobal.EActModeID act);
}

/// <summary>
/// カメラの動作インターフェース
/// </summary>
interface ICameraAlgorithm
{
	/// <summary>
	/// カメラの情報から初期化処理を行う。
	/// </summary>
	void Init(SCameraInfo camera);
	
	/// <summary>
	/// カメラの更新を行う。
	/// </summary>
	void Update(SCameraInfo dst_camera_info);
}
