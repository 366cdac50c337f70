using System;
using System.Collections.Generic;
using System.Linq;
using BPProtocol;
using Kakaogame.SDK;
using PelbeLor.Library;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Rankings, weekly rank, event stages and friends, with friends given to the Kakao stand-in.
	public class SocialJobTests
	{
		// A Kakao player's start: a fresh device (or the same one again) to the first screen after login.
		static string KakaoStart(string device = null)
		{
			device = GameSession.Start(device);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kLogin)));
			EngineLoop.RunSeconds(10f);
			if (!KGSession.isLoggedIn)
			{
				Program.Tap("UILogin.OnClickKakaoLogin", new string[0]);
				EngineLoop.RunSeconds(10f);
			}
			Program.Tap("UILogin.OnClickLogin", new string[0]);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame) || GameSession.InScene(SceneType.kMain) && GameSession.Screen<UIMainState>() != null));
			return device;
		}

		// Plays the open stage to its end (past a tutorial's two touches): the biggest group of the goal colour, else a special tile, else the biggest group.
		static void PlayToEnd(TileColorInfo goal)
		{
			EngineLoop.RunSeconds(3f);
			Program.Touch(new Vector2(10f, 10f));
			EngineLoop.RunSeconds(1f);
			Program.Touch(new Vector2(10f, 10f));
			EngineLoop.RunSeconds(1f);
			for (int move = 0; move < 40 && GameSession.Screen<UIResultPopUp>() == null; move++)
			{
				TileBoard board = GameManager.Instance.m_tileBoard;
				List<(int, int)> best = null;
				foreach (var group in Groups(board).Where(g => g.Count >= 2))
				{
					bool isGoal = board.GetTileAt(group[0].Item1, group[0].Item2).m_colorInfo == goal;
					bool bestGoal = best != null && board.GetTileAt(best[0].Item1, best[0].Item2).m_colorInfo == goal;
					if (best == null || isGoal && !bestGoal || isGoal == bestGoal && group.Count > best.Count)
						best = group;
				}
				// With no goal-colour group left, a special tile (made by a big group) goes off first.
				var special = Enumerable.Range(0, board.Rows * board.Columns).Select(i => (i / board.Columns, i % board.Columns))
					.Where(p => board.GetTileAt(p.Item1, p.Item2)?.m_kind is TileKind kind && kind != TileKind.normal).Select(p => new List<(int, int)> { p }).FirstOrDefault();
				if (special != null && (best == null || board.GetTileAt(best[0].Item1, best[0].Item2).m_colorInfo != goal))
					best = special;
				if (best != null)
					Program.Board(best[0].Item1, best[0].Item2);
				EngineLoop.RunSeconds(3f);
			}
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIResultPopUp>() != null, 20f));
		}

		static List<List<(int, int)>> Groups(TileBoard board)
		{
			var seen = new HashSet<(int, int)>();
			var groups = new List<List<(int, int)>>();
			for (int r = 0; r < board.Rows; r++)
				for (int c = 0; c < board.Columns; c++)
				{
					Tile t = board.GetTileAt(r, c);
					if (t == null || t.m_kind != TileKind.normal || !seen.Add((r, c)))
						continue;
					var group = new List<(int, int)> { (r, c) };
					for (int i = 0; i < group.Count; i++)
						foreach (var (dr, dc) in new[] { (1, 0), (-1, 0), (0, 1), (0, -1) })
						{
							var n = (group[i].Item1 + dr, group[i].Item2 + dc);
							Tile o = n.Item1 >= 0 && n.Item2 >= 0 && n.Item1 < board.Rows && n.Item2 < board.Columns ? board.GetTileAt(n.Item1, n.Item2) : null;
							if (o != null && o.m_kind == TileKind.normal && o.m_colorInfo == t.m_colorInfo && seen.Add(n))
								group.Add(n);
						}
					groups.Add(group);
				}
			return groups;
		}

		// A friend's account: a Kakao player who joined (and played stage 1 to its end when asked); its Kakao player id.
		static string Friend(bool playStageOne = false)
		{
			KakaoStart();
			if (playStageOne)
				PlayToEnd(TileColorInfo.Kitty);
			return KGLocalPlayer.currentPlayer.playerId;
		}

		// A Kakao player with the given friends, on the world map (a new player's first start plays stage 1).
		static string PlayerOnMap(string friends, string device = null)
		{
			KGStandIn.Friends = friends;
			if (device == null)
				device = KakaoStart();
			KakaoStart(device);
			Assert.True(GameSession.InScene(SceneType.kMain));
			EngineLoop.RunSeconds(3f);
			return device;
		}

		// Runs the body with the Kakao stand-in's settings, putting them back afterwards.
		static void WithKakao(Action body)
		{
			string friends = KGStandIn.Friends, invitable = KGStandIn.InvitableFriends, playerId = KGStandIn.PlayerId;
			int allowance = KGStandIn.InviteAllowance;
			KGStandIn.SentMessages.Clear();
			try
			{
				body();
			}
			finally
			{
				KGStandIn.Friends = friends;
				KGStandIn.InvitableFriends = invitable;
				KGStandIn.InviteAllowance = allowance;
				KGStandIn.PlayerId = playerId;
			}
		}

		static string Texts(Component c)
		{
			return string.Join("|", c.GetComponentsInChildren<TMPro.TMP_Text>(true).Select(t => t.text)
				.Concat(c.GetComponentsInChildren<UnityEngine.UI.Text>(true).Select(t => t.text)));
		}

		static void Tap(string target, params string[] args)
		{
			Program.Tap(target, args);
			EngineLoop.RunSeconds(2f);
		}

		[Fact]
		public void StageRankingAndMedalRankShowFriendsWithHeartAndHomeButtons()
		{
			WithKakao(() =>
			{
				string friend = Friend(playStageOne: true);
				int friendScore = ClientDataManager.Instance.GetBestScore(PlayType.NORMAL, 1);
				KGStandIn.Friends = friend + ":Alice";
				string device = KakaoStart();
				PlayToEnd(TileColorInfo.Kitty);
				// The result popup ranks the friend's score among the NPCs' and the player's.
				UIRankUser[] rows = UnityEngine.Object.FindObjectsOfType<UIRankUser>();
				Assert.Contains(rows, r => Texts(r).Contains("Alice") && Texts(r).Contains(friendScore.ToString("N0")));
				Assert.Contains(rows, r => Texts(r).Contains("me"));
				Assert.True(rows.Length > 2);

				PlayerOnMap(friend + ":Alice", device);
				Program.Stage(1);
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIStagePopUp>() != null && UnityEngine.Object.FindObjectsOfType<UIRankUser>().Any(r => Texts(r).Contains("Alice")), 5f));

				// The medal rank: the player and the friend, each with their stars; the friend's row sends a heart and visits.
				Tap("UIStagePopUp.OnClickClose");
				Tap("UIMainState.OnChangeMedalRank");
				UIMedalRankItem[] medals = UnityEngine.Object.FindObjectsOfType<UIMedalRankItem>();
				Assert.Equal(2, medals.Length);
				int aliceRow = Array.FindIndex(medals, m => Texts(m).Contains("Alice"));
				Tap("UIMedalRankItem[" + aliceRow + "].OnClickSendHeart");
				Tap("UIMessagePopUp.OnClickOk");
				Assert.Contains(KGStandIn.SentMessages, m => m.ReceiverUuid == "uuid-" + friend && m.TemplateId == "7512");
				Assert.Single(ClientDataManager.Instance.LifeSendInfo.LifeSendFriendInfos);
				Tap("UIMedalRankItem[" + aliceRow + "].OnClickUserHome");
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kUserHome)));
				Assert.Empty(EngineLoop.Exceptions);
			});
		}

		[Fact]
		public void WeeklyRankOpensItsSeasonTabsChangesTheNicknameAndPlaysItsStage()
		{
			WithKakao(() =>
			{
				PlayerOnMap(null);
				Tap("UIMainState.OnClickWeeklyRank");
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kWeelkyRank) && GameSession.Screen<UIWeeklyRank>() != null));
				Assert.Contains(TMonoSingleton<WeeklyRankManager>.Instance.RankingUserInfoList, u => u.UID == ClientDataManager.Instance.UserUID);
				Tap("UIWeeklyRank.OnChangeRankToggle", "true");
				Assert.NotNull(GameSession.Screen<UIWeeklyRankItem>());
				Tap("UIWeeklyRank.OnChangeRewardToggle", "true");
				Assert.Contains("21", Texts(GameSession.Screen<UIWeeklyRewardPanel>()));

				Tap("UIWeeklyRank.OnClickChangeNickName");
				Program.TypeText("UIWeeklyNicknameChangePanel.m_inputField", "Bobby" + Environment.TickCount % 1000);
				Tap("UIWeeklyNicknameChangePanel.ValidateNickname");
				Tap("UIWeeklyNicknameChangePanel.ChangeNickname");
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kWeelkyRank) && GameSession.Screen<UIWeeklyRank>() != null));
				Assert.StartsWith("Bobby", TMonoSingleton<WeeklyRankManager>.Instance.GetMyUserRankInfo().Nickname);

				Tap("UIWeeklyRankStage.OnClickStageEnter");
				Assert.Equal(PlayType.WEEKLY_RANK, TMonoSingleton<StageManager>.Instance.CurrentStageType);
				Tap("UIStagePopUp.OnClickPlay");
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
				Assert.Equal(2001, GameManager.Instance.CurrentStage.Number);
				PlayToEnd(TileColorInfo.Purin);
				int best = ClientDataManager.Instance.GetBestScore(PlayType.WEEKLY_RANK, 2001);
				Assert.True(best > 0);
				// Back on the weekly scene, the season's ranking holds the score.
				Tap("UIResultPopUp.OnClickClose");
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kWeelkyRank) && GameSession.Screen<UIWeeklyRank>() != null));
				Assert.Equal(best, TMonoSingleton<WeeklyRankManager>.Instance.GetMyUserRankInfo().ScoreList[0]);
				Assert.Empty(EngineLoop.Exceptions);
			});
		}

		[Fact]
		public void EventStageIsEnteredFromTheEventMapPlayedAndRewarded()
		{
			WithKakao(() =>
			{
				PlayerOnMap(null);
				int gold = ClientDataManager.Instance.Gold;
				Tap("UIMainState.OnClickEventStageScene");
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kEventStage) && GameSession.Screen<UIEventStage>() != null));
				Assert.Equal(1, TMonoSingleton<EventStageManager>.Instance.CurrentEventMapData.eventID);
				Tap("UIEventStage.OnStageEnter", "0");
				Assert.Equal(PlayType.Event, TMonoSingleton<StageManager>.Instance.CurrentStageType);
				Tap("UIStagePopUp.OnClickPlay");
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
				Assert.Equal(1001, GameManager.Instance.CurrentStage.Number);
				PlayToEnd(TileColorInfo.Keroppi);
				// The first clear gives the stage's EventMapStageNewData reward (300 gold).
				Assert.Equal(1, ClientDataManager.Instance.LastClearedEventStage);
				Assert.Equal(gold + 300, ClientDataManager.Instance.Gold);
				// Back on the event map, the cleared stage's check is played.
				Tap("UIResultPopUp.OnClickClose");
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kEventStage) && GameSession.Screen<UIEventStage>() != null));
				EngineLoop.RunSeconds(3f);
				Assert.True(ClientDataManager.Instance.IsMaxEventStageCleared);
				Assert.Empty(EngineLoop.Exceptions);
			});
		}

		// The attendance popup the map shows first, closed when it is there.
		static void CloseAttendance()
		{
			if (GameSession.Screen<UIAttendanceEventPopup>() != null)
				Tap("UIAttendanceEventPopup.Close");
		}

		static string Toast()
		{
			UIToastMessage toast = UnityEngine.Object.FindObjectOfType<UIToastMessage>();
			return toast == null ? string.Empty : Texts(toast);
		}

		static string Text(string key)
		{
			return TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(key);
		}

		[Fact]
		public void HeartsAreSentAndAskedForThroughKakaoOncePerFriendADay()
		{
			WithKakao(() =>
			{
				string friend = Friend();
				string device = PlayerOnMap(friend + ":Alice");
				// The map opens the send tab by itself, after the attendance popup, while a friend has had no heart today.
				CloseAttendance();
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIHeart>() != null && GameSession.Screen<UIHeartItem>() != null, 5f));
				Tap("UIHeartItem.OnClickSendHeart");
				Tap("UIMessagePopUp.OnClickOk");
				Assert.Single(KGStandIn.SentMessages, m => m.ReceiverUuid == "uuid-" + friend && m.TemplateId == "7512");
				Assert.Single(ClientDataManager.Instance.LifeSendInfo.LifeSendFriendInfos);

				// The next start the same day: no popup, and a second heart to that friend is refused before anything is sent.
				PlayerOnMap(friend + ":Alice", device);
				CloseAttendance();
				Assert.Null(GameSession.Screen<UIHeart>());
				Tap("UICurrency.OnClickLife");
				Tap("UINoHeartLeft.OnClickAskFriends");
				Tap("UIHeart.SetInfo", "false");
				Tap("UIHeartItem.OnClickSendHeart");
				Assert.Equal(Text("common.kakao.message.error.max"), Toast());
				Assert.Single(KGStandIn.SentMessages);

				// Asking for hearts sends the life-request message, then tells the server.
				Tap("UIHeart.SetInfo", "true");
				Tap("UIHeartItem.OnClickRequestHeart");
				Tap("UIMessagePopUp.OnClickOk");
				Assert.Contains(KGStandIn.SentMessages, m => m.ReceiverUuid == "uuid-" + friend && m.TemplateId == "7511");
				Tap("UIHeartItem.OnClickRefuse");
				Assert.Equal(Text("common.kakao.message.error.block"), Toast());
				Tap("UIHeart.Close");
				Assert.Null(GameSession.Screen<UIHeart>());
				Assert.Empty(EngineLoop.Exceptions);
			});
		}

		[Fact]
		public void ANewPlayersFirstClearRanksThemAmongTheFriendsScoresAndShowsTheRankingUp()
		{
			WithKakao(() =>
			{
				string friend = Friend(playStageOne: true);
				KGStandIn.Friends = friend + ":Alice";
				KakaoStart();
				PlayToEnd(TileColorInfo.Kitty);
				// The board waits for the friends' scores from the server; the clear is then put on it.
				Program.Tap("UIResultPopUp.OnClickNext", new string[0]);
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIRankingUp>() != null, 5f));
				Assert.True(ClientDataManager.Instance.IsRankingUp);
				Assert.Empty(EngineLoop.Exceptions);
			});
		}

		[Fact]
		public void AFriendsIconOnTheMapOpensTheirInfoWhichSendsAHeartAndVisitsTheirHome()
		{
			WithKakao(() =>
			{
				string friend = Friend(playStageOne: true);
				PlayerOnMap(friend + ":Alice");
				CloseAttendance();
				// The send-heart tab that the map opens by itself, closed.
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIHeart>() != null, 5f));
				Tap("UIHeart.Close");
				// The friend's avatar stands on stage 2, the next one they can play (with an NPC rival's when one stands there too): a tap on it opens their info.
				void openFriendInfo()
				{
					Program.Friend(2);
					Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIFriendInfo>() != null, 5f));
					Assert.Contains("Alice", Texts(GameSession.Screen<UIFriendInfo>()));
				}
				openFriendInfo();
				Assert.Null(GameSession.Screen<UIStagePopUp>());
				Tap("UIFriendInfo.OnClickSendHeart");
				Tap("UIMessagePopUp.OnClickOk");
				Assert.Contains(KGStandIn.SentMessages, m => m.ReceiverUuid == "uuid-" + friend);
				Assert.Single(ClientDataManager.Instance.LifeSendInfo.LifeSendFriendInfos);
				Assert.Null(GameSession.Screen<UIFriendInfo>());

				openFriendInfo();
				Tap("UIFriendInfo.OnClickUserHome");
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kUserHome)));
				Assert.Empty(EngineLoop.Exceptions);

				// The friend, on a device of their own, finds the heart in their mail with a text the row can show.
				KGStandIn.PlayerId = friend;
				PlayerOnMap(null);
				CloseAttendance();
				Tap("UIMainState.OnChangeMail");
				Assert.Contains(Text("mail.gift.desc"), Texts(UnityEngine.Object.FindObjectOfType<UIMailItem>()));
			});
		}

		[Fact]
		public void InvitingAFriendSendsAKakaoInviteAndMailsTheFirstMilestoneReward()
		{
			WithKakao(() =>
			{
				KGStandIn.InvitableFriends = "7001:Bob,7002:Carol";
				PlayerOnMap(null);
				Tap("UIMainState.OnClickInviteEventButton");
				Assert.NotNull(GameSession.Screen<UIPlatformInivtePopup>());
				Assert.Equal(2, UnityEngine.Object.FindObjectsOfType<UIPlatformInviteItem>().Length);
				Tap("UIPlatformInviteItem[0].OnChangeToggle", "true");
				Tap("UIPlatformInivtePopup.OnClickInvite");
				Tap("UIMessagePopUp.OnClickOk");
				EngineLoop.RunSeconds(3f);
				KGStandIn.Message invite = Assert.Single(KGStandIn.SentMessages);
				Assert.Equal("invite", invite.Kind);
				Assert.Single(ClientDataManager.Instance.PlatformInviteList);
				Tap("UIPlatformInivtePopup.Close");
				Assert.Null(GameSession.Screen<UIPlatformInivtePopup>());
				// One friend invited reaches the first PlatformInviteReward milestone: its reward comes by mail.
				Tap("UIMainState.OnChangeMail");
				Assert.Contains(Text("mail.gift.desc"), Texts(UnityEngine.Object.FindObjectOfType<UIMailItem>()));
				Assert.Empty(EngineLoop.Exceptions);
			});
		}

		[Fact]
		public void NativeShareHandsTheGameLinkToTheSharePlugin()
		{
			WithKakao(() =>
			{
				PlayerOnMap(null);
				int shared = NativeShare.Shared.Count;
				Tap("UIMainState.OnClickNativeShare");
				Assert.Equal(shared + 1, NativeShare.Shared.Count);
				Assert.StartsWith("http", NativeShare.Shared[shared][2]);
			});
		}

		// ---- rules the jobs rest on ----

		static void OpenWeeklyRankAndTypeNickname(string nickname)
		{
			Tap("UIMainState.OnClickWeeklyRank");
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kWeelkyRank) && GameSession.Screen<UIWeeklyRank>() != null));
			Tap("UIWeeklyRank.OnClickChangeNickName");
			Program.TypeText("UIWeeklyNicknameChangePanel.m_inputField", nickname);
			Tap("UIWeeklyNicknameChangePanel.ValidateNickname");
		}

		[Fact]
		public void NicknameMustBeOneWordOfTwoToTwelveLettersAndFree()
		{
			WithKakao(() =>
			{
				string taken = "Tk" + Environment.TickCount % 100000;
				PlayerOnMap(null);
				OpenWeeklyRankAndTypeNickname("A");
				Assert.Contains(Text("ranking.ui.error.nickname.impossible"), Texts(GameSession.Screen<UIWeeklyNicknameChangePanel>()));
				Program.TypeText("UIWeeklyNicknameChangePanel.m_inputField", "two words");
				Tap("UIWeeklyNicknameChangePanel.ValidateNickname");
				Assert.Contains(Text("ranking.ui.error.nickname.impossible"), Texts(GameSession.Screen<UIWeeklyNicknameChangePanel>()));
				Program.TypeText("UIWeeklyNicknameChangePanel.m_inputField", taken);
				Tap("UIWeeklyNicknameChangePanel.ValidateNickname");
				Assert.Contains(Text("ranking.ui.error.nickname.possible"), Texts(GameSession.Screen<UIWeeklyNicknameChangePanel>()));
				Tap("UIWeeklyNicknameChangePanel.ChangeNickname");
				Assert.True(GameSession.RunUntil(() => ClientDataManager.Instance.Nickname == taken));

				// Another player asking for the same nickname is refused by the server: the panel stays, the nickname too.
				PlayerOnMap(null);
				string before = ClientDataManager.Instance.Nickname;
				OpenWeeklyRankAndTypeNickname(taken);
				Tap("UIWeeklyNicknameChangePanel.ChangeNickname");
				EngineLoop.RunSeconds(3f);
				Assert.Equal(before, ClientDataManager.Instance.Nickname);
				Assert.NotNull(GameSession.Screen<UIWeeklyNicknameChangePanel>());
			});
		}

		[Fact]
		public void InvitesNeedAFriendPickedAndAnInviteLeft()
		{
			WithKakao(() =>
			{
				KGStandIn.InvitableFriends = "7101:Dan";
				KGStandIn.InviteAllowance = 0;
				PlayerOnMap(null);
				Tap("UIMainState.OnClickInviteEventButton");
				Tap("UIPlatformInivtePopup.OnClickInvite");
				Assert.Equal("1명 이상 친구를 선택하세요", Toast());
				Tap("UIPlatformInviteItem.OnChangeToggle", "true");
				Assert.Equal(Text("common.kakao.message.error.max.select"), Toast());
				Tap("UIPlatformInivtePopup.OnClickInvite");
				Assert.Empty(KGStandIn.SentMessages);
				Assert.Empty(ClientDataManager.Instance.PlatformInviteList);
			});
		}

		[Fact]
		public void AGuestHasOnlyItselfInTheMedalRankAndCannotAskFriends()
		{
			WithKakao(() =>
			{
				KGStandIn.Friends = "123:Nobody";
				string device = GameSession.Start();
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kLogin)));
				EngineLoop.RunSeconds(10f);
				Program.Tap("UILogin.OnClickLogin", new string[0]);
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
				GameSession.Start(device);
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kLogin)));
				EngineLoop.RunSeconds(10f);
				Program.Tap("UILogin.OnClickLogin", new string[0]);
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain) && GameSession.Screen<UIMainState>() != null));
				EngineLoop.RunSeconds(3f);
				CloseAttendance();

				Tap("UIMainState.OnChangeMedalRank");
				Assert.Single(UnityEngine.Object.FindObjectsOfType<UIMedalRankItem>());
				Tap("UICurrency.OnClickLife");
				Tap("UINoHeartLeft.OnClickAskFriends");
				Assert.Equal(Text("main.ui.option.kakao.leave.guest"), Toast());
				Assert.Null(GameSession.Screen<UIHeart>());
			});
		}
	}
}
