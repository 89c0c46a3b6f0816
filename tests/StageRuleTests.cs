using UnityEngine;
using Xunit;

/// <summary>The rules a stage rests on: what each object of the trial stages does to the kiwi and
/// the score, met where the stages place them.</summary>
public class StageRuleTests : Stage
{
	static string Hud(string path) { return Show("GameMenu/" + path); }

	// ---- Things the kiwi takes ----

	/// <summary>Each feather gives 500 and is counted on the HUD; a breakable rock in the way
	/// breaks when the kiwi runs into it (100) and opens the way.</summary>
	[Fact]
	public void FeathersScoreAndCountAndBreakableRocksBreak()
	{
		Play(0);
		Assert.Equal(5u, CKiwiGame.GetMap(0).GetScoreItemNum());
		RunTo(5.5f);
		Assert.Equal(500u, Kiwi.GetScore());
		Assert.Equal(1u, Kiwi.GetScoreItemNumStage());
		RunTo(8.5f);
		Assert.Equal(1000u, Kiwi.GetScore());
		Assert.Contains("Sprite_cnt_0 (0.0, 0.0, 0.0) sprite=kiwi_StageNumS2", Hud("m_NodeItem"));
		Assert.Contains("Sprite_num_0 (-159.0, -60.0, 0.0) sprite=kiwi_StageNumS0", Hud("m_NodeScore"));
		Assert.Contains("Sprite_num_3 (-159.0, -60.0, 0.0) sprite=kiwi_StageNumS1", Hud("m_NodeScore"));
		DrawIvy(10.3f, 1.6f, 14.7f, 1.6f);
		RunTo(15f);
		Assert.Equal(3u, Kiwi.GetScoreItemNumStage());
		Assert.Equal(CMap.CHIP_BROKEN_ROCK, (int)CKiwiGame.GetMap(0).GetMapChipType(20, 2));
		uint before = Kiwi.GetScore();
		RunTo(21f);
		Assert.Equal(before + 100, Kiwi.GetScore());
		Assert.Equal(CMap.CHIP_NONE, (int)CKiwiGame.GetMap(0).GetMapChipType(20, 2));
	}

	/// <summary>The item block breaks at a touch (100) and lets out a 1UP, which the kiwi takes
	/// when it comes back that way (3000); a wall too high turns the kiwi round.</summary>
	[Fact]
	public void ItemBlockGivesA1UpAndWallsTurnTheKiwi()
	{
		Play(1);
		RunTo(9f);
		Assert.Equal(600u, Kiwi.GetScore());		// a feather and the item block
		Assert.Equal(CMap.CHIP_NONE, (int)CKiwiGame.GetMap(0).GetMapChipType(10, 2));
		Assert.True(WaitFor(() => Kiwi.GetVelocity().x < 0, 200), "the step turns the kiwi back");
		Assert.InRange(X, 13.5f, 14.1f);
		Assert.True(WaitFor(() => Kiwi.GetScore() == 3600u || Dead, 200), "the 1UP on the way back");
		Assert.Equal(3600u, Kiwi.GetScore());
		Assert.True(Kiwi.CheckStatus(PjGlobal.eKiwiStat_Get1UP));
	}

	/// <summary>The key is taken (HUD key mark) and opens the key block with its hedge, which
	/// would stop the kiwi otherwise.</summary>
	[Fact]
	public void TheKeyOpensItsKeyBlock()
	{
		Play(5);
		CMap map = CKiwiGame.GetMap(0);
		Assert.Equal(CMap.CHIP_KEY_BLOCK_LENGTH, (int)map.GetMapChipType(10, 2));
		Assert.Equal(CMap.CHIP_KEY_HEDGE, (int)map.GetMapChipType(10, 4));
		Assert.DoesNotContain("Sprite_Key", Hud("Sprite_Key"));
		RunTo(7.2f);
		Assert.True(Kiwi.CheckStatus(PjGlobal.eKiwiStat_GetKey));
		Assert.Contains("Sprite_Key", Hud("Sprite_Key"));
		RunTo(11f);
		for (int y = 2; y <= 4; y++) Assert.Equal(CMap.CHIP_NONE, (int)map.GetMapChipType(10, y));
		Assert.Equal(CMap.CHIP_BLOCK, (int)map.GetMapChipType(10, 5));
	}

