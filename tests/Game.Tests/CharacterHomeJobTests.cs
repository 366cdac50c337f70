using System;
using System.Linq;
using BPProtocol;
using ElneFen.Logic;
using Kakaogame.SDK;
using PelbeLor.Library;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// Characters (select, info, change, combine, collections) and home decoration, through example/Player against the in-process server.
	public class CharacterHomeJobTests
	{
		/// <summary>
		/// Empty argument list for Program.Tap on handlers that take none; one shared array serves
		/// every tap.
		/// </summary>
		static readonly string[] kNone = new string[0];

		// A player who owns, besides the first character (1001), the given ones, with the given gold, cash and decorations; on the map.
		static string ToMain(int[] characters = null, int? gold = null, int? cash = null, int[] decos = null)
		{
			// The server's start lists and amounts carry over to every later player, so what is
			// set here is undone in the finally below. Null arrays add nothing.
			GameSession.Server.StartCharacters.AddRange(characters ?? new int[0]);
			GameSession.Server.StartDecos.AddRange(decos ?? new int[0]);
			GameSession.Server.StartGold = gold;
			GameSession.Server.StartCash = cash;
			try
			{
				// A brand-new player goes to stage 1 first; the next start goes to the map.
				return GameSession.ToMap();
			}
			finally
			{
				// Runs even when ToMap throws, so a failing test does not hand its characters,
				// decorations or currency to the next new player.
				GameSession.Server.StartCharacters.Clear();
				GameSession.Server.StartDecos.Clear();
				GameSession.Server.StartGold = null;
				GameSession.Server.StartCash = null;
			}
		}

		// A Kakao player's start on a fresh device, to the map.
		static void KakaoToMain()
		{
			// Null on the first run. Later runs reuse the device the first start returned, so the
			// second start is the same player.
			string device = null;
			// At most two runs. The second runs only when the first landed in the game scene,
			// which is where a new player starts, rather than on the map.
			for (int run = 0; run < 2 && (run == 0 || !GameSession.InScene(SceneType.kMain)); run++)
			{
				device = GameSession.Start(device);
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kLogin)));
				EngineLoop.RunSeconds(10f);
				// The Kakao login is tapped only while the SDK has no session; on the second run
				// the first run's login still holds.
				if (!KGSession.isLoggedIn)
				{
					Program.Tap("UILogin.OnClickKakaoLogin", kNone);
					EngineLoop.RunSeconds(10f);
				}
				Program.Tap("UILogin.OnClickLogin", kNone);
				// Either the first stage or the main scene with its screen up. The scene alone
				// comes before UIMainState exists, so the screen is checked too.
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame) || GameSession.InScene(SceneType.kMain) && GameSession.Screen<UIMainState>() != null));
			}
			Assert.True(GameSession.InScene(SceneType.kMain));
		}

		static void ToCharacterScene()
		{
			Program.Tap("UIMainState.OnClickCharacterScene", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kCharacter) && GameSession.Screen<UICharacterSelect>() != null));
		}

		static void ToMyHome()
		{
			Program.Tap("UIMainState.OnClickMyHomeScene", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kUserHome) && GameSession.Screen<UIUserHome>() != null));
		}

		// The shown character cells in list order.
		static int[] Cells()
		{
			// FindObjectsOfType gives no set order, so the cells are sorted by their z position.
			// Hidden cells and cells without data are left out.
			return UnityEngine.Object.FindObjectsOfType<UICharacterCell>().Where(c => c.gameObject.activeInHierarchy && c.CharacterData != null)
				.OrderBy(c => c.transform.localPosition.z).Select(c => c.CharacterData.ID).ToArray();
		}

		static void TapCell(int id)
		{
			// First throws when no shown cell holds the id. The second lets the popup or the pick
			// take effect before the next step.
			UnityEngine.Object.FindObjectsOfType<UICharacterCell>().First(c => c.gameObject.activeInHierarchy && c.CharacterData != null && c.CharacterData.ID == id).OnClickCharacter();
			EngineLoop.RunSeconds(1f);
		}

		static UIDecorationItem Deco(int id)
		{
			// Found by the GameObject name "DecoItem{id}" and only while active, so the
			// decoration's tab must be the shown one. This is why the tests switch toggles before
			// Place.
			return UnityEngine.Object.FindObjectsOfType<UIDecorationItem>().First(d => d.gameObject.activeInHierarchy && d.name == "DecoItem" + id);
		}

		static string Decos()
		{
			// Each owned decoration as "ID@Index", by ID, e.g. "1@0,3@-1,5@9". Index -1 is owned
			// but not placed. With none owned the string is empty.
			return string.Join(",", ClientDataManager.Instance.DecoInfoList.OrderBy(d => d.DecoID).Select(d => d.DecoID + "@" + d.Index));
		}

		static void Place(int id)
		{
			// The item is picked first; the screen's place handler then puts the picked one in the
			// room.
			Deco(id).OnClickPlaceDecoration();
			Program.Tap("UIUserHome.OnClickPlaceDecoItem", kNone);
		}

		// ---- character select ----

		[Fact]
		public void CharacterSceneListsSortsShowsInfoAndChangesTheCurrentCharacter()
		{
			// The player owns 1001, 1005 and 1006.
			ToMain(new[] { 1005, 1006 });
			ToCharacterScene();
			// Every character is listed, grade first by default: grade 2 (not owned) before grade 1.
			Assert.Equal(new[] { 2006, 2005, 2004, 2003, 2002, 2001, 1006, 1005, 1004, 1003, 1002, 1001 }, Cells());

			// Sort 1 puts the owned characters first, highest ID first. The choice is saved in
			// PlayerPrefs under "CharacterSortTypeKey".
			Program.Tap("UICharacterSelect.OnClickSortItem", new[] { "1" });
			Assert.Equal(new[] { 1006, 1005, 1001 }, Cells().Take(3));
			Assert.Equal(1, PlayerPrefs.GetInt("CharacterSortTypeKey", 0));

			TapCell(1006);
			Assert.NotNull(GameSession.Screen<UICharacterInfoPopup>());
			Program.Tap("UICharacterInfoPopup.OnClickSelect", kNone);
			// The change waits for the server's answer. The popup then needs a further moment to
			// close.
			Assert.True(GameSession.RunUntil(() => ClientDataManager.Instance.CurrentCharacter.m_id == 1006, 5f));
			EngineLoop.RunSeconds(2f);
			Assert.Null(GameSession.Screen<UICharacterInfoPopup>());
			Assert.Contains("헬로키티", GameSession.Screen<UICharacterSelect>().GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text));
			// EngineLoop.Exceptions gathers what scene code threw during the run; the flow must
			// not have thrown anywhere.
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void TheSortIsKeptWhenTheCharacterSceneIsOpenedAgain()
		{
			ToMain();
			ToCharacterScene();
			// Sort 3 is by type. The scene is left and opened again, so the order below can only
			// come from the saved sort.
			Program.Tap("UICharacterSelect.OnClickSortItem", new[] { "3" });
			Program.Tap("UICharacterSelect.Close", kNone);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain) && GameSession.Screen<UIMainState>() != null));
			ToCharacterScene();
			// By type (lowest first), then the higher ID.
			Assert.Equal(new[] { 2006, 1006, 2005, 1005 }, Cells().Take(4));
		}

		[Fact]
		public void TheInfoPopupOffersSelectOnlyForAnOwnedCharacterThatIsNotTheCurrentOne()
		{
			ToMain(new[] { 1002 });
			ToCharacterScene();
			// All four buttons are checked and only the active ones kept, so each assert also
			// proves the other three are hidden.
			Func<string[]> buttons = () => new[] { "m_buttonSelected", "m_buttonSelect", "m_buttonGacha", "m_buttonOwned" }
				.Where(b => GameSession.Screen<UICharacterInfoPopup>().transform.Find(b).gameObject.activeSelf).ToArray();
			TapCell(1001);
			Assert.Equal(new[] { "m_buttonSelected" }, buttons());
			TapCell(1002);
			Assert.Equal(new[] { "m_buttonSelect" }, buttons());
			// 2001 is grade 2 and not owned.
			TapCell(2001);
			Assert.Equal(new[] { "m_buttonGacha" }, buttons());
		}

		// ---- combine ----

		[Fact]
		public void CombineUsesThreePickedCharactersAndAddsAGradeTwoOne()
		{
			// Two each of 1002, 1003 and 1004, so one of each is left after combining. 600 gold
			// covers the price, unlike the next test.
			ToMain(new[] { 1002, 1002, 1003, 1003, 1004, 1004 }, gold: 600);
			ToCharacterScene();
			Program.Tap("UICharacterSelect.OnClickCombineScene", kNone);
			Assert.NotNull(GameSession.Screen<UICharacterCombine>());
			foreach (int id in new[] { 1002, 1003, 1004 })
				TapCell(id);
			Program.Tap("UICharacterCombine.OnClickCombine", kNone);
			// The count of 1002 falling from 2 to 1 marks the server's answer.
			Assert.True(GameSession.RunUntil(() => ClientDataManager.Instance.GetCharacterCount(1002) == 1, 5f));
			Assert.Equal(1, ClientDataManager.Instance.GetCharacterCount(1003));
			Assert.Equal(1, ClientDataManager.Instance.GetCharacterCount(1004));
			// Exactly one grade-2 character was added, whichever it is.
			Assert.Equal(1, new[] { 2001, 2002, 2003, 2004, 2005, 2006 }.Sum(id => ClientDataManager.Instance.GetCharacterCount(id)));
			// 600 and the first day's attendance gift of 100, less the price of 500.
			Assert.Equal(200, ClientDataManager.Instance.Gold);
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void CombineWithoutEnoughGoldOpensTheShopAndKeepsTheCharacters()
		{
			// No gold given: the attendance gift of 100 alone is below the price of 500.
			ToMain(new[] { 1002, 1002, 1003, 1003, 1004, 1004 });
			ToCharacterScene();
			Program.Tap("UICharacterSelect.OnClickCombineScene", kNone);
			foreach (int id in new[] { 1002, 1003, 1004 })
				TapCell(id);
			Program.Tap("UICharacterCombine.OnClickCombine", kNone);
			EngineLoop.RunSeconds(2f);
			Assert.NotNull(GameSession.Screen<UIShopPopup>());
			// Both copies remain, so nothing was used.
			Assert.Equal(2, ClientDataManager.Instance.GetCharacterCount(1002));
			Assert.Equal(0, new[] { 2001, 2002, 2003, 2004, 2005, 2006 }.Sum(id => ClientDataManager.Instance.GetCharacterCount(id)));
		}

		[Fact]
		public void ACharacterOwnedOnceCannotBePickedForCombining()
		{
			// 1005 is owned only once.
			ToMain(new[] { 1005 }, gold: 600);
			ToCharacterScene();
			Program.Tap("UICharacterSelect.OnClickCombineScene", kNone);
			TapCell(1005);
			Assert.NotNull(GameSession.Screen<UIMessagePopUp>());
			Assert.True(GameSession.Screen<UICharacterCombine>().CheckCount());
			Assert.False(GameSession.Screen<UICharacterCombine>().transform.Find("m_combineButton").gameObject.activeSelf);
		}

		// ---- collection ----

		[Fact]
		public void ACompletedCollectionsRewardIsTakenOnce()
		{
			// 1005 and 1006 complete collection 1, so its alert shows as soon as the scene opens.
			ToMain(new[] { 1005, 1006 });
			ToCharacterScene();
			UICharacterSelect select = GameSession.Screen<UICharacterSelect>();
			Assert.True(select.transform.Find("m_collectionAlertGo").gameObject.activeSelf);
			// "True" switches the list to the collections.
			Program.Tap("UICharacterSelect.OnChangeCollectionToggle", new[] { "True" });
			Program.Tap("UICharacterCollectionItem.OnClickGetRewrad", kNone);
			Assert.True(GameSession.RunUntil(() => ClientDataManager.Instance.IsCollectionComplete(1), 5f));
			// The first day's attendance gift of 100 and the collection's 500.
			Assert.Equal(600, ClientDataManager.Instance.Gold);
			Assert.True(UnityEngine.Object.FindObjectOfType<UICharacterCollectionItem>().transform.Find("m_rewardCompleteGo").gameObject.activeSelf);

			// Asked again, the server refuses and the gold stays.
			Program.Tap("UICharacterCollectionItem.OnClickGetRewrad", kNone);
			// Time for the server's refusal to come back.
			EngineLoop.RunSeconds(3f);
			Assert.Equal(600, ClientDataManager.Instance.Gold);
		}

		[Fact]
		public void AnIncompleteCollectionOffersNoReward()
		{
			// Without 1005, collection 1 is not complete.
			ToMain(new[] { 1006 });
			ToCharacterScene();
			Assert.False(GameSession.Screen<UICharacterSelect>().transform.Find("m_collectionAlertGo").gameObject.activeSelf);
			Program.Tap("UICharacterSelect.OnChangeCollectionToggle", new[] { "True" });
			Transform item = UnityEngine.Object.FindObjectOfType<UICharacterCollectionItem>().transform;
			Assert.False(item.Find("m_EnableOkButton").gameObject.activeSelf);
			Assert.True(item.Find("m_DiableOkButton").gameObject.activeSelf);
		}

		// ---- home ----

		[Fact]
		public void MyHomeBuysAndPlacesDecorationsAndLeavingSendsTheChanges()
		{
			// 100 cash, and decorations 5 and 3 owned but not placed.
			string device = ToMain(cash: 100, decos: new[] { 5, 3 });
			ToMyHome();
			// False pays in cash, as the drop from 100 to 90 shows; the medal test passes true to
			// pay in gold.
			Deco(1).OnClickBuyItem(false);
			// Buying asks for a confirmation first.
			Program.Tap("UIMessagePopUp.OnClickOk", kNone);
			Assert.True(GameSession.RunUntil(() => ClientDataManager.Instance.DecoInfoList.Exists(d => d.DecoID == 1), 5f));
			Assert.Equal(90, ClientDataManager.Instance.Cash);
			Place(1);
			// Decoration 5 is furniture; its item is active only under this tab.
			Program.Tap("UIUserHome.ChangeDecoTypeByToggle", new[] { "kFurniture" });
			Place(5);
			// 1 placed at index 0, 3 not placed, 5 at index 9.
			Assert.Equal("1@0,3@-1,5@9", Decos());
			Assert.NotNull(GameObject.Find("deco_furniture_01"));
			// Leaving sends the changes; the next start loads what the server kept.
			void leaveAndStartAgain()
			{
				Program.Tap("UIUserHome.Close", kNone);
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain)));
				// The same device, so the server returns this player's saved state.
				GameSession.Start(device);
				GameSession.Login();
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain) && GameSession.Screen<UIMainState>() != null));
			}
			leaveAndStartAgain();
			// The server kept them, and the home shows the furniture again.
			Assert.Equal("1@0,3@-1,5@9", Decos());
			ToMyHome();
			Assert.True(GameObject.Find("deco_furniture_01").activeInHierarchy);

			// A later visit that places only the rug sends only it: the others stay where they were.
			Program.Tap("UIUserHome.ChangeDecoTypeByToggle", new[] { "kRug" });
			Place(3);
			leaveAndStartAgain();
			// 1 and 5 kept their places; only 3 moved from -1 to 9.
			Assert.Equal("1@0,3@9,5@9", Decos());
			// The stage's scene shows the same room.
			GameSession.PlayStage(1);
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kGame) && GameManager.Instance.GameState == GameState.Playing, 40f));
			Assert.NotNull(GameObject.Find("deco_rug_01"));
			Assert.Empty(EngineLoop.Exceptions);
		}

		[Fact]
		public void DecorationsAreReleasedOneOrAllAndTheSortIsSaved()
		{
			ToMain(decos: new[] { 3, 5 });
			ToMyHome();
			Program.Tap("UIUserHome.ChangeDecoTypeByToggle", new[] { "kRug" });
			Place(3);
			Program.Tap("UIUserHome.ChangeDecoTypeByToggle", new[] { "kFurniture" });
			Place(5);
			Assert.Equal("3@9,5@9", Decos());

			Deco(5).OnClickReleaseDecoration();
			Assert.Equal("3@9,5@-1", Decos());
			// GameObject.Find returns null for an inactive object, so both a removed and a hidden
			// furniture pass.
			Assert.False(GameObject.Find("deco_furniture_01")?.activeInHierarchy ?? false);

			// Releasing everything asks for a confirmation first.
			Program.Tap("UIUserHome.OnClickAllRelease", kNone);
			Program.Tap("UIMessagePopUp.OnClickOk", kNone);
			Assert.Equal("3@-1,5@-1", Decos());

			// Sort 2 is saved in PlayerPrefs under "m_currentDecoSortType".
			Program.Tap("UIUserHome.OnClickSortDecorationItem", new[] { "2" });
			Assert.Equal(2, PlayerPrefs.GetInt("m_currentDecoSortType", 0));
		}

		[Fact]
		public void StarsOfTheSessionsClearsShowInTheMedalRankAndUnlockADecorationAtItsGoldPrice()
		{
			// Set directly rather than through ToMain, since ClearStageOne makes the new player
			// itself. Reset in the finally.
			GameSession.Server.StartGold = 1500;
			GameSession.Server.StartCash = 30;
			string device;
			try
			{
				// A new player's stage 1, cleared with three stars; on the map in the same session.
				device = GameSession.ClearStageOne();
			}
			finally
			{
				GameSession.Server.StartGold = null;
				GameSession.Server.StartCash = null;
			}
			Assert.Equal(3, ClientDataManager.Instance.GetStarTier(PlayType.NORMAL, 1));
			Program.Tap("UIMainState.OnChangeMedalRank", kNone);
			Assert.Contains("3", UnityEngine.Object.FindObjectOfType<UIMedalRankItem>().GetComponentsInChildren<TMPro.TMP_Text>().Select(t => t.text));

			// Decoration 3 wants three stars: it is bought with the gold price, and the server charged the same.
			ToMyHome();
			Program.Tap("UIUserHome.ChangeDecoTypeByToggle", new[] { "kRug" });
			Assert.Equal(DecorationCurrentStatType.kBuyAble, typeof(UIDecorationItem).GetField("m_currentStatType", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(Deco(3)));
			// The stage's rewards have already changed the gold, so the price is checked as a
			// difference of 1500.
			int gold = ClientDataManager.Instance.Gold;
			Deco(3).OnClickBuyItem(true);
			Program.Tap("UIMessagePopUp.OnClickOk", kNone);
			Assert.True(GameSession.RunUntil(() => ClientDataManager.Instance.DecoInfoList.Exists(d => d.DecoID == 3), 5f));
			Assert.Equal((gold - 1500, 30), (ClientDataManager.Instance.Gold, ClientDataManager.Instance.Cash));
			// The server took the same price: the next start has the decoration and the gems untouched.
			GameSession.Start(device);
			GameSession.Login();
			Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain) && GameSession.Screen<UIMainState>() != null));
			Assert.Contains(ClientDataManager.Instance.DecoInfoList, d => d.DecoID == 3);
			Assert.Equal(30, ClientDataManager.Instance.Cash);
		}

		[Fact]
		public void ADecorationTooDearOpensTheShop()
		{
			// Defaults only: no cash, so decoration 1's price cannot be met.
			ToMain();
			ToMyHome();
			Deco(1).OnClickBuyItem(false);
			EngineLoop.RunSeconds(1f);
			Assert.NotNull(GameSession.Screen<UIShopPopup>());
			// No confirmation popup: the shop opens at once.
			Assert.Null(GameSession.Screen<UIMessagePopUp>());
			Assert.Equal("", Decos());
		}

		[Fact]
		public void AFriendsHomeShowsTheirDecorationsAndCannotBeChanged()
		{
			// KGStandIn.Friends is static; it is restored in the finally so later Kakao starts see
			// the usual list.
			string friends = KGStandIn.Friends;
			try
			{
				// The friend places a furniture in their home.
				GameSession.Server.StartDecos.Add(5);
				KakaoToMain();
				GameSession.Server.StartDecos.Clear();
				// The first player's id becomes the second player's friend below, in the form
				// "id:Name".
				string friend = KGLocalPlayer.currentPlayer.playerId;
				ToMyHome();
				Program.Tap("UIUserHome.ChangeDecoTypeByToggle", new[] { "kFurniture" });
				Place(5);
				Program.Tap("UIUserHome.Close", kNone);
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain)));

				KGStandIn.Friends = friend + ":Alice";
				// KakaoToMain starts from a null device, so this is a new player.
				KakaoToMain();
				// The true argument includes inactive Text components, so the row is found by its
				// name even if that label is hidden.
				UnityEngine.Object.FindObjectsOfType<UIMedalRankItem>().First(r => r.GetComponentsInChildren<UnityEngine.UI.Text>(true).Any(t => t.text == "Alice")).OnClickUserHome();
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kUserHome) && GameSession.Screen<UIUserHome>() != null));
				Transform home = GameSession.Screen<UIUserHome>().transform;
				Assert.True(GameObject.Find("deco_furniture_01").activeInHierarchy);
				Assert.False(home.Find("CollectionPanel").gameObject.activeSelf);
				Assert.True(home.Find("FriendPanel").gameObject.activeSelf);
				Assert.Contains("Alice", home.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.text));
				// The visitor owns no decorations; the friend's are shown without entering the
				// visitor's own list.
				Assert.Equal("", Decos());
				// A friend's character opens its info.
				Program.Tap("UICharacterCell.OnClickCharacter", kNone);
				Assert.NotNull(GameSession.Screen<UICharacterInfoPopup>());
				Program.Tap("UIUserHome.Close", kNone);
				Assert.True(GameSession.RunUntil(() => GameSession.InScene(SceneType.kMain)));
				Assert.Empty(EngineLoop.Exceptions);
			}
			finally
			{
				KGStandIn.Friends = friends;
				GameSession.Server.StartDecos.Clear();
			}
		}
	}
}
