using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using BPClient.Logic;
using BPProtocol;
using PelbeLor.Library;
using ProtoBufClientData;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	/// <summary>
	/// The designer tools (stage editor, its test play, score editor, map editor) through their own
	/// classes, on scenes built as the editor scenes hold them; saved files go to a temporary Assets copy.
	/// </summary>
	public class EditorToolTests : IDisposable
	{
		readonly string m_folder;
		readonly string m_workingDirectory;

		public EditorToolTests()
		{
			// A new folder per test, deleted in Dispose.
			m_folder = Directory.CreateTempSubdirectory("EditorToolTests-").FullName;
			// Kept so Dispose can restore it; the editor writes level images relative to the
			// working directory.
			m_workingDirectory = Directory.GetCurrentDirectory();
			// Cleared so a builder or provider left by an earlier test is not used here.
			EngineLoop.SceneBuilder = null;
			EngineLoop.AssetProvider = null;
			EngineLoop.Reset(Path.Combine(m_folder, "PersistentData"));
			// The editors write into Application.dataPath: a copy of the game's Resources.
			copyFolder(Path.Combine(AppContext.BaseDirectory, "Assets", "Resources"), Path.Combine(m_folder, "Assets", "Resources"));
			// Set after the copy, so Application.dataPath points at the copied Assets.
			EngineLoop.BaseDirectory = m_folder;
			// Level images go to LevelImages/{type}/ under the working directory.
			Directory.CreateDirectory(Path.Combine(m_folder, "LevelImages", PlayType.NORMAL.ToString()));
			Directory.SetCurrentDirectory(m_folder);
		}

		public void Dispose()
		{
			// Moved back first, since the working directory lies inside the folder deleted below.
			Directory.SetCurrentDirectory(m_workingDirectory);
			EngineLoop.SceneBuilder = null;
			EngineLoop.AssetProvider = null;
			EngineLoop.Reset();
			EngineLoop.BaseDirectory = null;
			Directory.Delete(m_folder, true);
		}

		[Fact]
		public void StageEditorPaintsAStageAndSavesItAsStageSpecBytes()
		{
			StageEditorManager editor = openStageEditor();
			EditorStageMainPanel board = editor.StageMain;
			CanvasEvents canvas = UnityEngine.Object.FindObjectOfType<CanvasEvents>();

			// The list holds the game's 30 stages: stage 20 opens with its own spec.
			stageToggle(20).OnClickToggle(true);
			EngineLoop.Step(2);
			// Stage 20's own star 1 score from the game's data.
			Assert.Equal(2000, editor.CurrentStageSpec.Star1Score);

			// Stage 2 (7x7) chosen from the list.
			stageToggle(2).OnClickToggle(true);
			EngineLoop.Step(2);
			Assert.Equal(2, editor.CurrentStageNum);

			// Cells, a wrapper and an underlay painted; a second wrapper erased with the Selection brush.
			brush(TileKind.normal, TileColorInfo.Kitty);
			board.MainTileButtonList[0].OnClickMainButton();
			brush(TileKind.normal, TileColorInfo.Purin);
			board.MainTileButtonList[1].OnClickMainButton();
			brush(TileKind.special_bomb, TileColorInfo.none);
			board.MainTileButtonList[8].OnClickMainButton();
			brush(TileKind.UpperlayerWrap, TileColorInfo.none);
			board.OverTileButtonList[9].OnClickMainButton();
			board.OverTileButtonList[10].OnClickMainButton();
			brush(TileKind.Selection, TileColorInfo.none);
			board.OverTileButtonList[10].OnClickMainButton();
			brush(TileKind.UnderlayerBoard, TileColorInfo.none);
			board.UnderTileBUttonList[16].OnClickMainButton();

			// Two portal pairs added, the first removed.
			EditorPortalItem[] portals = board.transform.Find("PortalPanel").GetComponentsInChildren<EditorPortalItem>();
			canvas.OnClickAddPortal();
			portals[20].OnClickItem();
			portals[40].OnClickItem();
			canvas.OnClickAddPortal();
			portals[21].OnClickItem();
			portals[41].OnClickItem();
			canvas.OnClickDeletePortal();

			// Two conveyor portal pairs added, the first removed.
			canvas.OnClickAddConveyorPortal();
			EngineLoop.Step();
			// 42 is (6,0) and 48 is (6,6); the second pair's 43 is (6,1).
			board.UnderTileBUttonList[42].OnClickMainButton();
			board.UnderTileBUttonList[48].OnClickMainButton();
			canvas.OnClickAddConveyorPortal();
			board.UnderTileBUttonList[43].OnClickMainButton();
			board.UnderTileBUttonList[47].OnClickMainButton();
			canvas.OnClickDeleteConveyorPortal();

			// Goals, next blocks and spawn limits.
			brush(TileKind.normal, TileColorInfo.Keroppi);
			// The Keroppi brush marks the goal button, and its field sets the goal to 7.
			panelButtons("ClearConditionPanel")[1].OnClickMainButton();
			field("ClearConditionPanel/TextPanel/InputField1").text = "7";
			brush(TileKind.normal, TileColorInfo.Purin);
			// The Purin brush marks next block 3, its probability 40 and its limits 5 on the board
			// and 30 per stage.
			panelButtons("NextBlockPanel")[3].OnClickMainButton();
			field("NextBlockPanel/TextPanel/InputField3").text = "40";
			field("NextLimitPanel/InputMaxInBoard/NextInput3").text = "5";
			field("NextLimitPanel/InputMaxInStage/NextInput3").text = "30";
			field("MovePanel/MainPanel/InputField").text = "33";

			canvas.OnClickSaveButton();
			EngineLoop.Step(3);
			// The thrown errors are the failure message.
			Assert.True(EngineLoop.Exceptions.Count == 0, errors());
			Assert.Equal("Save Success", popUpText());
			// The level image: a blank PNG stands in for the camera's render.
			byte[] image = File.ReadAllBytes(Path.Combine(m_folder, "LevelImages", "NORMAL", "NORMAL0002.png"));
			// The four bytes that start every PNG file. The file name is the play type and the
			// stage number in four digits.
			Assert.Equal(new byte[] { 137, 80, 78, 71 }, image[0..4]);

			// Copy stage 2 onto stage 3, insert a stage after 3, remove stage 1, move the last stage to the front.
			canvas.OnClicCopy();
			stageToggle(3).OnClickToggle(true);
			canvas.OnClickPaste();
			canvas.OnClickInsert();
			// The inserted stage follows stage 3 and has 9 columns, unlike the 7x7 copy.
			Assert.Equal(4, editor.CurrentStageNum);
			Assert.Equal(9, editor.CurrentStageSpec.Column);
			stageToggle(1).OnClickToggle(true);
			canvas.OnClickRemove();
			int total = EditorStageDataManager.Instance.TotalStages;
			// 30 + 1 inserted - 1 removed.
			Assert.Equal(30, total);
			// Taken before the drag, to check the same object ends up first.
			StageSpec last = EditorStageDataManager.Instance.StageSpecList[total - 1];
			stageToggle(total).OnDragEnter();
			stageToggle(1).OnDrop();
			stageToggle(1).OnDragEnd();
			EngineLoop.Step(2);
			// The very same spec moved to the front, not a copy.
			Assert.Same(last, EditorStageDataManager.Instance.StageSpecList[0]);
			canvas.OnClickSaveButton();
			EngineLoop.Step(3);
			Assert.True(EngineLoop.Exceptions.Count == 0, errors());

			// The edited stage 2 is now stage 2 again (1 removed, last moved to the front); 3 is its copy.
			byte[][] saved = EditorStageDataManager.Instance.StageSpecList.ConvertAll(spec => bytes(spec.ProtoBufData)).ToArray();
			StageSpec edited = EditorStageDataManager.Instance.StageSpecList[1];
			// Starts at 1, and two saves give 3.
			Assert.Equal(3, EditorStageDataManager.Instance.CurrentVersion);

			// A fresh editor reads the files back.
			EngineLoop.Reset(Path.Combine(m_folder, "PersistentData"));
			openStageEditor();
			List<StageSpec> loaded = EditorStageDataManager.Instance.StageSpecList;
			Assert.Equal(3, EditorStageDataManager.Instance.CurrentVersion);
			Assert.Equal(saved, loaded.ConvertAll(spec => bytes(spec.ProtoBufData)).ToArray());

			StageSpec stage = loaded[1];
			Assert.Equal(33, stage.MoveLimit);
			Assert.Equal(TileColorInfo.Kitty, (TileColorInfo)stage.GetTileInfoForEditor(0, 0).color);
			Assert.Equal(TileColorInfo.Purin, (TileColorInfo)stage.GetTileInfoForEditor(0, 1).color);
			Assert.Equal(TileKind.special_bomb, (TileKind)stage.GetTileInfoForEditor(1, 1).kind);
			byte count;
			Assert.Equal(TileKind.UpperlayerWrap, stage.GetTileWrapper(1, 2, out count));
			Assert.NotEqual(TileKind.UpperlayerWrap, stage.GetTileWrapper(1, 3, out count));
			Assert.Equal(TileKind.UnderlayerBoard, stage.GetTileUnderlay(2, 2, out count));
			Assert.Equal(new[] { 1, 1 }, stage.PortalList.ConvertAll(portal => portal.ID));
			Assert.Equal(TileKind.none, stage.GetTileUnderlay(6, 0, out count));
			Assert.Equal(TileKind.ConveyorBeltPortal, stage.GetTileUnderlay(6, 1, out count));
			Assert.Equal(1, count / 10);
			Assert.Equal(7, stage.ClearCondition.m_clearConditionDictionary[ClearCondition.GetKey((int)TileKind.normal, (int)TileColorInfo.Keroppi)]);
			TileInfo next = stage.SpawnableTileInfos.Find(info => info.color == (int)TileColorInfo.Purin);
			Assert.Equal(40, next.probability);
			TileLimit limit = stage.SpawnTileLimits.Find(info => info.color == (int)TileColorInfo.Purin);
			Assert.Equal(5, limit.maxInBoard);
			Assert.Equal(30, limit.maxInStage);
			// Stage 3 is the copy of the edited stage and differs only in its Number; set to 2, it
			// serializes to the same bytes.
			Assert.Equal(bytes(stage.ProtoBufData), bytes(copyNumbered(loaded[2], 2)));
		}

		[Fact]
		public void EditorTestPlayRunsTheUnsavedStageAndReturnsToTheEditor()
		{
			StageEditorManager editor = openStageEditor();
			stageToggle(3).OnClickToggle(true);
			EngineLoop.Step(2);
			brush(TileKind.special_bomb, TileColorInfo.none);
			// Painted on (0,0) and never saved.
			editor.StageMain.MainTileButtonList[0].OnClickMainButton();

			UnityEngine.Object.FindObjectOfType<CanvasEvents>().OnClickPlayButton();
			EngineLoop.RunSeconds(1.5f);

			Assert.True(EngineLoop.Exceptions.Count == 0, errors());
			Assert.Equal("EditorGameScene", EngineLoop.CurrentSceneName);
			Assert.Equal(3, StageManager.Instance.CurrentStageNum);
			Assert.Equal(TileKind.special_bomb, GameManager.Instance.m_tileBoard.GetTileAt(0, 0).m_kind);
			Assert.True(((MonoBehaviour)UIManager.Instance.GetUI(UIType.kGame)).gameObject.activeSelf);
			Assert.True(((MonoBehaviour)UIManager.Instance.GetUI(UIType.kStartGoalPopUp)).gameObject.activeSelf);
			// Nothing was saved: the editor's file still holds the stage as it was.
			Assert.Equal(1, EditorStageDataManager.Instance.CurrentVersion);
			// The bomb painted in the editor, tapped once the goals have been shown.
			EngineLoop.RunSeconds(5f);
			Assert.Equal(GameState.Playing, GameManager.Instance.GameState);
			int moves = GameManager.Instance.RemainMoves;
			// A tap at the tile's screen point; it hits through the collider sized in buildScene.
			GameManager.Instance.OnInputEnd(Camera.main.WorldToScreenPoint(GameManager.Instance.m_tileBoard.GetTileAt(0, 0).m_linkedGameObject.transform.position));
			EngineLoop.RunSeconds(5f);
			Assert.True(EngineLoop.Exceptions.Count == 0, errors());
			Assert.Equal(moves - 1, GameManager.Instance.RemainMoves);
			Assert.NotEqual(TileKind.special_bomb, GameManager.Instance.m_tileBoard.GetTileAt(0, 0).m_kind);

			((UIPausePopUp)UIManager.Instance.GetUI(UIType.kPausePopUp)).OnClickQuit();
			EngineLoop.RunSeconds(3f);

			Assert.True(EngineLoop.Exceptions.Count == 0, errors());
			Assert.Equal("StageEditor", EngineLoop.CurrentSceneName);
			Assert.Equal(3, StageEditorManager.Instance.CurrentStageNum);
			Assert.Equal(TileKind.special_bomb, (TileKind)StageEditorManager.Instance.StageMain.MainTileButtonList[0].m_tileInfo.kind);
		}

		[Fact]
		public void ScoreEditorEditsImportsChecksAndSavesStarScores()
		{
			openStageEditor();
			CanvasEvents canvas = UnityEngine.Object.FindObjectOfType<CanvasEvents>();
			// 32 stages: the score editor shows 30 a page.
			stageToggle(15).OnClickToggle(true);
			for (int i = 0; i < 17; i++)
				canvas.OnClickInsert();
			EngineLoop.Step(2);
			canvas.OnClickScoreEditor();
			EngineLoop.Step(3);
			Assert.Equal("ScoreEditorScene", EngineLoop.CurrentSceneName);
			ScoreEditorManager scores = UnityEngine.Object.FindObjectOfType<ScoreEditorManager>();
			StageScoreItem[] items = UnityEngine.Object.FindObjectsOfType<StageScoreItem>();

			// Stage 2 on page 1 of the normal stages: star 2 below star 1 is refused.
			Assert.Equal("2 .", items[1].transform.Find("StageNum").GetComponent<TMPro.TextMeshProUGUI>().text);
			items[1].OnTwoStarEndEdit("100");
			scores.OnClickSave();
			Assert.Equal("Check the score!", scoreEditorPopUpText(scores));
			// Back only closes the popup; the scene stays.
			scores.OnClickBack();
			EngineLoop.Step(2);
			Assert.Equal("ScoreEditorScene", EngineLoop.CurrentSceneName);
			items[1].OnTwoStarEndEdit("1700");
			items[1].OnMaxStarEndEdit("9000");

			// Page 2 starts at stage 31; then the first two stages from NORMAL.csv.
			scores.OnClickPage(1);
			Assert.Equal("31 .", items[0].transform.Find("StageNum").GetComponent<TMPro.TextMeshProUGUI>().text);
			items[0].OnThreeStarEndEdit("33000");
			scores.OnClickPage(-1);
			// One row per stage from the first: star 1, 2, 3 and max. Written to the working
			// directory.
			File.WriteAllText(Path.Combine(m_folder, "NORMAL.csv"), "510,1010,2010,2510\r\n520,1020,2020,2520\r\n");
			scores.OnClickImoprtCVSFile();
			// Stage 2's star 2 now comes from the file.
			Assert.Equal("1020", items[1].ScoreInputFields[1].text);

			scores.OnClickSave();
			Assert.Equal("save suceess!", scoreEditorPopUpText(scores));
			scores.OnClickBack();
			EngineLoop.Step(3);
			Assert.True(EngineLoop.Exceptions.Count == 0, errors());
			Assert.Equal("StageEditor", EngineLoop.CurrentSceneName);

			StageSpecInfo normal = readStageFile("StageData");
			// Starts at 1; one save gives 2.
			Assert.Equal(2, normal.version);
			Assert.Equal(new[] { 510, 1010, 2010, 2510 }, starScores(normal.Specs[0]));
			Assert.Equal(new[] { 520, 1020, 2020, 2520 }, starScores(normal.Specs[1]));
			// Stage 31's star 3 is the 33000 entered on page 2.
			Assert.Equal(new[] { 10000, 20000, 33000, 35000 }, starScores(normal.Specs[30]));
		}

		[Fact]
		public void MapEditorSceneMovesAStageIconAndSavesItsPagesAsThePlistTheWorldMapReads()
		{
			string logicData = Path.Combine(m_folder, "Assets", "AssetBundles", "logicdata");
			copyFolder(Path.Combine(AppContext.BaseDirectory, "Assets", "AssetBundles", "logicdata"), logicData);
			Func<Dictionary<int, StageMapData>> load = () =>
			{
				// Zipped again on every call, so the bundle holds the files as they are now.
				AssetBundleDownLoader.Create().m_bundleStorage["logicdata"] = AssetBundle.LoadFromMemory(zipFolder(logicData));
				return new StageMapDataStorage(string.Empty).StageMapDataPack;
			};
			Dictionary<int, StageMapData> before = load();

			// The scene as example/Player starts it, its pages built from that file: stage 3's icon dragged, the pages saved.
			Program.Start(GameSession.ServerUrl, "MapEditor");
			EngineLoop.Step(2);
			// Stage3 is the third icon, index 2 in the position lists.
			Program.Move("StageMap0/StageIcons/Stage3", -210f, 444.5f);
			Program.Tap("StageMapEditorManager.OnClickSave", new string[0]);
			Assert.NotNull(GameObject.Find("Canvas/SavePopup"));
			// The file read below comes from these two taps.
			Program.Tap("StageMapEditorManager.OnClickSaveCancel", new string[0]);
			Assert.Null(GameObject.Find("Canvas/SavePopup"));
			Assert.True(EngineLoop.Exceptions.Count == 0, errors());

			// The game's loader reads the saved file from the logicdata bundle: stage 3 where it was put, every other entry as it was.
			Dictionary<int, StageMapData> after = load();
			// The expected state: stage 3's position as dragged.
			before[0].StagePositionXList[2] = -210f;
			before[0].StagePositionYList[2] = 444.5f;
			Assert.Equal(before.Keys, after.Keys);
			// Every property of every page must match.
			foreach (int page in before.Keys)
				foreach (System.Reflection.PropertyInfo entry in typeof(StageMapData).GetProperties())
					Assert.Equal(entry.GetValue(before[page]), entry.GetValue(after[page]));

			// The event save writes the same pages to its own file.
			Program.Tap("StageMapEditorManager.OnClickEventSave", new string[0]);
			StageMapDataStorage events = new StageMapDataStorage(string.Empty);
			events.LoadFromTextAsset(new TextAsset(File.ReadAllText(Path.Combine(logicData, "EventStageMapData.xml"))));
			Assert.Equal(after[0].StagePositionYList, events.StageMapDataPack[0].StagePositionYList);
		}

		[Theory]
		[InlineData("MovePanel/MainPanel/InputField", "0", "Check Moves!!")]
		[InlineData("ClearConditionPanel/TextPanel/InputField0", "0", "Check clearCondition!!")]
		[InlineData("ScorePanel/TextPanel/InputField1", "0", "Check score!!")]
		[InlineData("ScorePanel/TextPanel/InputField2", "1000", "Check Star Score!!")]
		[InlineData("RowColPanel/MainPanel/InputField0", "2", "Check Main")]
		[InlineData("CharacterPanel/MainPanel/InputField", "999", "Check Character")]
		public void SaveRefusesAnInvalidStageAndWritesNothing(string path, string value, string message)
		{
			openStageEditor();
			byte[] before = File.ReadAllBytes(stageFile("StageData"));
			// Each case sets one invalid value; the save must stop with that case's message.
			field(path).text = value;

			UnityEngine.Object.FindObjectOfType<CanvasEvents>().OnClickSaveButton();
			EngineLoop.Step(3);

			Assert.Equal(message, popUpText());
			Assert.Equal(before, File.ReadAllBytes(stageFile("StageData")));
			// Version 1 and no image: the refusal happened before anything was written.
			Assert.Equal(1, EditorStageDataManager.Instance.CurrentVersion);
			Assert.False(File.Exists(Path.Combine(m_folder, "LevelImages", "NORMAL", "NORMAL0001.png")));
		}

		[Fact]
		public void EachSaveRaisesTheVersionOfAllThreeFilesFromAStartOf100001()
		{
			string[] files = { "StageData", "BonusStageData", "EventStageData" };
			// Files without a version.
			foreach (string name in files)
			{
				StageSpecInfo info = readStageFile(name);
				info.version = 0;
				using (FileStream stream = File.Create(stageFile(name)))
					new ProtoBufClientData_Compiler().Serialize(stream, info);
			}
			openStageEditor();
			// The files hold 0, and the editor starts from 100001.
			Assert.Equal(100001, EditorStageDataManager.Instance.CurrentVersion);

			CanvasEvents canvas = UnityEngine.Object.FindObjectOfType<CanvasEvents>();
			canvas.OnClickSaveButton();
			EngineLoop.Step(3);
			canvas.OnClickSaveButton();
			EngineLoop.Step(3);

			// Two saves raise each of the three files to 100003.
			Assert.Equal(new[] { 100003, 100003, 100003 }, Array.ConvertAll(files, name => readStageFile(name).version));
		}

		#region Setup

		StageEditorManager openStageEditor()
		{
			// EngineLoop calls this with each scene name it loads.
			EngineLoop.SceneBuilder = buildScene;
			// The logic tables and stages come from the game's bundles, loaded before the editor opens.
			AssetBundleDownLoader bundles = AssetBundleDownLoader.Create();
			foreach (string bundle in new[] { "logicdata", "stagedata" })
				bundles.m_bundleStorage[bundle] = AssetBundle.LoadFromMemory(zipFolder(Path.Combine(AppContext.BaseDirectory, "Assets", "AssetBundles", bundle)));
			EngineLoop.Boot("StageEditor");
			Assert.True(EngineLoop.RunUntil(() => StageEditorManager.Instance != null && StageEditorManager.Instance.CurrentStageSpec != null, 120), errors());
			EngineLoop.Step(2);
			return StageEditorManager.Instance;
		}

		static void buildScene(string name)
		{
			if (name == "ScoreEditorScene")
			{
				GameObject canvas = blank("Canvas");
				canvas.transform.Find("ScorePanel/Center/InnerBack/LeftLayout");
				canvas.transform.Find("ScorePanel/Center/InnerBack/RightLayout");
				EngineLoop.FillWithPlaceholders(new GameObject("InputFieldNavigation").AddComponent<InputFieldNavigation>());
				new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
				EditorPrefabBox box = new GameObject("EditorPrefabBox").AddComponent<EditorPrefabBox>();
				EngineLoop.FillWithPlaceholders(box);
				// A score row: its stage number and the star 1, 2, 3 and max fields.
				StageScoreItem row = box.StageScoreItem.GetComponent<StageScoreItem>();
				setField(row, "m_stageNumText", row.transform.Find("StageNum").GetComponent<TMPro.TextMeshProUGUI>());
				setField(row, "m_scoreInputFields", children<TMPro.TMP_InputField>(row, "Score", 4));
				EngineLoop.FillWithPlaceholders(new GameObject("ScoreEditorManager").AddComponent<ScoreEditorManager>());
				return;
			}
			if (name == "EditorGameScene")
			{
				new GameObject("EditorGameMain").AddComponent<EditorGameMain>();
				blank("Main Camera").GetComponent<Camera>();
				blank("TutorialCamera");
				new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
				GameObject root = new GameObject("UI Root");
				foreach (string canvas in new[] { "Canvas", "CanvasPopUp", "CanvasOverUI", "TopmostCanvas" })
					blank(canvas).transform.SetParent(root.transform, false);
				// The game screens at the paths of the game scene's uiList, hidden until opened.
				SceneData game = LogicDataManager.Instance.SceneDataStorage.SceneDataDict[SceneType.kGame];
				foreach (KeyValuePair<UIType, string> ui in game.uiList)
				{
					string path = ui.Value;
					GameObject screen = root.transform.Find(path).gameObject;
					// The component's type name is the last segment of the path.
					place(screen, path.Substring(path.LastIndexOf('/') + 1));
					screen.SetActive(false);
				}
				// The invite popup's gauge holds one mark per invite reward row.
				UIPlatformInivtePopup invite = root.transform.Find("CanvasPopUp/UIPlatformInivtePopup").GetComponent<UIPlatformInivtePopup>();
				// One gauge mark per reward row.
				int marks = LogicDataManager.Instance.PlatformInviteRewardDataStorage.PlatformInviteRewardDataDict.Count;
				setField(invite, "m_barTransforms", children<Transform>(invite, "Bar", marks));
				setField(invite, "m_barTextValues", children<TMPro.TextMeshProUGUI>(invite, "BarText", marks));
				setField(invite, "m_uiInviteItems", children<UIInviteRewardItem>(invite, "Item", marks));
				GameObject pivot = new GameObject("TileBoardPivot");
				// The pivot is found by this tag.
				pivot.tag = "TileBoardPivot";
				pivot.AddComponent<Animator>();
				foreach (string view in new[] { "TileBoardView", "TileBackgroundView", "TileWrapperBoardView", "TileUnderlayBoardView", "UnderlayObjectBoardView" })
				{
					GameObject go = new GameObject(view);
					go.transform.SetParent(pivot.transform, false);
					place(go, view);
				}
				TileBoardView tiles = pivot.GetComponentInChildren<TileBoardView>();
				tiles.m_tilePrefab.GetComponent<DefaultTileView>();
				// A tile is tapped through its collider.
				tiles.m_tilePrefab.GetComponent<BoxCollider2D>().size = new Vector2(0.5f, 0.5f);
				tiles.m_cannonPrefab.GetComponent<AnimationTileView>();
				tiles.m_bubbleMakerPrefab.GetComponent<CountbaseAnimateTileView>();
				tiles.m_iceMakerPrefab.GetComponent<CountbaseAnimateTileView>();
				place(new GameObject("TouchManager"), "TouchManager");
				place(new GameObject("DecorationPrefab"), "DecorationManager");
				return;
			}
			if (name == "StageEditor")
			{
				GameObject main = new GameObject("StageEditorMain");
				main.AddComponent<StageEditorMain>();
				EngineLoop.FillWithPlaceholders(main.AddComponent<InputFieldNavigation>());
				GameObject canvas = blank("Canvas");
				canvas.AddComponent<CanvasEvents>();
				// Colour toggle i picks colour i.
				for (int i = 0; i < 8; i++)
					canvas.transform.Find("ColorPanel/MainPanel/Toggle" + i).gameObject.AddComponent<StageEditorColorBlock>().TileColor = (TileColorInfo)i;
				still(canvas.transform.Find("CurrentBlockPanel/Back/Tile").GetComponent<DefaultTileView>());
				// The brush count field starts at 0 in the scene.
				canvas.transform.Find("CountPanel/MainPanel/InputField").GetComponent<TMPro.TMP_InputField>().text = "0";
				blank("PopUpCanvas");
				blank("ErrorSound");
				blank("Main Camera");
				new GameObject("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
				// The sprite tables the game's managers share, with the six NPC profile textures.
				SpriteManager sprites = new GameObject("SpriteManager").AddComponent<SpriteManager>();
				EngineLoop.FillWithPlaceholders(sprites);
				sprites.NPCTextures = new Texture2D[] { new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2), new Texture2D(2, 2) };
				EditorPrefabBox box = new GameObject("EditorPrefabBox").AddComponent<EditorPrefabBox>();
				EngineLoop.FillWithPlaceholders(box);
				still(box.TileButton.GetComponent<TileButton>().m_tileView);
			}
		}

		static StageEditorStageToggle stageToggle(int number)
		{
			// Stage numbers start at 1; children at 0.
			return GameObject.Find("Canvas").transform.Find("StageScrollView/Viewport/Content").GetChild(number - 1).GetComponent<StageEditorStageToggle>();
		}

		// The kind and colour palettes, as the designer picks them.
		static void brush(TileKind kind, TileColorInfo color)
		{
			Array.Find(UnityEngine.Object.FindObjectsOfType<StageEditorTypeBlock>(), block => block.TileKind == kind).OnClickChange(true);
			// The kind is set before the colour, one step apart.
			EngineLoop.Step();
			Array.Find(UnityEngine.Object.FindObjectsOfType<StageEditorColorBlock>(), block => block.TileColor == color).OnClickChange(true);
		}

		static TileButton[] panelButtons(string panel)
		{
			return GameObject.Find("Canvas").transform.Find(panel + "/MainPanel").GetComponentsInChildren<TileButton>();
		}

		static TMPro.TMP_InputField field(string path)
		{
			return GameObject.Find("Canvas").transform.Find(path).GetComponent<TMPro.TMP_InputField>();
		}

		static string scoreEditorPopUpText(ScoreEditorManager scores)
		{
			// m_popUp is private, so it is read by reflection.
			EditorPopUp popUp = (EditorPopUp)scores.GetType().GetField("m_popUp", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(scores);
			return popUp.transform.Find("MessageBack/Text").GetComponent<TMPro.TextMeshProUGUI>().text;
		}

		string stageFile(string name)
		{
			return Path.Combine(m_folder, "Assets", "Resources", "StageData", "Editor", name + ".bytes");
		}

		StageSpecInfo readStageFile(string name)
		{
			using (FileStream stream = File.OpenRead(stageFile(name)))
				return (StageSpecInfo)new ProtoBufClientData_Compiler().Deserialize(stream, null, typeof(StageSpecInfo));
		}

		static int[] starScores(ProtoBufClientData.StageSpec spec)
		{
			StageSpec wrapper = new StageSpec(spec);
			return new[] { wrapper.Star1Score, wrapper.Star2Score, wrapper.Star3Score, wrapper.StarMaxScore };
		}

		static string popUpText()
		{
			return GameObject.Find("PopUpCanvas").transform.Find("EditorPopUp/MessageBack/Text").GetComponent<TMPro.TextMeshProUGUI>().text;
		}

		static byte[] bytes(ProtoBufClientData.StageSpec spec)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				new ProtoBufClientData_Compiler().Serialize(stream, spec);
				return stream.ToArray();
			}
		}

		static ProtoBufClientData.StageSpec copyNumbered(StageSpec spec, int number)
		{
			// The copy is changed, never the loaded spec.
			ProtoBufClientData.StageSpec copy = BPUtillity.CopyData(spec.ProtoBufData);
			copy.Number = number;
			return copy;
		}

		static string errors()
		{
			return string.Join("\n", EngineLoop.Exceptions.ConvertAll(e => e.ToString()));
		}

		// The editor's tile views carry a kinematic body: they show tiles, nothing falls.
		static void still(DefaultTileView view)
		{
			view.gameObject.GetComponent<Rigidbody2D>().isKinematic = true;
		}

		// A scene object's component, its serialized fields blank as a scene without art holds them.
		static void place(GameObject go, string component)
		{
			// Looked up by name in the game's assembly, the one holding ApplicationMain.
			Type type = typeof(ApplicationMain).Assembly.GetType(component);
			// AddComponent<T> called through reflection, since the type is known only at run time.
			Component c = (Component)typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes).MakeGenericMethod(type).Invoke(go, null);
			EngineLoop.FillWithPlaceholders(c);
		}

		// A map page as the map editor scene holds it: background, stage icons, object prefabs and bonus stages.
		static T[] children<T>(Component owner, string name, int count) where T : Component
		{
			// Children named name + index, from 0, e.g. "Bar0" to "Bar{count-1}". A missing child
			// makes Find return null and the GetComponent call throw.
			T[] result = new T[count];
			for (int i = 0; i < count; i++)
				result[i] = owner.transform.Find(name + i).GetComponent<T>();
			return result;
		}

		static void setField(object target, string name, object value)
		{
			// Private instance fields only.
			target.GetType().GetField(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(target, value);
		}

		static GameObject blank(string name)
		{
			GameObject go = new GameObject(name);
			EngineLoop.MarkBlank(go);
			return go;
		}

		static byte[] zipFolder(string folder)
		{
			using (MemoryStream stream = new MemoryStream())
			{
				// leaveOpen keeps the stream usable after the archive is disposed; disposing is
				// what writes the archive out.
				using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Create, true))
				{
					// Only top-level files, stored by bare name.
					foreach (string file in Directory.GetFiles(folder))
						zip.CreateEntryFromFile(file, Path.GetFileName(file));
				}
				return stream.ToArray();
			}
		}

		static void copyFolder(string from, string to)
		{
			// Replace swaps the source prefix for the target, e.g. "from/sub/a" becomes
			// "to/sub/a".
			foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories))
				Directory.CreateDirectory(dir.Replace(from, to));
			// The root itself, for a source with no subfolders.
			Directory.CreateDirectory(to);
			foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories))
				File.Copy(file, file.Replace(from, to));
		}

		#endregion
	}
}