	/// <summary>The star makes the kiwi invincible: enemies it touches are beaten (200 each) and
	/// spikes do not hurt it, until the star runs out; then stage 10 is played to its goal through
	/// the key block in the floor and onto the goal blocks.</summary>
	[Fact]
	public void TheStarBeatsEnemiesAndStage10PlaysToTheGoal()
	{
		Play(10);
		RunTo(5.5f);
		Assert.True(Kiwi.CheckStatus(PjGlobal.eKiwiStat_UnDead), "invincible");
		RunTo(9.5f);
		Assert.Equal(200u, Kiwi.GetScore());		// the crow in the low passage
		DrawIvy(12.3f, 1.6f, 16.7f, 1.6f);
		RunTo(22f);
		Assert.Equal(700u, Kiwi.GetScore());
		Assert.True(WaitFor(() => Kiwi.GetScore() >= 900u, 300), "the flying crow meets the kiwi and is beaten");
		Assert.False(Dead);
		Assert.True(Kiwi.CheckStatus(PjGlobal.eKiwiStat_GetKey), "the key");
		Assert.True(WaitFor(() => CKiwiGame.CheckPlayerGoalAll(), 300), "the floor opens onto the goal blocks");
		CMap map = CKiwiGame.GetMap(0);
		Assert.Equal(CMap.CHIP_NONE, (int)map.GetMapChipType(28, 1));
		int landed = map.GetMapChipType((int)(X + 0.5f), (int)(Y - 0.5f));
		Assert.InRange(landed, CMap.CHIP_GOAL_4, CMap.CHIP_GOAL_5);
		Assert.Equal(900u + (landed == CMap.CHIP_GOAL_4 ? 300u : 500u), Kiwi.GetScore());
		// The last trial stage: its result offers only Next (the first time), which leads to PrmGuide.
		Assert.True(WaitFor(() => Shown(Menu), 1800), "the result buttons");
		Assert.DoesNotContain("kiwi_menuStageBtn", Show(Menu));
		Click("kiwi_menuNextBtn");
		Assert.True(WaitFor(() => Application.loadedLevelName == "PrmGuide", 120));
	}

	/// <summary>Without the ivy, stage 10's invincible kiwi falls into the spike pit and lives on
	/// there until the star runs out.</summary>
	[Fact]
	public void SpikesHurtOnceTheStarRunsOut()
	{
		Play(10);
		RunTo(5.5f);
		Assert.True(WaitFor(() => Y < 1.5f, 300), "into the pit");
		Frames(200);
		Assert.False(Dead);
		Assert.True(Kiwi.CheckStatus(PjGlobal.eKiwiStat_UnDead));
		Assert.True(WaitFor(() => Dead, 600), "the spikes once the star is gone");
		Assert.False(Kiwi.CheckStatus(PjGlobal.eKiwiStat_UnDead));
	}

	// ---- Hazards: each causes a miss ----

	/// <summary>A pit with spikes at its bottom (stage 0) and spikes on a wall the kiwi runs into
	/// (stage 5) each cost the kiwi its life.</summary>
	[Fact]
	public void SpikesCauseAMiss()
	{
		Play(0);
		Assert.True(WaitFor(() => Dead, 600));
		Assert.InRange(Y, 0.5f, 1.1f);
		Assert.Equal(CMap.CHIP_DAMAGE_TOP, (int)CKiwiGame.GetMap(0).GetMapChipType(12, 0));

		Play(5);
		Assert.True(WaitFor(() => Dead, 900), "the spiky side of the trough");
		Assert.InRange(X, 15f, 17.5f);
		Assert.Equal(CMap.CHIP_DAMAGE_LEFT, (int)CKiwiGame.GetMap(0).GetMapChipType(18, 1));
	}

