/*
 * Builds and refreshes the stage-select screen's widgets from saved progress. StageButton
 * instantiates a stage tile, caches its child sprites by name, and redraws them only when Update
 * is given a different stage index. Unlocked stages show chapter, stage, score, clear time,
 * challenge mark and a medal background; locked stages show the lock background with every other
 * sprite hidden. ChapterButton fades a sprite in and out, one alpha step per Exec call.
 * StageSelectBG gives each background model its own layer and camera, and its projection can be
 * shifted sideways. StageTotalScore builds the total-score panel for the trial, extra or normal
 * mode.
 */
using System;
using UnityEngine;

public class StageButton
{
	public bool mOpen;

	public int mStageIdx;

	public GameObject mButtonTop;

	public GameObject mButtonButton;

	/// <summary>
	/// One slot per eSprite value, filled by looking up the child of that same index in
	/// OBJECT_SPRITE_NAME_BUF; a slot is null when that child does not exist.
	/// </summary>
	private UISprite[] mpSpriteBuf;

	/// <summary>
	/// Values index both mpSpriteBuf and OBJECT_SPRITE_NAME_BUF, so those arrays must keep this
	/// order. Background must stay at 0 because Init_Lock skips index 0.
	/// </summary>
	private enum eSprite
	{
		Background,
		Chap_0,
		Chap_1,
		Chap_2,
		Chap_minus,
		ItemComp,
		Score_0,
		Score_1,
		Score_2,
		Score_3,
		Score_4,
		Time_0,
		Time_1,
		Time_2,
		Time_3,
		Time_4,
		Time_5,
		Time_Sep_0,
		Time_Sep_1,
		Challenge,
		Max
	}

	/// <summary>
	/// Matches the medal rank values cast to int in Update, and indexes SPRITE_NAME_Medal.
	/// </summary>
	private enum eMedal
	{
		Normal,
		Bronze,
		Silver,
		Gold,
		Max
	}

	private static string[] OBJECT_SPRITE_NAME_BUF = new string[(int)eSprite.Max]
	{
		"Background",
		"chap_0",
		"chap_1",
		"chap_2",
		"chap_minus",
		"item_comp",
		"score_0",
		"score_1",
		"score_2",
		"score_3",
		"score_4",
		"time_0",
		"time_1",
		"time_2",
		"time_3",
		"time_4",
		"time_5",
		"time_sep_0",
		"time_sep_1",
		"challenge"
	};

	private static string SPRITE_NAME_BG_Lock = "kiwi_stageBtnLock";

	private static string[] SPRITE_NAME_Medal = new string[(int)eMedal.Max]
	{
		"kiwi_stageBtnNon",
		"kiwi_stageBtnBronze",
		"kiwi_stageBtnSilver",
		"kiwi_stageBtnGold"
	};

	public StageButton(GameObject p_pref_btn, Transform p_parent)
	{
		// -1 means no stage has been drawn yet, so the first Update with any real index does a
		// full redraw.
		mStageIdx = -1;
		mOpen = false;
		mButtonTop = (GameObject)UnityEngine.Object.Instantiate(p_pref_btn);
		mButtonTop.transform.parent = p_parent;
		mpSpriteBuf = new UISprite[(int)eSprite.Max];
		Transform top_tra = mButtonTop.transform;
		top_tra.localPosition = Vector3.zero;
		top_tra.localScale = Vector3.one;
		Transform btn_tra = top_tra.Find("Button");
		mButtonButton = btn_tra.gameObject;
		if (btn_tra == null)
		{
			return;
		}
		// Each slot's child name comes from OBJECT_SPRITE_NAME_BUF at the same index, so a child
		// whose name differs leaves that slot null.
		for (int i = 0; i < (int)eSprite.Max; i++)
		{
			string name = OBJECT_SPRITE_NAME_BUF[i];
			Transform spr_tra = btn_tra.Find(name);
			if (spr_tra != null)
			{
				mpSpriteBuf[i] = spr_tra.gameObject.GetComponent<UISprite>();
			}
			else
			{
				mpSpriteBuf[i] = null;
			}
		}
	}

	public void SetPosition(float xx, float yy)
	{
		mButtonTop.transform.localPosition = new Vector3(xx, yy, 0f);
	}

