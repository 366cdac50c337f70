using System;
using System.IO;
using System.Linq;
using Assets.SimpleAndroidNotifications;
using BPProtocol;
using ElneFen.Data;
using Kakaogame.SDK;
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// Settings, tutorial, popups, notifications and the system odds and ends, through example/Player against the stand-in server.
	public class SettingsSystemJobTests
	{
		static readonly string[] kNoArgs = new string[0];

		static void Tap(string target)
		{
			Program.Tap(target, kNoArgs);
			EngineLoop.RunSeconds(1f);
		}

		static string Texts(Component screen)
		{
			return string.Join(" | ", screen.GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text).Where(s => !string.IsNullOrEmpty(s)));
		}

		static bool Shown(Component screen, string child)
		{
			return screen.transform.Find(child).gameObject.activeSelf;
		}

		static void NoExceptions()
		{
			Assert.True(EngineLoop.Exceptions.Count == 0, string.Join("\n", EngineLoop.Exceptions));
		}

		static string Str(string key)
		{
			return TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(key);
		}

		// ---- settings ----

		[Fact]
		public void SoundAndPushSwitchesAreKeptOnTheDevice()
		{
			string device = GameSession.ToMap();
			Tap("UIMainState.OnClickSetting");
			UISettingPopup settings = GameSession.Screen<UISettingPopup>();
			Assert.True(Shown(settings, "m_bgmOn") && Shown(settings, "m_soundOn") && Shown(settings, "m_pushOn"));

			Tap("UISettingPopup.OnClickBGM");
			Tap("UISettingPopup.OnClickFX");
			Tap("UISettingPopup.OnClickPush");
			Assert.True(Shown(settings, "m_bgmOff") && Shown(settings, "m_soundOff") && Shown(settings, "m_pushOff"));

			GameSession.ToMap(device);
			Assert.False(SoundManager.Instance.IsBGMOn());
			Assert.False(SoundManager.Instance.IsFXOn());
			Assert.False(ClientDataManager.Instance.PushOn);
			Tap("UIMainState.OnClickSetting");
			Assert.True(Shown(GameSession.Screen<UISettingPopup>(), "m_bgmOff"));
			NoExceptions();
		}

		static void EnterCoupon(string key)
		{
			Tap("UISettingPopup.OnClickCoupon");
			Program.TypeText("UISettingPopup.m_couponInputField", key);
			Tap("UISettingPopup.OnClickCouponSend");
		}

		[Fact]
		public void CouponTheServerKnowsIsGivenOnceAndAnUnknownOneIsRefused()
		{
			GameSession.Server.Coupons["SPRING"] = new RewardInfo { RewardType = RewardType.kRewardTypeGold, Amount = 500 };
			try
			{
				GameSession.ToMap();
				int gold = ClientDataManager.Instance.Gold;
				Tap("UIMainState.OnClickSetting");

				EnterCoupon("NO-SUCH-COUPON");
				Assert.Contains(Str("message_coupon_is_wrong"), Texts(GameSession.Screen<UIMessagePopUp>()));
				Tap("UIMessagePopUp.OnClickOk");
				Assert.Equal(gold, ClientDataManager.Instance.Gold);

				EnterCoupon("SPRING");
				Assert.Equal(gold + 500, ClientDataManager.Instance.Gold);
				Assert.False(Shown(GameSession.Screen<UISettingPopup>(), "m_couponPanel"));
				Tap("UIMessagePopUp.OnClickOk");

				EnterCoupon("SPRING");
				Assert.Contains(Str("message_coupon_is_used_group"), Texts(GameSession.Screen<UIMessagePopUp>()));
				Assert.Equal(gold + 500, ClientDataManager.Instance.Gold);
			}
			finally
			{
				GameSession.Server.Coupons.Remove("SPRING");
			}
		}

		[Fact]
		public void CustomerServiceOpensAMailToSupportWithTheSubjectChosen()
		{
			GameSession.ToMap();
			Tap("UIMainState.OnClickSetting");
			Tap("UISettingPopup.OnClickCustomerService");
			Assert.True(Shown(GameSession.Screen<UISettingPopup>(), "m_customerServicePanel"));
			EngineLoop.OpenedUrls.Clear();

			Tap("UISettingPopup.OnClickCSPurchase");

			string url = Assert.Single(EngineLoop.OpenedUrls);
			Assert.StartsWith("mailto:support@studio.example?subject=", url);
			Assert.Contains(Uri.EscapeDataString("[" + Str("main.ui.option.cs.mailtitle.purchase") + "]"), url, StringComparison.OrdinalIgnoreCase);
			// The body carries the player's uid and the game's version.
			Assert.Contains(Uri.EscapeDataString("UID : " + ClientDataManager.Instance.UserUID), url, StringComparison.OrdinalIgnoreCase);
			Assert.Contains(Uri.EscapeDataString(ApplicationMain.ClientVersion), url, StringComparison.OrdinalIgnoreCase);
		}

		[Fact]
		public void GuestCannotSignOutOrSetPrivacy()
		{
			GameSession.ToMap();
			Tap("UIMainState.OnClickSetting");
			Tap("UISettingPopup.OnClickSginOut");
			Assert.Equal(Str("main.ui.option.kakao.leave.guest"), UnityEngine.Object.FindObjectOfType<UIToastMessage>().GetComponentInChildren<Text>().text);

			Tap("UISettingPopup.OnClickPrivacy");
			Assert.True(ClientDataManager.Instance.ProfilePrivate);
			Assert.True(GameSession.InScene(SceneType.kMain));
		}

		// Each Kakao player its own nickname (the server keeps nicknames unique); the stand-in's own comes back afterwards.
		static void AsNewKakaoPlayer(Action body)
		{
			string nickname = KGStandIn.Nickname;
			KGStandIn.Nickname = "Player" + Guid.NewGuid().ToString("N").Substring(0, 8);
			try
			{
				body();
			}
			finally
			{
				KGStandIn.Nickname = nickname;
			}
		}

		// A new Kakao player on a fresh device, through stage 1, then on the map after a restart.
		static string KakaoToMap()
		{
			string device = GameSession.Start();
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kLogin)));
			EngineLoop.RunSeconds(10f);
			Program.Tap("UILogin.OnClickKakaoLogin", kNoArgs);
			EngineLoop.RunSeconds(10f);
			Program.Tap("UILogin.OnClickLogin", kNoArgs);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
			GameSession.Start(device);
			GameSession.Login();
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain) && GameSession.Screen<UIMainState>() != null));
			Assert.True(SPASSNSManager.Instance.IsLogin);
			return device;
		}

		[Fact]
		public void KakaoPlayerSetsPrivacyThenSignsOutToLogin()
		{
			AsNewKakaoPlayer(() =>
			{
				KakaoToMap();
				Tap("UIMainState.OnClickSetting");
				UISettingPopup settings = GameSession.Screen<UISettingPopup>();
				Assert.True(Shown(settings, "m_buttonKakaoLogOut"));
				bool wasPrivate = ClientDataManager.Instance.ProfilePrivate;
				Tap("UISettingPopup.OnClickPrivacy");
				Assert.NotEqual(wasPrivate, ClientDataManager.Instance.ProfilePrivate);
				Assert.True(Shown(settings, wasPrivate ? "m_privacyOn" : "m_privacyOff"));

				// Asked first; then the server forgets the link and Kakao signs out.
				string uid = ClientDataManager.Instance.UserUID;
				Tap("UISettingPopup.OnClickSginOut");
				Tap("UIMessagePopUp.OnClickOk");
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kLogin)));
				Assert.False(SPASSNSManager.Instance.IsLogin);

				// The same Kakao player signs in again: a new account, which starts with stage 1.
				EngineLoop.RunSeconds(3f);
				Program.Tap("UILogin.OnClickKakaoLogin", kNoArgs);
				EngineLoop.RunSeconds(10f);
				Program.Tap("UILogin.OnClickLogin", kNoArgs);
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
				Assert.NotEqual(uid, ClientDataManager.Instance.UserUID);
				NoExceptions();
			});
		}

		[Fact]
		public void KakaoLogoutAsksThenGoesBackToLogin()
		{
			AsNewKakaoPlayer(() =>
			{
				KakaoToMap();
				Tap("UIMainState.OnClickSetting");
				Tap("UISettingPopup.OnClickFacebookButton");
				Tap("UIMessagePopUp.OnClickCancel");
				Assert.True(SPASSNSManager.Instance.IsLogin);

				Tap("UISettingPopup.OnClickFacebookButton");
				Tap("UIMessagePopUp.OnClickOk");
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kLogin)));
				Assert.False(SPASSNSManager.Instance.IsLogin);
			});
		}

		[Fact]
		public void KakaoGuestConnectsToKakaoFromSettingsAndKeepsTheAccount()
		{
			AsNewKakaoPlayer(() =>
			{
				string device = GameSession.Start();
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kLogin)));
				EngineLoop.RunSeconds(10f);
				Tap("UILogin.OnClickGuestLogin");
				Tap("UIMessagePopUp.OnClickOk");
				EngineLoop.RunSeconds(10f);
				Program.Tap("UILogin.OnClickLogin", kNoArgs);
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
				GameSession.ToMap(device);
				Assert.False(SPASSNSManager.Instance.IsLogin);
				string uid = ClientDataManager.Instance.UserUID;

				Tap("UIMainState.OnClickSetting");
				Tap("UISettingPopup.OnClickFacebookButton");
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kLogin)));
				Assert.True(SPASSNSManager.Instance.IsLogin);
				GameSession.Login();
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain)));
				Assert.Equal(uid, ClientDataManager.Instance.UserUID);
				NoExceptions();
			});
		}

		[Fact]
		public void LanguageChosenIsKeptAndTheGameRestartsAtLogin()
		{
			GameSession.ToMap();
			Tap("UIMainState.OnClickSetting");
			Tap("UISettingPopup.OnClickLanguage");
			LanguagePanel panel = UnityEngine.Object.FindObjectOfType<LanguagePanel>();
			LanguageContent[] rows = panel.GetComponentsInChildren<LanguageContent>();
			Assert.True(rows.Single(r => r.m_language == BPClient.Logic.SupportLanguage.kKorean).IsOn());

			// The German row ticked (its toggle tells the panel), then cancelled: nothing changes.
			LanguageContent german = rows.Single(r => r.m_language == BPClient.Logic.SupportLanguage.kGerman);
			german.SetToggle(true);
			panel.ToggleLanguage(german);
			Tap("UISettingPopup.CancelLanguageSetting");
			Tap("UISettingPopup.OnClickLanguage");
			Tap("UISettingPopup.ApplyLanguageSetting");
			Assert.True(GameSession.InScene(SceneType.kMain));

			german.SetToggle(true);
			panel.ToggleLanguage(german);
			Tap("UISettingPopup.ApplyLanguageSetting");
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kLogin)));
			Assert.Equal(BPClient.Logic.SupportLanguage.kGerman, TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.CurrentLanguage);
			Assert.Equal((int)BPClient.Logic.SupportLanguage.kGerman, PlayerPrefs.GetInt("StringBagLanguage", -1));
			// Only the Korean strings are there: they stand in for German.
			Assert.Equal("확인", Str("common.ui.ok"));
		}

		[Fact]
		public void AchievementsButtonSignsInToTheGamesServiceAndShowsItsAchievements()
		{
			GameSession.ToMap();
			Tap("UIMainState.OnClickSetting");
			var output = new StringWriter();
			TextWriter console = Console.Out;
			Console.SetOut(output);
			try
			{
				Tap("UISettingPopup.OnClickGameCenter");
			}
			finally
			{
				Console.SetOut(console);
			}
			Assert.True(Social.localUser.authenticated);
			Assert.Contains("achievements:", output.ToString());
		}

		// ---- tutorial ----

		[Fact]
		public void NewPlayersStageOneTutorialStepsShowOnceAndAreRemembered()
		{
			string device = GameSession.Start();
			GameSession.Login();
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UITutorial>() != null));
			Assert.Equal(GameState.Tutorial, GameManager.Instance.GameState);
			Assert.Contains(Str("tutorial.desc.1"), Texts(GameSession.Screen<UITutorial>()));
			// Each step ends after its wait; the chain goes on to step 2, then play starts.
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UITutorial>() != null && Texts(GameSession.Screen<UITutorial>()).Contains(Str("tutorial.desc.2")), 5f));
			Assert.True(GameSession.RunUntil(() => !TutorialMananger.Instance.IsShowingTutorial, 5f));
			Assert.Null(GameSession.Screen<UITutorial>());
			Assert.Equal(GameState.StartItemSetting, GameManager.Instance.GameState);
			Assert.Contains(1, TMonoSingleton<UserManager>.Instance.UserProperty.ReadTutorialList);

			// Stage 1 again, on the same device: no tutorial.
			GameSession.ToMap(device);
			GameSession.PlayStage(1);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
			Assert.False(GameSession.RunUntil(() => TutorialMananger.Instance.IsShowingTutorial, 6f));
			NoExceptions();
		}

		[Fact]
		public void SkippedTutorialEndsAtOnceAndIsRemembered()
		{
			GameSession.Start();
			GameSession.Login();
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UITutorial>() != null));

			TutorialMananger.Instance.SkipTutorial();
			EngineLoop.Step(2);

			Assert.False(TutorialMananger.Instance.IsShowingTutorial);
			Assert.Null(GameSession.Screen<UITutorial>());
			Assert.NotEqual(GameState.Tutorial, GameManager.Instance.GameState);
			Assert.Contains(1, TMonoSingleton<UserManager>.Instance.UserProperty.ReadTutorialList);
		}

		[Fact]
		public void BlockTutorialPassesTheTapOnItsBlocksToTheBoard()
		{
			GameSession.ClearStageOne();
			Tap("UIStagePopUp.OnClickPlay");
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame) && TutorialMananger.Instance.IsShowingTutorial, 20f));
			Assert.Contains(Str("tutorial.desc.3"), Texts(GameSession.Screen<UITutorial>()));

			// A tap off the highlighted blocks does nothing; the tap on them pops the pair and ends the tutorial.
			Program.Board(3, 3);
			EngineLoop.RunSeconds(1f);
			Assert.True(TutorialMananger.Instance.IsShowingTutorial);
			Assert.Equal(20, GameManager.Instance.RemainMoves);
			Program.Board(0, 0);
			Assert.True(GameSession.RunUntil(() => !TutorialMananger.Instance.IsShowingTutorial, 5f));
			EngineLoop.RunSeconds(3f);
			Assert.Equal(19, GameManager.Instance.RemainMoves);
			Assert.Contains(2, TMonoSingleton<UserManager>.Instance.UserProperty.ReadTutorialList);
			NoExceptions();
		}

		// ---- popups ----

		[Fact]
		public void RatingPopupOpensAtMostOnceADayAndOkGoesToTheStore()
		{
			GameSession.ToMap();
			UIManager ui = TMonoSingleton<UIManager>.Instance;
			EngineLoop.RunSeconds(2f);
			ui.ClearPopUpList();
			Assert.False(ui.CheckRatingPopup());

			ui.RaiseRatingPopupChance(100);
			Assert.True(ui.CheckRatingPopup());
			Assert.NotNull(GameSession.Screen<UIRatingPopup>());
			EngineLoop.OpenedUrls.Clear();
			Tap("UIRatingPopup.OnClickOk");
			Assert.Equal(ui.StoreURL, Assert.Single(EngineLoop.OpenedUrls));

			ui.RaiseRatingPopupChance(100);
			Assert.False(ui.CheckRatingPopup());
		}

		[Fact]
		public void NewUserRewardShowsOnceAfterStageOne()
		{
			GameSession.Server.NewUserUnlimitedLifeHours = 2;
			try
			{
				string device = GameSession.ClearStageOne();
				Assert.NotNull(GameSession.Screen<UINewUserRewardPopup>());
				Assert.True(ClientDataManager.Instance.UnlimitedLife > TimeUtility.ServerBaseUtcNow.AddHours(1));
				Tap("UINewUserRewardPopup.Close");
				Assert.Null(GameSession.Screen<UINewUserRewardPopup>());

				GameSession.ToMap(device);
				EngineLoop.RunSeconds(3f);
				Assert.Null(GameSession.Screen<UINewUserRewardPopup>());
			}
			finally
			{
				GameSession.Server.NewUserUnlimitedLifeHours = 0;
			}
		}

		[Fact]
		public void EventPopupsFromTheServerShowInTurnAndAShortcutStopsTheRest()
		{
			GameSession.Server.EventPopups.Add(new EventPopupData { kakao_resource = "spring", shortcut = (int)ShortCutType.kInvaild, level = 1 });
			GameSession.Server.EventPopups.Add(new EventPopupData { kakao_resource = "far", shortcut = (int)ShortCutType.kShop, level = 50 });
			GameSession.Server.EventPopups.Add(new EventPopupData { kakao_resource = "shop", shortcut = (int)ShortCutType.kShop, level = 1 });
			GameSession.Server.EventPopups.Add(new EventPopupData { kakao_resource = "last", shortcut = (int)ShortCutType.kInvaild, level = 1 });
			try
			{
				string device = GameSession.ToMap();
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIEventPopup>() != null, 5f));
				// "Not today" on the first one; then the shop popup's banner goes to the shop, and "last" is not shown.
				GameSession.Screen<UIEventPopup>().transform.Find("m_toggle").GetComponent<Toggle>().isOn = true;
				Tap("UIEventPopup.OnClickCancel");
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIEventPopup>() != null, 5f));
				Tap("UIEventPopup.OnClickContentImage");
				Assert.NotNull(GameSession.Screen<UIShopPopup>());
				EngineLoop.RunSeconds(3f);
				Assert.Null(GameSession.Screen<UIEventPopup>());

				// The next start: the popup ticked "not today" stays away.
				GameSession.ToMap(device);
				Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIEventPopup>() != null, 5f));
				Tap("UIEventPopup.OnClickContentImage");
				Assert.NotNull(GameSession.Screen<UIShopPopup>());
			}
			finally
			{
				GameSession.Server.EventPopups.Clear();
			}
		}

		[Fact]
		public void AMessageXActionCanOpenTheNextMessageInTheSamePopup()
		{
			GameSession.Start();
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kLogin)));
			bool nextOk = false;
			((UIMessagePopUp)TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp)).SetMassegePopUp(BPMessageType.kOk, "first", "first",
				actionXButton: () => ((UIMessagePopUp)TMonoSingleton<UIManager>.Instance.Open(UIType.kMessagePopUp)).SetMassegePopUp(
					BPMessageType.kOk, "next", "next", actionOk: () => nextOk = true));

			Tap("UIMessagePopUp.OnclickXbutton");
			EngineLoop.RunSeconds(1f);
			Assert.NotNull(GameSession.Screen<UIMessagePopUp>());
			Assert.Contains("next", Texts(GameSession.Screen<UIMessagePopUp>()));
			Tap("UIMessagePopUp.OnClickOk");
			Assert.True(nextOk);
		}

		[Fact]
		public void NoticesScrollOneAfterAnotherAndWaitOutASceneChange()
		{
			GameSession.ToMap();
			NoticeManager notices = TMonoSingleton<NoticeManager>.Instance;
			notices.CreateNotice(NoticeType.Achievement, 1, null, "first", "one");
			notices.CreateNotice(NoticeType.Mission, 1, null, "second", "two");
			notices.CreateNotice(NoticeType.Achievement, 1, null, "first again", "dropped");
			EngineLoop.Step(2);
			UINotice shown = GameSession.Screen<UINotice>();
			Assert.Contains("first", Texts(shown));

			// A scene change stops the show; it goes on with the next notice once the scene is in.
			TMonoSingleton<SceneManager>.Instance.ChangeScene(SceneType.kCharacter);
			EngineLoop.Step(1);
			Assert.False(notices.Showing);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kCharacter) && notices.Showing));
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UINotice>() != null && Texts(GameSession.Screen<UINotice>()).Contains("second"), 5f));
			Assert.True(GameSession.RunUntil(() => !notices.Showing, 5f));
			Assert.Empty(notices.m_noticeQueue);
		}

		// ---- notifications ----

		[Fact]
		public void LivesFullReminderFollowsThePushSwitch()
		{
			GameSession.ToMap();
			ClientDataManager.Instance.LifeInfo = new LifeInfo { Value = 4, LastRefreshTime = TimeUtility.ServerBaseUtcNow };
			EngineLoop.SendApplicationPause(true);
			Assert.Equal(1004, Assert.Single(NotificationManager.Scheduled).Id);
			EngineLoop.SendApplicationPause(false);
			Assert.Empty(NotificationManager.Scheduled);

			Tap("UIMainState.OnClickSetting");
			Tap("UISettingPopup.OnClickPush");
			EngineLoop.SendApplicationPause(true);
			Assert.Empty(NotificationManager.Scheduled);
			EngineLoop.SendApplicationPause(false);
		}

		// ---- system ----

		// The back key, as example/Player's "back" presses it.
		static void Back()
		{
			Program.Back();
			EngineLoop.RunSeconds(2f);
		}

		[Fact]
		public void BackKeyClosesTheTopScreenFirst()
		{
			GameSession.ToMap();
			// The attendance popup that the map opens by itself goes first.
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIAttendanceEventPopup>() != null, 10f));
			Back();
			Assert.Null(GameSession.Screen<UIAttendanceEventPopup>());
			Tap("UIMainState.OnClickSetting");
			Tap("UISettingPopup.OnClickCoupon");
			UISettingPopup settings = GameSession.Screen<UISettingPopup>();

			Back();
			Assert.False(Shown(settings, "m_couponPanel"));
			Assert.NotNull(GameSession.Screen<UISettingPopup>());

			Back();
			Assert.Null(GameSession.Screen<UISettingPopup>());

			// On the map with nothing open, back asks whether to quit.
			Back();
			Assert.Contains(Str("uipausepopup.message"), Texts(GameSession.Screen<UIMessagePopUp>()));
		}

		[Fact]
		public void FrameRateFollowsTheQualityOfEachScene()
		{
			string device = GameSession.Start();
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kLogin)));
			Assert.Equal(45, Application.targetFrameRate);
			EngineLoop.RunSeconds(10f);
			Program.Tap("UILogin.OnClickLogin", kNoArgs);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
			Assert.Equal(Quality.High, TMonoSingleton<QualityManager>.Instance.currentQuality);
			Assert.Equal(60, Application.targetFrameRate);
		}

		[Fact]
		public void HiddenDebugBoardOpensAfterThirtyQuickTaps()
		{
			GameSession.Start();
			GameSession.Login();
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame) && GameManager.Instance.GameState == GameState.Playing, 40f));
			DebugCanvas debug = UnityEngine.Object.FindObjectOfType<DebugCanvas>();
			Assert.False(debug.targetDebugBoard.gameObject.activeSelf);

			// 29 taps, a pause of over two seconds, then 29 more: the streak starts again and the board stays hidden.
			for (int i = 0; i < 29; i++)
				Program.Tap("DebugCanvas.IncreaseDebugClick", kNoArgs);
			EngineLoop.RunSeconds(2.5f);
			for (int i = 0; i < 29; i++)
			{
				Program.Tap("DebugCanvas.IncreaseDebugClick", kNoArgs);
				EngineLoop.RunSeconds(0.5f);
			}
			Assert.False(debug.targetDebugBoard.gameObject.activeSelf);
			Program.Tap("DebugCanvas.IncreaseDebugClick", kNoArgs);
			Assert.True(debug.targetDebugBoard.gameObject.activeSelf);
			// The board tells a cell's tile.
			Program.TypeText("DebugCanvas.rowField", "0");
			Program.TypeText("DebugCanvas.columnField", "0");
			Program.Tap("DebugCanvas.RefreshDebugInfo", kNoArgs);
			Assert.Contains("Kind: normal", debug.debugTextField.text);
			Assert.Empty(EngineLoop.Exceptions);

			Program.Tap("DebugCanvas.CloseDebugBoard", kNoArgs);
			Assert.False(debug.targetDebugBoard.gameObject.activeSelf);
		}

		[Fact]
		public void ErrorLogGoesToTheMailServerSetAndNowhereWhenUnset()
		{
			GameSession.Start();
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kLogin)));
			Assert.Null(UnityEngine.Object.FindObjectOfType<DeviceExceptionSender>());

			// The mail stand-in on this machine; its certificate goes where this test host's SSL_CERT_DIR (Game.Tests.runsettings) points.
			int port = GameSession.FreePort();
			string mail = Directory.CreateTempSubdirectory("game-tests-mail-").FullName;
			MailServer.Program.Start(port, Path.Combine(AppContext.BaseDirectory, "mail-certs"), mail);
			string mailServer = Program.ErrorMailServer;
			Program.ErrorMailServer = "localhost:" + port;
			try
			{
				GameSession.Start();
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kLogin)));
				Assert.NotNull(UnityEngine.Object.FindObjectOfType<DeviceExceptionSender>());
				UnityEngine.Debug.LogError("test error");
				Assert.True(System.Threading.SpinWait.SpinUntil(() => Directory.GetFiles(mail, "*.eml").Length > 0, 10000));
				// The body comes quoted-printable: its soft line breaks joined again.
				string sent = File.ReadAllText(Directory.GetFiles(mail, "*.eml")[0]).Replace("=\r\n", string.Empty);
				Assert.Contains("Subject: ERROR : Game", sent);
				Assert.Contains("<<<ERROR>>>", sent);
				Assert.Contains("test error", sent);
			}
			finally
			{
				Program.ErrorMailServer = mailServer;
			}
		}

		[Fact]
		public void ResetUserDataStartsOverAtTheBootSceneAsANewPlayer()
		{
			string device = GameSession.ToMap();
			Tap("UIMainState.OnClickSetting");
			Tap("UISettingPopup.OnClickBGM");
			Tap("UISettingPopup.Close");

			Program.Tap("UIMainState.OnClickReset", kNoArgs);
			Assert.True(GameSession.RunUntil(() => EngineLoop.CurrentSceneName == "LogoScene"));
			Assert.False(PlayerPrefs.HasKey("kSettingBGMOn"));
			Assert.Empty(TMonoSingleton<UserManager>.Instance.UserProperty.ReadTutorialList);

			// A new account: straight into stage 1 again.
			GameSession.Login();
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
			Assert.Equal(1, GameManager.Instance.CurrentStage.Number);
		}
	}
}