	/// <summary>A water drop falling on the kiwi (stage 1, under the drip) is a miss.</summary>
	[Fact]
	public void AWaterDropCausesAMiss()
	{
		Play(1);
		Assert.True(WaitFor(() => Dead, 3000), "the drop");
		Assert.InRange(X, 12.5f, 14.5f);
		Assert.Equal(2f, Y, 1);
		Assert.Equal((byte)CMap.CHIP_WATER_DROP, CKiwiGame.GetMap(0).GetMapChipType(13, 7));
	}

	/// <summary>The mouse in its trough is a miss to touch; a spin dive onto it beats it (200).</summary>
	[Fact]
	public void TheMouseCausesAMissAndADiveBeatsIt()
	{
		Play(5);
		RunTo(11.5f);
		DrawIvy(14.3f, 1.6f, 18.7f, 1.6f);
		Assert.True(WaitFor(() => Dead, 600), "the mouse");
		Assert.InRange(X, 23f, 28.5f);
		Assert.True(Y < 1.5f);

		Play(5);
		RunTo(11.5f);
		DrawIvy(14.3f, 1.6f, 18.7f, 1.6f);
		RunTo(15f);
		uint before = Kiwi.GetScore();
		PullIvy(16.5f, 1.6f, 1.4f);
		Assert.True(WaitFor(() => Kiwi.IsKirimomi(), 30));
		Assert.True(WaitFor(() => Kiwi.GetScore() - before >= 700u, 200), "a feather and the mouse");
		Frames(120);
		Assert.False(Dead);
		Assert.Equal(before + 700u, Kiwi.GetScore());
	}

	/// <summary>A round rock at rest only turns the kiwi back; set rolling by an ivy it is a miss.</summary>
	[Fact]
	public void TheRoundRockTurnsTheKiwiAndARollingRockCausesAMiss()
	{
		Play(6);
		RunTo(8f);
		Assert.True(WaitFor(() => Kiwi.GetVelocity().x < 0, 120), "turned back by the rock");
		Assert.InRange(X, 8f, 9.2f);
		Assert.False(Dead);

		Play(6);
		RunTo(5f);
		DrawIvy(11.2f, 2.0f, 8.5f, 2.0f, 6);	// a stroke through the rock, towards the kiwi
		Assert.True(WaitFor(() => Dead, 120), "the rolling rock");
		Assert.InRange(X, 5f, 10f);
	}

	// ---- Goals ----

	/// <summary>Landing on a goal block is a goal and scores by its kind (stage 1: 100); the
	/// total is the score plus 30 for each second left.</summary>
	[Fact]
	public void LandingOnGoalBlocksScores()
	{
		Play(1);
		RunTo(7.5f);
		DrawIvy(9.2f, 1.6f, 15.2f, 4.7f, 12);	// a ramp up the step
		RunTo(37f);							// on the upper floor, past its last feather
		Assert.False(Dead);
		Assert.Equal(5f, Y, 1);
		uint before = Kiwi.GetScore();
		Assert.True(WaitFor(() => CKiwiGame.CheckPlayerGoalAll(), 600));
		Assert.Equal(before + 100u, Kiwi.GetScore());
		Assert.Equal(CMap.CHIP_GOAL_1, (int)CKiwiGame.GetMap(0).GetMapChipType((int)(X + 0.5f), (int)(Y - 0.5f)));
		int rest = (int)CKiwiGame.GetRestTimeSec();
		Assert.True(WaitFor(() => Shown(Result + "ScoreA_0"), 600));
		Assert.True(WaitFor(() => Shown(Menu), 1200), "the result buttons");
		Assert.Equal((int)Kiwi.GetScoreStage() + 30 * rest, Number(Result + "ScoreA_"));
		Assert.Equal((int)Kiwi.GetScoreStage() + 30 * rest, GlobalDataManage.GetScore(1));
	}