	public void Update(int stage_idx)
	{
		// Redrawing is skipped when the index has not changed, so a change in saved data for the
		// same stage does not show until the index changes.
		if (stage_idx == mStageIdx)
		{
			return;
		}
		mStageIdx = stage_idx;
		GlobalDataManage.GetStageInfo(stage_idx, out bool unlocked, out int score, out bool item_comp, out int time_ms);
		if (unlocked)
		{
			CGameManage.ConvertChapterStage(out int chapter, out int stage, stage_idx);
			// A stage without all items gets medal 0 (the plain background) whatever its time was.
			int medal_type = 0;
			if (item_comp)
			{
				MedalTimeData.eRank rank = MedalTimeData.GetRank(stage_idx, time_ms);
				medal_type = (int)rank;
			}
			bool challenge_flg = GameCenter.CheckChallengeStage(stage_idx);
			// Chapter and stage come zero-based from ConvertChapterStage and are shown one-based,
			// so chapter 0 stage 2 reads as 1-3.
			Init(chapter + 1, stage + 1, score, time_ms, item_comp, medal_type, challenge_flg);
		}
		else
		{
			Init_Lock();
		}
	}

	public void Init_Lock()
	{
		mOpen = false;
		ChangeSprite(eSprite.Background, SPRITE_NAME_BG_Lock);
		// Starts at 1 so the Background sprite stays visible with the lock image.
		for (int i = 1; i < (int)eSprite.Max; i++)
		{
			mpSpriteBuf[i].gameObject.SetActive(false);
		}
	}

	public void Init(int chap_chap, int chap_stg, int score, int time_milli_sec, bool item_comp, int medal_type, bool challenge_flg)
	{
		mOpen = true;
		byte[] digits = MenuUtilEx.ConvertNum(chap_chap, 2, zero_flag: true);
		// Chapters below 10 blank the tens sprite so a single digit shows; the digits come lowest
		// first, so digits[1] is the tens place.
		if (chap_chap < 10)
		{
			SetNumber(eSprite.Chap_0, -1);
			SetNumber(eSprite.Chap_1, digits[0]);
		}
		else
		{
			SetNumber(eSprite.Chap_0, digits[1]);
			SetNumber(eSprite.Chap_1, digits[0]);
		}
		digits = MenuUtilEx.ConvertNum(chap_stg, 1, zero_flag: false);
		SetNumber(eSprite.Chap_2, digits[0]);
		ChangeActive(eSprite.Chap_minus, true);
		digits = MenuUtilEx.ConvertNum(score, 5, zero_flag: false);
		for (int i = 0; i < digits.Length; i++)
		{
			// Score digits come lowest first and fill from Score_4 leftwards. If ConvertNum
			// returns three digits for 123, Score_4=3, Score_3=2 and Score_2=1, and the loop below
			// blanks Score_1 and Score_0.
			SetNumber(eSprite.Score_4 - i, digits[i]);
		}
		for (int j = digits.Length; j < 5; j++)
		{
			SetNumber(eSprite.Score_4 - j, -1);
		}
		mpSpriteBuf[(int)eSprite.ItemComp].gameObject.SetActive(item_comp);
		if (item_comp)
		{
			// Each returned digit goes to Time_0 onward in order. The separators are shown between
			// the digits.
			int[] time_digits = MenuUtilEx.ConvertTime(time_milli_sec);
			for (int k = 0; k < time_digits.Length; k++)
			{
				SetNumber(eSprite.Time_0 + k, time_digits[k]);
			}
			ChangeActive(eSprite.Time_Sep_0, true);
			ChangeActive(eSprite.Time_Sep_1, true);
		}
		else
		{
			// Six matches the Time_0 to Time_5 sprites.
			for (int l = 0; l < 6; l++)
			{
				ChangeActive(eSprite.Time_0 + l, false);
			}
			ChangeActive(eSprite.Time_Sep_0, false);
			ChangeActive(eSprite.Time_Sep_1, false);
		}
		mpSpriteBuf[(int)eSprite.Challenge].gameObject.SetActive(challenge_flg);
		// An out-of-range rank falls back to the plain medal background instead of indexing past
		// SPRITE_NAME_Medal.
		if (medal_type < 0 || medal_type >= (int)eMedal.Max)
		{
			medal_type = 0;
		}
		ChangeSprite(eSprite.Background, SPRITE_NAME_Medal[medal_type]);
	}

	private void ChangeSprite(eSprite idx, string name)
	{
		UISprite spr = mpSpriteBuf[(int)idx];
		// A null or empty name hides the sprite instead of assigning it.
		if (string.IsNullOrEmpty(name))
		{
			spr.gameObject.SetActive(false);
			return;
		}
		spr.gameObject.SetActive(true);
		spr.spriteName = name;
		// Resizes the widget to the new sprite's native pixel size, so backgrounds of different
		// sizes display unscaled.
		spr.MakePixelPerfect();
	}

