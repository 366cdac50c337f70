using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BPProtocol;
using ElneFen.Logic;
using PelbeLor.Library;
using ProtoBufClientData;
using UnityEngine;
using Xunit;
using static Game.Tests.TestTables;

namespace Game.Tests
{
	/// <summary>
	/// Rules carried by the board's own kinds and skills: goal sprite keys built from TileKind meet
	/// the ones SpriteManager registers under BoardTileType, and each skill class changes a board
	/// that GameManager built from a stage spec as its Skill table row says.
	/// </summary>
	public class BoardRuleTests : IDisposable
	{
		const string kTablePath = "BoardRuleTests/";
		const int kMoveLimit = 20;

		const int kPaintPurinSkill = 1;
		const int kRemoveKittySkill = 2;
		const int kBubbleWrapSkill = 3;
		const int kRemoveBubbleSkill = 4;
		const int kRemoveRandomSkill = 5;
		const int kAddMoveSkill = 6;

		public BoardRuleTests()
		{
			EngineLoop.Reset(Path.Combine(Path.GetTempPath(), "BoardRuleTests-" + Guid.NewGuid().ToString("N")));
		}

		public void Dispose()
		{
			EngineLoop.AssetProvider = null;
			EngineLoop.Reset();
		}

		#region Sprite keys

		[Fact]
		public void GoalKeysBuiltFromTileKindFindTheGoalSpritesOfBoardTileType()
		{
			SpriteManager sprites = TMonoSingleton<SpriteManager>.Create();
			sprites.ItemSprites = new Sprite[0];
			sprites.MissionSprites = new Sprite[0];
			sprites.CharacterKitty = new Sprite();
			sprites.SpecialMissile = new Sprite();
			sprites.Fence = new Sprite();
			sprites.UnderlayerHoney = new Sprite();
			sprites.SinglelayeredHeavyObjectRandom = new Sprite();
			sprites.SetSprites();

			// Goals and matched tiles are keyed by TileKind (ClearConditionChecker, UIGame); the goal
			// panels show GetClearTileSprite of those keys.
			Assert.Same(sprites.CharacterKitty, sprites.GetClearTileSprite(ClearCondition.GetKey((int)TileKind.normal, (int)TileColorInfo.Kitty)));
			Assert.Same(sprites.SpecialMissile, sprites.GetClearTileSprite(ClearCondition.GetKey((int)TileKind.etc_missile, (int)TileColorInfo.none)));
			Assert.Same(sprites.Fence, sprites.GetClearTileSprite(ClearCondition.GetKey((int)TileKind.Fence, (int)TileColorInfo.none)));
			Assert.Same(sprites.UnderlayerHoney, sprites.GetClearTileSprite(ClearCondition.GetKey((int)TileKind.UnderlayerHoney, (int)TileColorInfo.none)));
			Assert.Same(sprites.SinglelayeredHeavyObjectRandom, sprites.GetClearTileSprite(ClearCondition.GetKey((int)TileKind.SinglelayeredHeavyObject, (int)TileColorInfo.random)));
		}

		#endregion

		#region Skills on a board

		[Fact]
		public void GenerateNormalRepaintsFreeNormalTilesOnly()
		{
			TileBoard board = startStage();
			Skill skill = LogicDataManager.Instance.SkillDataStorage.GetSkill(kPaintPurinSkill);

			List<Tile> tiles;
			List<TileWrapper> wrappers;
			List<TileUnderlay> underlays;
			Assert.True(skill.ActivateForAll(board, out tiles, out wrappers, out underlays));

			// Nine normal-family tiles are free; the two Purin ones already are the result.
			Assert.Equal(7, tiles.Count);
			foreach (Tile tile in board.m_tiles)
			{
				if (tile.m_row == 1 && tile.m_column == 1)
				{
					// Held by the fence.
					Assert.Equal(TileKind.normal, tile.m_kind);
					Assert.Equal(TileColorInfo.XO, tile.m_colorInfo);
				}
				else if (tile.m_kind != TileKind.Ice && tile.m_kind != TileKind.special_bomb)
				{
					Assert.Equal(TileKind.normal, tile.m_kind);
					Assert.Equal(TileColorInfo.Purin, tile.m_colorInfo);
				}
			}
			Assert.Equal(TileKind.Ice, board.GetTileAt(0, 3).m_kind);
			Assert.Equal(TileKind.special_bomb, board.GetTileAt(2, 3).m_kind);
		}

