/*
 * Builds and drives a task tree: a parentless root task whose ten children are fixed group tasks,
 * plus static helpers that map task IDs to tasks through CTaskIDManager. Exec runs the root and
 * its children and marks that a pass has happened, and End then runs the kill check once and
 * clears that mark.
 */
using UnityEngine;


class CTaskSystem : PjGlobal
{
	public const uint MAINTASK_NONE			= 0;
	public const uint MAINTASK_POSTEXEC		= 1;
	
	
	public static CTask TL_MAINGAME;
	public static CTask TL_CAMERA;
	public static CTask TL_PLAYER;
	public static CTask TL_TUTORIAL;
	public static CTask TL_SCENE;
	public static CTask TL_SET;
	public static CTask TL_TEMP;
	public static CTask	TL_WINDOW;
	public static CTask	TL_SUEND;
	
	public static CTask TL_SU = null;
	public static readonly TASK_ID TL_ALL = TASK_ID.TASK_ID_NONE;	// タスクなし.
	
	static CTask mpMainTask;
	static uint mMainTaskFlag;
	
	public static bool Initialize(){
		return Initialize(1024);
	}
	
	/// <summary>
	/// Fails when the ID manager cannot be set up for taskWorkMax entries; the parameterless
	/// overload passes 1024.
	/// </summary>
	public static bool Initialize(uint taskWorkMax)
	{
		
		if(CTaskIDManager.Initialize(taskWorkMax)==false)
		{
			PSTM_ASSERT(false);
			return false;
		}
		
		mpMainTask = new CTask(null);
		{
			if(mpMainTask==null){
				return false;
			}
			
			// Creation order is the sibling execution order, with TL_SU first and TL_SUEND
			// last.
			TL_SU = new CTask(mpMainTask);
			TL_MAINGAME = new CTask (mpMainTask);
			TL_CAMERA = new CTask (mpMainTask);
			TL_SCENE = new CTask (mpMainTask);
			TL_PLAYER = new CTask (mpMainTask);
			TL_TUTORIAL = new CTask (mpMainTask);
			TL_SET = new CTask (mpMainTask);
			TL_TEMP = new CTask (mpMainTask);
			TL_WINDOW = new CTask (mpMainTask);
			TL_SUEND = new CTask (mpMainTask);
		}
		
		// Starts with no pending post-exec pass, so an End before the first Exec does nothing.
		mMainTaskFlag = 0;
		
		return true;
	}
	
	/// <summary>
	/// Group references are dropped before the root is disposed, and the ID manager is shut down
	/// last.
	/// </summary>
	public static void FinalizeEx(){
		TL_SU = null;
		
		TL_MAINGAME = null;
		TL_CAMERA = null;
		TL_SCENE = null;
		TL_PLAYER = null;
		TL_TUTORIAL = null;
		TL_SET = null;
		TL_TEMP = null;
		TL_WINDOW = null;
		TL_SUEND = null;
		
		if (mpMainTask!=null){
			mpMainTask.Dispose();
			mpMainTask=null;
		}
		
		CTaskIDManager.FinalizeEx();
	}
	
	public static void Exec(){
		if(mpMainTask){
			mpMainTask.Exec ();
			mpMainTask.ExecChild();
			
			PSTM_SET_BIT(ref mMainTaskFlag, MAINTASK_POSTEXEC);
		}
	}
	public static void Disp(){
		if(mpMainTask){
			mpMainTask.Disp();
			mpMainTask.DispChild();
		}
	}
	/// <summary>
	/// Because the flag is cleared here, a repeated End with no Exec in between skips
	/// CheckKillChild.
	/// </summary>
	public static void End(){
		if (PSTM_TEST_BIT(mMainTaskFlag, MAINTASK_POSTEXEC))
		{
			if (mpMainTask){
				mpMainTask.CheckKillChild ();
			}
			PSTM_CLEAR_BIT(ref mMainTaskFlag, MAINTASK_POSTEXEC);
		}
	}
	
	/// <summary>
	/// Returns null when the ID manager has no instance; otherwise the manager resolves the ID.
	/// </summary>
	public static CTask GetTaskPtr(uint task_id)
	{
		CTaskIDManager pMan = CTaskIDManager.GetInstance();
		
		if(pMan!=null){
			return pMan.GetTaskID(task_id);
		}
		
		return null;
	}
	
	public static TASK_ID SetTaskIDFormPtr(CTask pTask)
	{
		CTaskIDManager pMan = CTaskIDManager.GetInstance();
		
		if(pMan!=null){
			return pMan.SetTaskID(pTask);
		}
		
		return TASK_ID.TASK_ID_NONE;
	}
	
	public static void ReleaseTaskID(TASK_ID release_id)
	{
		CTaskIDManager pMan = CTaskIDManager.GetInstance();
		
		if(pMan!=null){
			pMan.ReleaseTaskID(release_id);
		}
	}
	
}