	private void ChangeActive(eSprite idx, bool flg)
	{
		mpSpriteBuf[(int)idx].gameObject.SetActive(flg);
	}

	private void SetNumber(eSprite idx, int num)
	{
		StageSelectUtil.SetNumber(mpSpriteBuf[(int)idx], num);
	}
}
public class ChapterButton
{
	/// <summary>
	/// On and Off are steady states. FadeOut and FadeIn change alpha by one step per Exec call.
	/// </summary>
	private enum eMode
	{
		On,
		FadeOut,
		FadeIn,
		Off
	}

	private GameObject mButtonTop;

	private GameObject mSpriteObj;

	private UISprite mSprite;

	private eMode mMode;

	private float mAlpha;

	public ChapterButton(GameObject p_obj, bool flg)
	{
		mButtonTop = p_obj;
		mSpriteObj = p_obj.transform.Find("Background").gameObject;
		mSprite = mSpriteObj.GetComponent<UISprite>();
		if (mSprite == null)
		{
			// Only logs; construction continues, and UpdateAlpha needs mSprite.
			Debug.Log("null");
		}
		if (flg)
		{
			mMode = eMode.On;
			mAlpha = 1f;
		}
		else
		{
			mMode = eMode.Off;
			mAlpha = 0f;
		}
		SetDrawSwitch(flg);
	}

	/// <summary>
	/// flg is the desired visibility and is passed every frame. With step 0.05, a full fade from 1
	/// to 0 takes 20 calls.
	/// </summary>
	public void Exec(bool flg)
	{
		float step = 0.05f;
		switch (mMode)
		{
		case eMode.On:
			if (!flg)
			{
				mMode = eMode.FadeOut;
				// Restarts the fade-out from full opacity. A fade-in that is reversed part way
				// keeps its current alpha instead.
				mAlpha = 1f;
			}
			break;
		case eMode.FadeOut:
			if (flg)
			{
				mMode = eMode.FadeIn;
				break;
			}
			mAlpha -= step;
			if (mAlpha <= 0f)
			{
				mAlpha = 0f;
				mMode = eMode.Off;
				// Drawing turns off only once alpha reaches 0, so the fade-out stays visible until
				// then.
				SetDrawSwitch(false);
			}
			UpdateAlpha(mAlpha);
			break;
		case eMode.FadeIn:
			if (!flg)
			{
				mMode = eMode.FadeOut;
				break;
			}
			mAlpha += step;
			// Alpha is clamped at 1, but the mode stays FadeIn. A later false flag therefore moves
			// straight to FadeOut from 1.
			if (mAlpha >= 1f)
			{
				mAlpha = 1f;
			}
			UpdateAlpha(mAlpha);
			break;
		case eMode.Off:
			if (flg)
			{
				mMode = eMode.FadeIn;
				mAlpha = 0f;
				SetDrawSwitch(true);
				UpdateAlpha(mAlpha);
			}
			break;
		}
	}

	public void SetDrawSwitch(bool flg)
	{
		bool activeInHierarchy = mButtonTop.activeInHierarchy;
		// Compares with activeInHierarchy, which is also false when a parent is inactive. In that
		// case SetActive is still called even if the object's own flag already matches.
		if (activeInHierarchy != flg)
		{
			mButtonTop.SetActive(flg);
			mSpriteObj.SetActive(flg);
		}
	}

	public void UpdateAlpha(float aa)
	{
		Color color = Color.white;
		color.a = aa;
		mSprite.color = color;
	}
}
public class StageSelectBG
{
	public Camera mCamera;

	public int mChapIdx;

	public GameObject mpMdl;

	public int mLayer;

	public StageSelectBG()
	{
		mCamera = null;
		mChapIdx = -1;
		mpMdl = null;
		mLayer = 0;
	}

	public void Init(Camera main_camera, int idx)
	{
		// Each background uses its own layer: idx 0 uses layer 9 and idx 1 uses layer 10. The
		// camera's culling mask then shows only that background's model.
		mLayer = 9 + idx;
		GameObject cam_obj = new GameObject("bg camera " + idx);
		mCamera = cam_obj.AddComponent<Camera>();
		mCamera.CopyFrom(main_camera);
		mCamera.cullingMask = 1 << mLayer;
		mCamera.clearFlags = CameraClearFlags.Skybox;
		// Depth falls as idx rises (idx 0 gets -2, idx 1 gets -3). Unity draws lower depth first,
		// so higher-index backgrounds render beneath.
		mCamera.depth = -2 - idx;
	}

