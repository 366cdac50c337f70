using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using BPProtocol;
using ElneFen.Data;
using ElneFen.Logic;
using PelbeLor.Library;
using UnityEngine;
using Xunit;
using static Game.Tests.TestTables;

namespace Game.Tests
{
	/// <summary>
	/// Rules of the player's state that the jobs rest on, through ClientDataManager, MissionManager
	/// and GameManager with the logic tables they read.
	/// </summary>
	public class ClientDataRuleTests : IDisposable
	{
		/// <summary>
		/// Key prefix of the served tables, also passed to the storages as their path.
		/// </summary>
		const string kTablePath = "ClientDataRuleTests/";
		/// <summary>
		/// ID of the break-blocks mission row built in loadTables.
		/// </summary>
		const int kBreakBlocksMission = 2;

		ClientDataManager m_clientData;

		public ClientDataRuleTests()
		{
			// A new persistent-data folder per test, so no test reads another's saved state.
			EngineLoop.Reset(Path.Combine(Path.GetTempPath(), "ClientDataRuleTests-" + Guid.NewGuid().ToString("N")));
			loadTables();
			// Created after the tables are in place.
			m_clientData = TMonoSingleton<ClientDataManager>.Create();
		}

		public void Dispose()
		{
			// Back to the device clock.
			TimeUtility.SetServerBaseTime(DateTime.MinValue, DateTime.MinValue);
			EngineLoop.AssetProvider = null;
			EngineLoop.Reset();
		}

		[Fact]
		public void StageClearKeepsTheBestScoreAndTheMostStars()
		{
			// Each value is kept separately: the score comes from the second clear, the stars from
			// the first.
			m_clientData.SetStageClearInfo(PlayType.NORMAL, 7, 52000, 3);
			m_clientData.SetStageClearInfo(PlayType.NORMAL, 7, 61000, 2);

			Assert.Equal(61000, m_clientData.GetBestScore(PlayType.NORMAL, 7));
			Assert.Equal(3, m_clientData.GetStarTier(PlayType.NORMAL, 7));
			Assert.Single(m_clientData.StageClearInfos);
		}

		[Fact]
		public void RewardRaisesTheCurrencyAndItemsItNames()
		{
			// The reward names no cash, so the 5 must stay.
			m_clientData.Cash = 5;
			m_clientData.Gold = 100;
			m_clientData.AddUserItem(IngameItemType.hammer, 1);

			RewardResultInfo reward = new RewardResultInfo();
			reward.Gold = 200;
			reward.ItemInfos = new List<ItemInfo>
			{
				new ItemInfo { ItemID = (int)IngameItemType.hammer, Count = 2 },
				new ItemInfo { ItemID = (int)IngameItemType.bomb, Count = 1 }
			};
			// Items add to what is held: hammer 1 + 2 = 3. Bomb starts from 0.
			m_clientData.GiveReward(reward);

			Assert.Equal(300, m_clientData.Gold);
			Assert.Equal(5, m_clientData.Cash);
			Assert.Equal(3, m_clientData.GetUserItemCount(IngameItemType.hammer));
			Assert.Equal(1, m_clientData.GetUserItemCount(IngameItemType.bomb));
		}

		[Fact]
		public void PriceIsRefusedWhenShortAndTakenOffItsOwnCurrencyNeverBelowZero()
		{
			m_clientData.Cash = 10;
			m_clientData.Gold = 500;

			// 10 gems is short of 15. 500 gold against a price of 500 passes, since equal is
			// enough.
			Assert.False(m_clientData.CheckBuyAbleCurrency(CurrencyType.kCurrencyGem, 15));
			Assert.True(m_clientData.CheckBuyAbleCurrency(CurrencyType.Coin, 500));

			m_clientData.DecreaseCurrency(CurrencyType.Coin, 200);
			Assert.Equal(300, m_clientData.Gold);
			Assert.Equal(10, m_clientData.Cash);

			// 15 off 10 stops at 0, not -5.
			m_clientData.DecreaseCurrency(CurrencyType.kCurrencyGem, 15);
			Assert.Equal(0, m_clientData.Cash);
		}

		[Fact]
		public void LivesGrowBackFromGameConstantsOnServerTime()
		{
			// The server clock runs a day ahead of the device.
			TimeUtility.SetServerBaseTime(DateTime.UtcNow.AddDays(1), DateTime.UtcNow);
			m_clientData.LifeInfo.Value = 1;
			m_clientData.LifeInfo.LastRefreshTime = TimeUtility.ServerBaseUtcNow.AddMinutes(-65);

			// One life per 30 minutes, up to 5: two grew back, the next is 25 minutes away, the fifth 55.
			TMonoSingleton<GameManager>.Create().UpdateLife();

			Assert.Equal(3, m_clientData.LifeInfo.Value);
			// One second of slack for the time the run takes; 25 minutes is 1500 seconds.
			Assert.InRange(m_clientData.GetLifeRemainTime(), 25 * 60 - 1, 25 * 60);
			Assert.InRange(m_clientData.GetLifeMaxRemainTime(), 55 * 60 - 1, 55 * 60);
		}

