using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
	const string CLOSE_STORE = "UI/HintStoreUI/StoreRoot/Close", WATCH = "UI/HintStoreUI/StoreRoot/FreeVideo/Watch", OK = "UI/GenericPopUp/Root/Button1";
	static readonly string sConfig = Config(c => { });

	static string Config(Action<System.Text.Json.Nodes.JsonObject> edit)
	{
		return Game.Config(c => { c["ShowGooglePlayGamesLoginPopUp"] = false; edit(c); });
	}

	// A player installed daysAgo with this many hints plays the stage (3 stars on those before it).
	static void Launch(int hints, double daysAgo = 3, string config = null, Action saved = null, int stage = 0, bool keepPrefs = false)
	{
		Game.Start(config: config ?? sConfig, keepPrefs: keepPrefs, saved: () =>
		{
			if (!keepPrefs)
				PlayerPrefs.SetString("FirstInstalled", DateTime.Now.AddDays(-daysAgo).ToString());
			PlayerPrefs.SetInt("HintsAmount", hints);
			for (int i = 0; i < stage; i++)
				PlayerPrefs.SetInt("StarsEarned_" + i, 3);
			PlayerPrefs.SetInt("CurrentLevelIndex", stage);
			saved?.Invoke();
		});
		if (stage > 0)
			Play.Open(stage);
		else
			Play.Ready(stage);
	}

	static HintButton Hint { get { return Game.Find<MainGameUI>().hintButton.GetComponent<HintButton>(); } }
	static HintStoreUI Store { get { return Play.At("UI").GetComponentInChildren<HintStoreUI>(true); } }
	static GenericPopUp PopUp { get { return Play.At("UI").GetComponentInChildren<GenericPopUp>(true); } }
	static int Hints { get { return Player.instance.GetNumHintsAvailable(); } }

	// With no hints left, the hint button opens the shop.
	static HintStoreUI OpenShop()
	{
		Game.Click(Hint);
		Game.Seconds(1f);
		Assert.True(Store.gameObject.activeSelf, "the shop is not open");
		return Store;
	}

	static void Buy(int slot) { Game.Click(Store.storeProducts[slot]); Game.Step(2); }

	[Fact]
	public void HintFillsTheFirstRegionNotYetRightThenOpensTheShopWhenNoneAreLeft()
	{
		Launch(hints: 1, stage: 2);
		List<int> filled = new List<int>();
		MessageKit<PaintFillDetails>.addObserver(Events.GameEvents.HintFill, d => filled.Add(d.sectionPaletteIndex));
		Play.PickAndTap(0, 0);
		Assert.Equal("1", Hint.amountText.text);

		Game.Click(Hint);
		Game.Step(5);
		Assert.InRange(Hint.transform.localEulerAngles.z, 10f, 350f);
		Play.Settle();
		Assert.Equal(new[] { 1 }, filled);
		Assert.Equal(0, Hints);
		Assert.Equal("", Hint.amountText.text);
		Assert.True(Hint.emptyAmountGraphic.gameObject.activeSelf);

		OpenShop();
		Assert.Equal(new[] { 1 }, filled);
		Assert.Equal(0, Hints);
		Play.Click(CLOSE_STORE);
		Game.Seconds(1f);
		Assert.False(Store.gameObject.activeSelf);

		Play.PickAndTap(2, 2);
		Assert.Equal(3, Play.StarsShown(Play.WaitForEndScreen()));
	}

	[Fact]
	public void ShopShowsTheConfigHintPacksAndAnUnpaidClickFailsWithTheReasonWhileACancelShowsNothing()
	{
		Launch(hints: 0, config: Config(c => c["IAPHintPack2"] = 25));
		HintStoreUI store = OpenShop();
		Assert.Equal(new[] { "5", "25", "40" }, store.storeProducts.Select(s => s.amountText.text));
		Assert.All(store.storeProducts, s => Assert.True(s.gameObject.activeSelf));

		Buy(1);
		Assert.True(PopUp.gameObject.activeSelf);
		Assert.Equal(new[] { "Purchase Failed", "PaymentDeclined" }, new[] { PopUp.titleText.text, PopUp.messageText.text });
		Assert.Equal(0, Hints);
		Assert.False(Player.instance.DidPurchaseItem());
		Play.Click(OK);
		Assert.False(PopUp.gameObject.activeSelf);

		// The store reports the player backing out of its payment sheet.
		Game.Find<IAPHandler>().OnPurchaseFailed(null, PurchaseFailureReason.UserCancelled);
		Game.Step(2);
		Assert.False(PopUp.gameObject.activeSelf);
	}

	[Fact]
	public void PaidPacksAddTheirHintsOrReplaysAndAreRecordedAndPayingCoversOnePurchase()
	{
		Launch(hints: 0, config: Config(c => { c["IAPHintPack2"] = 25; c["IAPReplayPack2"] = 30; }));
		HintStoreUI store = OpenShop();
		int replays = Player.instance.ReplaysOwned();

		StandardPurchasingModule.PayNextPurchase();
		Buy(1);
		Assert.Equal(25, Hints);
		Assert.Equal("25", Hint.amountText.text);
		Assert.True(Player.instance.DidPurchaseItem());
		Assert.False(PopUp.gameObject.activeSelf);

		// No scene button sells replays; the game asks for the pack by its id.
		StandardPurchasingModule.PayNextPurchase();
		MessageKit<string>.post(Events.IAPEvent.PurchaseItem, Application.bundleIdentifier + ".replaypack2");
		Game.Step(2);
		Assert.Equal(replays + 30, Player.instance.ReplaysOwned());

		Buy(0);
		Assert.Equal(25, Hints);
		Assert.Equal("PaymentDeclined", PopUp.messageText.text);

		Launch(hints: 25, keepPrefs: true);
		Assert.Equal(new object[] { 25, replays + 30, true }, new object[] { Hints, Player.instance.ReplaysOwned(), Player.instance.DidPurchaseItem() });
	}

	[Fact]
	public void RateOfferOpensTheStorePageAndReturningGrantsTheConfiguredHintsOnce()
	{
		Launch(hints: 0, config: Config(c => c["RateForHintsReplays"] = 3));
		HintStoreUI store = OpenShop();
		Assert.True(store.rateStarsRoot.activeSelf);
		Assert.Contains("+3 Hints", store.watchVideoText.text);

		Application.OpenURL(null);
		Play.Click(WATCH);
		Assert.Equal("market://details?id=" + Application.bundleIdentifier, Application.lastOpenedURL);
		Assert.Equal(0, Hints);

		Engine.Pause(true); Game.Step(2); Engine.Pause(false); Game.Step(2);
		Assert.Equal(3, Hints);
		Assert.Equal(new[] { "Free Hints", "Received 3 Hints!" }, new[] { PopUp.titleText.text, PopUp.messageText.text });
		Engine.Pause(true); Game.Step(2); Engine.Pause(false); Game.Step(2);
		Assert.Equal(3, Hints);

		// Seen: the next launch's shop offers the video instead.
		Launch(hints: 0, config: Config(c => c["RateForHintsReplays"] = 3), keepPrefs: true);
		Assert.False(OpenShop().rateStarsRoot.activeSelf);
	}

	[Fact]
	public void RateOfferNeedsTwoDaysInstalledANonCleanBuildHintsToGiveAndNotSeenBefore()
	{
		bool Offered(double daysAgo, string config = null, Action saved = null)
		{
			Launch(hints: 0, daysAgo: daysAgo, config: config, saved: saved);
			return OpenShop().rateStarsRoot.activeSelf;
		}
		Assert.True(Offered(2));
		Assert.False(Offered(2 - 1.0 / 24 / 60));
		Assert.False(Offered(30, Config(c => c["AndroidMaxBuildVersionForOfficialList"] = "0.9")));
		Assert.False(Offered(30, Config(c => c["RateForHintsReplays"] = 0)));
		Assert.False(Offered(30, saved: () => PlayerPrefsX.SetBool("SeenRateForHint", true)));
	}

	[Fact]
	public void PopUpsAskedForWhileOneIsOpenShowLastAskedFirstAndEachButtonRunsItsOwnCallbackOnce()
	{
		Launch(hints: 5);
		int[] runs = new int[4];
		void Ask(string title, int index, bool two = false)
		{
			GenericPopUp.GenericPopUpSettings s = new GenericPopUp.GenericPopUpSettings { title = title, message = title, mTwoButton = two };
			s.buttonClick = () => runs[index]++;
			if (two)
				s.button2Click = () => runs[3]++;
			MessageKit<GenericPopUp.GenericPopUpSettings>.post(Events.UIEvents.ShowGenericPopUp, s);
		}
		Ask("A", 0); Ask("B", 1, true); Ask("C", 2);
		Game.Step(2);
		List<string> seen = new List<string>();
		foreach (string button in new[] { OK, OK, "UI/GenericPopUp/Root/Button2" })
		{
			seen.Add(PopUp.titleText.text + ":" + string.Join("", runs));
			Play.Click(button);
		}
		Assert.Equal(new[] { "A:0000", "C:1000", "B:1010" }, seen);
		Assert.Equal(new[] { 1, 0, 1, 1 }, runs);
		Assert.False(PopUp.gameObject.activeSelf);
	}
}
