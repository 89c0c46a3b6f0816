// The scene table: the engine's scene files are not in the source, so this says which components
// each scene holds and sets the few values that blank placeholders cannot guess (array lengths, page
// numbers, the HUD's digit sprites).
using UnityEngine;

public static class Scenes
{
	public static bool Build(string name)
	{
		switch (name)
		{
			case "KiwiMainMenu":
				Engine.AddToScene<MainMenu>();
				Engine.AddToScene<TitleBgm>();
				Engine.AddToScene<KiwiResourceSE>();
				return true;
			case "KiwiStageSelect2":
				Engine.AddToScene<StageSelect2>(s => s.m_FotterBuf = new GameObject[] { new GameObject("Fotter0"), new GameObject("Fotter1") });
				Engine.AddToScene<KiwiResourceMap>();
				Engine.AddToScene<KiwiResourceSE>();
				Engine.AddToScene<TitleBgm>();
				Engine.AddToScene<Camera>();
				return true;
			case "KiwiMainGame":
				Engine.AddToScene<MainGame>();
				Engine.AddToScene<GameMenu>(Hud);
				Engine.AddToScene<KiwiResource>();
				Engine.AddToScene<KiwiResourceSE>();
				Engine.AddToScene<KiwiResourceMap>();
				return true;
			case "KiwiLoading":
				Engine.AddToScene<LoadingScene>();
				return true;
			case "KiwiBookJP":
				Engine.AddToScene<BookScene>();
				return true;
			case "TrialEnding":
				Engine.AddToScene<TrialEnding>();
				return true;
			case "PrmGuide":
				Engine.AddToScene<PrmGuide>();
				Engine.AddToScene<KiwiResourceSE>();
				return true;
		}
		int page;
		string pageName = name.EndsWith("JP") ? name.Substring(0, name.Length - 2) : name;
		if (pageName.StartsWith("KiwiBookPage") && int.TryParse(pageName.Substring(12), out page) && page <= 13)
		{
			Engine.AddToScene<BookPage>(p => { p.mPageIdx = page; p.mPageTexture = new Texture2D { name = pageName }; });
			return true;
		}
		if (pageName.StartsWith("KiwiPage") && int.TryParse(pageName.Substring(8), out page) && page >= 1 && page <= 10)
		{
			// Chapter 1 opens with a two-page prologue (its captions are 00 and 01).
			int pages = page == 1 ? 2 : 1;
			Engine.AddToScene<PageScene>(p =>
			{
				p.mPageTextures = new Texture[pages];
				p.mTextTextures = new Texture[pages];
				for (int i = 0; i < pages; i++)
				{
					p.mPageTextures[i] = new Texture2D { name = "mPageTextures" + i };
					p.mTextTextures[i] = new Texture2D { name = "mTextTextures" + i };
				}
			});
			return true;
		}
		// Any other name is the first scene.
		Engine.AddToScene<StartScene>();
		Engine.AddToScene<GlobalDataManage>();
		Engine.AddToScene<ShopManage>();
		Engine.AddToScene<Fader>();
		return true;
	}

	// The HUD's digit sprites, which GameMenu finds among its nodes' children by name.
	static void Hud(GameMenu m)
	{
		Digits(m.m_NodeScore, "Sprite_num_", 5);
		Digits(m.m_NodeChapterTime, "Sprite_Time_", 3);
		Digits(m.m_NodeChapterTime, "Sprite_Chap", 2);
		Digits(m.m_NodeChapterTime, "Sprite_Stage", 1);
		Digits(m.m_NodeItem, "Sprite_cnt_", 2);
		Digits(m.m_NodeChallengeEnemy, "Sprite_num_", 3);
		Digits(m.m_NodeChallengePlayer, "Sprite_num_", 3);
		// The key mark beside the item count, found through m_NodeItem's parent.
		Engine.AddChild<UISprite>(m.m_NodeItem.transform.parent, "Sprite_Key");
	}

	static void Digits(GameObject node, string prefix, int count)
	{
		for (int i = 0; i < count; i++) Engine.AddChild<UISprite>(node.transform, prefix + i);
	}
}
