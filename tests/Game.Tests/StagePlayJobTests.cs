using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BPProtocol;
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// World map, stage popup, playing a stage, boosters, pause, continue and result, run as example/Player runs them.
	public class StagePlayJobTests
	{
		static readonly string[] kNone = new string[0];

		#region Jobs

		[Fact]
		public void WorldMapOpensAnOpenStageAndABonusIconButNotALockedStage()
		{
			ToMap(NewGuestInStageOne());
			Assert.Equal(30, UnityEngine.Object.FindObjectsOfType<StageIcon>().Length);

			Program.Stage(2);
			EngineLoop.RunSeconds(1f);
			Assert.Null(GameSession.Screen<UIStagePopUp>());

			Program.Stage(1);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null, 5f));
			Assert.Equal(1, StageManager.Instance.CurrentStageNum);
			Program.Tap("UIStagePopUp.OnClickClose", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() == null, 5f));

			Program.Bonus(1);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null, 5f));
			Assert.Equal(PlayType.Bonus, StageManager.Instance.CurrentStageType);
			Assert.NotNull(GameSession.Screen<UIReward>());
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void WorldMapJumpListMovesTheMapToTheSecondMap()
		{
			ToMap(NewGuestInStageOne());
			EngineLoop.RunSeconds(3f);
			Assert.Equal(0, StageMapManager.Instance.CurrentStageMapIndex);

			Program.Tap("UIMainState.OnChangeFriends", kNone);
			// The list is built top down: its first row is map 2, which jumps to its middle stage, 23.
			Program.Tap("UIMainState.m_UIWorldMapList[0].OnClickMapIcon", kNone);
			Assert.NotNull(GameSession.Screen<WorldMapLoadingEvents>());
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<WorldMapLoadingEvents>() == null, 5f));
			Assert.Equal(1, StageMapManager.Instance.CurrentStageMapIndex);
			Assert.True(GameObject.Find("StageMapPivot").transform.localPosition.y < -StageMapManager.kMapHeight);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void StagePopupBuysAStartItemWithGemsAndPlaysWithIt()
		{
			GameSession.Server.StartCash = 100;
			try
			{
				ToMap(NewGuestInStageOne());
				Program.Stage(1);
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null, 5f));

				// No missile yet: the toggle opens the buy popup, which buys one over StoreStockBuy.
				Program.Tap("UIStagePopUp.OnClickToggleButton", new[] { "0" });
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIBuyItemPopUp>() != null, 5f));
				Program.Tap("UIBuyItemPopUp.OnClickBuytem", new[] { "1" });
				Assert.True(GameSession.RunUntil(() => ClientDataManager.Instance.GetUserItemCount(IngameItemType.missile) == 1, 5f));
				Assert.Equal(100 - 11, ClientDataManager.Instance.Cash);

				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null, 5f));
				Field<Toggle[]>(GameSession.Screen<UIStagePopUp>(), "m_startItemToggles")[0].isOn = true;
				Program.Tap("UIStagePopUp.OnClickToggleButton", new[] { "0" });
				Program.Tap("UIStagePopUp.OnClickPlay", kNone);
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
				Assert.True(GameManager.Instance.m_useStartItemMissile);
				Assert.True(GameSession.RunUntil(() => Tiles().Any(t => t.m_kind == TileKind.special_horizontal || t.m_kind == TileKind.special_vertical)));
			}
			finally
			{
				GameSession.Server.StartCash = null;
			}
		}

		[Fact]
		public void TapsPopGroupsMakeAndUseSpecialsAndClearStageOne()
		{
			var errors = new List<string>();
			Application.LogCallback logged = (message, stack, type) => { if (type == LogType.Error) errors.Add(message); };
			Application.logMessageReceived += logged;
			NewGuestInStageOne();
			GameManager game = GameManager.Instance;
			Assert.Equal(15, game.RemainMoves);

			// A Kitty pair (the goal colour) flies to its goal image, and the goal count falls by two.
			TMPro.TextMeshProUGUI goalCount = Field<TMPro.TextMeshProUGUI[]>(GameSession.Screen<UIGame>(), "m_textGoalItems")[0];
			Assert.Equal("10", goalCount.text);
			TapAndSettle(0, 0);
			Assert.Equal("8", goalCount.text);

			// The fixed board's 10-tile MyMelody group becomes a colour cube where it was tapped.
			TapAndSettle(3, 0);
			Assert.Equal(13, game.RemainMoves);
			Assert.True(game.CurrentScore > 0);
			Tile cube = Tiles().Single(t => t.m_kind == TileKind.special_colorcube);
			Assert.Equal(TileColorInfo.MyMelody, cube.m_colorInfo);

			// Tapping the cube uses it: every MyMelody tile goes.
			TapAndSettle(cube.m_row, cube.m_column);
			Assert.Equal(12, game.RemainMoves);
			Assert.DoesNotContain(Tiles(), t => t.m_kind == TileKind.special_colorcube);

			PlayUntilOver(TileColorInfo.Kitty);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIResultPopUp>() != null));
			Assert.True(game.m_clearConditionChecker.IsCleared());
			// The clear went to the server: the next stage opened and the stars were kept.
			Assert.Equal(2, ClientDataManager.Instance.MaxPlayAbleStage);
			Assert.True(ClientDataManager.Instance.GetStarTier(PlayType.NORMAL, 1) >= 1);

			Program.Tap("UIResultPopUp.OnClickNext", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIRankingUp>() != null, 5f));
			Program.Tap("UIRankingUp.Close", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain)));
			Application.logMessageReceived -= logged;
			// The effects that the pops hide carry what hides them: no error is logged.
			Assert.Empty(errors);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void WrappersOfStageFourTakeTheSkillAndTheMatchesBesideThem()
		{
			UnityEngine.Random.InitState(4);
			NewGuestInStageOne();
			ClearAndGoToMap(TileColorInfo.Kitty);
			PlayFromMap(2);
			ClearAndGoToMap(TileColorInfo.MyMelody);
			PlayFromMap(3);
			ClearAndGoToMap(TileColorInfo.Keroppi, TileColorInfo.Purin);
			PlayFromMap(4);
			Assert.Equal(6, Wrappers());

			// The first character's skill takes two wrappers once 10 MyMelody tiles have charged it.
			Skill skill = ClientDataManager.Instance.GetCurrentCharacter().Skill;
			skill.MatchProgress(TileKind.normal, TileColorInfo.MyMelody, 10);
			Program.Tap("UIGame.ActivateSkill", kNone);
			Assert.True(GameSession.RunUntil(() => Wrappers() == 4 && GameManager.Instance.GameState == GameState.Playing, 10f));
			Assert.False(skill.CanActivate());

			PlayUntilOver();
			Assert.Equal(0, Wrappers());
			Assert.True(GameManager.Instance.m_clearConditionChecker.IsCleared());
		}

		[Fact]
		public void InGameItemBoughtWithGemsIsUsedOnTheNextTap()
		{
			GameSession.Server.StartCash = 100;
			try
			{
				NewGuestInStageOne();
				Toggle hammer = BuyOneInGameItem(IngameItemType.hammer);

				hammer.isOn = true;
				Program.Tap("UIGame.OnChangeInGameItem", new[] { "0" });
				Assert.Equal(GameState.UseItem, GameManager.Instance.GameState);
				Tile target = GameManager.Instance.m_tileBoard.GetTileAt(0, 0);
				TapAndSettle(0, 0);
				Assert.NotSame(target, GameManager.Instance.m_tileBoard.GetTileAt(0, 0));
				// An item takes no move.
				Assert.Equal(15, GameManager.Instance.RemainMoves);
				Assert.Equal(0, ClientDataManager.Instance.GetUserItemCount(IngameItemType.hammer));
			}
			finally
			{
				GameSession.Server.StartCash = null;
			}
		}

		[Fact]
		public void PausePlaysOnRetriesForALifeAndQuitsToTheMap()
		{
			NewGuestInStageOne();
			int lives = ClientDataManager.Instance.LifeInfo.Value;

			Program.Tap("UIGame.OnClickExit", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIPausePopUp>() != null, 5f));
			Assert.Equal(0f, Time.timeScale);
			// A tap under the popup's dim doesn't reach the board.
			int moves = GameManager.Instance.RemainMoves;
			Program.Board(4, 0);
			Program.Tap("UIPausePopUp.OnClickPlayOn", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIPausePopUp>() == null, 5f));
			Assert.Equal(1f, Time.timeScale);
			EngineLoop.RunSeconds(2f);
			Assert.Equal(moves, GameManager.Instance.RemainMoves);

			Program.Tap("UIGame.OnClickExit", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIPausePopUp>() != null, 5f));
			Program.Tap("UIPausePopUp.OnClickRetry", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null));
			Assert.Equal(lives - 1, ClientDataManager.Instance.LifeInfo.Value);
			Program.Tap("UIStagePopUp.OnClickPlay", kNone);
			WaitPlayable();

			Program.Tap("UIGame.OnClickExit", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIPausePopUp>() != null, 5f));
			Program.Tap("UIPausePopUp.OnClickQuit", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain)));
			Assert.Equal(lives - 2, ClientDataManager.Instance.LifeInfo.Value);
		}

		[Fact]
		public void OutOfMovesBuysFiveMovesForGemsThenSendsTheFailureWhenClosed()
		{
			GameSession.Server.StartCash = 100;
			try
			{
				StageOneFromTheMap();
				GameManager game = GameManager.Instance;
				int lives = ClientDataManager.Instance.LifeInfo.Value;

				LastMoveOnAPair();
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIAddMovePopUp>() != null));
				Assert.Equal(GameState.GameOver, game.GameState);
				Assert.True(GameSession.RunUntil(() => !UIManager.Instance.IsTouchDisabled(), 5f));
				Program.Tap("UIAddMovePopUp.OnAddMoveClick", kNone);
				Assert.True(GameSession.RunUntil(() => game.RemainMoves == 5));
				int price = LogicDataManager.Instance.GameConstantsDataStorage.GameConstantsData.StageContinuePrice;
				Assert.Equal(100 - price, ClientDataManager.Instance.Cash);
				WaitPlayable();

				// The second offer costs twice as much; closing it reports the failure.
				LastMoveOnAPair();
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIAddMovePopUp>() != null));
				Assert.Equal((price * 2).ToString(), Field<TMPro.TextMeshProUGUI>(GameSession.Screen<UIAddMovePopUp>(), "m_requireDiaText").text);
				Program.Tap("UIAddMovePopUp.Close", kNone);
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIResultPopUp>() != null));
				Assert.Equal(lives - 1, ClientDataManager.Instance.LifeInfo.Value);
				Assert.False(game.m_clearConditionChecker.IsCleared());

				// Try again opens the stage popup over the game.
				Program.Tap("UIResultPopUp.OnClickTryAgain", kNone);
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null && GameSession.Screen<UIResultPopUp>() == null, 5f));
				Assert.True(GameSession.InScene(SceneType.kGame));
				Assert.Empty(EngineLoop.Exceptions);
			}
			finally
			{
				GameSession.Server.StartCash = null;
			}
		}

		[Fact]
		public void ResultPopupShowsTheClearAndSharesTheScore()
		{
			NewGuestInStageOne();
			PlayUntilOver(TileColorInfo.Kitty);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIResultPopUp>() != null));
			UIResultPopUp result = GameSession.Screen<UIResultPopUp>();
			int score = ClientDataManager.Instance.GetBestScore(PlayType.NORMAL, 1);
			Assert.True(score >= GameManager.Instance.CurrentStage.Star1Score);
			Assert.Contains(result.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == score.ToString("N0"));

			Program.Tap("UIResultPopUp.OnClickShare", kNone);
			Assert.Contains(score.ToString("N0"), NativeShare.Shared.Last()[0]);
			// A new player's first clear passes the stage's NPC rivals: the ranking-up screen comes before the map.
			Program.Tap("UIResultPopUp.OnClickClose", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIRankingUp>() != null, 5f));
			Program.Tap("UIRankingUp.Close", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain)));
		}

		[Fact]
		public void PassingSomeoneOnTheStageRankingShowsTheRankingUpAndSharesIt()
		{
			UnityEngine.Random.InitState(4);
			NewGuestInStageOne();
			ClearAndGoToMap(TileColorInfo.Kitty);
			PlayFromMap(2);
			PlayUntilOver(TileColorInfo.MyMelody);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIResultPopUp>() != null));

			// Stage 2's ranking holds the NPC friends' scores; the clear passes them.
			Program.Tap("UIResultPopUp.OnClickNext", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIRankingUp>() != null, 5f));
			Assert.True(ClientDataManager.Instance.IsRankingUp);
			int shares = NativeShare.Shared.Count;
			Program.Tap("UIRankingUp.OnClickShare", kNone);
			Assert.Equal(shares + 1, NativeShare.Shared.Count);
			Program.Tap("UIRankingUp.Close", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain)));
			Assert.Empty(EngineLoop.Exceptions);
		}

		#endregion

		#region Rules and error paths

		[Fact]
		public void BuyingWithoutGemsOpensTheShopAndBuysNothing()
		{
			ToMap(NewGuestInStageOne());
			Program.Stage(1);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null, 5f));
			Program.Tap("UIStagePopUp.OnClickToggleButton", new[] { "1" });
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIBuyItemPopUp>() != null, 5f));
			Program.Tap("UIBuyItemPopUp.OnClickBuytem", new[] { "1" });
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIShopPopup>() != null, 5f));
			Assert.Equal(0, ClientDataManager.Instance.GetUserItemCount(IngameItemType.bomb));
		}

		[Fact]
		public void ContinueWithoutGemsOpensTheShopAndAddsNoMoves()
		{
			// A new player's first stage, before the map has ever been shown.
			NewGuestInStageOne();
			LastMoveOnAPair();
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIAddMovePopUp>() != null));
			Program.Tap("UIAddMovePopUp.OnAddMoveClick", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIShopPopup>() != null, 5f));
			EngineLoop.RunSeconds(3f);
			Assert.Equal(0, GameManager.Instance.RemainMoves);
			Assert.NotNull(GameSession.Screen<UIAddMovePopUp>());
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void NoLivesLeftOpensTheNoHeartPopupInsteadOfPlaying()
		{
			NewGuestInStageOne();
			// Each retry reports a failure, which costs a life.
			while (ClientDataManager.Instance.LifeInfo.Value > 0)
			{
				Program.Tap("UIGame.OnClickExit", kNone);
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIPausePopUp>() != null, 5f));
				Program.Tap("UIPausePopUp.OnClickRetry", kNone);
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null));
				if (ClientDataManager.Instance.LifeInfo.Value > 0)
				{
					Program.Tap("UIStagePopUp.OnClickPlay", kNone);
					WaitPlayable();
				}
			}
			Program.Tap("UIStagePopUp.OnClickPlay", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UINoHeartLeft>() != null, 5f));
			Assert.NotEqual(GameState.Playing, GameManager.Instance.GameState);
		}

		[Fact]
		public void ALoneTileDoesNotPopAndTakesNoMove()
		{
			NewGuestInStageOne();
			TileBoard board = GameManager.Instance.m_tileBoard;
			// After the first tap, with seeded spawns, some tile has no same-colour neighbour.
			UnityEngine.Random.InitState(11);
			TapAndSettle(3, 0);
			Tile lone = Tiles().FirstOrDefault(t => t.m_kind == TileKind.normal && Group(t).Count == 1);
			Assert.NotNull(lone);
			int moves = GameManager.Instance.RemainMoves;
			TapAndSettle(lone.m_row, lone.m_column);
			Assert.Same(lone, board.GetTileAt(lone.m_row, lone.m_column));
			Assert.Equal(moves, GameManager.Instance.RemainMoves);
		}

		[Theory]
		[InlineData(5, TileKind.special_horizontal, TileKind.special_vertical)]
		[InlineData(6, TileKind.special_horizontal, TileKind.special_vertical)]
		[InlineData(7, TileKind.special_bomb, TileKind.special_bomb)]
		[InlineData(8, TileKind.special_bomb, TileKind.special_bomb)]
		[InlineData(9, TileKind.special_colorcube, TileKind.special_colorcube)]
		[InlineData(20, TileKind.special_colorcube, TileKind.special_colorcube)]
		public void GroupSizeChoosesTheSpecialItMakes(int groupSize, TileKind one, TileKind other)
		{
			NewGuestInStageOne();
			Tile tapped = GameManager.Instance.m_tileBoard.GetTileAt(5, 5);
			Tile item = GameManager.Instance.m_tileBoard.CreateItem(tapped, groupSize);
			Assert.True(item.m_kind == one || item.m_kind == other);
			Assert.Same(item, GameManager.Instance.m_tileBoard.GetTileAt(5, 5));
			// Only a colour cube keeps the colour of the group.
			Assert.Equal(one == TileKind.special_colorcube ? tapped.m_colorInfo : TileColorInfo.none, item.m_colorInfo);
		}

		[Fact]
		public void SkillChargesOnlyFromItsOwnColourAndKeepsTheChargeWhenItHasNothingToHit()
		{
			NewGuestInStageOne();
			// The first character's skill (Skill 6) clears wrappers and charges on 10 MyMelody tiles.
			Skill skill = ClientDataManager.Instance.GetCurrentCharacter().Skill;
			TapAndSettle(5, 0);
			Assert.False(skill.CanActivate());

			skill.MatchProgress(TileKind.normal, TileColorInfo.MyMelody, 10);
			Assert.True(skill.CanActivate());
			Program.Tap("UIGame.ActivateSkill", kNone);
			EngineLoop.RunSeconds(2f);
			// Stage 1 has no wrapper: the skill is refused and stays charged.
			Assert.True(skill.CanActivate());
			Assert.Equal(GameState.Playing, GameManager.Instance.GameState);
		}

		// Each in-game item bought with gems, armed by its toggle and used on tile (0, 0): it is used up, takes no move,
		// and the magic wand makes the tile a special, cupid clears its colour, the magic hat repaints it, the mirror ball shuffles.
		[Theory]
		[InlineData(IngameItemType.magicWand)]
		[InlineData(IngameItemType.cupid)]
		[InlineData(IngameItemType.magicHat)]
		[InlineData(IngameItemType.mirrorBall)]
		public void EachInGameItemIsUsedUpAndChangesTheBoard(IngameItemType item)
		{
			GameSession.Server.StartCash = 300;
			try
			{
				NewGuestInStageOne();
				int index = (int)item - 1;
				Toggle toggle = BuyOneInGameItem(item);

				Tile target = GameManager.Instance.m_tileBoard.GetTileAt(0, 0);
				TileColorInfo colour = target.m_colorInfo;
				List<Tile> sameColour = Tiles().Where(t => t.m_colorInfo == colour).ToList();
				string layout = string.Join(",", Tiles().Select(t => t.m_colorInfo));
				toggle.isOn = true;
				Program.Tap("UIGame.OnChangeInGameItem", new[] { index.ToString() });
				Assert.Equal(GameState.UseItem, GameManager.Instance.GameState);
				TapAndSettle(0, 0);
				TileColorInfo repaint = colour == TileColorInfo.MyMelody ? TileColorInfo.Kitty : TileColorInfo.MyMelody;
				if (item == IngameItemType.magicHat)
				{
					Assert.Equal(GameState.ItemWaiting, GameManager.Instance.GameState);
					Program.Tap("UIGame.OnClickPaintColor", new[] { ((int)repaint - (int)TileColorInfo.MyMelody).ToString() });
					EngineLoop.RunSeconds(0.5f);
					Assert.True(GameSession.RunUntil(() => GameManager.Instance.GameState == GameState.Playing && GameManager.Instance.Inputable, 10f));
				}

				switch (item)
				{
					case IngameItemType.magicWand: Assert.True(GameManager.Instance.m_tileBoard.GetTileAt(0, 0).IsItem()); break;
					case IngameItemType.cupid: Assert.DoesNotContain(Tiles(), sameColour.Contains); break;
					case IngameItemType.magicHat: Assert.Equal(repaint, GameManager.Instance.m_tileBoard.GetTileAt(0, 0).m_colorInfo); break;
					case IngameItemType.mirrorBall: Assert.NotEqual(layout, string.Join(",", Tiles().Select(t => t.m_colorInfo))); break;
				}
				Assert.Equal(0, ClientDataManager.Instance.GetUserItemCount(item));
				Assert.Equal(15, GameManager.Instance.RemainMoves);
				Assert.Empty(EngineLoop.Exceptions);
			}
			finally
			{
				GameSession.Server.StartCash = null;
			}
		}

		// Stage 3 unlocks the colour cube (star) start item: bought with the bomb, both are placed on the board and used up.
		[Fact]
		public void BombAndColourCubeStartItemsArePlacedOnTheBoard()
		{
			GameSession.Server.StartCash = 300;
			try
			{
				UnityEngine.Random.InitState(4);
				NewGuestInStageOne();
				ClearAndGoToMap(TileColorInfo.Kitty);
				PlayFromMap(2);
				ClearAndGoToMap(TileColorInfo.MyMelody);
				if (!GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null, 5f))
					Program.Stage(3);
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null, 5f));
				foreach (IngameItemType item in new[] { IngameItemType.bomb, IngameItemType.star })
				{
					Program.Tap("UIStagePopUp.OnClickToggleButton", new[] { ((int)item - 6).ToString() });
					Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIBuyItemPopUp>() != null, 5f));
					Program.Tap("UIBuyItemPopUp.OnClickBuytem", new[] { "1" });
					Assert.True(GameSession.RunUntil(() => ClientDataManager.Instance.GetUserItemCount(item) == 1, 5f));
					Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null, 5f));
					Field<Toggle[]>(GameSession.Screen<UIStagePopUp>(), "m_startItemToggles")[(int)item - 6].isOn = true;
					Program.Tap("UIStagePopUp.OnClickToggleButton", new[] { ((int)item - 6).ToString() });
				}
				Program.Tap("UIStagePopUp.OnClickPlay", kNone);
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
				Assert.True(GameSession.RunUntil(() => Tiles().Any(t => t.m_kind == TileKind.special_bomb) && Tiles().Any(t => t.m_kind == TileKind.special_colorcube)));
				Assert.Equal(0, ClientDataManager.Instance.GetUserItemCount(IngameItemType.bomb));
				Assert.Equal(0, ClientDataManager.Instance.GetUserItemCount(IngameItemType.star));
			}
			finally
			{
				GameSession.Server.StartCash = null;
			}
		}

		[Fact]
		public void ColourCubeStartItemStaysLockedBeforeItsUnlockStage()
		{
			ToMap(NewGuestInStageOne());
			Program.Stage(1);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null, 5f));
			Toggle[] toggles = Field<Toggle[]>(GameSession.Screen<UIStagePopUp>(), "m_startItemToggles");
			// ItemInfoData: missile and bomb from the start, the colour cube (star) from stage 3.
			Assert.True(toggles[0].gameObject.activeSelf);
			Assert.True(toggles[1].gameObject.activeSelf);
			Assert.False(toggles[2].gameObject.activeSelf);
		}

		#endregion

		#region Helpers

		// A brand-new guest, who goes from login straight into stage 1; returns when the board takes taps.
		static string NewGuestInStageOne()
		{
			string device = GameSession.Start();
			GameSession.Login();
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
			WaitPlayable();
			return device;
		}

		// The same device started again: the world map.
		static void ToMap(string device)
		{
			GameSession.Start(device);
			GameSession.Login();
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain) && GameSession.Screen<UIMainState>() != null));
			EngineLoop.RunSeconds(3f);
		}

		// Stage 1 played from the world map (where SceneMaster creates the SpecialOfferManager that the add-move popup asks).
		static void StageOneFromTheMap()
		{
			ToMap(NewGuestInStageOne());
			GameSession.PlayStage(1);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
			WaitPlayable();
		}

		// The item's toggle with none in stock opens the buy popup: one is bought with gems and the message closed. Returns the toggle.
		static Toggle BuyOneInGameItem(IngameItemType item)
		{
			int index = (int)item - 1;
			Toggle toggle = Field<Toggle[]>(GameSession.Screen<UIGame>(), "m_inGameItemToggles")[index];
			toggle.isOn = true;
			Program.Tap("UIGame.OnChangeInGameItem", new[] { index.ToString() });
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIBuyItemPopUp>() != null, 5f));
			Program.Tap("UIBuyItemPopUp.OnClickBuytem", new[] { "1" });
			Assert.True(GameSession.RunUntil(() => ClientDataManager.Instance.GetUserItemCount(item) == 1, 5f));
			// The message takes taps once it has dropped in.
			Assert.True(GameSession.RunUntil(() => !UIManager.Instance.IsTouchDisabled(), 5f));
			Program.Tap("UIMessagePopUp.OnClickOk", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIMessagePopUp>() == null, 5f));
			return toggle;
		}

		static void WaitPlayable()
		{
			Assert.True(GameSession.RunUntil(() => GameManager.Instance != null && GameManager.Instance.GameState == GameState.Playing && GameManager.Instance.Inputable));
			// The start-goal popup's dim takes taps until it has faded.
			EngineLoop.RunSeconds(1f);
		}

		static void TapAndSettle(int row, int column)
		{
			Program.Board(row, column);
			EngineLoop.RunSeconds(0.5f);
			GameSession.RunUntil(() => GameManager.Instance.GameState == GameState.Playing ? GameManager.Instance.Inputable
				: GameManager.Instance.GameState != GameState.ItemProcessing && GameManager.Instance.GameState != GameState.ItemDisplaying, 10f);
			EngineLoop.RunSeconds(0.5f);
		}

		// Taps the largest group, of a goal colour or beside a wrapper when there is one, until the stage is over.
		static void PlayUntilOver(params TileColorInfo[] goals)
		{
			TileBoard board = GameManager.Instance.m_tileBoard;
			Func<Tile, bool> besideWrapper = t => new[] { 0, 1, -1 }.Any(dr => new[] { 0, 1, -1 }.Any(dc => Math.Abs(dr) + Math.Abs(dc) <= 1
				&& board.IsInTileBoard(t.m_row + dr, t.m_column + dc) && board.GetTileWrapperAt(t.m_row + dr, t.m_column + dc) != null));
			for (int taps = 0; taps < 40 && GameManager.Instance.GameState == GameState.Playing; taps++)
			{
				List<Tile> best = Tiles().Where(t => t.m_kind == TileKind.normal && !board.HasFixingWrapper(t)).Select(Group).Where(g => g.Count >= 2)
					.OrderByDescending(g => goals.Contains(g[0].m_colorInfo) || g.Any(besideWrapper)).ThenByDescending(g => g.Count).FirstOrDefault();
				Tile tap = best != null ? best[0] : Tiles().First(t => t.m_kind != TileKind.normal);
				TapAndSettle(tap.m_row, tap.m_column);
			}
		}

		// A cleared stage's result popup, then its Next button back to the world map.
		static void ClearAndGoToMap(params TileColorInfo[] goals)
		{
			PlayUntilOver(goals);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIResultPopUp>() != null));
			Assert.True(GameManager.Instance.m_clearConditionChecker.IsCleared());
			Program.Tap("UIResultPopUp.OnClickNext", kNone);
			// Passing someone on the stage's ranking shows the ranking-up screen first.
			if (GameSession.RunUntil(() => GameSession.Screen<UIRankingUp>() != null, 3f))
				Program.Tap("UIRankingUp.Close", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain) && GameSession.Screen<UIMainState>() != null));
		}

		// The next stage's popup (opened by the map after a clear, or by a tap on the icon), then play.
		static void PlayFromMap(int stage)
		{
			if (!GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null, 5f))
				Program.Stage(stage);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null, 5f));
			Assert.Equal(stage, StageManager.Instance.CurrentStageNum);
			Program.Tap("UIStagePopUp.OnClickPlay", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
			WaitPlayable();
		}

		static int Wrappers()
		{
			TileBoard board = GameManager.Instance.m_tileBoard;
			return Enumerable.Range(0, board.Rows).Sum(row => Enumerable.Range(0, board.Columns).Count(column => board.GetTileWrapperAt(row, column) != null));
		}

		// The player's last move, on a group that does not finish stage 1 (MyMelody: the goal is Kitty).
		static void LastMoveOnAPair()
		{
			GameManager.Instance.AddMove(1 - GameManager.Instance.RemainMoves);
			List<Tile> group = Tiles().Where(t => t.m_kind == TileKind.normal && t.m_colorInfo == TileColorInfo.MyMelody).Select(Group).First(g => g.Count >= 2);
			TapAndSettle(group[0].m_row, group[0].m_column);
		}

		static List<Tile> Tiles()
		{
			TileBoard board = GameManager.Instance.m_tileBoard;
			List<Tile> tiles = new List<Tile>();
			for (int row = 0; row < board.Rows; row++)
				for (int column = 0; column < board.Columns; column++)
					if (board.GetTileAt(row, column) != null)
						tiles.Add(board.GetTileAt(row, column));
			return tiles;
		}

		// The same-colour normal tiles joined to this one, as a player sees them.
		static List<Tile> Group(Tile start)
		{
			TileBoard board = GameManager.Instance.m_tileBoard;
			List<Tile> group = new List<Tile> { start };
			for (int i = 0; i < group.Count; i++)
			{
				Tile t = group[i];
				foreach (int[] d in new[] { new[] { 1, 0 }, new[] { -1, 0 }, new[] { 0, 1 }, new[] { 0, -1 } })
				{
					Tile n = board.IsInTileBoard(t.m_row + d[0], t.m_column + d[1]) ? board.GetTileAt(t.m_row + d[0], t.m_column + d[1]) : null;
					if (n != null && n.m_kind == TileKind.normal && n.m_colorInfo == start.m_colorInfo && !group.Contains(n))
						group.Add(n);
				}
			}
			return group;
		}

		static T Field<T>(object owner, string name)
		{
			return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);
		}

		#endregion
	}
}