		[Fact]
		public void RemoveNormalTakesTargetNumTilesOfItsColour()
		{
			TileBoard board = startStage();
			Skill skill = LogicDataManager.Instance.SkillDataStorage.GetSkill(kRemoveKittySkill);

			List<Tile> tiles;
			List<TileWrapper> wrappers;
			List<TileUnderlay> underlays;
			Assert.True(skill.ActivateForAll(board, out tiles, out wrappers, out underlays));
			Assert.Equal(3, tiles.Count);
			Assert.All(tiles, tile => Assert.Equal(TileColorInfo.Kitty, tile.m_colorInfo));

			// GameManager takes the picked tiles off the board.
			board.RemoveTiles(tiles);
			List<Tile> left = new List<Tile>(board.m_tiles).FindAll(tile => tile != null);
			Assert.Equal(9, left.Count);
			Assert.Single(left.FindAll(tile => tile.m_colorInfo == TileColorInfo.Kitty));
		}

		[Fact]
		public void GenerateWrapperPicksOnlyTilesWithoutAWrapper()
		{
			TileBoard board = startStage();
			Skill skill = LogicDataManager.Instance.SkillDataStorage.GetSkill(kBubbleWrapSkill);

			List<Tile> tiles;
			List<TileWrapper> wrappers;
			List<TileUnderlay> underlays;
			Assert.True(skill.ActivateForAll(board, out tiles, out wrappers, out underlays));

			Assert.Equal(9, tiles.Count);
			Assert.All(tiles, tile => Assert.Null(board.GetTileWrapperAt(tile.m_row, tile.m_column)));
			Assert.Equal(TileKind.UpperlayerWrap, skill.TargetTile);
		}

		[Fact]
		public void RemoveWrapperTakesOnlyWrappersOfItsKind()
		{
			TileBoard board = startStage();
			Skill skill = LogicDataManager.Instance.SkillDataStorage.GetSkill(kRemoveBubbleSkill);

			List<Tile> tiles;
			List<TileWrapper> wrappers;
			List<TileUnderlay> underlays;
			Assert.True(skill.ActivateForAll(board, out tiles, out wrappers, out underlays));

			Assert.Equal(2, wrappers.Count);
			Assert.All(wrappers, wrapper => Assert.Equal(TileKind.UpperlayerWrap, wrapper.m_kind));
			Assert.DoesNotContain(board.GetTileWrapperAt(1, 1), wrappers);
		}

		[Fact]
		public void RemoveRandomTakesObstaclesBeforeNormalTiles()
		{
			TileBoard board = startStage();
			Skill skill = LogicDataManager.Instance.SkillDataStorage.GetSkill(kRemoveRandomSkill);

			List<Tile> tiles;
			List<TileWrapper> wrappers;
			List<TileUnderlay> underlays;
			Assert.True(skill.ActivateForAll(board, out tiles, out wrappers, out underlays));

			// Five obstacles (ice, fence, two bubbles, board underlay), then one normal tile.
			Assert.Equal(3, wrappers.Count);
			Assert.Single(underlays);
			Assert.Equal(TileKind.UnderlayerBoard, underlays[0].m_kind);
			Assert.Equal(2, tiles.Count);
			Assert.Contains(board.GetTileAt(0, 3), tiles);
			Tile normal = tiles.Find(tile => tile.m_kind != TileKind.Ice);
			Assert.True(normal.CanTransformBySkill());
			Assert.False(board.HasFixingWrapper(normal));
		}