	public void CreateMdl(int chap_idx)
	{
		// Calling again with the same chapter does nothing, so the model is not reloaded.
		if (mChapIdx != chap_idx)
		{
			mChapIdx = chap_idx;
			if (mpMdl != null)
			{
				UnityEngine.Object.Destroy(mpMdl);
				mpMdl = null;
			}
			// A negative chapter only clears the model and leaves the camera's active state
			// unchanged.
			if (chap_idx < 0)
			{
				return;
			}
			Transform pref = KiwiResourceMap.Get(chap_idx);
			if (pref != null)
			{
				Transform mdl_tra = (Transform)UnityEngine.Object.Instantiate(pref);
				if (mdl_tra != null)
				{
					// The layer is set on every descendant because the camera's culling mask
					// checks each renderer's own layer.
					Transform[] children = mdl_tra.GetComponentsInChildren<Transform>();
					foreach (Transform child in children)
					{
						child.gameObject.layer = mLayer;
					}
					mpMdl = mdl_tra.gameObject;
					mpMdl.transform.localPosition = new Vector3(0f, 0f, 250f);
					mpMdl.transform.localScale = Vector3.one;
					mpMdl.layer = mLayer;
				}
			}
			// The camera is switched on even when no prefab was found for the chapter.
			mCamera.gameObject.SetActive(true);
		}
	}

	public void SetDrawSwitch(bool flg)
	{
		mCamera.gameObject.SetActive(flg);
	}

	public void Move(float px)
	{
		CalcMoveCamera(mCamera, px);
	}

	/// <summary>
	/// Crops the camera's viewport to the on-screen part of a view slid horizontally by px pixels.
	/// A negative px keeps the left part, and a positive px keeps the part from px onward. Either
	/// way the width is Screen.width minus |px|.
	/// </summary>
	public static void CalcMoveCamera(Camera cam, float px)
	{
		Rect pixelRect = new Rect(0f, 0f, 0f, 0f);
		if (px < 0f)
		{
			pixelRect.x = 0f;
			pixelRect.width = (float)Screen.width + px;
		}
		else
		{
			pixelRect.x = px;
			pixelRect.width = (float)Screen.width - px;
		}
		if (pixelRect.width <= 0f)
		{
			// Once the view has slid fully off screen, the camera is disabled and its rect is left
			// unchanged.
			pixelRect.width = 0.1f;
			cam.gameObject.SetActive(false);
		}
		else
		{
			cam.gameObject.SetActive(true);
			pixelRect.y = 0f;
			pixelRect.height = Screen.height;
			cam.pixelRect = pixelRect;
			float nearClipPlane = cam.nearClipPlane;
			float farClipPlane = cam.farClipPlane;
			// The window center is where the screen center lands after sliding by px; the
			// difference from the clipped rect center is scaled to near-plane units so the frustum
			// shifts with it. Example: Screen.width 800, px 200 gives rect x 200, width 600,
			// center 500, slid center 600, so the offset is -100 * 800 / 600 in pixels before
			// scaling by near_w / 800.
			float tan_half = Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
			float near_h = nearClipPlane * tan_half * 2f;
			float near_w = near_h * cam.aspect;
			float left = -near_w * 0.5f;
			float right = near_w * 0.5f;
			float top = near_h * 0.5f;
			float bottom = -near_h * 0.5f;
			float rect_cx = pixelRect.x + pixelRect.width * 0.5f;
			float slid_cx = px + (float)Screen.width * 0.5f;
			float shift = -(slid_cx - rect_cx) * (float)Screen.width / pixelRect.width;
			shift *= near_w / (float)Screen.width;
			left += shift;
			right += shift;
			// Standard off-center perspective frustum matrix built from the shifted bounds. m02 is
			// non-zero only when left and right are asymmetric. The -1 in row 3 and the 0 at [3,3]
			// make the divide by view depth.
			float m00 = 2f * nearClipPlane / (right - left);
			float m11 = 2f * nearClipPlane / (top - bottom);
			float m02 = (right + left) / (right - left);
			float m12 = (top + bottom) / (top - bottom);
			float m22 = -(farClipPlane + nearClipPlane) / (farClipPlane - nearClipPlane);
			float m23 = -2f * farClipPlane * nearClipPlane / (farClipPlane - nearClipPlane);
			float m32 = -1f;
			Matrix4x4 proj = Matrix4x4.identity;
			proj[0, 0] = m00;
			proj[0, 1] = 0f;
			proj[0, 2] = m02;
			proj[0, 3] = 0f;
			proj[1, 0] = 0f;
			proj[1, 1] = m11;
			proj[1, 2] = m12;
			proj[1, 3] = 0f;
			proj[2, 0] = 0f;
			proj[2, 1] = 0f;
			proj[2, 2] = m22;
			proj[2, 3] = m23;
			proj[3, 0] = 0f;
			proj[3, 1] = 0f;
			proj[3, 2] = m32;
			proj[3, 3] = 0f;
			cam.projectionMatrix = proj;
		}
	}
}
public class StageTotalScore
{
	public StageTotalScore()
	{
	}

