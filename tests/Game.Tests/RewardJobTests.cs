using System;
using System.Collections.Generic;
using System.Linq;
using BPProtocol;
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

namespace Game.Tests
{
	// Daily reward roulette, attendance, daily missions, achievements and mail, from the start against the in-process server.
	public class RewardJobTests
	{
		// A new guest: the first start goes to stage 1 (cleared when asked), the second to the map, where the day's attendance is taken.
		static string NewPlayerOnMap(bool clearStageOne = false)
		{
			string device = GameSession.Start();
			Login(SceneType.kGame);
			if (clearStageOne)
				ClearStageOnScreen();
			BackToMap(device);
			return device;
		}

		static void Login(SceneType scene)
		{
			GameSession.Login();
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(scene)));
		}

		static void BackToMap(string device)
		{
			GameSession.Start(device);
			Login(SceneType.kMain);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIMainState>() != null));
			Assert.True(GameSession.RunUntil(() => CDM.AttendanceList.Exists(x => x.RewardLastcheck > DateTime.UtcNow.AddHours(-1)), 10f));
			EngineLoop.RunSeconds(2f);
		}

		// Stage 1 from the map, played to its clear.
		static void ReplayStageOne()
		{
			GameSession.PlayStage(1);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
			ClearStageOnScreen();
		}

		// Taps a group of two or more same-coloured tiles until the stage is cleared (stage 1's start board clears in a few taps).
		static void ClearStageOnScreen()
		{
			EngineLoop.RunSeconds(3f);
			for (int tries = 0; tries < 15 && GameSession.Screen<UIResultPopUp>() == null; tries++)
			{
				TileBoard board = GameManager.Instance.m_tileBoard;
				int[] cell = groupCell(board);
				if (cell != null)
					Program.Board(cell[0], cell[1]);
				EngineLoop.RunSeconds(4f);
			}
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIResultPopUp>() != null, 60f));
			EngineLoop.RunSeconds(2f);
		}

		static int[] groupCell(TileBoard board)
		{
			// Stage 1's big groups first: the MyMelody row, then the Kitty corner.
			foreach (int[] first in new[] { new[] { 3, 0 }, new[] { 5, 0 } })
				if (sameColour(board, first[0], first[1], first[0], first[1] + 1) || sameColour(board, first[0], first[1], first[0] - 1, first[1]))
					return first;
			for (int row = board.Rows - 1; row >= 0; row--)
				for (int col = 0; col < board.Columns; col++)
					if (sameColour(board, row, col, row, col + 1) || sameColour(board, row, col, row + 1, col))
						return new[] { row, col };
			return null;
		}

		static bool sameColour(TileBoard board, int r1, int c1, int r2, int c2)
		{
			if (r2 < 0 || c2 < 0 || r2 >= board.Rows || c2 >= board.Columns)
				return false;
			Tile a = board.GetTileAt(r1, c1), b = board.GetTileAt(r2, c2);
			return a != null && b != null && a.m_kind == TileKind.normal && b.m_kind == TileKind.normal && a.m_colorInfo == b.m_colorInfo;
		}

		static ClientDataManager CDM { get { return ClientDataManager.Instance; } }

		// Gold, gems, lives and each item the player holds.
		static Dictionary<string, int> holdings()
		{
			var held = new Dictionary<string, int> { { "gold", CDM.Gold }, { "cash", CDM.Cash }, { "life", CDM.LifeInfo.Value } };
			foreach (IngameItemType item in Enum.GetValues(typeof(IngameItemType)))
				held["item" + (int)item] = CDM.GetUserItemCount(item);
			return held;
		}

		static string keyOf(RewardInfo reward)
		{
			switch (reward.RewardType)
			{
				case RewardType.kRewardTypeGold: return "gold";
				case RewardType.kRewardTypeCash: return "cash";
				case RewardType.kLife: return "life";
				default: return "item" + reward.TypeID;
			}
		}

		// What changed between two holdings, as key -> amount.
		static Dictionary<string, int> gained(Dictionary<string, int> before, Dictionary<string, int> after)
		{
			return after.Where(p => p.Value != before[p.Key]).ToDictionary(p => p.Key, p => p.Value - before[p.Key]);
		}

		static void WithServer(Action<GameServer.ServerSettings> change, Action test)
		{
			GameServer.ServerSettings server = GameSession.Server;
			int? cash = server.StartCash;
			var posts = new List<RewardInfo>(server.StartPosts);
			try
			{
				change(server);
				test();
			}
			finally
			{
				server.StartCash = cash;
				server.StartPosts.Clear();
				server.StartPosts.AddRange(posts);
			}
		}

		// ---- daily reward roulette ----

		[Fact]
		public void DailyRewardFreeSpinGivesOneOfTheWheelsPrizes()
		{
			NewPlayerOnMap();
			Assert.True(CDM.IsDailyRewardFree());

			Program.Tap("UIMainState.OnClickDailyReward", new string[0]);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIDailyReward>() != null, 5f));
			List<RewardInfo> wheel = CDM.DailyRewardInfo.ToList();
			Assert.Equal(8, wheel.Count);

			var before = holdings();
			Program.Tap("UIDailyReward.OnClickStart", new string[0]);
			EngineLoop.RunSeconds(10f);

			// The prize is given once the wheel stops: exactly one slot's reward was added.
			var prize = gained(before, holdings());
			Assert.Single(prize);
			Assert.Contains(wheel, s => keyOf(s) == prize.Keys.Single() && s.Amount == prize.Values.Single());
			Assert.False(CDM.IsDailyRewardFree());

			// OK closes the result panel alone; the wheel's close hides it and gives the currency bar its own layout back.
			GameObject resultPanel = GameSession.Screen<UIDailyReward>().transform.Find("m_dialogPanel").gameObject;
			GameObject lifeButton = GameSession.Screen<UICurrency>().transform.Find("m_LifeButton").gameObject;
			Assert.True(resultPanel.activeSelf);
			Assert.False(lifeButton.activeSelf);
			Program.Tap("UIDailyReward.OnClickOk", new string[0]);
			EngineLoop.RunSeconds(2f);
			Assert.False(resultPanel.activeSelf);
			Assert.NotNull(GameSession.Screen<UIDailyReward>());
			Program.Tap("UIDailyReward.Close", new string[0]);
			EngineLoop.RunSeconds(2f);
			Assert.Null(GameSession.Screen<UIDailyReward>());
			Assert.True(lifeButton.activeSelf);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void DailyRewardPaidSpinTakesItsPriceAndWithoutEnoughGemsOpensTheShop()
		{
			WithServer(s => s.StartCash = 5, () =>
			{
				NewPlayerOnMap();
				var constants = LogicDataManager.Instance.GameConstantsDataStorage.GameConstantsData;
				Assert.Equal(CurrencyType.kCurrencyGem, (CurrencyType)constants.DailyRewardRefreshPriceType);
				Program.Tap("UIMainState.OnClickDailyReward", new string[0]);
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIDailyReward>() != null, 5f));
				Program.Tap("UIDailyReward.OnClickStart", new string[0]);
				EngineLoop.RunSeconds(10f);
				Program.Tap("UIDailyReward.OnClickOk", new string[0]);

				// Each further spin of the day costs the price; gems won on it come on top.
				for (int spins = 0; spins < 10 && CDM.Cash >= constants.DailyRewardRefreshPrice; spins++)
				{
					var held = holdings();
					Program.Tap("UIDailyReward.OnClickStart", new string[0]);
					EngineLoop.RunSeconds(10f);
					int paid = held["cash"] - constants.DailyRewardRefreshPrice;
					bool otherPrize = gained(held, holdings()).Keys.Any(k => k != "cash");
					Assert.True(otherPrize ? CDM.Cash == paid : CDM.DailyRewardInfo.Exists(s => s.RewardType == RewardType.kRewardTypeCash && CDM.Cash == paid + s.Amount));
					Program.Tap("UIDailyReward.OnClickOk", new string[0]);
				}

				// Short of the price, the spin is not asked of the server: the shop opens instead.
				Assert.True(CDM.Cash < constants.DailyRewardRefreshPrice);
				var before = holdings();
				Program.Tap("UIDailyReward.OnClickStart", new string[0]);
				EngineLoop.RunSeconds(10f);
				Assert.Empty(gained(before, holdings()));
				Assert.NotNull(GameSession.Screen<UIShopPopup>());
			});
		}

		[Fact]
		public void DailyRewardWheelPastItsExpiryIsRefreshedFromTheServer()
		{
			NewPlayerOnMap();
			CDM.DailyRewardExpireTime = DateTime.MinValue;
			Assert.True(CDM.NeedDailyRewardRefresh());

			Program.Tap("UIMainState.OnClickDailyReward", new string[0]);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIDailyReward>() != null, 5f));
			Assert.False(CDM.NeedDailyRewardRefresh());
			Assert.Equal(8, CDM.DailyRewardInfo.Count);
			Assert.True(CDM.DailyRewardExpireTime > DateTime.UtcNow);
		}

		// ---- attendance ----

		[Fact]
		public void AttendanceOpensOnItsOwnTakesTheDaysRewardAndOpensAgainByHandWithoutASecondClaim()
		{
			string device = GameSession.Start();
			Login(SceneType.kGame);
			int gold = CDM.Gold;
			GameSession.Start(device);
			Login(SceneType.kMain);

			// The popup comes up by itself on the map and takes day 1's reward (100 gold).
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIAttendanceEventPopup>() != null, 10f));
			Assert.True(GameSession.RunUntil(() => CDM.AttendanceList.Exists(x => x.AttendanceID == 1 && x.Day == 1), 5f));
			Assert.Equal(gold + 100, CDM.Gold);
			Program.Tap("UIAttendanceEventPopup.Close", new string[0]);
			Assert.False(UIManager.Instance.IsPopupOpened());
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIAttendanceEventPopup>() == null, 3f));

			// Opened by hand from the main screen: shown, but today's reward is not asked for again.
			Program.Tap("UIMainState.OnClickAttendance", new[] { "1" });
			EngineLoop.RunSeconds(3f);
			Assert.True(UIManager.Instance.IsPopupOpened());
			Assert.Equal(1, CDM.AttendanceList.Single(x => x.AttendanceID == 1).Day);
			Assert.Equal(gold + 100, CDM.Gold);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void AttendanceClaimedTwiceInADayIsRefusedByTheServer()
		{
			NewPlayerOnMap();
			AttendanceInfo info = CDM.AttendanceList.Single(x => x.AttendanceID == 1);
			bool? succeeded = null;
			BPNetworkManager.Instance.SendAttendanceGetRewardMessage(info, () => succeeded = true, () => succeeded = false);
			Assert.True(GameSession.RunUntil(() => succeeded != null, 10f));
			Assert.False(succeeded);
			Assert.Equal(1, info.Day);
		}

		// ---- daily missions ----

		[Fact]
		public void DailyMissionsCountPlayAndAFinishedMissionGivesItsReward()
		{
			string device = NewPlayerOnMap(clearStageOne: true);
			MissionManager missions = MissionManager.Instance;
			Assert.Equal(3, missions.MissionItemDataList.Count);
			// Blocks broken, special blocks made, big moves: whatever the day's missions measure, the clear counted towards it.
			Assert.True(missions.MissionItemDataList.Sum(x => x.CurrentMissionProgress) > 0);

			ReplayStageOne();
			BackToMap(device);
			UIMissionItemData done = MissionManager.Instance.MissionItemDataList.First(x => x.CurrentMissionProgress >= x.MaxMissionProgress && !x.IsAlreadyCleared);

			Program.Tap("UIMainState.OnChangeDailyMission", new string[0]);
			EngineLoop.RunSeconds(2f);
			// The all-clear row shows its text as the string bag has it (UIAllMissionClear formats nothing).
			Assert.DoesNotContain(UnityEngine.Object.FindObjectOfType<UIAllMissionClear>().GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text.Contains("{0}"));
			// The panel lists the missions in the manager's order, one row each.
			int row = MissionManager.Instance.MissionItemDataList.IndexOf(done);
			var before = holdings();
			Program.Tap("UIMissionItem[" + row + "].TryGetReward", new string[0]);
			Assert.True(GameSession.RunUntil(() => done.IsAlreadyCleared, 10f));
			var reward = gained(before, holdings());
			Assert.Equal(done.MissionData.reward.RewardAmount, reward.Values.Single());
			// The all-clear mission counts the missions rewarded.
			Assert.Equal(1, MissionManager.Instance.AllClearMission.CurrentMissionProgress);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void DailyMissionsPastTheirExpiryAreFetchedAgainWhenThePanelOpens()
		{
			NewPlayerOnMap();
			CDM.MissionExpireTime = DateTime.MinValue;

			Program.Tap("UIMainState.OnChangeDailyMission", new string[0]);
			Assert.True(GameSession.RunUntil(() => CDM.MissionExpireTime > DateTime.UtcNow, 10f));
			Assert.Equal(3, MissionManager.Instance.MissionItemDataList.Count);
			Assert.False(MissionManager.Instance.AllClearMission.IsAlreadyCleared);
		}

		[Fact]
		public void DailyMissionRewardsBeforeTheGoalAreRefused()
		{
			NewPlayerOnMap();
			MissionManager missions = MissionManager.Instance;
			UIMissionItemData open = missions.MissionItemDataList.First(x => x.CurrentMissionProgress < x.MaxMissionProgress);
			var before = holdings();

			BPNetworkManager.Instance.TryGetMissionReward(open.MissionData.ID);
			EngineLoop.RunSeconds(3f);
			BPNetworkManager.Instance.TryGetMissionReward(missions.AllClearMission.MissionData.ID);
			EngineLoop.RunSeconds(3f);

			Assert.False(open.IsAlreadyCleared);
			Assert.False(missions.AllClearMission.IsAlreadyCleared);
			Assert.Empty(gained(before, holdings()));
		}

		[Fact]
		public void DailyMissionsAllRewardedThroughPlayGiveTheAllClearReward()
		{
			// Stage 1 twice (each time a move on its 10-tile group), then stages 2-4 (seeded boards); the character's skill charges on MyMelody tiles and takes stage 4's wrappers.
			string device = NewPlayerOnMap(clearStageOne: true);
			ReplayStageOne();
			TileColorInfo[][] goals = { null, new[] { TileColorInfo.MyMelody }, new[] { TileColorInfo.Keroppi, TileColorInfo.Purin }, new[] { TileColorInfo.MyMelody } };
			bool skillUsed = false;
			for (int stage = 2; stage <= 4; stage++)
			{
				Program.Tap("UIResultPopUp.OnClickNext", new string[0]);
				if (GameSession.RunUntil(() => GameSession.Screen<UIRankingUp>() != null, 3f))
					Program.Tap("UIRankingUp.Close", new string[0]);
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain) && GameSession.Screen<UIMainState>() != null));
				if (!GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null, 5f))
					Program.Stage(stage);
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null && StageManager.Instance.CurrentStageNum == stage, 5f));
				UnityEngine.Random.InitState(2);
				Program.Tap("UIStagePopUp.OnClickPlay", new string[0]);
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
				Assert.True(GameSession.RunUntil(() => GameManager.Instance != null && GameManager.Instance.GameState == GameState.Playing && GameManager.Instance.Inputable));
				TileBoard board = GameManager.Instance.m_tileBoard;
				for (int taps = 0; taps < 40 && GameManager.Instance.GameState == GameState.Playing; taps++)
				{
					if (stage == 4 && !skillUsed && CDM.GetCurrentCharacter().Skill.CanActivate())
					{
						Program.Tap("UIGame.ActivateSkill", new string[0]);
						skillUsed = true;
					}
					else
					{
						// The largest group, of a goal colour (in stage 4 until the skill is charged, then beside a wrapper) first.
						Func<Tile, bool> wanted = t => stage < 4 || !skillUsed ? goals[stage - 1].Contains(t.m_colorInfo)
							: new[] { new[] { 0, 0 }, new[] { 0, 1 }, new[] { 0, -1 }, new[] { 1, 0 }, new[] { -1, 0 } }.Any(d => board.IsInTileBoard(t.m_row + d[0], t.m_column + d[1]) && board.GetTileWrapperAt(t.m_row + d[0], t.m_column + d[1]) != null);
						var groups = new List<List<Tile>>();
						for (int row = 0; row < board.Rows; row++)
							for (int col = 0; col < board.Columns; col++)
							{
								Tile start = board.GetTileAt(row, col);
								if (start == null || start.m_kind != TileKind.normal || board.HasFixingWrapper(start) || groups.Any(g => g.Contains(start)))
									continue;
								var group = new List<Tile> { start };
								for (int i = 0; i < group.Count; i++)
									foreach (int[] d in new[] { new[] { 0, 1 }, new[] { 0, -1 }, new[] { 1, 0 }, new[] { -1, 0 } })
										if (sameColour(board, group[i].m_row, group[i].m_column, group[i].m_row + d[0], group[i].m_column + d[1]) && !group.Contains(board.GetTileAt(group[i].m_row + d[0], group[i].m_column + d[1])))
											group.Add(board.GetTileAt(group[i].m_row + d[0], group[i].m_column + d[1]));
								groups.Add(group);
							}
						List<Tile> best = groups.Where(g => g.Count >= 2).OrderByDescending(g => g.Any(wanted)).ThenByDescending(g => g.Count).FirstOrDefault();
						Tile tap = best != null ? best[0] : Enumerable.Range(0, board.Rows * board.Columns).Select(i => board.GetTileAt(i / board.Columns, i % board.Columns)).First(t => t != null && t.m_kind != TileKind.normal);
						Program.Board(tap.m_row, tap.m_column);
					}
					EngineLoop.RunSeconds(0.5f);
					GameSession.RunUntil(() => GameManager.Instance.GameState == GameState.Playing ? GameManager.Instance.Inputable
						: GameManager.Instance.GameState != GameState.ItemProcessing && GameManager.Instance.GameState != GameState.ItemDisplaying, 10f);
					EngineLoop.RunSeconds(0.5f);
				}
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIResultPopUp>() != null));
			}
			Assert.True(skillUsed);
			// Stage 1 once more for the blocks broken.
			BackToMap(device);
			ReplayStageOne();
			BackToMap(device);

			// Each of the day's three missions is done by this play: their rewards, then the all-clear's.
			MissionManager missions = MissionManager.Instance;
			Assert.All(missions.MissionItemDataList, x => Assert.True(x.CurrentMissionProgress >= x.MaxMissionProgress));
			Program.Tap("UIMainState.OnChangeDailyMission", new string[0]);
			EngineLoop.RunSeconds(2f);
			foreach (UIMissionItemData mission in missions.MissionItemDataList.ToList())
			{
				Program.Tap("UIMissionItem[" + missions.MissionItemDataList.IndexOf(mission) + "].TryGetReward", new string[0]);
				Assert.True(GameSession.RunUntil(() => mission.IsAlreadyCleared, 10f));
			}
			Assert.Equal(3, missions.AllClearMission.CurrentMissionProgress);
			// The all-clear mission, finished by those rewards, scrolls its notice.
			string name = LogicDataManager.Instance.StringBagStorage.GetString(missions.AllClearMission.MissionData.name);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UINotice>()?.GetComponentsInChildren<TMPro.TMP_Text>().Any(t => t.text == name) == true, 3f));
			EngineLoop.RunSeconds(2f);
			var before = holdings();
			Program.Tap("UIAllMissionClear.TryGetReward", new string[0]);
			Assert.True(GameSession.RunUntil(() => missions.AllClearMission.IsAlreadyCleared, 10f));
			Assert.Equal(missions.AllClearMission.MissionData.reward.RewardAmount, gained(before, holdings()).Values.Single());
			Assert.Empty(EngineLoop.Exceptions);
		}

		// ---- achievements ----

		[Fact]
		public void AchievementReachedByStageClearsIsReportedToPlayGamesAndGivesItsReward()
		{
			string device = GameSession.Start();
			Login(SceneType.kGame);
			ClearStageOnScreen();
			BackToMap(device);

			// The platform's achievements screen, from the settings: Play Games signs in and shows it.
			Program.Tap("UIMainState.OnClickSetting", new string[0]);
			Program.Tap("UISettingPopup.OnClickGameCenter", new string[0]);
			Assert.Same(GooglePlayGames.PlayGamesPlatform.Instance, Social.Active);
			Assert.True(Social.localUser.authenticated);
			Assert.True(GameCenterManager.Instance.AutoInitializeFlag);

			// Achievement 1 wants five stage clears.
			for (int clear = 2; clear <= 5; clear++)
			{
				ReplayStageOne();
				// The clear that reaches the goal scrolls the achievement's notice.
				Assert.Equal(clear == 5, NoticeManager.Instance.m_alreadyShowingNotice.ContainsKey(NoticeManager.Instance.GetKey(NoticeType.Achievement, 1)));
				BackToMap(device);
			}
			UIAchievementItemData first = AchievementManager.Instance.AchievementItemDataDict[1];
			Assert.Equal(5, first.CurrentProgress);
			Assert.Equal(100.0, GooglePlayGames.PlayGamesPlatform.Instance.ReportedProgress["ach_kakao_google_1"]);
			// Every achievement listed is one that playing advances.
			Assert.All(AchievementManager.Instance.AchievementItemDataList, a => Assert.True(a.CurrentProgress > 0, "achievement " + a.AchievementData.ID));

			Program.Tap("UIMainState.OnChangeAchievement", new string[0]);
			EngineLoop.RunSeconds(2f);
			int cash = CDM.Cash;
			Program.Tap("UIAchievementItem[" + AchievementManager.Instance.AchievementItemDataList.IndexOf(first) + "].TryGetReward", new string[0]);
			Assert.True(GameSession.RunUntil(() => AchievementManager.Instance.AchievementItemDataDict[1].IsAlreadyCleared, 10f));
			Assert.Equal(cash + 5, CDM.Cash);
			// The next achievement of the chain starts from the clears made so far.
			Assert.Equal(5, AchievementManager.Instance.AchievementItemDataDict[2].CurrentProgress);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void AchievementRewardBeforeTheGoalIsRefused()
		{
			NewPlayerOnMap();
			int cash = CDM.Cash;
			BPNetworkManager.Instance.TryGetAchievementReward(1);
			EngineLoop.RunSeconds(3f);
			Assert.False(AchievementManager.Instance.AchievementItemDataDict[1].IsAlreadyCleared);
			Assert.Equal(cash, CDM.Cash);
		}

		// ---- mail ----

		[Fact]
		public void MailFetchedAtTheMapIsReceivedOneByOneAndAllAtOnceLeavingLivesOverTheMaximum()
		{
			WithServer(s => s.StartPosts.AddRange(new[]
			{
				new RewardInfo { RewardType = RewardType.kRewardTypeGold, Amount = 50 },
				new RewardInfo { RewardType = RewardType.kLife, Amount = 1 },
				new RewardInfo { RewardType = RewardType.kRewardTypeCash, Amount = 3 },
			}), () =>
			{
				string device = NewPlayerOnMap();
				Assert.Equal(3, CDM.PostInfos.Count);
				Program.Tap("UIMainState.OnChangeMail", new string[0]);
				EngineLoop.RunSeconds(2f);

				// One mail: the gold.
				var before = holdings();
				Program.Tap("UIMailItem[0].OnClickItem", new string[0]);
				EngineLoop.RunSeconds(3f);
				Assert.Equal(new Dictionary<string, int> { { "gold", 50 } }, gained(before, holdings()));

				// All the rest: lives are full, so the life mail stays.
				Assert.Equal(CDM.LifeInfo.Value, LogicDataManager.Instance.GameConstantsDataStorage.GameConstantsData.MaxLife);
				before = holdings();
				Program.Tap("UIMainState.OnClickReceiveAllMailItem", new string[0]);
				EngineLoop.RunSeconds(3f);
				Assert.Equal(new Dictionary<string, int> { { "cash", 3 } }, gained(before, holdings()));

				// The life mail alone, tapped: refused on the device, lives stay at the maximum.
				before = holdings();
				Program.Tap("UIMailItem[0].OnClickItem", new string[0]);
				EngineLoop.RunSeconds(3f);
				Assert.Empty(gained(before, holdings()));
				Assert.Contains(GameSession.Screen<UIMessagePopUp>().GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == LogicDataManager.Instance.StringBagStorage.GetString("common.ui.noheartleft.full"));

				// Only the life mail is left in the post box at the next start.
				BackToMap(device);
				Assert.Equal(RewardType.kLife, CDM.PostInfos.Single().Reward.RewardType);
				Assert.Empty(EngineLoop.Exceptions);
			});
		}
	}
}