		[Fact]
		public void StagePlayReportsMissionProgressThatReachesItsGoal()
		{
			// As SceneMaster starts them: the mission's notice reads the sprites and queues in NoticeManager.
			TMonoSingleton<SpriteManager>.Create();
			NoticeManager notices = TMonoSingleton<NoticeManager>.Create();
			// Emptied so the single-notice assert at the end counts only this mission's notice.
			notices.m_noticeQueue.Clear();
			notices.m_alreadyShowingNotice.Clear();
			MissionManager missions = TMonoSingleton<MissionManager>.Create();
			// Login: mission 2 (break 100 blocks) stands at 95.
			missions.CreateMission(kBreakBlocksMission, 95, false);

			// A stage is played: two moves broke 4 and 3 blocks.
			missions.ResetProgres();
			missions.AddBrokenBlock(4);
			missions.RecordBlockDestroyCountInOneMove(4);
			missions.AddBrokenBlock(3);
			missions.RecordBlockDestroyCountInOneMove(3);
			PlayLogInfo playLog = missions.ReportProgressToServer(20, 18, 0);

			MissionInfo reported = Assert.Single(playLog.MissionList);
			Assert.Equal(kBreakBlocksMission, reported.MissionID);
			// Only this stage's 4 + 3 is reported, not the running total.
			Assert.Equal(7, reported.Count);

			// The clear result brings the server's sum back.
			missions.UpdateProgress(kBreakBlocksMission, 95 + reported.Count, false);
			UIMissionItemData mission = missions.MissionItemDataDict[kBreakBlocksMission];
			Assert.True(mission.CurrentMissionProgress >= mission.MaxMissionProgress);
			// Reaching the goal does not mark the reward as taken.
			Assert.False(mission.IsAlreadyCleared);
			// Reaching the goal queues the mission's notice; more progress after it queues none.
			missions.UpdateProgress(kBreakBlocksMission, 110, false);
			Assert.Single(notices.m_noticeQueue);
		}

		[Fact]
		public void PlatformMessageGoesToAFriendOncePerKindADay()
		{
			m_clientData.AddPlatformSendMessageInfo("friend-a", PlatformMessageType.kLifeRequest);

			Assert.False(m_clientData.CheckSendEnablePlatformSendMessage("friend-a", PlatformMessageType.kLifeRequest));
			Assert.True(m_clientData.CheckSendEnablePlatformSendMessage("friend-a", PlatformMessageType.kStageUnlock));
			Assert.True(m_clientData.CheckSendEnablePlatformSendMessage("friend-b", PlatformMessageType.kLifeRequest));
			Assert.Equal(1, m_clientData.GetCountPlatformSendMessage(PlatformMessageType.kLifeRequest));

			// Sent before today's reset (DailyRefreshTime o'clock): no longer counts.
			m_clientData.PlatformMessageSendList[0].SendTime = TimeUtility.ServerBaseUtcNow.AddDays(-1);
			Assert.True(m_clientData.CheckSendEnablePlatformSendMessage("friend-a", PlatformMessageType.kLifeRequest));
			Assert.Equal(0, m_clientData.GetCountPlatformSendMessage(PlatformMessageType.kLifeRequest));
		}

		#region Setup

		void loadTables()
		{
			var tables = new Dictionary<string, string>();
			tables[kTablePath + "GameConstants"] = gameConstants();
			// One row: break 100 blocks for 200 gold.
			tables[kTablePath + "MissionTable"] = plist("<key>" + kBreakBlocksMission + "</key><dict>"
				+ text("name", "mission.name.2") + text("desc", "mission.desc.2") + text("icon", "mission_icon_03")
				+ integer("isOneLevel", 1) + integer("goalType", MissionManager.kGoalTypeBreakBlock)
				+ integer("goalCount", 100) + integer("prerequisiteID", 0) + integer("objectValue", 0)
				+ integer("displayValue", 100) + integer("rewardType", (int)RewardType.kRewardTypeGold)
				+ integer("rewardID", 0) + integer("rewardValue", 200) + integer("missionProb", 100) + "</dict>");
			serve(tables);
			setTable("m_gameConstantsDataStorage", new GameConstantsDataStorage(kTablePath, true));
			// Both storages are built after serve, from the tables under kTablePath.
			setTable("m_missionDataStorage", new MissionDataStorage(kTablePath, true));
		}

		#endregion
	}
}
