// The host's part of running the game: starts the frame loop with the boot scene, builds each scene's objects, delivers taps read from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using BPClient.Logic;
using ElneFen.Data;
using PelbeLor.Library;
using UnityEngine;

public static class Program
{
	// Objects a scene holds besides "SceneMaster" and its uiList screens: "path[#tag][!][*][:Component,Component.property=value,...]" ("!": starts inactive, "*": blank).
	static readonly string[] kCommonObjects =
	{
		"Main Camera#MainCamera:Camera", "TutorialCamera:Camera", "EventSystem:EventSystem", "NativeShare:NativeShare",
		// The popups' dim and the touch block cover the screen (UIManager shows and hides them): taps under them don't reach the board.
		"UI Root/Canvas:Canvas,CanvasScaler", "UI Root/CanvasPopUp:Canvas,CanvasScaler", "UI Root/CanvasPopUp/PopUpTouchDisableBackground:RectTransform.sizeDelta=100000,Image",
		"UI Root/CanvasOverUI:Canvas,CanvasScaler", "UI Root/CanvasOverUI/AlphaTouchDisabled!:RectTransform.sizeDelta=100000,Image",
		"UI Root/TopmostCanvas:Canvas,CanvasScaler", "UI Root/TopmostCanvas/UINetworkWait:Image",
	};
	static readonly Dictionary<string, string[]> kSceneObjects = new Dictionary<string, string[]>
	{
		{ "LogoScene", new[] { "ApplicationMain:ApplicationMain" } },
		{ "LoginScene", new[] { "SpriteManager:SpriteManager" } },
		{ "MainScene", new[] { "StageMapPivot:MainSceneInput,BoxCollider2D.size=100000", "StageMapPivot/MYIconPivot/MyIcon/Prefab:Animator",
			"StageMapPivot/MYIconPivot/MyIcon/IconSprite:SpriteRenderer", "StageMapPivot/CloudEndPivot" } },
		{ "GameScene", new[] { "TileBoardPivot#TileBoardPivot:Animator", "TileBoardPivot/TileBoardView:TileBoardView",
			"TileBoardPivot/TileBackgroundView:TileBackgroundView", "TileBoardPivot/TileWrapperBoardView:TileWrapperBoardView",
			"TileBoardPivot/TileUnderlayBoardView:TileUnderlayBoardView", "TileBoardPivot/UnderlayObjectBoardView:UnderlayObjectBoardView",
			"TouchManager:TouchManager", "DecorationPrefab:DecorationManager", "DecorationPrefab/m_decorationBox:DecorationBox", "DebugCanvas:DebugCanvas", "DebugCanvas/targetDebugBoard!" } },
		{ "UserHomeScene", new[] { "DecorationPrefab:DecorationManager", "DecorationPrefab/m_decorationBox:DecorationBox",
			"UI Root/Canvas/UIUserHome:UIUserHome.m_buttonOnCharacter=@UI Root/Canvas/UIUserHome/m_characterToggleRect/m_buttonOnCharacter" } },
		// The editor scenes (no SceneMaster, no UI Root: their screens hang under a root "Canvas"); colour toggle i picks colour i; the editor's tile views don't fall.
		{ "StageEditor", new[] { "StageEditorMain:StageEditorMain,InputFieldNavigation", "Canvas*:CanvasEvents", "Canvas/CurrentBlockPanel/Back/Tile:DefaultTileView,Rigidbody2D.isKinematic=true",
			"Canvas/CountPanel/MainPanel/InputField:TMP_InputField.text=0", "PopUpCanvas*", "ErrorSound*", "Main Camera#MainCamera:Camera", "EventSystem:EventSystem", "SpriteManager:SpriteManager",
			"EditorPrefabBox:EditorPrefabBox", "EditorPrefabBox/TileButton:TileButton", "EditorPrefabBox/TileButton/m_tileView:DefaultTileView,Rigidbody2D.isKinematic=true" }
			.Concat(Enumerable.Range(0, 8).Select(i => "Canvas/ColorPanel/MainPanel/Toggle" + i + ":StageEditorColorBlock.TileColor=" + i)).ToArray() },
		{ "ScoreEditorScene", new[] { "Canvas*", "Canvas/ScorePanel/Center/InnerBack/LeftLayout", "Canvas/ScorePanel/Center/InnerBack/RightLayout", "InputFieldNavigation:InputFieldNavigation", "EventSystem:EventSystem", "EditorPrefabBox:EditorPrefabBox",
			"EditorPrefabBox/StageScoreItem:StageScoreItem", "ScoreEditorManager:ScoreEditorManager.m_popUp=@Canvas/EditorPopUp" } },
		{ "EditorGameScene", new[] { "EditorGameMain:EditorGameMain" } },
		// The map editor: its pages come from the StageMapData it saves (BuildMapPages).
		{ "MapEditor", new[] { "Canvas*", "Canvas/SavePopup!", "StageMapEditorManager:StageMapEditorManager.m_messagePopup=@Canvas/SavePopup" } },
	};
	// Prefabs the repo lacks whose users need more than a blank: "components[;child spec...]" (child specs as above, from the prefab's root).
	// Keyed by Resources path, or by "Component.field" for a prefab a scene object holds in a serialized field.
	static readonly Dictionary<string, string> kPrefabs = new Dictionary<string, string>
	{
		{ "Prefabs/SceneTransition/UISceneTransition_kBasic", "SceneTransitionBasic" }, { "Prefabs/SceneTransition/UISceneTransition_kFadeInOut", "SceneTransitionFadeInOut" },
		{ "Prefabs/SceneTransition/UISceneTransition_kBlur", "SceneTransitionBlur" }, { "Prefabs/SceneTransition/UISceneTransition_kGray", "SceneTransitionGray" },
		{ "Prefabs/BlockMaker", "AnimationTileView" },
		// A friend's avatar on the map is a tagged collider that carries the friend (all but the first hidden until a stack fans out), standing
		// above the stage at the height the later ones are put at; the count badge of a stack (hidden at first) holds the collider that fans it out.
		// Both stand in front of the map (a lower z), so a tap there finds them first.
		{ "Prefabs/MapUserCharIcon", "MapUserCharIcon.m_textFriendCount=@./CountBack/Text;CountBack!:Transform.localPosition=0 122.2 -50;CountBack/Overlap#FriendOverlapIcon:BoxCollider2D.size=77;"
			+ string.Join(";", Enumerable.Range(0, 5).Select(i => "m_mapUserElements" + i + "#FriendIcon" + (i > 0 ? "!" : "") + ":BoxCollider2D.size=77,Transform.localPosition=0 122.2 -100")) },
		// The effects that their senders hide with "Disable" carry the Disabler.
		{ "Prefabs/EffectBox", "EffectBox;" + string.Join(";", new[] { "TrailParticle", "TrailParticleAfterBlackhole", "FlyingToast", "BigMultilayeredObjectFlying", "SkillTrailEffect" }.Select(e => e + ":Disabler")) },
		{ "Prefabs/StageMap/StageIcon", "StageIcon;Colider#Stage:BoxCollider2D" }, { "Prefabs/StageMap/BonusStageIcon", "#BonusStage:BonusStageIcon,BoxCollider2D" }, { "Prefabs/UI/UIRankUser", "UIRankUser" }, { "TileBoardView.m_tilePrefab", "Animator.runtimeAnimatorController=TileAnimator,DefaultTileView,BoxCollider2D,Rigidbody2D.isKinematic=true,Disabler" }, { "TileBoardView.m_cannonPrefab", "AnimationTileView" },
		{ "TileBoardView.m_bubbleMakerPrefab", "CountbaseAnimateTileView" }, { "TileBoardView.m_iceMakerPrefab", "CountbaseAnimateTileView" },
		{ "Prefabs/UI/SpecialOffers/SpecialOfferPanel01", "UISpecialOfferPanel.AssetBundleName=specialofferbg01" },
		{ "UIShopPopup.m_coinStockPrefab", "UIShopGemStock" }, { "UIShopPopup.m_gemStockPrefab", "UIShopGemStock" }, { "UIShopPopup.m_packageStockPrefab", "UIShopPackageStock" },
		{ "UICharacterList.Template", "UICharacterItem" }, { "UICharacterCollectionScrollList.Template", "UICharacterCollectionItem" }, { "Prefabs/UI/UIDecorationItem", "UIDecorationItem" },
		{ "UIMedalRankList.Template", "UIMedalRankItem" }, { "UIWeeklyRankList.Template", "UIWeeklyRankItem" }, { "UIHeartList.Template", "UIHeartItem" }, { "UIPlatformInviteList.Template", "UIPlatformInviteItem" }, { "UIMailList.Template", "UIMailItem" },
		{ "UIDailyMissionPanel.m_missionItemPrefab", "UIMissionItem" }, { "UIAchievementPanel.m_achievementItemPrefab", "UIAchievementItem" },
	};
	// Serialized arrays whose length the scene fixed (the code indexes them): "Component.field" -> element count.
	static readonly Dictionary<string, int> kArrays = new Dictionary<string, int>
	{
		{ "UIPlatformInivtePopup.m_barTransforms", 3 }, { "UIPlatformInivtePopup.m_barTextValues", 3 }, { "UIPlatformInivtePopup.m_uiInviteItems", 3 },
		{ "UIMainState.AttendanceButtons", 3 }, { "MapUserCharIcon.m_mapUserElements", 5 }, { "UIAttendanceEventPopup.m_eventRewardButtonList", 7 },
		{ "UIRankUser.m_rankingMedalSprites", 4 }, { "SpriteManager.NPCTextures", 6 }, { "UIReward.m_rewardItems", 3 }, { "UIDailyReward.m_dailyRewardItems", 8 },
		{ "UIMedalRankItem.m_rankBackSprite", 4 }, { "UIWeeklyRank.m_myRankTextColors", 4 }, { "UIWeeklyRank.m_myRankBcakSprites", 4 }, { "UIWeeklyRank.m_topRankIconSprites", 3 },
		{ "UICharacterList.GradeBackSprites", 5 }, { "UICharacterItem.m_characterCells", 3 }, { "UICharacterSelect.m_sortCheckGos", 3 }, { "SpriteManager.GradeIconSprites", 5 },
		{ "UICharacterCollectionItem.m_uiCharacterCollectionCells", 4 }, { "UICharacterCombine.m_combineSeletedItemList", 3 }, { "UIDecorationItem.m_currentStateGos", 4 },
		{ "UIUserHome.DecortaionBack", 4 }, { "UIUserHome.DecorationNameColor", 2 }, { "UIUserHome.m_sortCheckGos", 2 }, { "UIUserHome.m_sortFriendCheckGos", 2 },
		{ "DecorationManager.m_wallPaperRenderers", 1 }, { "DecorationManager.m_flooringRenderer", 1 }, { "DecorationManager.m_WallDecorationTransforms", 3 },
		{ "DecorationManager.m_RugTransforms", 4 }, { "DecorationManager.m_FurnitureTransforms", 3 }, { "DecorationBox.DefalutDecoItems", 5 },
		{ "UIWeeklyGamePanel.m_rankStages", 1 }, { "UIWeeklyRankStage.m_starRanks", 3 }, { "UIWeeklyRankItem.m_rankSprites", 4 }, { "UIWeeklyRankItem.m_rankBoundSprites", 4 }, { "UIEventStage.m_stageButtonList", 1 },
		{ "StageScoreItem.m_scoreInputFields", 4 }, { "UIMainSprites.m_worldMapIconList", 30 },
	};
	// Animation events of the missing clips: "Script/trigger or state" -> the method the clip calls as it ends (popups' open and close clips).
	static readonly Dictionary<string, string> kClipEvents = new Dictionary<string, string>
	{
		// A panel with its own Disabler hides itself alone (the popups' close clips: in Start).
		{ "UIPopupBase/PopUp_Drop", "OpenAnimationEnd" }, { "Disabler/Close", "Disable" },
		{ "WorldMapLoadingEvents/WorldMapLoadingStart", "WorldMapLoadingStart" }, { "WorldMapLoadingEvents/WorldMapLoadingEnd", "DisableObject" },
	};
	static bool s_providing;
	// uiList screens the scene shows from the start ("Scene:path" for one scene only); the others wait, inactive, for UIManager.Open.
	static readonly string[] kShownAtStart = { "Canvas/UILogin", "MainScene:Canvas/UICurrency", "Canvas/UIEventStage", "Canvas/UIWeeklyRank" };
	// What a screen's prefab holds under it, by uiList path: child specs as above, from the screen ("@path" in a value: that object's component, "@" alone: none).
	static readonly Dictionary<string, string[]> kScreenParts = new Dictionary<string, string[]>
	{
		{ "Canvas/UICurrency", new[] { "m_layoutGroup:HorizontalLayoutGroup.padding.right=90", "LifeInfoUpdater:LifeInfoUpdater.m_uiCurrency=@UI Root/Canvas/UICurrency" } },
		// A draw card points at the popup holding it; the other popup field stays unset. Its countdown starts hidden (shown for a limited offer).
		{ "CanvasPopUp/UIGachaPopup", new[] { "m_normalPanel", "m_premiumPanel", "m_weeklyPanel" }
			.SelectMany(p => new[] { p + ":UIGachaPanel.m_parentGachaPopup=@UI Root/CanvasPopUp/UIGachaPopup,UIGachaPanel.m_parentCharacterGachaPopup=@", p + "/m_textPeriod!" }).ToArray() },
		{ "CanvasPopUp/UICharacterGachaPopup", new[] { "m_kittyPanel", "m_melodyPanel", "m_purinPanel", "m_keroppiPanel", "m_badtzmaruPanel", "m_samPanel" }
			.SelectMany(p => new[] { p + ":UIGachaPanel.m_parentCharacterGachaPopup=@UI Root/CanvasPopUp/UICharacterGachaPopup,UIGachaPanel.m_parentGachaPopup=@", p + "/m_textPeriod!" }).ToArray() },
		{ "CanvasPopUp/UIShopPopup", new[] { "m_packageScrollView/Package3:UIShopPackageStock.IAPID=3", "m_gemScrollView/Gem1:UIShopGemStock.IAPID=1",
			"m_gemScrollView/Gem2:UIShopGemStock.IAPID=2", "m_coinScrollView/Coin301:UIShopGemStock.TEMPSTOCKID=301", "m_coinScrollView/Coin302:UIShopGemStock.TEMPSTOCKID=302" } },
		// Pooled lists: the row height the scene gave them.
		{ "Canvas/UIMainState", new[] { "SidePanel/SidePanelObject/SidePanelPivot/BackPanel/MedalRankPanel/Scroll View:UIMedalRankList.ElementSize=100",
			"SidePanel/SidePanelObject/SidePanelPivot/BackPanel/MailPanel/Scroll View:UIMailList.ElementSize=100", "m_uiDailyMissionPanel:UIDailyMissionPanel", "m_uiAchievementPanel:UIAchievementPanel",
			// The screen's own sprite tables (an empty path: the screen), and the world-map jump's loading overlay with its clip events.
			":UIMainSprites", "WorldMapLoading:Animator,WorldMapLoadingEvents" } },
		{ "Canvas/UIWeeklyRank", new[] { "m_rankPanel/m_weeklyRankList:UIWeeklyRankList.ElementSize=100", "m_gamePanel:UIWeeklyGamePanel", "m_gamePanel/m_rankStages0:UIWeeklyRankStage.m_currentStage=1" } },
		{ "CanvasPopUp/UIHeart", new[] { "m_requestScrollHeartList:UIHeartList.ElementSize=100", "m_sendScrollHeartList:UIHeartList.ElementSize=100" } },
		{ "Canvas/UICharacterSelect", new[] { "m_uiCharacterList:UICharacterList.ElementSize=25", "m_uicharacterCollectionScrollList:UICharacterCollectionScrollList.ElementSize=25",
			"m_textSortColleted:StringBagElement.StringBagKey=character.ui.sort.collected", "m_textSortGrade:StringBagElement.StringBagKey=character.ui.sort.grade", "m_textSortType:StringBagElement.StringBagKey=character.ui.sort.type" } },
		{ "Canvas/UICharacterCombine", new[] { "m_uiCharacterList:UICharacterList.ElementSize=25", "m_combineSeletedItemList0:UICombineSeletedItem.m_UIcharacterCombine=@UI Root/Canvas/UICharacterCombine",
			"m_combineSeletedItemList1:UICombineSeletedItem.m_UIcharacterCombine=@UI Root/Canvas/UICharacterCombine", "m_combineSeletedItemList2:UICombineSeletedItem.m_UIcharacterCombine=@UI Root/Canvas/UICharacterCombine" } },
		{ "Canvas/UIUserHome", new[] { "m_uiCharacterList:UICharacterList.ElementSize=25", "CollectionPanel/TogglesLayout/UIDecoItemToggle:UIDecoItemToggle.m_decoType=kWallpaper",
			"SelectPanel/CurrentItemPack!", "m_textSortColleted:StringBagElement.StringBagKey=character.ui.sort.collected", "m_textCharacterType:StringBagElement.StringBagKey=character.ui.sort.type",
			"m_textFriendSortGrade:StringBagElement.StringBagKey=character.ui.sort.grade", "m_textFriendSortType:StringBagElement.StringBagKey=character.ui.sort.type" } },
		// The wheel's result panel is its dialog, with its own close clip, hidden until a result.
		{ "CanvasPopUp/UIDailyReward", new[] { ":UIDailyReward.m_resultPanelAnimator=@UI Root/CanvasPopUp/UIDailyReward/m_dialogPanel", "m_dialogPanel!:Disabler" } },
		// The goal images along the top, each in a place of its own.
		{ "Canvas/UIGame", Enumerable.Range(0, 4).Select(i => "Top/GoalBack/Item" + i + ":RectTransform.anchoredPosition=" + (i * 120 - 180) + " 600").ToArray() },
		{ "CanvasPopUp/UIPlatformInivtePopup", new[] { "m_platformIviteList:UIPlatformInviteList.ElementSize=100" } },
		// The language list: a row per language offered.
		{ "CanvasPopUp/UISettingPopup", new[] { "kKorean", "kGerman", "kFrench" }.Select(l => "m_languagePanel/Panel/Scroll View/Viewport/Content/" + l + ":LanguageContent.m_language=" + l).ToArray() },
		// The tutorial's dimmed backdrop covers the screen: taps off the highlighted objects don't reach the board.
		{ "CanvasOverUI/UITutorial", new[] { "PopUpTouchDisableBackground:RectTransform.sizeDelta=100000,Image" } },
	};
	static readonly string[] kNoSceneMaster = { "LogoScene", "LoadingScene", "LoadingSceneWithoutTitle", "StageEditor", "ScoreEditorScene", "MapEditor" };
	static readonly Dictionary<string, Type> s_types = new Dictionary<string, Type>();
	// The boot scene's error-log mailer sends to this SMTP server ("host:port", e.g. a mail stand-in on this machine); unset, no mailer.
	public static string ErrorMailServer = Environment.GetEnvironmentVariable("ERROR_MAIL_SERVER");

