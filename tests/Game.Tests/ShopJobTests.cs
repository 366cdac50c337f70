using System;
using System.Linq;
using BPProtocol;
using ElneFen.Data;
using ElneFen.Logic;
using Kakaogame.SDK;
using PelbeLor.Library;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
	// Lives, the shop and in-app purchases, special offers and gacha, from the world map as a player reaches them.
	public class ShopJobTests
	{
		static ClientDataManager Data { get { return ClientDataManager.Instance; } }

		// A new player with the given starting currency on a fresh device: stage 1 first, then the world map at the next start.
		static string MapStart(int cash = 0, int gold = 0, bool kakao = false)
		{
			// The server's starting values are saved here and restored in the finally block, so
			// later tests get the defaults even when an assertion throws.
			int? startCash = GameSession.Server.StartCash, startGold = GameSession.Server.StartGold;
			GameSession.Server.StartCash = cash;
			GameSession.Server.StartGold = gold;
			try
			{
				// A fresh device starts in stage 1 and never shows the map. Restarting the same
				// device below is what loads the world map.
				string device = GameSession.Start();
				Login(kakao);
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
				GameSession.Start(device);
				Login(kakao);
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain) && GameSession.Screen<UIMainState>() != null));
				// Two seconds let the map and any popups it opens at load settle before the test
				// taps.
				EngineLoop.RunSeconds(2f);
				return device;
			}
			finally
			{
				GameSession.Server.StartCash = startCash;
				GameSession.Server.StartGold = startGold;
			}
		}

		static void Login(bool kakao)
		{
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kLogin)));
			// Ten seconds let the login screen finish setting up before any tap.
			EngineLoop.RunSeconds(10f);
			// The Kakao session can outlive a restart, so the Kakao button is tapped only while it
			// is signed out.
			if (kakao && !KGSession.isLoggedIn)
			{
				Program.Tap("UILogin.OnClickKakaoLogin", new string[0]);
				EngineLoop.RunSeconds(10f);
			}
			Program.Tap("UILogin.OnClickLogin", new string[0]);
		}

		// Stage 1 entered from the map and left through the pause popup: one life spent, the map loaded again.
		static void PlayAndQuitStageOne()
		{
			GameSession.PlayStage(1);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame)));
			Assert.True(GameSession.RunUntil(() => GameManager.Instance.GameState == GameState.Playing && GameManager.Instance.Inputable, 20f));
			Program.Tap("UIGame.OnClickExit", new string[0]);
			Assert.True(GameSession.RunUntil(() => GameSession.Screen<UIPausePopUp>() != null, 5f));
			Program.Tap("UIPausePopUp.OnClickQuit", new string[0]);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain) && GameSession.Screen<UIMainState>() != null));
			EngineLoop.RunSeconds(2f);
		}

		static T Row<T>(Func<T, bool> which) where T : MonoBehaviour
		{
			// First throws when no row matches, so a missing row fails the test here rather than
			// later.
			return UnityEngine.Object.FindObjectsOfType<T>().First(which);
		}

		// The characters owned, or those of one character type.
		static int CharacterCount(int type = 0)
		{
			// Type 0 counts every character. The sum adds the copies owned of each character, not
			// the number of distinct characters.
			return TMonoSingleton<LogicDataManager>.Instance.CharacterDataStorage.CharacterDataDict.Values.Where(c => type == 0 || c.type == type).Sum(c => Data.GetCharacterCount(c.ID));
		}

		static string Text(string key)
		{
			return TMonoSingleton<LogicDataManager>.Instance.StringBagStorage.GetString(key);
		}

		// ---- lives ----

		[Fact]
		public void NoHeartPopupBuysLivesWithGems()
		{
			MapStart(cash: 100);
			PlayAndQuitStageOne();
			// Quitting stage 1 costs exactly one life.
			Assert.Equal(4, Data.LifeInfo.Value);
			StoreStockData heart = TMonoSingleton<LogicDataManager>.Instance.StoreStockDataStorage.StoreStockDataDict[1];

			Program.Tap("UICurrency.OnClickLife", new string[0]);
			UINoHeartLeft popup = GameSession.Screen<UINoHeartLeft>();
			Assert.NotNull(popup);
			Assert.Contains(popup.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == Text("common.ui.noheartleft.refilltime"));
			Program.Tap("UINoHeartLeft.OnClickBuyHeart", new string[0]);

			// The price is taken once the server replies. Up to ten seconds are allowed for that.
			Assert.True(GameSession.RunUntil(() => Data.Cash == 100 - heart.priceValue, 10f));
			// It fills the hearts, whatever its amount.
			Assert.Equal(TMonoSingleton<LogicDataManager>.Instance.GameConstantsDataStorage.GameConstantsData.MaxLife, Data.LifeInfo.Value);
			Assert.NotNull(GameSession.Screen<UIMessagePopUp>());
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void LivesGrowBackEveryRefreshIntervalUpToTheMaximum()
		{
			MapStart();
			GameConstantsData constants = TMonoSingleton<LogicDataManager>.Instance.GameConstantsDataStorage.GameConstantsData;
			DateTime now = TimeUtility.ServerBaseUtcNow;

			// Two intervals and five minutes ago: two lives back, the five minutes carried over.
			DateTime last = now.AddMinutes(-(2 * constants.LifeRefreshMinute + 5));
			// For example, with a 30-minute interval, last is 65 minutes ago. Two lives' worth
			// come back, and the refresh time moves to 5 minutes ago, leaving 25 minutes: 1440 to
			// 1500 seconds. The extra minute covers the time the steps take.
			Data.LifeInfo = new LifeInfo { Value = 2, LastRefreshTime = last };
			// Two frames give the life timer a tick to apply the refresh.
			EngineLoop.Step(2);
			Assert.Equal(2 + 2 * constants.LifeRefreshAmount, Data.LifeInfo.Value);
			Assert.Equal(last.AddMinutes(2 * constants.LifeRefreshMinute), Data.LifeInfo.LastRefreshTime);
			Assert.InRange(Data.GetLifeRemainTime(), (constants.LifeRefreshMinute - 6) * 60, (constants.LifeRefreshMinute - 5) * 60);

			// Ten hours ago: full, no more (-1: the currency bar shows "Max").
			Data.LifeInfo = new LifeInfo { Value = 1, LastRefreshTime = now.AddHours(-10) };
			// Ten hours must be more intervals than it takes to fill from 1, so the value caps at
			// MaxLife.
			EngineLoop.Step(2);
			Assert.Equal(constants.MaxLife, Data.LifeInfo.Value);
			Assert.Equal(-1, Data.GetLifeRemainTime());
		}

		[Fact]
		public void BuyingALifeWithoutEnoughGemsOpensTheGemShopInstead()
		{
			MapStart();
			PlayAndQuitStageOne();

			Program.Tap("UICurrency.OnClickLife", new string[0]);
			Program.Tap("UINoHeartLeft.OnClickBuyHeart", new string[0]);
			EngineLoop.RunSeconds(2f);

			UIShopPopup shop = GameSession.Screen<UIShopPopup>();
			Assert.NotNull(shop);
			Assert.True(shop.m_gemScrollView.gameObject.activeSelf);
			Assert.False(shop.m_coinScrollView.gameObject.activeSelf);
			// No life is bought and no gem spent when the gems fall short.
			Assert.Equal(4, Data.LifeInfo.Value);
			Assert.Equal(0, Data.Cash);
		}

		[Fact]
		public void AskingFriendsAndInvitingNeedAKakaoLogin()
		{
			MapStart();
			Program.Tap("UICurrency.OnClickLife", new string[0]);
			Program.Tap("UINoHeartLeft.OnClickAskFriends", new string[0]);
			Program.Tap("UINoHeartLeft.OnInviteFriends", new string[0]);
			EngineLoop.RunSeconds(1f);

			// A guest is told to sign in; the popup stays.
			Assert.Contains(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.text == Text("main.ui.option.kakao.leave.guest"));
			Assert.NotNull(GameSession.Screen<UINoHeartLeft>());
			Assert.Null(GameSession.Screen<UIHeart>());
			Assert.Null(GameSession.Screen<UIPlatformInivtePopup>());

			// This is a fresh device and player, this time signed in with Kakao.
			MapStart(kakao: true);
			Program.Tap("UICurrency.OnClickLife", new string[0]);
			Program.Tap("UINoHeartLeft.OnClickAskFriends", new string[0]);
			EngineLoop.RunSeconds(2f);
			Assert.NotNull(GameSession.Screen<UIHeart>());

			// The life popup is opened again before inviting.
			Program.Tap("UICurrency.OnClickLife", new string[0]);
			Program.Tap("UINoHeartLeft.OnInviteFriends", new string[0]);
			EngineLoop.RunSeconds(2f);
			Assert.NotNull(GameSession.Screen<UIPlatformInivtePopup>());
			Assert.Empty(EngineLoop.Exceptions);
		}

		// ---- shop and purchases ----

		[Fact]
		public void ShopBuysCoinsWithGemsAndAGemPackGoesUnpaid()
		{
			MapStart(cash: 100);
			StoreStockData coins = TMonoSingleton<LogicDataManager>.Instance.StoreStockDataStorage.StoreStockDataDict[301];
			int gold = Data.Gold;

			Program.Tap("UICurrency.OnClickBuyCoin", new string[0]);
			// Temp_Purchase is called on the chosen row, since every row shares the same handler
			// name.
			Row<UIShopGemStock>(s => s.TEMPSTOCKID == 301).Temp_Purchase();
			// Coin buys wait for this confirmation before anything is spent.
			Program.Tap("UIMessagePopUp.OnClickOk", new string[0]);
			Assert.True(GameSession.RunUntil(() => Data.Gold == gold + coins.amount, 10f));
			Assert.Equal(100 - coins.priceValue, Data.Cash);

			Program.Tap("UIShopPopup.OnGemTabToggled", new[] { "True" });
			// Purchases are not held here, so the store takes no payment for this gem pack.
			Row<UIShopGemStock>(s => s.IAPID == 1).Temp_Purchase();
			EngineLoop.RunSeconds(3f);

			// The store took no payment: nothing given, no validation waiting, the wait screen gone, the shop still open.
			Assert.Equal(100 - coins.priceValue, Data.Cash);
			Assert.Null(IAPManager.Instance.GetValidationRequestMessage(Data.UserUID));
			// The network wait screen must be dismissed after a failed payment, or the shop could
			// not be used.
			Assert.False(GameObject.Find("UI Root").transform.Find("TopmostCanvas/UINetworkWait").gameObject.activeSelf);
			Assert.NotNull(GameSession.Screen<UIShopPopup>());
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void ShopTabsListTheirOwnRowsAtTablePrices()
		{
			MapStart();
			Program.Tap("UIMainState.OnClickShop", new string[0]);
			UIShopPopup shop = GameSession.Screen<UIShopPopup>();

			Program.Tap("UIShopPopup.OnCoinTabToggled", new[] { "True" });
			EngineLoop.Step();
			// The rows are sorted because their order under the shop is not fixed.
			Assert.Equal(new[] { 301, 302 }, shop.GetComponentsInChildren<UIShopGemStock>().Select(r => r.TEMPSTOCKID).OrderBy(i => i).ToArray());
			Assert.Contains(shop.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == TMonoSingleton<LogicDataManager>.Instance.StoreStockDataStorage.StoreStockDataDict[302].priceValue.ToString());

			Program.Tap("UIShopPopup.OnGemTabToggled", new[] { "True" });
			EngineLoop.Step();
			Assert.Equal(new[] { 1, 2 }, shop.GetComponentsInChildren<UIShopGemStock>().Select(r => r.IAPID).OrderBy(i => i).ToArray());
			Assert.Contains(shop.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == TMonoSingleton<LogicDataManager>.Instance.IAPDataStorage.IAPDataDict[1].price_kr);

			Program.Tap("UIShopPopup.OnPackageTabToggled", new[] { "True" });
			Assert.Empty(shop.GetComponentsInChildren<UIShopGemStock>());
			Assert.Equal(3, Assert.Single(shop.GetComponentsInChildren<UIShopPackageStock>()).IAPID);
		}

		[Fact]
		public void ShopRowsTellWhenGemsAreShort()
		{
			MapStart();
			Program.Tap("UICurrency.OnClickBuyCoin", new string[0]);
			Row<UIShopGemStock>(s => s.TEMPSTOCKID == 301).Temp_Purchase();
			EngineLoop.RunSeconds(1f);

			UIMessagePopUp message = GameSession.Screen<UIMessagePopUp>();
			Assert.Contains(message.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == Text("error.message.lack.gem"));
			Assert.Equal(0, Data.Cash);
		}

		[Fact]
		public void PaidPurchaseWhoseValidationFailedIsValidatedAtTheNextLogin()
		{
			string device = MapStart();
			// Held purchases stay pending until the test completes them. The flag is cleared in
			// finally so other tests keep the no-payment store.
			UnityPurchasing.HoldPurchasesForTest = true;
			try
			{
				Program.Tap("UIMainState.OnClickShop", new string[0]);
				Program.Tap("UIShopPopup.OnPackageTabToggled", new[] { "True" });
				Program.Tap("UIShopPackageStock.BuyPackage", new string[0]);
				Assert.True(GameSession.RunUntil(() => UnityPurchasing.PendingPurchases.Count == 1, 10f));
				// The store takes the payment, but the server has not been told of the receipt yet.
				Assert.True(UnityPurchasing.CompletePendingPurchaseForTest("gem_pack_03", "receipt-j12"));
				EngineLoop.RunSeconds(3f);
				Assert.Equal(0, Data.Cash);
				IAPValidationRequest pending = IAPManager.Instance.GetValidationRequestMessage(Data.UserUID);
				Assert.Equal(3, pending.IapID);
				Assert.Equal("receipt-j12", pending.Receipt);
			}
			finally
			{
				UnityPurchasing.HoldPurchasesForTest = false;
			}

			// The server now accepts the receipt. Restarting the same device replays the stored
			// request at login.
			GameSession.Server.PaidReceipts.Add("receipt-j12");
			try
			{
				GameSession.Start(device);
				Login(false);
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain) && GameSession.Screen<UIMainState>() != null));
				Assert.Equal(TMonoSingleton<LogicDataManager>.Instance.IAPDataStorage.IAPDataDict[3].reward.RewardAmount, Data.Cash);
				Assert.Null(IAPManager.Instance.GetValidationRequestMessage(Data.UserUID));
				// The server consumes a receipt once it is paid out, so it cannot be redeemed
				// twice.
				Assert.DoesNotContain("receipt-j12", GameSession.Server.PaidReceipts);
			}
			finally
			{
				// The receipt is removed again in case the test failed before the server consumed
				// it.
				GameSession.Server.PaidReceipts.Remove("receipt-j12");
			}
		}

		// ---- special offers ----

		[Fact]
		public void SpecialOfferShowsAtMapLoadAndStaysAwayOnceClosed()
		{
			// A player in their first week is shown the new-user offer at each map load.
			MapStart();
			PlayAndQuitStageOne();

			UISpecialOffer offer = GameSession.Screen<UISpecialOffer>();
			Assert.NotNull(offer);
			Assert.Contains(offer.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == TMonoSingleton<LogicDataManager>.Instance.IAPDataStorage.IAPDataDict[3].price_kr);

			// Its buy button goes to the store, which takes no payment: the offer stays.
			Program.Tap("UISpecialOfferPanel.OnClickBuyItem", new string[0]);
			EngineLoop.RunSeconds(3f);
			Assert.NotNull(GameSession.Screen<UISpecialOffer>());
			Assert.Equal(0, Data.Cash);

			Program.Tap("UISpecialOffer.OnClickClose", new string[0]);
			EngineLoop.RunSeconds(2f);
			Assert.Null(GameSession.Screen<UISpecialOffer>());
			// The key holds, per IAP id and user, the Unix time until which the offer stays
			// hidden. For example, a closeDelay of 24 gives 86340 to 86400 seconds from now. The
			// minute of slack covers elapsed time.
			long until = long.Parse(PlayerPrefs.GetString("specialOffer_3_" + Data.UserUID));
			SpecialOfferData data = TMonoSingleton<LogicDataManager>.Instance.SpecialOfferDataStorage.SpecialOfferDataDict[1];
			Assert.InRange(until - TimeUtility.GetUnixTimestamp(TimeUtility.ServerBaseUtcNow), data.closeDelay * 3600 - 60, data.closeDelay * 3600);

			PlayAndQuitStageOne();
			Assert.Null(GameSession.Screen<UISpecialOffer>());
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void SpecialOfferBoughtGivesItsRewardAndWaitsTheBuyDelay()
		{
			MapStart();
			PlayAndQuitStageOne();
			Assert.NotNull(GameSession.Screen<UISpecialOffer>());

			UnityPurchasing.HoldPurchasesForTest = true;
			// The receipt is marked paid before buying, so the first validation succeeds.
			GameSession.Server.PaidReceipts.Add("offer-j12");
			try
			{
				Program.Tap("UISpecialOfferPanel.OnClickBuyItem", new string[0]);
				Assert.True(GameSession.RunUntil(() => UnityPurchasing.PendingPurchases.Count == 1, 10f));
				Assert.True(UnityPurchasing.CompletePendingPurchaseForTest("gem_pack_03", "offer-j12"));
				// The hold stays on until the reward arrives.
				Assert.True(GameSession.RunUntil(() => Data.Cash > 0, 10f));
			}
			finally
			{
				UnityPurchasing.HoldPurchasesForTest = false;
				GameSession.Server.PaidReceipts.Remove("offer-j12");
			}

			Assert.Equal(TMonoSingleton<LogicDataManager>.Instance.IAPDataStorage.IAPDataDict[3].reward.RewardAmount, Data.Cash);
			Assert.True(Data.IsBuyPackageItem(3));
			Assert.Null(IAPManager.Instance.GetValidationRequestMessage(Data.UserUID));
			EngineLoop.RunSeconds(2f);
			Assert.Null(GameSession.Screen<UISpecialOffer>());
			SpecialOfferData data = TMonoSingleton<LogicDataManager>.Instance.SpecialOfferDataStorage.SpecialOfferDataDict[1];
			long until = long.Parse(PlayerPrefs.GetString("specialOffer_3_" + Data.UserUID));
			// Buying hides the offer for buyDelay hours instead of closeDelay.
			Assert.InRange(until - TimeUtility.GetUnixTimestamp(TimeUtility.ServerBaseUtcNow), data.buyDelay * 3600 - 60, data.buyDelay * 3600);
		}

		// ---- gacha ----

		[Fact]
		public void PremiumGachaDrawsACharacterForGemsThenOneMoreAtTheDiscount()
		{
			MapStart(cash: 100);
			GachaStockData premium = TMonoSingleton<LogicDataManager>.Instance.GachaStockDataStorage.GachaStockDataPack[2];
			int characters = CharacterCount();

			Program.Tap("UIMainState.OnClickGacha", new string[0]);
			// False pays the listed price. The coupon test passes true.
			Row<UIGachaPanel>(p => p.StockData == premium).OnClickGacha(false);
			Assert.True(GameSession.RunUntil(() => CharacterCount() == characters + 1, 10f));
			Assert.Equal(100 - premium.priceValue, Data.Cash);
			// The result popup is read only after the draw has had eight seconds to play out.
			EngineLoop.RunSeconds(8f);
			UIGachaPopup popup = GameSession.Screen<UIGachaPopup>();
			// The one-more button is priced at the discount, not the full price.
			Assert.Contains(popup.GetComponentsInChildren<TMPro.TMP_Text>(), t => t.text == premium.priceDiscountValue.ToString());

			Program.Tap("UIGachaPopup.OnClickOneMoreGacha", new string[0]);
			Assert.True(GameSession.RunUntil(() => CharacterCount() == characters + 2, 10f));
			// For example, 100 gems minus the full price, then minus the discounted price.
			Assert.Equal(100 - premium.priceValue - premium.priceDiscountValue, Data.Cash);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void CharacterGachaDrawsForItsPrice()
		{
			MapStart(cash: 100);
			int characters = CharacterCount();

			Program.Tap("UIMainState.OnClickCharacterGacha", new string[0]);
			// Character pools have gachaType 101 to 199. The character type is the last two
			// digits, so 103 is type 3.
			UIGachaPanel panel = Row<UIGachaPanel>(p => p.gameObject.activeInHierarchy && p.StockData != null && p.StockData.gachaType > 100 && p.StockData.gachaType < 200);
			int type = panel.StockData.gachaType % 100, ofType = CharacterCount(type);
			panel.OnClickGacha(false);

			Assert.True(GameSession.RunUntil(() => CharacterCount() == characters + 1, 10f));
			Assert.Equal(100 - panel.StockData.priceValue, Data.Cash);
			EngineLoop.RunSeconds(8f);
			Assert.NotNull(GameSession.Screen<UICharacterGachaPopup>());

			// The pool (100 + type) draws that character's cards only, again for one more.
			Program.Tap("UICharacterGachaPopup.OnClickOneMoreGacha", new string[0]);
			Assert.True(GameSession.RunUntil(() => CharacterCount() == characters + 2, 10f));
			// Both draws landed on that character type.
			Assert.Equal(ofType + 2, CharacterCount(type));
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void WeeklyGachaDrawsTheSeasonsBonusCharacter()
		{
			MapStart(cash: 100);
			int type = TMonoSingleton<LogicDataManager>.Instance.RankingMapDataStorage.GetSeasonData(TimeUtility.ServerBaseUtcNow).bonusCharacter;
			int characters = CharacterCount(), ofType = CharacterCount(type);

			Program.Tap("UIMainState.OnClickGacha", new string[0]);
			// Weekly pools are numbered 300 plus the season's bonus character type. For example,
			// bonus type 2 is pool 302.
			Row<UIGachaPanel>(p => p.StockData != null && p.StockData.gachaType == 300 + type).OnClickGacha(false);
			Assert.True(GameSession.RunUntil(() => CharacterCount() == characters + 1, 10f));
			EngineLoop.RunSeconds(8f);
			Program.Tap("UIGachaPopup.OnClickOneMoreGacha", new string[0]);
			Assert.True(GameSession.RunUntil(() => CharacterCount() == characters + 2, 10f));
			Assert.Equal(ofType + 2, CharacterCount(type));
		}

		[Fact]
		public void NormalGachaWithACouponSpendsTheCouponNotCoins()
		{
			var coupon = new RewardInfo { RewardType = RewardType.kInventory, TypeID = (int)IngameItemType.NormalCoupon, Amount = 1 };
			// The code is known to the server only inside this try block. It is removed in
			// finally.
			GameSession.Server.Coupons["J12-GACHA"] = coupon;
			try
			{
				MapStart();
				Program.Tap("UIMainState.OnClickSetting", new string[0]);
				Program.Tap("UISettingPopup.OnClickCoupon", new string[0]);
				Program.TypeText("UISettingPopup.m_couponInputField", "J12-GACHA");
				Program.Tap("UISettingPopup.OnClickCouponSend", new string[0]);
				Assert.True(GameSession.RunUntil(() => Data.GetItemCount(IngameItemType.NormalCoupon) == 1, 10f));
			}
			finally
			{
				GameSession.Server.Coupons.Remove("J12-GACHA");
			}
			// These values are read after redeeming, so only the gacha's own effect is compared.
			int gold = Data.Gold, characters = CharacterCount();
			GachaStockData normal = TMonoSingleton<LogicDataManager>.Instance.GachaStockDataStorage.GachaStockDataPack[1];

			Program.Tap("UIMainState.OnClickGacha", new string[0]);
			Row<UIGachaPanel>(p => p.StockData == normal).OnClickGacha(true);

			Assert.True(GameSession.RunUntil(() => CharacterCount() == characters + 1, 10f));
			Assert.Equal(0, Data.GetItemCount(IngameItemType.NormalCoupon));
			Assert.Equal(gold, Data.Gold);
		}

		[Fact]
		public void GachaWithoutEnoughCoinsOpensTheCoinShop()
		{
			MapStart();
			GachaStockData normal = TMonoSingleton<LogicDataManager>.Instance.GachaStockDataStorage.GachaStockDataPack[1];
			// This test needs starting gold below the normal price. Otherwise it would draw
			// instead of opening the shop.
			Assert.True(Data.Gold < normal.priceValue);
			int characters = CharacterCount();

			Program.Tap("UIMainState.OnClickGacha", new string[0]);
			Row<UIGachaPanel>(p => p.StockData == normal).OnClickGacha(false);
			EngineLoop.RunSeconds(2f);

			UIShopPopup shop = GameSession.Screen<UIShopPopup>();
			Assert.NotNull(shop);
			Assert.True(shop.m_coinScrollView.gameObject.activeSelf);
			// No draw happens when the coins fall short.
			Assert.Equal(characters, CharacterCount());
		}
	}
}