	/// <summary>Touching the goal chip is a goal (stage 0), the kiwi stops there in front of the
	/// goal stand; Retry from the result menu plays the stage again, and a total that does not beat
	/// the best is not NEW and keeps the best score.</summary>
	[Fact]
	public void TouchingTheGoalEndsTheStageAndRetryKeepsTheBest()
	{
		Play(0);
		RunTo(8.5f);
		DrawIvy(10.3f, 1.6f, 14.7f, 1.6f);
		Assert.True(WaitFor(() => CKiwiGame.CheckPlayerGoalAll(), 600));
		Assert.InRange(X, 28.5f, 30f);
		Assert.Equal(CMap.CHIP_BLOCK, (int)CKiwiGame.GetMap(0).GetMapChipType(31, 2));	// beside the stand
		Assert.True(WaitFor(() => Shown(Menu + "/Button_Retry"), 1800));
		int best = GlobalDataManage.GetScore(0);
		Click("kiwi_menuReplayBtn");
		Assert.True(WaitFor(() => Kiwi != null && X < 3 && Kiwi.CheckStatus(PjGlobal.eKiwiStat_Pause), 120), "Retry");
		Assert.True(WaitFor(() => !Kiwi.CheckStatus(PjGlobal.eKiwiStat_Pause), 600));
		RunTo(8.5f);
		DrawIvy(10.3f, 1.6f, 14.7f, 1.6f);
		Assert.True(WaitFor(() => CKiwiGame.CheckPlayerGoalAll(), 600));
		Assert.True(WaitFor(() => Shown(Result + "ScoreA_0"), 600));
		Assert.True(WaitFor(() => Shown(Menu + "/Button_Retry"), 1800));
		Assert.False(Shown(Result + "New_Score"));
		Assert.Equal(best, Number(Result + "ScoreH_"));
		Assert.Equal(best, GlobalDataManage.GetScore(0));
	}

	// ---- The collision math under the rules, called directly ----

	static NCharaColliSystem_Struct.SCharaColliSingle Sphere(float r, Vector3 c)
	{
		var colli = new NCharaColliSystem_Struct.SCharaColliSingle();
		colli.SetSphere(r);
		colli.SetCenter(c);
		return colli;
	}

	/// <summary>Of two overlapping characters the lighter one is pushed, wherever it stands in the
	/// list.</summary>
	[Fact]
	public void TheLighterOfTwoCharactersIsPushed()
	{
		var manager = new CCharaColliManager();
		var heavy = Sphere(1f, Vector3.zero);
		var light = Sphere(1f, new Vector3(1f, 0f, 0f));
		heavy.mPushLevel = NCharaColliSystem_Define.CC_PUSHLEVEL_HEAVY;
		light.mPushLevel = NCharaColliSystem_Define.CC_PUSHLEVEL_LIGHT;
		manager.EntryColliTree(heavy, NCharaColliSystem_Define.ETreeType.CC_TREE_INFO);	// later in the list
		manager.EntryColliTree(light, NCharaColliSystem_Define.ETreeType.CC_TREE_INFO);
		manager.CalcJostle();
		Assert.Equal(0u, heavy.mResponce.res_num);
		Assert.Equal(1f, light.mResponce.responce.x, 3);
	}

	/// <summary>A character's sphere or cylinder set again takes the new size and keeps it.</summary>
	[Fact]
	public void AShapeSetAgainKeepsItsNewSize()
	{
		var sphere = Sphere(0.75f, Vector3.zero);
		sphere.SetSphere(1.5f);
		CSphere info = new CSphere();
		Assert.True(sphere.GetSphereInfo(ref info));
		Assert.Equal(1.5f, info.r);

		var cylinder = new NCharaColliSystem_Struct.SCharaColliSingle();
		cylinder.SetCylinder(1f, 2f);
		cylinder.SetCylinder(2f, 4f);
		cylinder.CalcCircumscribe();
		CCylinder size = new CCylinder();
		Assert.True(cylinder.GetCylinderInfo(ref size));
		Assert.Equal(2f, size.r);
		Assert.Equal(4f, size.h);
		Assert.Equal(Mathf.Sqrt(8f), cylinder.mCircumscribe.r, 3);
	}