	public static int Main(string[] args)
	{
		string server = Setting(args, "--server", "GAME_SERVER");
		string scene = Setting(args, "--scene", "GAME_START_SCENE") ?? "LogoScene";
		scene = args.Contains("--editor") ? "StageEditor" : scene;
		if (server == null)
		{
			Console.Error.WriteLine("usage: Player --server http://HOST:PORT/ [--editor | --scene NAME]   (or env GAME_SERVER)");
			return 2;
		}
		Start(server, scene);
		string lastScene = null, line;
		Report(ref lastScene);
		while ((line = Console.ReadLine()) != null && line.Trim() != "quit")
		{
			string[] w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			Func<int, float> num = i => float.Parse(w[i], CultureInfo.InvariantCulture);
			try
			{
				switch (w.Length == 0 || w[0].StartsWith("#") ? "#" : w[0])
				{
					case "#": break;
					case "wait": EngineLoop.RunSeconds(num(1)); break;
					case "show": Show(); break;
					case "tap": Tap(w[1], w.Skip(2).ToArray()); EngineLoop.Step(); break;
					case "board": Board((int)num(1), (int)num(2)); break;
					case "stage": Stage((int)num(1)); break;
					case "bonus": Bonus((int)num(1)); break;
					case "friend": Friend((int)num(1)); break;
					case "touch": Touch(new Vector2(num(1), num(2))); break;
					case "type": TypeText(w[1], string.Join(" ", w.Skip(2))); break;
					case "pause": EngineLoop.SendApplicationPause(true); break;
					case "resume": EngineLoop.SendApplicationPause(false); break;
					case "back": Back(); break;
					case "move": Move(w[1], num(2), num(3)); break;
					default: Console.WriteLine("? tap <Component>.<Method> [args] | type <Component>.<field> <text> | board <row> <col> | stage <n> | bonus <n> | friend <n> | touch <x> <y> | pause | resume | back | move <path> <x> <y> | wait <s> | show | quit"); break;
				}
			}
			catch (Exception e)
			{
				Console.WriteLine("! " + (e.InnerException ?? e).Message);
			}
			Report(ref lastScene);
		}
		return 0;
	}

