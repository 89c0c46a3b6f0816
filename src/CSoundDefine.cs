//----------------------------------------------------------------------------
//  CSoundDefine.
//	サウンドＩＤ定義.
//----------------------------------------------------------------------------
class CSoundDefine
{
	public enum SOUND_GLOBAL_ID
	{
		/// <summary>
		/// The member takes PjGlobal's rock-on-ground sound id, so casting it to int gives that id.
		/// </summary>
		GLB_SE_OBJ_MOVE	= PjGlobal.SND_OBJ_ROCK_GROUND,	// 岩と地面の接触.
	};
}