	public static GameObject Create(GameObject p_pref, GameObject p_panel, bool extra_flag, bool trial_flag)
	{
		bool flag = false;
		int pOutTotalTime = 0;
		int num = 0;
		MedalTimeData.eRank eRank;
		// Trial takes priority over extra when both flags are set.
		if (trial_flag)
		{
			flag = GlobalDataManage.GetAllTime_Trial(ref pOutTotalTime);
			num = GlobalDataManage.GetAllScore_Trial();
			eRank = MedalTimeData.GetTotalRankTrial(pOutTotalTime);
		}
		else if (extra_flag)
		{
			flag = GlobalDataManage.GetAllTime_Extra(ref pOutTotalTime);
			num = GlobalDataManage.GetAllScore_Extra();
			eRank = MedalTimeData.GetTotalRankExtra(pOutTotalTime);
		}
		else
		{
			flag = GlobalDataManage.GetAllTime_Normal(ref pOutTotalTime);
			num = GlobalDataManage.GetAllScore_Normal();
			eRank = MedalTimeData.GetTotalRankNormal(pOutTotalTime);
		}
		// No panel is created when the chosen GetAllTime call reports failure.
		if (!flag)
		{
			return null;
		}
		GameObject obj = (GameObject)UnityEngine.Object.Instantiate(p_pref);
		if (obj == null)
		{
			return null;
		}
		obj.transform.parent = p_panel.transform;
		StageSelect2.CalcScale(out var ss, out var _, out var _);
		float x = 114f * ss;
		float y = 64f * ss;
		// Outside the full game, the panel is placed lower so the distance from the top is 120
		// plus half the background's scaled height.
		if (!GlobalDataManage.IsFullGame())
		{
			Vector3 bg_scale = obj.transform.Find("Background").localScale;
			y = 120f + bg_scale.y * 0.5f * ss;
		}
		obj.transform.localPosition = new Vector3((float)Screen.width * 0.5f - x, -y + (float)Screen.height, 0f);
		obj.transform.localScale = new Vector3(ss, ss, ss);
		int dig_num = 7;
		byte[] digits = MenuUtilEx.ConvertNum(num, dig_num, zero_flag: false);
		UISprite[] digit_sprs = new UISprite[dig_num];
		for (int i = 0; i < digit_sprs.Length; i++)
		{
			// Slot i maps to the child named score_(6-i), so the lowest digit lands in score_6.
			// For a total of 4521 with four digits returned, score_6 to score_3 get 1, 2, 5, 4,
			// and score_2 to score_0 are blanked.
			digit_sprs[i] = obj.transform.Find("score_" + (dig_num - i - 1)).GetComponent<UISprite>();
		}
		for (int i = 0; i < digits.Length; i++)
		{
			StageSelectUtil.SetNumber(digit_sprs[i], digits[i]);
		}
		for (int i = digits.Length; i < dig_num; i++)
		{
			StageSelectUtil.SetNumber(digit_sprs[i], -1);
		}
		int[] time_digits = MenuUtilEx.ConvertTime(pOutTotalTime);
		for (int j = 0; j < time_digits.Length; j++)
		{
			UISprite spr = obj.transform.Find("time_" + j).GetComponent<UISprite>();
			StageSelectUtil.SetNumber(spr, time_digits[j]);
		}
		UISprite bg_spr = obj.transform.Find("Background").GetComponent<UISprite>();
		string[] bg_names = new string[4] { "kiwi_stageTotalNon", "kiwi_stageTotalBronz", "kiwi_stageTotalSilver", "kiwi_stageTotalGold" };
		// The background name is picked directly by the rank value, in the order plain, bronze,
		// silver, gold.
		bg_spr.spriteName = bg_names[(int)eRank];
		return obj;
	}
}