	// Points the game at the server, registers the scene builder and boots the start scene (tests start the game the same way).
	public static void Start(string server, string scene)
	{
		NetworkConfig.ServerStatusUrl = server.TrimEnd('/') + "/status/";
		foreach (Assembly a in new[] { typeof(Component).Assembly, typeof(ApplicationMain).Assembly })
			foreach (Type t in a.GetTypes().Where(t => typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsGenericTypeDefinition))
				s_types[t.Name] = t;
		EngineLoop.SceneBuilder = BuildScene;
		EngineLoop.AssetProvider = ProvidePrefab;
		foreach (KeyValuePair<string, string> e in kClipEvents)
			Animator.ClipEndEvents[e.Key] = e.Value;
		// Every popup's close clip, by trigger or by state, ends by hiding it, but the start-goal popup's: it hides itself once its goals have flown.
		foreach (Type popup in s_types.Values.Where(t => typeof(UIPopupBase).IsAssignableFrom(t) && t != typeof(UIStartGoalPopUp)))
			Animator.ClipEndEvents[popup.Name + "/CloseTrigger"] = Animator.ClipEndEvents[popup.Name + "/Close"] = "aniEventDisableObject";
		if (scene == "StageEditor")
			PrepareEditor(server);
		EngineLoop.Boot(scene);
	}

