/*
 * Tests the hint button, the hint store, in-app purchases, the rate-for-hints offer and the pop-up
 * queue. Each test starts through Launch, which writes an install date and a hint count into the
 * prefs before the game reads them, then drives the store by clicks or posted events. Payment is
 * declined unless PayNextPurchase was called just before, and that covers one purchase only. Some
 * tests relaunch with kept prefs to check what was saved.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

public class ShopTests
{
	const string CLOSE_STORE = "UI/HintStoreUI/StoreRoot/Close";
	static readonly string sConfig = Play.Config();

	// A player installed daysAgo with this many hints plays the stage (3 stars on those before it).
	static void Launch(int hints, double daysAgo = 3, string config = null, Action saved = null, int stage = 0, bool keepPrefs = false)
	{
		// With keepPrefs the install date is kept from the last run, but HintsAmount is always
		// overwritten with hints.
		Play.Launch(stage, config ?? sConfig, keepPrefs, () =>
		{
			if (!keepPrefs)
				PlayerPrefs.SetString("FirstInstalled", DateTime.Now.AddDays(-daysAgo).ToString());
			PlayerPrefs.SetInt("HintsAmount", hints);
			saved?.Invoke();
		});
	}

	static HintButton Hint { get { return Game.Find<MainGameUI>().hintButton.GetComponent<HintButton>(); } }
	/// <summary>
	/// Searches inactive children too, so the store can be checked while closed.
	/// </summary>
	static HintStoreUI Store { get { return Play.At("UI").GetComponentInChildren<HintStoreUI>(true); } }

	static void Buy(int slot) { Game.Click(Store.storeProducts[slot]); Game.Step(2); }

	[Fact]
	public void HintFillsTheFirstRegionNotYetRightThenOpensTheShopWhenNoneAreLeft()
	{
		// Stage 2 has 3 colours and the player has a single hint.
		Launch(hints: 1, stage: 2);
		List<int> filled = new List<int>();
		// Records which region each hint fill paints, to show the hint skips region 0, which is
		// already right.
		MessageKit<PaintFillDetails>.addObserver(Events.GameEvents.HintFill, d => filled.Add(d.sectionPaletteIndex));
		Play.PickAndTap(0, 0);
		Assert.Equal("1", Hint.amountText.text);

		Game.Click(Hint);
		Game.Step(5);
		// After 5 frames the button is part-way through its turn, so its angle is neither near 0
		// nor near 360.
		Assert.InRange(Hint.transform.localEulerAngles.z, 10f, 350f);
		Play.Settle();
		Assert.Equal(new[] { 1 }, filled);
		Assert.Equal(0, Play.Hints);
		// At 0 hints the count text is empty and the empty graphic shows instead.
		Assert.Equal("", Hint.amountText.text);
		Assert.True(Hint.emptyAmountGraphic.gameObject.activeSelf);

		Play.OpenShop();
		// With no hints the button opens the store and fills nothing more.
		Assert.Equal(new[] { 1 }, filled);
		Assert.Equal(0, Play.Hints);
		Play.Click(CLOSE_STORE);
		Game.Seconds(1f);
		Assert.False(Store.gameObject.activeSelf);

		// Hint and tap have filled regions 1 and 0, so this last region ends the logo with 3
		// stars.
		Play.PickAndTap(2, 2);
		Assert.Equal(3, Play.StarsShown(Play.WaitForEndScreen()));
	}

	[Fact]
	public void ShopShowsTheConfigHintPacksAndAnUnpaidClickFailsWithTheReasonWhileACancelShowsNothing()
	{
		Launch(hints: 0, config: Play.Config(c => c["IAPHintPack2"] = 25));
		HintStoreUI store = Play.OpenShop();
		// The middle pack takes its 25 from the config, while the others keep their shipped
		// amounts.
		Assert.Equal(new[] { "5", "25", "40" }, store.storeProducts.Select(s => s.amountText.text));
		Assert.All(store.storeProducts, s => Assert.True(s.gameObject.activeSelf));

		// No payment was set up, so the purchase fails with the decline reason shown in the
		// pop-up.
		Buy(1);
		Assert.True(Play.PopUp.gameObject.activeSelf);
		Assert.Equal(new[] { "Purchase Failed", "PaymentDeclined" }, new[] { Play.PopUp.titleText.text, Play.PopUp.messageText.text });
		Assert.Equal(0, Play.Hints);
		Assert.False(Player.instance.DidPurchaseItem());
		Play.Click(Play.OK);
		Assert.False(Play.PopUp.gameObject.activeSelf);

		// The store reports the player backing out of its payment sheet.
		Game.Find<IAPHandler>().OnPurchaseFailed(null, PurchaseFailureReason.UserCancelled);
		Game.Step(2);
		Assert.False(Play.PopUp.gameObject.activeSelf);
	}

	[Fact]
	public void PaidPacksAddTheirHintsOrReplaysAndAreRecordedAndPayingCoversOnePurchase()
	{
		Launch(hints: 0, config: Play.Config(c => { c["IAPHintPack2"] = 25; c["IAPReplayPack2"] = 30; }));
		Play.OpenShop();
		int replays = Player.instance.ReplaysOwned();

		// Pays only the next purchase; the one after it is declined again.
		StandardPurchasingModule.PayNextPurchase();
		Buy(1);
		Assert.Equal(25, Play.Hints);
		Assert.Equal("25", Hint.amountText.text);
		Assert.True(Player.instance.DidPurchaseItem());
		Assert.False(Play.PopUp.gameObject.activeSelf);

		// No scene button sells replays; the game asks for the pack by its id.
		StandardPurchasingModule.PayNextPurchase();
		MessageKit<string>.post(Events.IAPEvent.PurchaseItem, Application.bundleIdentifier + ".replaypack2");
		Game.Step(2);
		Assert.Equal(replays + 30, Player.instance.ReplaysOwned());

		// The earlier payment is used up, so this buy is declined and the hint count stays 25.
		Buy(0);
		Assert.Equal(25, Play.Hints);
		Assert.Equal("PaymentDeclined", Play.PopUp.messageText.text);

		// Launch rewrites HintsAmount, so the relaunch checks the replays and the purchase flag
		// that were saved.
		Launch(hints: 25, keepPrefs: true);
		Assert.Equal(new object[] { 25, replays + 30, true }, new object[] { Play.Hints, Player.instance.ReplaysOwned(), Player.instance.DidPurchaseItem() });
	}

	[Fact]
	public void RateOfferOpensTheStorePageAndReturningGrantsTheConfiguredHintsOnce()
	{
		// The offer grants 3 hints and needs an install date of at least two days; three is the
		// default here.
		Launch(hints: 0, config: Play.Config(c => c["RateForHintsReplays"] = 3));
		HintStoreUI store = Play.OpenShop();
		Assert.True(store.rateStarsRoot.activeSelf);
		Assert.Contains("+3 Hints", store.watchVideoText.text);

		Application.OpenURL(null);
		Play.Click(Play.WATCH);
		Assert.Equal("market://details?id=" + Application.bundleIdentifier, Application.lastOpenedURL);
		Assert.Equal(0, Play.Hints);

		// Pausing and resuming stands for leaving to the store page and coming back, which grants
		// the hints.
		Engine.Pause(true); Game.Step(2); Engine.Pause(false); Game.Step(2);
		Assert.Equal(3, Play.Hints);
		Assert.Equal(new[] { "Free Hints", "Received 3 Hints!" }, new[] { Play.PopUp.titleText.text, Play.PopUp.messageText.text });
		// A second return grants nothing, so the reward is given once.
		Engine.Pause(true); Game.Step(2); Engine.Pause(false); Game.Step(2);
		Assert.Equal(3, Play.Hints);

		// Seen: the next launch's shop offers the video instead.
		Launch(hints: 0, config: Play.Config(c => c["RateForHintsReplays"] = 3), keepPrefs: true);
		Assert.False(Play.OpenShop().rateStarsRoot.activeSelf);
	}

	[Fact]
	public void RateOfferNeedsTwoDaysInstalledANonCleanBuildHintsToGiveAndNotSeenBefore()
	{
		// Each call relaunches fresh with no hints and reports whether the store shows the rate
		// offer.
		bool Offered(double daysAgo, string config = null, Action saved = null)
		{
			Launch(hints: 0, daysAgo: daysAgo, config: config, saved: saved);
			return Play.OpenShop().rateStarsRoot.activeSelf;
		}
		Assert.True(Offered(2));
		// One minute short of two days is not enough.
		Assert.False(Offered(2 - 1.0 / 24 / 60));
		Assert.False(Offered(30, Play.Config(c => c["AndroidMaxBuildVersionForOfficialList"] = "0.9")));
		Assert.False(Offered(30, Play.Config(c => c["RateForHintsReplays"] = 0)));
		Assert.False(Offered(30, saved: () => PlayerPrefsX.SetBool("SeenRateForHint", true)));
	}

	[Fact]
	public void PopUpsAskedForWhileOneIsOpenShowLastAskedFirstAndEachButtonRunsItsOwnCallbackOnce()
	{
		Launch(hints: 5);
		int[] runs = new int[4];
		void Ask(string title, int index, bool two = false)
		{
			// Both titles and messages carry the name, so the pop-up's title tells which request
			// is showing.
			GenericPopUp.GenericPopUpSettings s = new GenericPopUp.GenericPopUpSettings { title = title, message = title, mTwoButton = two };
			s.buttonClick = () => runs[index]++;
			if (two)
				s.button2Click = () => runs[3]++;
			MessageKit<GenericPopUp.GenericPopUpSettings>.post(Events.UIEvents.ShowGenericPopUp, s);
		}
		// A is asked while nothing is open, so it shows first; B and C wait, and C, asked last,
		// shows next.
		Ask("A", 0); Ask("B", 1, true); Ask("C", 2);
		Game.Step(2);
		List<string> seen = new List<string>();
		foreach (string button in new[] { Play.OK, Play.OK, "UI/GenericPopUp/Root/Button2" })
		{
			seen.Add(Play.PopUp.titleText.text + ":" + string.Join("", runs));
			Play.Click(button);
		}
		// Each entry is read before its click: A shows with no runs, C after A's button ran, and B
		// after C's.
		Assert.Equal(new[] { "A:0000", "C:1000", "B:1010" }, seen);
		// B's first button is never clicked; its second runs instead and bumps the shared fourth
		// counter.
		Assert.Equal(new[] { 1, 0, 1, 1 }, runs);
		Assert.False(Play.PopUp.gameObject.activeSelf);
	}
}