	/// <summary>A path crossing an ivy's segment, or the line through it, gives the caller the
	/// point where they cross.</summary>
	[Fact]
	public void SegmentsGiveTheirCrossingPoint()
	{
		Vector2 p = Vector2.zero;
		Assert.True(CCollision.Segment_Segment(new Vector2(0f, 0f), new Vector2(2f, 1f), new Vector2(1f, -1f), new Vector2(1f, 1f), ref p));
		Assert.Equal(1f, p.x, 3);
		Assert.Equal(0.5f, p.y, 3);
		Assert.True(CCollision.Segment_Line(new Vector2(1f, -1f), new Vector2(1f, 1f), new Vector2(0f, 0f), new Vector2(3f, 0f), ref p));
		Assert.Equal(1f, p.x, 3);
		Assert.Equal(0f, p.y, 3);
	}

	class Thing : ICollisionObject { public void CollisionString() {} public void CollisionMap() {} }

	/// <summary>With every collision slot taken, one released makes room for a new one.</summary>
	[Fact]
	public void AFreedCollisionSlotTakesANewObject()
	{
		CCollisionObjectManage.FinalizeEx();
		CCollisionObjectManage.Initialize();
		Thing first = new Thing();
		Assert.True(CCollisionObjectManage.EntryObjectEx(first));
		for (int i = 1; i < 256; i++)
		{
			Assert.True(CCollisionObjectManage.EntryObjectEx(new Thing()));
		}
		Assert.True(CCollisionObjectManage.ReleaseObjectEx(first));
		Assert.True(CCollisionObjectManage.EntryObjectEx(new Thing()));
		CCollisionObjectManage.FinalizeEx();
	}

	/// <summary>A turned matrix scaled stretches its own axes and stays unskewed.</summary>
	[Fact]
	public void ATurnedMatrixScalesAlongItsAxes()
	{
		Matrix4x4 turned, scaled;
		PjGlobal.Mtx34RotXYZDeg(out turned, 0f, 0f, 90f);
		PjGlobal.Mtx34Scale(out scaled, turned, new Vector3(2f, 1f, 1f));
		Assert.Equal(2f, scaled.MultiplyPoint3x4(new Vector3(1f, 0f, 0f)).magnitude, 3);
		Assert.Equal(1f, scaled.MultiplyPoint3x4(new Vector3(0f, 1f, 0f)).magnitude, 3);
		PjGlobal.Mtx34Scale(out scaled, turned, 3f);
		Assert.Equal(3f, scaled.MultiplyPoint3x4(new Vector3(1f, 0f, 0f)).magnitude, 3);
	}

	/// <summary>An angle turns to another the short way, across 180 where that is nearer.</summary>
	[Fact]
	public void AnglesTurnTheShortWay()
	{
		Assert.Equal(175f, CObjectUtil.LerpAngDeg(170f, -170f, 0.25f), 3);
		Assert.Equal(-175f, CObjectUtil.LerpAngDeg(170f, -170f, 0.75f), 3);
		Assert.Equal(30f, CObjectUtil.LerpAngDeg(20f, 60f, 0.25f), 3);
	}

	/// <summary>A sphere resting on a cylinder's top is pushed up off it, by the top's place.</summary>
	[Fact]
	public void ASphereOnACylinderIsPushedUp()
	{
		var sphere = Sphere(1f, new Vector3(0f, 2.5f, 0f));
		var cylinder = new NCharaColliSystem_Struct.SCylinder { S = new CSegment3(Vector3.zero, new Vector3(0f, 2f, 0f)), r = 1f };
		Assert.True(new CCharaColliManager().IntersectionSphereCylinder(sphere.mCircumscribe, cylinder, sphere.mResponce, null));
		Assert.Equal(1.5f, sphere.mResponce.responce.y, 3);
	}

	// ---- A stage's parts, called directly ----