	// The editor starts without login: it gets what login would have left (SceneMaster.downloadBundle: the server's bundles) and,
	// as in the Unity project, the folder holding Assets/ as working folder, with the LevelImages/{type} folders the level images go to.
	static void PrepareEditor(string server)
	{
		System.IO.Directory.SetCurrentDirectory(EngineLoop.BaseDirectory);
		foreach (string type in Enum.GetNames(typeof(BPProtocol.PlayType)))
			System.IO.Directory.CreateDirectory(System.IO.Path.Combine("LevelImages", type));
		AssetBundleDownLoader bundles = AssetBundleDownLoader.Create();
		bundles.SetURL(server.TrimEnd('/') + "/bundles/", server.TrimEnd('/') + "/bundles/");
		bool versionChecked = false, loaded = false;
		System.Collections.IEnumerator load()
		{
			yield return bundles.StartCoroutine(bundles.CheckNewVersion(r => versionChecked = true));
			while (!versionChecked) yield return null;
			yield return bundles.StartCoroutine(bundles.Download(p => { }));
			loaded = true;
		}
		bundles.StartCoroutine(load());
		EngineLoop.RunUntil(() => loaded, 36000);
	}

	static string Setting(string[] args, string name, string env) =>
		Array.IndexOf(args, name) is int i && i >= 0 && i + 1 < args.Length ? args[i + 1] : Environment.GetEnvironmentVariable(env);