		[Fact]
		public void AddMoveGivesTheStageTargetNumMoves()
		{
			startStage();
			Skill skill = LogicDataManager.Instance.SkillDataStorage.GetSkill(kAddMoveSkill);

			IEnumerator run = skill.Activate();
			while (run.MoveNext())
			{
			}

			Assert.Equal(kMoveLimit + 2, GameManager.Instance.RemainMoves);
		}

		#endregion

		#region Colour changer

		[Fact]
		public void AColourChangerWhoseOnlyColourItAlreadyHasKeepsItAndTheTurnGoesOn()
		{
			TileBoard board = startStage();
			// The stage's one colour-changer colour is the Kitty that the tile at (2, 0) already has.
			GameManager.Instance.CurrentStage.SpawnableTileInfos.Add(new TileInfo((int)TileKind.normal_colorchanger, (int)TileColorInfo.Kitty, 0, 10));
			GameManager.Instance.CurrentStage.Initialize();
			board.GetTileAt(2, 0).m_linkedGameObject = new GameObject("tile");
			board.GetTileAt(2, 0).m_linkedGameObject.AddComponent<AnimationTileView>();
			MethodInfo update = typeof(GameManager).GetMethod("UpdateColorChanger", BindingFlags.NonPublic | BindingFlags.Instance);

			Exception thrown = null;
			var turnEnd = new System.Threading.Thread(() =>
			{
				try { update.Invoke(GameManager.Instance, new object[] { null }); }
				catch (Exception e) { thrown = e; }
			});
			turnEnd.IsBackground = true;
			turnEnd.Start();

			Assert.True(turnEnd.Join(TimeSpan.FromSeconds(10)), "the colour changer rerolls forever");
			Assert.Null(thrown);
			Assert.Equal(TileColorInfo.Kitty, board.GetTileAt(2, 0).m_colorInfo);
		}

		#endregion

		#region Tile destroy

		[Fact]
		public void AGoalTileWithNoGoalImageToFlyToIsDestroyedInPlace()
		{
			TileBoard board = startStage();
			TMonoSingleton<SoundManager>.Create();
			TMonoSingleton<QualityManager>.Create();
			TMonoSingleton<EffectManager>.Create();
			// A Kitty tile, a goal of the stage; no game screen is open, so no goal image is found.
			Tile tile = board.GetTileAt(0, 0);
			Assert.True(GameManager.Instance.m_clearConditionChecker.NeedThisTile(tile));
			tile.m_linkedGameObject = new GameObject("tile");
			Animator animator = tile.m_linkedGameObject.AddComponent<Animator>();
			tile.m_linkedGameObject.AddComponent<AnimationTileView>();

			tile.Destroy();

			Assert.Equal(AnimatorHash.Destroy, animator.GetCurrentAnimatorStateInfo(0).shortNameHash);
		}

		#endregion

		#region Setup