	/// <summary>A crow pushed by the kiwi's body moves away by the depth of the overlap: the
	/// horizontal crow along x, the vertical one along y (a body 0.5 away overlaps by 0.2).</summary>
	[Fact]
	public void EnemiesArePushedByTheOverlapDepth()
	{
		Play(0);
		SObjectParam p = new SObjectParam();
		p.Init();
		p.position = new Vector3(10, 8, 0);
		CEnemyXMover crowX = new CEnemyXMover(CKiwiGame.GetMap(0).GetObjectRootTask(), p);
		p.position = new Vector3(20, 8, 0);
		CEnemyYMover crowY = new CEnemyYMover(CKiwiGame.GetMap(0).GetObjectRootTask(), p);
		foreach (Vector3 at in new[] { new Vector3(9.5f, 8, 0), new Vector3(20, 7.5f, 0) })
		{
			CHARACOLLI_ID body = NCharaColliSystem.EntryCharacterCollision(PjGlobal.CCM_SHAPE_SPHERE(at.x, at.y, 0, 0.5f, 1f), TASK_ID.Null, CHARACOLLI_CATEGORY.HIT_PLAYER_ATTACK);
			NCharaColliUtil.SetValid_Search(0, body, true);
		}
		crowX.Exec(); crowX.CollisionString(); crowX.CollisionMap();
		crowY.Exec(); crowY.CollisionString(); crowY.CollisionMap();
		// A step is the thrust's half plus 0.625 of the push (half at once, a quarter as speed).
		Assert.Equal(10f + 0.00025f + 0.125f, crowX.GetPosition().x, 4);
		Assert.Equal(8f + 0.00025f + 0.125f, crowY.GetPosition().y, 4);
	}

	/// <summary>The blocks' draw switch, set after a new block entry and before the next rebuild,
	/// reaches the block models that stand.</summary>
	[Fact]
	public void TheBlocksDrawSwitchBeforeARebuild()
	{
		Play(0);
		Assert.True(CBlockManage.Entry(0, CMap.CHIP_BLOCK, 5, 10));
		CBlockManage.SetDrawSwitch(false);
		Assert.False(CBlockManage.GetDrawSwitch());
		foreach (GameObject o in Engine.Objects())
			if (o.name == "gPref_Block(Clone)") Assert.False(o.GetComponentInChildren<Renderer>().enabled);
	}

	/// <summary>Releasing an ID that is not the only registered task's fails and keeps that task.</summary>
	[Fact]
	public void ReleasingAnotherTaskIDKeepsTheOnlyTask()
	{
		CTaskIDManager.FinalizeEx();
		Assert.True(CTaskIDManager.Initialize(4));
		CTask task = new CTask(null);
		TASK_ID id = task.SetTaskID();
		Assert.False(CTaskIDManager.GetInstance().ReleaseTaskID(id + 1));
		Assert.Same(task, CTaskIDManager.GetInstance().GetTaskID(id));
		Assert.True(CTaskIDManager.GetInstance().ReleaseTaskID(id));
		CTaskIDManager.FinalizeEx();
	}

	/// <summary>A stage with the goal stand in its first column loads and plays to its goal.</summary>
	[Fact]
	public void AGoalStandInTheFirstColumnLoads()
	{
		string file = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", "MapSet", "map048.bytes");
		System.IO.File.WriteAllBytes(file, new byte[] { 3, 0, 255, 54, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 2, 0, 0 });
		try
		{
			Play(48);
			Assert.True(WaitFor(() => CKiwiGame.CheckPlayerGoalAll(), 300), "the kiwi reaches the goal");
		}
		finally { System.IO.File.Delete(file); }
	}

	/// <summary>A map set numbered 100 or more is read from its three-digit file (map100).</summary>
	[Fact]
	public void AMapSetFrom100OnLoads()
	{
		string file = System.IO.Path.Combine(System.AppContext.BaseDirectory, "Resources", "MapSet", "map100.bytes");
		System.IO.File.WriteAllBytes(file, new byte[] { 3, 0, 255, 1, 0, 0, 2, 0, 0 });
		try
		{
			CMapSetLoader.Initialize();
			Assert.True(CMapSetLoader.Load(100));
			Assert.Equal(9, CMapSetLoader.GetDataBuff().Length);
		}
		finally { System.IO.File.Delete(file); CMapSetLoader.FinalizeEx(); }
	}
}