	static void Report(ref string lastScene)
	{
		if (EngineLoop.CurrentSceneName != lastScene)
			Console.WriteLine("scene: " + (lastScene = EngineLoop.CurrentSceneName));
		foreach (Exception e in EngineLoop.Exceptions)
			Console.WriteLine("exception: " + e.GetType().Name + ": " + e.Message + " " + (e.StackTrace ?? "").Split('\n')[0].Trim());
		EngineLoop.Exceptions.Clear();
	}

	// ---- building a scene ----

	static void BuildScene(string sceneName)
	{
		// The editor's test play is the game scene with EditorGameMain in it.
		string like = sceneName == "EditorGameScene" ? "GameScene" : sceneName;
		if (!kNoSceneMaster.Contains(sceneName))
		{
			Place("SceneMaster:SceneMaster");
			foreach (string spec in kCommonObjects)
				Place(spec);
			SceneData data = SceneEntry(like);
			if (data != null)
				foreach (KeyValuePair<UIType, string> ui in data.uiList)
				{
					GameObject screen = Place("UI Root/" + ui.Value + ":" + ui.Value.Split('/').Last());
					EngineLoop.MarkBlank(screen);
					screen.SetActive(kShownAtStart.Contains(ui.Value) || kShownAtStart.Contains(sceneName + ":" + ui.Value));
					foreach (string part in kScreenParts.TryGetValue(ui.Value, out string[] parts) ? parts : new string[0])
						Place(part, screen.transform);
				}
		}
		foreach (string name in new[] { like, sceneName }.Distinct())
			if (kSceneObjects.TryGetValue(name, out string[] specs))
				foreach (string spec in specs)
					Place(spec);
		if (sceneName == "MapEditor")
			BuildMapPages();
		if (sceneName == "LogoScene" && !string.IsNullOrEmpty(ErrorMailServer) && UnityEngine.Object.FindObjectOfType<DeviceExceptionSender>() == null)
			Place("DeviceExceptionSender:DeviceExceptionSender.m_smtpServerHost=" + ErrorMailServer.Split(':')[0] + ",DeviceExceptionSender.m_smtpServerPort="
				+ ErrorMailServer.Split(':')[1] + ",DeviceExceptionSender.m_email=errors@localhost");
	}

	// The map editor scene's pages, one per page of the StageMapData that the editor saves, stacked as the world map stacks them: the background,
	// the stage icons at their places (named by stage number), the map objects and the bonus stages at theirs.
	static void BuildMapPages()
	{
		PList pages = new PList(System.Xml.XmlReader.Create(System.IO.Path.Combine(Application.dataPath, "AssetBundles", "logicdata", "StageMapData.xml")));
		int stage = 0;
		foreach (KeyValuePair<string, object> page in pages.OrderBy(p => int.Parse(p.Key)))
		{
			StageMapData data = StageMapData.LoadFromPlist((PList)page.Value);
			GameObject map = Place("StageMap" + page.Key + ":MapEditorStageMap");
			map.transform.localPosition = new Vector3(0f, int.Parse(page.Key) * StageMapManager.kMapHeight, 0f);
			map.GetComponent<MapEditorStageMap>().EnableStageList = data.EnableStageIconList.ConvertAll(n => Resources.Load<Sprite>(n));
			map.GetComponent<MapEditorStageMap>().DisableStageList = data.DisableStageIconList.ConvertAll(n => Resources.Load<Sprite>(n));
			Place("BG:SpriteRenderer", map.transform).GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>(data.BgResourceStr);
			Func<string, string, float, float, GameObject> part = (folder, name, x, y) =>
			{
				GameObject go = new GameObject(name);
				go.transform.SetParent(map.transform.Find(folder), false);
				go.transform.localPosition = new Vector3(x, y, 0f);
				return go;
			};
			foreach (string folder in new[] { "StageIcons", "ObjectPrefabs", "BonusStages" })
				Place(folder, map.transform);
			for (int i = 0; i < data.StagePositionXList.Count; i++)
				part("StageIcons", "Stage" + ++stage, data.StagePositionXList[i], data.StagePositionYList[i]).AddComponent<MapEditorStageIcon>();
			foreach (string prefab in data.ObjectPrefabList)
				part("ObjectPrefabs", prefab, 0f, 0f);
			for (int i = 0; i < data.BonusPrefabList.Count; i++)
				part("BonusStages", data.BonusPrefabList[i], data.BonusPrefabXPosList[i], data.BonusPrefabYPosList[i]);
		}
	}