		/// <summary>
		/// Builds the board the way a bonus stage starts in the stage editor's test play: the spec
		/// handed to BonusStageManager, then GameManager.InitializeData.
		///   kinds             colours               wrappers       underlays
		///   N  N  N  Ice      Kit Kit Pur -         -  -  Bub -    -  -  -  -
		///   N  N  N  N        Kit XO  Pur XO        -  Fen Bub -   -  -  -  -
		///   Cc N  N  Bomb     Kit Ker Ker -         -  -  -  -     -  Brd - -
		/// </summary>
		TileBoard startStage()
		{
			loadTables();
			TMonoSingleton<ClientDataManager>.Create();
			TMonoSingleton<SystemManager>.Create();
			TMonoSingleton<UIManager>.Create();
			TMonoSingleton<BonusStageManager>.Create();
			TMonoSingleton<GameManager>.Create();

			StageSpec spec = new StageSpec(new ProtoBufClientData.StageSpec());
			spec.Number = 1;
			spec.Row = 3;
			spec.Column = 4;
			spec.MoveLimit = kMoveLimit;
			spec.AddClearCondition(TileKind.normal, TileColorInfo.Kitty, 10);
			spec.SpawnableTileInfos = new List<TileInfo>();
			spec.SpawnableTileInfos.Add(new TileInfo((int)TileKind.normal, (int)TileColorInfo.Kitty, 0, 50));
			spec.SpawnableTileInfos.Add(new TileInfo((int)TileKind.normal, (int)TileColorInfo.Purin, 0, 50));
			spec.TileKindPreset = bytes(
				TileKind.normal, TileKind.normal, TileKind.normal, TileKind.Ice,
				TileKind.normal, TileKind.normal, TileKind.normal, TileKind.normal,
				TileKind.normal_colorchanger, TileKind.normal, TileKind.normal, TileKind.special_bomb);
			spec.TileColorPreset = bytes(
				TileColorInfo.Kitty, TileColorInfo.Kitty, TileColorInfo.Purin, TileColorInfo.none,
				TileColorInfo.Kitty, TileColorInfo.XO, TileColorInfo.Purin, TileColorInfo.XO,
				TileColorInfo.Kitty, TileColorInfo.Keroppi, TileColorInfo.Keroppi, TileColorInfo.none);
			spec.TileCountPreset = new byte[12];
			spec.TileWrapperPreset = bytes(
				TileKind.none, TileKind.none, TileKind.UpperlayerWrap, TileKind.none,
				TileKind.none, TileKind.Fence, TileKind.UpperlayerWrap, TileKind.none,
				TileKind.none, TileKind.none, TileKind.none, TileKind.none);
			spec.TileWrapperCountPreset = new byte[] { 0, 0, 1, 0, 0, 1, 1, 0, 0, 0, 0, 0 };
			spec.TileUnderlayPreset = bytes(
				TileKind.none, TileKind.none, TileKind.none, TileKind.none,
				TileKind.none, TileKind.none, TileKind.none, TileKind.none,
				TileKind.none, TileKind.UnderlayerBoard, TileKind.none, TileKind.none);
			spec.TileUnderlayCountPreset = new byte[] { 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0 };
			spec.Initialize();

			BonusStageManager.Instance.SetStageSpecs(new List<StageSpec> { spec });
			GameManager.Instance.InitializeData(PlayType.Bonus, 1);
			return GameManager.Instance.m_tileBoard;
		}

		void loadTables()
		{
			var tables = new Dictionary<string, string>();
			tables[kTablePath + "GameConstants"] = gameConstants();
			tables[kTablePath + "Skill"] = plist(
				skillRow(kPaintPurinSkill, "generateNormal", "normal", "Purin", 20)
				+ skillRow(kRemoveKittySkill, "removeNormal", "etc_allnormals", "Kitty", 3)
				+ skillRow(kBubbleWrapSkill, "generateWrapper", "UpperlayerWrap", "none", 20)
				+ skillRow(kRemoveBubbleSkill, "removeWrapper", "UpperlayerWrap", "none", 20)
				+ skillRow(kRemoveRandomSkill, "removeRandom", "none", "none", 6)
				+ skillRow(kAddMoveSkill, "addmove", "none", "none", 2));
			serve(tables);
			setTable("m_gameConstantsDataStorage", new GameConstantsDataStorage(kTablePath, true));
			setTable("m_skillDataStorage", new SkillDataStorage(kTablePath, true));
		}

		static string skillRow(int id, string skillType, string targetTile, string targetColor, int targetNum)
		{
			return "<key>" + id + "</key><dict>" + text("description", "skill.desc." + id) + text("skillType", skillType)
				+ text("targetTile", targetTile) + text("targetColor", targetColor) + integer("targetNum", targetNum)
				+ text("invokeType", "manual") + integer("skillParam", 0) + text("skillParamString", "")
				+ text("tileKind", "normal") + text("tileColor", "Kitty") + integer("tileNum", 12)
				+ text("skillIcon", "skill_icon_0" + id) + "</dict>";
		}

		static byte[] bytes(params TileKind[] kinds)
		{
			return Array.ConvertAll(kinds, kind => (byte)kind);
		}

		static byte[] bytes(params TileColorInfo[] colors)
		{
			return Array.ConvertAll(colors, color => (byte)color);
		}

		#endregion
	}
}