	// A prefab of kPrefabs: the engine's blank one for that path, given what the table says it carried.
	static UnityEngine.Object ProvidePrefab(string path, Type type)
	{
		if (s_providing || !kPrefabs.TryGetValue(path, out string spec))
			return null;
		s_providing = true;
		GameObject prefab = (GameObject)Resources.Load(path, typeof(GameObject));
		s_providing = false;
		Dress(prefab, spec);
		return prefab;
	}

	static SceneData SceneEntry(string sceneName) =>
		TMonoSingleton<LogicDataManager>.Instance?.SceneDataStorage?.SceneDataDict.Values.FirstOrDefault(d => d.sceneName == sceneName);

	// Makes the object at a slash path (parents as needed), with its tag and components; game scripts get blank serialized fields.
	static GameObject Place(string spec, Transform root = null)
	{
		string[] parts = spec.Split(':');
		string[] pathTag = parts[0].TrimEnd('!', '*').Split('#');
		Transform parent = null;
		GameObject go = null;
		foreach (string name in pathTag[0].Split('/'))
		{
			Transform t = parent != null ? parent.Find(name) : root != null ? root.Find(name) : GameObject.Find(name)?.transform;
			go = t != null ? t.gameObject : new GameObject(name);
			if (t == null && (parent ?? root) != null)
				go.transform.SetParent(parent ?? root, false);
			// A part of a blank screen or prefab is blank as the rest of it.
			if (t == null && root != null)
				EngineLoop.MarkBlank(go);
			parent = go.transform;
		}
		if (pathTag.Length > 1)
			go.tag = pathTag[1];
		if (parts.Length > 1)
			AddComponents(go, parts[1]);
		if (parts[0].EndsWith("!"))
			go.SetActive(false);
		if (parts[0].EndsWith("*"))
			EngineLoop.MarkBlank(go);
		return go;
	}

	// "Type,Type.member=value,...": components set up as a scene gives them, a property or field as the scene set it.
	static void AddComponents(GameObject go, string list)
	{
		foreach (string token in list.Split(','))
		{
			string[] kv = token.Split('=');
			string[] tp = kv[0].Split('.');
			Type type = s_types[tp[0]];
			Component c = go.GetComponent(type) ?? (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
			Setup(c);
			// The member path after the type ("padding.right"), walked from the component.
			object target = c;
			PropertyInfo prop = null;
			FieldInfo field = null;
			for (int i = 1; i < tp.Length && kv.Length > 1; i++)
			{
				target = i == 1 ? target : prop != null ? prop.GetValue(target) : field.GetValue(target);
				prop = target.GetType().GetProperty(tp[i]);
				field = prop == null ? target.GetType().GetField(tp[i], BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
			}
			Type vt = prop?.PropertyType ?? field?.FieldType;
			// "@path": the object at that scene path; "@./path": one inside this object (a prefab's own part).
			GameObject referred = vt == null || kv[1] == "@" || !kv[1].StartsWith("@") ? null : kv[1].StartsWith("@./") ? Place(kv[1].Substring(3), go.transform) : Place(kv[1].Substring(1));
			object value = vt == null ? null : kv[1].StartsWith("@") ? (vt == typeof(GameObject) ? referred : referred?.GetComponent(vt))
				: vt.IsEnum ? Enum.Parse(vt, kv[1]) : vt == typeof(Vector2) || vt == typeof(Vector3) ? ParseVector(vt, kv[1])
				// An asset by name (a controller, a sprite): the blank one the repo's missing art loads as.
				: typeof(UnityEngine.Object).IsAssignableFrom(vt) ? Resources.Load(kv[1], vt) : Convert.ChangeType(kv[1], vt, CultureInfo.InvariantCulture);
			if (kv.Length > 1 && kv[1].StartsWith("@") && field?.GetValue(target) is Component blank && !ReferenceEquals(blank, value) && blank.transform.parent == go.transform)
				UnityEngine.Object.DestroyImmediate(blank.gameObject);
			if (prop != null) prop.SetValue(target, value); else field?.SetValue(target, value);
		}
	}

	// "x y [z]"; one number sets x and y alike.
	static object ParseVector(Type type, string text)
	{
		float[] v = text.Split(' ').Select(n => float.Parse(n, CultureInfo.InvariantCulture)).ToArray();
		Vector3 p = new Vector3(v[0], v[Math.Min(1, v.Length - 1)], v.Length > 2 ? v[2] : 0f);
		return type == typeof(Vector2) ? new Vector2(p.x, p.y) : (object)p;
	}

	// Gives a script its serialized fields as the scene or prefab would: blanks, the prefabs' concrete components, fixed-length arrays.
	static void Setup(Component c)
	{
		Type type = c.GetType();
		EngineLoop.FillWithPlaceholders(c);
		foreach (KeyValuePair<string, string> p in kPrefabs.Where(p => p.Key.StartsWith(type.Name + ".")))
		{
			// A prefab is an asset, not a running scene object: its blank stand-in is kept inactive.
			FieldInfo pf = type.GetField(p.Key.Substring(type.Name.Length + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// A row template held as its component (a pooled list's Template): the prefab asset, as kPrefabs dresses it.
			if (typeof(Component).IsAssignableFrom(pf.FieldType))
			{
				// The blank child made for the field goes: the asset is no scene object.
				if (pf.GetValue(c) is Component blank && blank.transform.parent == c.transform)
					UnityEngine.Object.DestroyImmediate(blank.gameObject);
				pf.SetValue(c, ((GameObject)Resources.Load(p.Key, typeof(GameObject))).GetComponent(pf.FieldType));
				continue;
			}
			GameObject prefab = (GameObject)pf.GetValue(c);
			Dress(prefab, p.Value);
			prefab.SetActive(false);
		}
		foreach (KeyValuePair<string, int> a in kArrays.Where(a => a.Key.StartsWith(type.Name + ".")))
		{
			FieldInfo f = type.GetField(a.Key.Substring(type.Name.Length + 1), BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			// Filled already (the component set up again for another value): kept.
			if (f.GetValue(c) is System.Collections.ICollection filled && filled.Count > 0)
				continue;
			Type e = f.FieldType.IsArray ? f.FieldType.GetElementType() : f.FieldType.GetGenericArguments()[0];
			System.Collections.IList items = f.FieldType.IsArray ? Array.CreateInstance(e, a.Value) : (System.Collections.IList)Activator.CreateInstance(f.FieldType);
			for (int i = 0; i < a.Value; i++)
			{
				// Objects are blank children; art (sprites...) a blank asset; values (colours...) their default.
				GameObject item = e.IsValueType ? null : new GameObject(f.Name + i);
				item?.transform.SetParent(c.transform, false);
				if (item != null)
					EngineLoop.MarkBlank(item);
				object value = e == typeof(GameObject) ? item : typeof(Component).IsAssignableFrom(e) ? item.GetComponent(e) : e.IsValueType ? Activator.CreateInstance(e) : Resources.Load(f.Name + i, e);
				if (f.FieldType.IsArray) items[i] = value; else items.Add(value);
			}
			f.SetValue(c, items);
		}
	}

	// A blank prefab given its components and child objects ("components;child spec;...").
	static void Dress(GameObject prefab, string spec)
	{
		string[] parts = spec.Split(';');
		// "#tag:components" tags the prefab's root.
		if (parts[0].StartsWith("#"))
			prefab.tag = parts[0].Substring(1, parts[0].IndexOf(':') - 1);
		AddComponents(prefab, parts[0].Substring(parts[0].IndexOf(':') + 1));
		foreach (string child in parts.Skip(1))
			Place(child, prefab.transform);
	}

	// ---- input ----

	// Calls a handler as the scene's button would: on the first active component of that type.
	public static void Tap(string target, string[] args)
	{
		int dot = target.LastIndexOf('.');
		string method = target.Substring(dot + 1);
		object mb = Find(target.Substring(0, dot));
		Type type = mb.GetType();
		MethodInfo mi = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			.FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args.Length) ?? throw new Exception("no method " + target + " with " + args.Length + " args");
		object[] values = mi.GetParameters().Select((p, i) => p.ParameterType.IsEnum ? Enum.Parse(p.ParameterType, args[i]) : Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture)).ToArray();
		mi.Invoke(mb, values);
	}

	// "Component[n].member[i]...": the n-th (from 0) active one of that type, e.g. a row of a list, then an object it holds.
	static object Find(string path)
	{
		string[] steps = path.Split('.');
		string[] typeIndex = steps[0].TrimEnd(']').Split('[');
		Type type = s_types[typeIndex[0]];
		object mb = UnityEngine.Object.FindObjectsOfType<MonoBehaviour>().Where(m => type.IsInstanceOfType(m) && m.enabled)
			.Skip(typeIndex.Length > 1 ? int.Parse(typeIndex[1]) : 0).FirstOrDefault() ?? throw new Exception("no active " + steps[0]);
		foreach (string[] member in steps.Skip(1).Select(m => m.TrimEnd(']').Split('[')))
		{
			BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
			mb = mb.GetType().GetProperty(member[0], all)?.GetValue(mb) ?? mb.GetType().GetField(member[0], all)?.GetValue(mb) ?? throw new Exception("no " + member[0] + " in " + path);
			mb = member.Length > 1 ? ((System.Collections.IList)mb)[int.Parse(member[1])] : mb;
		}
		return mb;
	}

	// Text typed into an input field that a shown component holds ("Component.field", as tap finds it).
	public static void TypeText(string target, string text)
	{
		object field = Find(target);
		if (field is TMPro.TMP_InputField tmp) tmp.text = text; else ((UnityEngine.UI.InputField)field).text = text;
	}

	// A finger down for a frame and up the next; the engine's mouse picking sends OnMouseDown/OnMouseUp to the collider under it.
	public static void Touch(Vector2 screen)
	{
		Vector3 world = Camera.main.ScreenToWorldPoint(new Vector3(screen.x, screen.y, 0f));
		Collider2D hit = Physics2D.OverlapPointAll(world).FirstOrDefault(c => c.gameObject.GetComponents<MonoBehaviour>().Any(m => m.GetType().GetMethod("OnMouseDown", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null));
		Input.SetTouch(screen, true);
		hit?.gameObject.SendMessage("OnMouseDown");
		EngineLoop.Step();
		Input.SetTouch(screen, false);
		hit?.gameObject.SendMessage("OnMouseUp");
		EngineLoop.Step();
	}

	// The designer's drag in an editor: the object at a scene path to a local position.
	public static void Move(string path, float x, float y)
	{
		Transform t = (GameObject.Find(path) ?? throw new Exception("no " + path)).transform;
		t.localPosition = new Vector3(x, y, t.localPosition.z);
	}

	// The device's back key, down for a frame (SystemManager takes one press per 0.2 s of real time).
	public static void Back()
	{
		System.Threading.Thread.Sleep(250);
		Input.SetKey(KeyCode.Escape, true);
		EngineLoop.Step();
		Input.SetKey(KeyCode.Escape, false);
		EngineLoop.Step();
	}

	// A tap on a board cell: the cell's place in the board view, on screen.
	public static void Board(int row, int col)
	{
		GameManager gm = GameManager.Instance;
		Transform board = UnityEngine.Object.FindObjectOfType<TileBoardView>().transform;
		Vector3 local = TileUtility.RowColumnToPosition(gm.CurrentStageRow, gm.CurrentStageColumn, gm.CurrentStageWidth, gm.CurrentStageHeight, row, col);
		Touch(Camera.main.WorldToScreenPoint(board.position + Vector3.Scale(local, board.lossyScale)));
	}

	// A tap on a stage's icon on the world map.
	public static void Stage(int number) => Touch(Camera.main.WorldToScreenPoint((UnityEngine.Object.FindObjectsOfType<StageIcon>()
		.FirstOrDefault(s => s.StageNumber == number) ?? throw new Exception("no icon for stage " + number)).transform.position));

	// A tap on the (first) friend's avatar that stands on a stage on the world map: the next stage they can play.
	public static void Friend(int stage) => Touch(Camera.main.WorldToScreenPoint((UnityEngine.Object.FindObjectsOfType<MapUserIconElement>()
		.FirstOrDefault(e => e.GetFriendInfo()?.LastClearStage + 1 == stage) ?? throw new Exception("no friend on stage " + stage)).transform.position));

	// A tap on a bonus stage's icon on the world map.
	public static void Bonus(int number) => Touch(Camera.main.WorldToScreenPoint((UnityEngine.Object.FindObjectsOfType<BonusStageIcon>()
		.FirstOrDefault(s => s.BonusStageNum == number) ?? throw new Exception("no icon for bonus stage " + number)).transform.position));

	// ---- output ----

	public static void Show()
	{
		Transform root = GameObject.Find("UI Root")?.transform;
		// The editor scenes have no UI Root: their root canvases are the screens.
		foreach (Component ui in root == null ? new[] { "Canvas", "PopUpCanvas" }.Select(n => GameObject.Find(n)?.transform).Where(t => t != null).Cast<Component>()
			: root.GetComponentsInChildren<MonoBehaviour>().Where(m => m is IUI && m.gameObject.activeInHierarchy).Cast<Component>()
				// The hidden debug board, once opened.
				.Concat(UnityEngine.Object.FindObjectsOfType<DebugCanvas>().Where(d => d.targetDebugBoard.gameObject.activeInHierarchy)))
		{
			// Texts and input fields' values, in the order of the hierarchy.
			IEnumerable<string> texts = ui.GetComponentsInChildren<Component>().Select(c => c is TMPro.TMP_Text t ? t.text : c is UnityEngine.UI.Text x ? x.text
				: c is TMPro.TMP_InputField f ? f.text : null).Where(s => !string.IsNullOrEmpty(s));
			IEnumerable<string> children = ui.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name);
			Console.WriteLine("[" + ui.name + "] " + string.Join(" | ", texts.Select(s => s.Replace('\n', ' '))) + "  {" + string.Join(", ", children) + "}");
		}
		// The board, a row a line: a normal tile's colour (2 letters), another kind's name (3 letters), "." for no tile.
		TileBoard board = UnityEngine.Object.FindObjectOfType<TileBoardView>() != null ? GameManager.Instance?.m_tileBoard : null;
		for (int row = 0; board != null && row < board.Rows; row++)
			Console.WriteLine("board " + row + ": " + string.Join(" ", Enumerable.Range(0, board.Columns).Select(col => board.GetTileAt(row, col)).Select(t =>
				t == null ? ". " : t.m_kind == TileKind.normal ? t.m_colorInfo.ToString().Substring(0, 2) : t.m_kind.ToString().Substring(0, Math.Min(3, t.m_kind.ToString().Length)))));
		// The stage editor's main panel, cell by cell as painted, the same way.
		StageSpec spec = UnityEngine.Object.FindObjectOfType<CanvasEvents>() != null ? StageEditorManager.Instance?.CurrentStageSpec : null;
		for (int row = 0; spec != null && row < spec.Row; row++)
			Console.WriteLine("editor " + row + ": " + string.Join(" ", StageEditorManager.Instance.StageMain.MainTileButtonList.Skip(row * spec.Column).Take(spec.Column).Select(b => (TileKind)b.m_tileInfo.kind)
				.Zip(StageEditorManager.Instance.StageMain.MainTileButtonList.Skip(row * spec.Column).Select(b => ((TileColorInfo)b.m_tileInfo.color).ToString()))
				.Select(t => t.First == TileKind.none ? ". " : t.First == TileKind.normal ? t.Second.Substring(0, 2) : t.First.ToString().Substring(0, Math.Min(3, t.First.ToString().Length)))));
	}
}
