/*
 * Drives the menu shop, in-app purchases, rewarded videos, analytics and local notifications, then
 * checks player balances and the DDNA events recorded along the way. Purchases go through
 * PurchasesManager and UM_InAppPurchaseManager, and they fail unless a test sets TestAnswerPaid to
 * true first. Video outcomes are chosen by setting FyberTestControl.NextAnswer before a request.
 * Gem-priced items take two clicks: the shop button opens BuyMorePanel, and its buy button
 * confirms. Costs and rewards are read from ShopPanel fields by reflection, so the expectations
 * follow the configured values.
 */
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using FyberPlugin;
using SA.Common.Pattern;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The shop (chests and gold for gems, gem packs, the starter pack), PurchasesManager with the
/// billing stand-in, rewarded videos through AdsManager, the analytics they record and the local
/// notifications.
/// </summary>
public class ShopTests : GameTest
{
	static ShopPanel Shop => GUIManagerMenu.instance.shopPanelScript;
	static BuyMorePanel BuyMore => GUIManagerMenu.instance.buyMorePanelScript;
	static UserManager User => UserManager.instance;

	/// <summary>
	/// The item is found by child name under the shop's content; an unknown name leaves Find with
	/// null, and the GetComponent call then throws.
	/// </summary>
	static Button ShopButton(string name) => Shop.content.Find(name).GetComponent<Button>();

	/// <summary>The menu with the shop opened from its button.</summary>
	void OpenShop()
	{
		StartMenu();
		Click(GUIManagerMenu.instance.shopButton);
		EngineHost.StepSeconds(1.5f);
	}

	/// <summary>Clicks a shop item and confirms it in the buy-more panel.</summary>
	static void BuyInShop(string item)
	{
		Click(ShopButton(item));
		EngineHost.StepSeconds(0.5f);
		Click(BuyMore.buyMoreButton);
		EngineHost.StepSeconds(1f);
	}

	/// <summary>
	/// Returns the most recent recorded event with this name, and throws if there is none.
	/// </summary>
	static GameEvent Last(string name) => DDNA.Recorded.Last(e => e.Name == name);

	/// <summary>The amount of a virtual currency in an event's products received or spent.</summary>
	static int Currency(GameEvent e, string products, string name) =>
		((List<object>)((Product)e.Parameters[products]).Parameters["virtualCurrencies"])
			.Select(v => (Dictionary<string, object>)((Dictionary<string, object>)v)["virtualCurrency"])
			.Where(v => (string)v["virtualCurrencyName"] == name).Sum(v => (int)v["virtualCurrencyAmount"]);

	/// <summary>
	/// Reads realCurrencyType from the realCurrency dictionary inside productsSpent; the tests
	/// compare it with PurchasesManager's currencyCode.
	/// </summary>
	static string RealCurrency(GameEvent e) =>
		(string)((Dictionary<string, object>)((Product)e.Parameters["productsSpent"]).Parameters["realCurrency"])["realCurrencyType"];

	// ------------------------------------------------------------------ gems

	[Theory]
	[InlineData("WoodenChest", "WOODEN_CHEST")]
	[InlineData("EpicChest", "EPIC_CHEST")]
	[InlineData("MagicChest", "MAGIC_CHEST")]
	[InlineData("EvilChest", "EVIL_CHEST")]
	public void ChestBoughtWithGemsOpensTheChestAndRecordsTheBuy(string item, string chest)
	{
		OpenShop();
		// The field name is built from the item with its first letter lowered, so "WoodenChest"
		// reads the field woodenChestCost.
		int cost = (int)typeof(ShopPanel).GetField(char.ToLower(item[0]) + item.Substring(1) + "Cost").GetValue(Shop);
		// Exactly the cost is added in gems, so the buy can always be afforded whatever the
		// starting balance.
		User.ModifyGems(cost);
		int gems = User.gems, gold = User.gold;

		Click(ShopButton(item));
		Assert.True(GUIManagerMenu.instance.buyMorePanel.activeSelf);
		Assert.Equal(cost.ToString(), BuyMore.cost.text);
		Click(BuyMore.buyMoreButton);
		EngineHost.StepSeconds(1f);

		Assert.True(GUIManagerMenu.instance.chestPanel.activeSelf);
		// Opening the chest grants the gacha rewards at once, so gems end at the start balance
		// minus the cost plus the chest's gems.
		Assert.Equal(gems - cost + GachaManager.instance.gemsReward, User.gems);
		Assert.Equal(gold + GachaManager.instance.goldReward, User.gold);
		GameEvent buy = Last("buy");
		Assert.Equal("PACKAGE_" + chest, buy.Parameters["transactionName"]);
		Assert.Equal(cost, Currency(buy, "productsSpent", "GEM"));
		Assert.Equal(GachaManager.instance.goldReward, Currency(buy, "productsReceived", "GOLD"));
		// The GUI interaction name reuses the lowered item name as its suffix.
		Assert.Equal("muestra_cofre_" + char.ToLower(item[0]) + item.Substring(1), Last("useGUI").Parameters["guiInteractor"]);
	}

	[Theory]
	[InlineData(1, "first")]
	[InlineData(2, "second")]
	[InlineData(3, "third")]
	[InlineData(4, "fourth")]
	public void GoldBoughtWithGemsIsGivenAndRecorded(int pack, string field)
	{
		OpenShop();
		// The field prefix picks the pack, so "first" reads firstGoldCost here and firstGoldReward
		// on the next line.
		int cost = (int)typeof(ShopPanel).GetField(field + "GoldCost").GetValue(Shop);
		int reward = (int)typeof(ShopPanel).GetField(field + "GoldReward").GetValue(Shop);
		User.ModifyGems(cost);
		int gems = User.gems, gold = User.gold;

		Click(ShopButton("Gold" + pack));
		Assert.Equal(cost.ToString(), BuyMore.cost.text);
		Click(BuyMore.buyMoreButton);
		EngineHost.StepSeconds(1f);

		Assert.Equal(gems - cost, User.gems);
		Assert.Equal(gold + reward, User.gold);
		Assert.Equal(User.gold.ToString(), GUIManagerMenu.instance.playerInfoPanelScript.goldAmount.text);
		Assert.False(GUIManagerMenu.instance.buyMorePanel.activeSelf);
		GameEvent buy = Last("buy");
		// The transaction name carries the reward amount; for example, a reward of 500 gives
		// GRIND_GOLD_500.
		Assert.Equal("GRIND_GOLD_" + reward, buy.Parameters["transactionName"]);
		Assert.Equal(reward, Currency(buy, "productsReceived", "GOLD"));
		Assert.Equal(cost, Currency(buy, "productsSpent", "GEM"));
		// The event records the gem balance as it stands after the cost is taken.
		Assert.Equal(User.gems, buy.Parameters["resourceBalanceGems"]);
		// Toasts appear in the engine log with a "Toast: " prefix; only the start of the message
		// is checked because it ends with the amount.
		Assert.Contains(EngineHost.Log, l => l.StartsWith("Toast: 恭喜获得"));
	}

	[Fact]
	public void TooFewGemsShowTheToastAndTakeNothing()
	{
		OpenShop();
		int gems = User.gems, gold = User.gold;

		// No gems are added first, so both buys depend on the starting balance being below their
		// costs.
		BuyInShop("EvilChest");
		BuyInShop("Gold4");

		// Each refused buy logs its own toast, giving two in all.
		Assert.Equal(2, EngineHost.Log.Count(l => l == "Toast: 宝石不足"));
		Assert.Equal(gems, User.gems);
		Assert.Equal(gold, User.gold);
		Assert.False(GUIManagerMenu.instance.chestPanel.activeSelf);
		// After a refusal the buy-more panel stays open and no chest panel appears.
		Assert.True(GUIManagerMenu.instance.buyMorePanel.activeSelf);
		Assert.DoesNotContain("buy", Events());
	}

	[Fact]
	public void GemButtonsGiveTheirGemsAndOnlyTheFirstIsShown()
	{
		OpenShop();
		int gems = User.gems;

		// Only the first gem button is shown, and clicking it grants 10 gems directly.
		Assert.False(ShopButton("Gems2").gameObject.activeSelf);
		Assert.False(ShopButton("Gems3").gameObject.activeSelf);
		Assert.False(ShopButton("Gems4").gameObject.activeSelf);
		Click(ShopButton("Gems1"));

		Assert.Equal(gems + 10, User.gems);
		Assert.Contains("Toast: 恭喜获得10宝石", EngineHost.Log);
	}

	// ------------------------------------------------------------------ purchases

	[Fact]
	public void BillingConnectsAndTheShopShowsTheStorePrices()
	{
		OpenShop();
		PurchasesManager purchases = PurchasesManager.instance;

		// Opening the shop has connected the billing client, and the price labels show the store's
		// localized price strings.
		Assert.True(UM_InAppPurchaseManager.Client.IsConnected);
		Assert.Equal(UM_InAppPurchaseManager.GetProductById(purchases.starterPackId).LocalizedPrice, Shop.starterPackCost.text);
		Assert.Equal(UM_InAppPurchaseManager.GetProductById(purchases.gems1Id).LocalizedPrice, Shop.firstGemsCost.text);
		Assert.Equal(UM_InAppPurchaseManager.GetProductById(purchases.gems4Id).LocalizedPrice, Shop.fourthGemsCost.text);
		// gems2Cost holds the product's numeric price value, and currencyCode is taken from the
		// gems1 product.
		Assert.Equal(UM_InAppPurchaseManager.GetProductById(purchases.gems2Id).ActualPriceValue, purchases.gems2Cost);
		Assert.Equal(UM_InAppPurchaseManager.GetProductById(purchases.gems1Id).CurrencyCode, purchases.currencyCode);
	}

	[Fact]
	public void UnpaidPurchasesGiveNothing()
	{
		OpenShop();
		int gems = User.gems, gold = User.gold;

		// Without TestAnswerPaid, the starter pack click and every gem pack request fail.
		Click(Shop.starterPackPanel.transform.Find("StarterPackButton").GetComponent<Button>());
		// The loop walks the enum from GEMS1 to GEMS4 inclusive, so it expects those four values
		// to be consecutive.
		for (var type = PurchasesManager.PURCHASES_TYPES.GEMS1; type <= PurchasesManager.PURCHASES_TYPES.GEMS4; type++)
			PurchasesManager.instance.BuyProduct(type);
		EngineHost.StepSeconds(1f);

		foreach (string id in new[] { "starterpack", "gems1", "gems2", "gems3", "gems4" })
		{
			// Each failure is logged under the product id, which is the "com.cg." prefix plus the
			// product name.
			Assert.Contains("Product com.cg." + id + " purchase Failed", EngineHost.Log);
			Assert.False(PurchasesManager.instance.IsProductPurchased("com.cg." + id));
		}
		Assert.Equal(gems, User.gems);
		Assert.Equal(gold, User.gold);
		Assert.False(GUIManagerMenu.instance.chestPanel.activeSelf);
		Assert.DoesNotContain("transaction", Events());
	}

	[Theory]
	[InlineData(PurchasesManager.PURCHASES_TYPES.GEMS1, "first")]
	[InlineData(PurchasesManager.PURCHASES_TYPES.GEMS2, "second")]
	[InlineData(PurchasesManager.PURCHASES_TYPES.GEMS3, "third")]
	[InlineData(PurchasesManager.PURCHASES_TYPES.GEMS4, "fourth")]
	public void PaidGemPackGivesItsGemsAndRecordsTheTransaction(PurchasesManager.PURCHASES_TYPES type, string field)
	{
		OpenShop();
		int reward = (int)typeof(ShopPanel).GetField(field + "GemsReward").GetValue(Shop);
		// The product id is built from the enum's integer value, so for example GEMS3 gives
		// com.cg.gems3.
		string id = "com.cg.gems" + ((int)type);
		int gems = User.gems;

		UM_InAppPurchaseManager.TestAnswerPaid = true;
		// The asserts follow without stepping the engine, so the test expects the gems and the
		// event within the BuyProduct call.
		PurchasesManager.instance.BuyProduct(type);

		Assert.Equal(gems + reward, User.gems);
		Assert.True(PurchasesManager.instance.IsProductPurchased(id));
		GameEvent transaction = Last("transaction");
		Assert.Equal("PREMIUM_GEMS_" + reward, transaction.Parameters["transactionName"]);
		Assert.Equal(id, transaction.Parameters["productID"]);
		// The transaction id must appear inside the receipt string.
		Assert.Contains((string)transaction.Parameters["transactionID"], (string)transaction.Parameters["transactionReceipt"]);
		Assert.Equal("GOOGLE", transaction.Parameters["transactionServer"]);
		Assert.Equal(reward, Currency(transaction, "productsReceived", "GEM"));
		Assert.Equal(PurchasesManager.instance.currencyCode, RealCurrency(transaction));
	}

	// GAPS D.1: the starter-pack event reads the real-money amount the purchase itself sets (the
	// first purchase of a run, so no gem pack has set it before).
	[Fact]
	public void PaidStarterPackGivesThePackAndItsChestAndRecordsTheTransaction()
	{
		OpenShop();
		// The pack's rewards are read before the purchase so the expected totals can be computed.
		ShopPanel.StarterPackReward pack = Shop.starterPackReward;
		int gems = User.gems, gold = User.gold;

		UM_InAppPurchaseManager.TestAnswerPaid = true;
		Click(Shop.starterPackPanel.transform.Find("StarterPackButton").GetComponent<Button>());
		EngineHost.StepSeconds(1f);

		Assert.True(GUIManagerMenu.instance.chestPanel.activeSelf);
		// The player receives both the starter pack's own rewards and the rewards of the chest it
		// opens.
		Assert.Equal(gems + pack.gemsReward + GachaManager.instance.gemsReward, User.gems);
		Assert.Equal(gold + pack.goldReward + GachaManager.instance.goldReward, User.gold);
		// The default of true means a missing key would also fail the assert; the flag must be
		// stored as false.
		Assert.False(PlayerPrefsX.GetBool("STARTER_PACK", true));
		GameEvent transaction = Last("transaction");
		Assert.Equal("PACKAGE_STARTER_PACK", transaction.Parameters["transactionName"]);
		Assert.Equal(PurchasesManager.instance.starterPackId, transaction.Parameters["productID"]);
		// The recorded gems received are the pack's gems plus the chest's gems.
		Assert.Equal(pack.gemsReward + GachaManager.instance.gemsReward, Currency(transaction, "productsReceived", "GEM"));
		Assert.Equal(PurchasesManager.instance.currencyCode, RealCurrency(transaction));
	}

	[Fact]
	public void RestoreAsksTheStoreAndGivesNothingAgain()
	{
		OpenShop();
		UM_InAppPurchaseManager.TestAnswerPaid = true;
		// A paid GEMS1 purchase comes first, so the restore has a product to report.
		PurchasesManager.instance.BuyProduct(PurchasesManager.PURCHASES_TYPES.GEMS1);
		int gems = User.gems;

		Click(GUIManagerMenu.instance.settingsPanel.GetComponent<SettingsPanel>().restoreButton);

		// The restore grants no gems again and records no second transaction event.
		Assert.Equal(gems, User.gems);
		Assert.Single(Events(), "transaction");
		Assert.True(PurchasesManager.instance.IsProductPurchased(PurchasesManager.instance.gems1Id));
		// A product never bought, gems2, must not be reported as purchased.
		Assert.False(PurchasesManager.instance.IsProductPurchased(PurchasesManager.instance.gems2Id));
	}

	// ------------------------------------------------------------------ rewarded videos

	[Fact]
	public void EnergyVideoRefillsTheEnergyAndCountsTheVideo()
	{
		StartMenu();
		// Energy is set to 1 so that a refill is visible afterwards.
		User.SetEnergy(1, false, false);

		Click(GUIManagerMenu.instance.playerInfoPanel.transform.Find("EnergyVideoButton").GetComponent<Button>());
		Assert.True(GUIManagerMenu.instance.adsBlocker.activeSelf);
		Assert.Equal("refillEnergy", Last("customADRequest").Parameters["customADName"]);
		// After one step the video is served and the ads blocker is hidden again.
		EngineHost.Step();
		Assert.False(GUIManagerMenu.instance.adsBlocker.activeSelf);
		// Three more steps let the video finish and grant its reward.
		EngineHost.Step(3);

		// The refill sets energy to the cap for the player's current level.
		Assert.Equal(User.playerLevels[User.level].energy, User.GetEnergy());
		Assert.Equal(1, GameManager.instance.totalVideos);
		Assert.Equal(1, PlayerPrefsX.GetInt("TOTAL_VIDEOS", 0));
		// Exactly these three video events must be recorded, in this order.
		Assert.Equal(new[] { "customADRequest", "customADServed", "customADSuccess" }, Events().Where(e => e.StartsWith("customAD")));
		Assert.Equal(1, Last("customADSuccess").Parameters["commonTotalVideos"]);
	}

	[Fact]
	public void ChestVideosGiveTheExtraItemAndTheGoldAgain()
	{
		StartMenu();
		// The first map chest that holds a chest is unlocked and opened from its button.
		MapChestButton mapChest = LevelManager.instance.chests.First(c => c.type != GachaManager.CHEST_TYPES.NO_CHEST);
		mapChest.UnlockChest();
		Click(mapChest.GetComponent<Button>());
		EngineHost.StepSeconds(1f);
		ChestPanel chest = GUIManagerMenu.instance.chestPanelScript;
		Click(chest.openButton);
		Assert.True(EngineHost.StepUntil(() => chest.rewardCard.activeSelf, 600));
		// The next button is clicked until the summary panel appears, then the panel gets half a
		// second to settle.
		while (!chest.summaryPanel.activeSelf)
			Click(chest.nextButton);
		EngineHost.StepSeconds(0.5f);
		GachaManager gacha = GachaManager.instance;
		int gold = User.gold;

		Click(chest.itemExtraButton);
		// Four steps let the extra-card video finish; the reward card then shows the extra item,
		// which is unlocked, and its button is hidden.
		EngineHost.Step(4);
		ItemInfo extra = gacha.extraReward.element.GetComponent<ItemInfo>();
		Assert.True(chest.rewardCard.activeSelf);
		Assert.Equal(extra.objectName, chest.rewardName.localizedKey);
		Assert.True(ElementsStore.instance.IsUnlocked(extra.previewElementType));
		Assert.False(chest.itemExtraButton.gameObject.activeSelf);

		Click(chest.multiplyGoldButton);
		EngineHost.Step(4);
		// The multiply-gold video adds extraGoldReward once, and the gold text shows the chest's
		// gold plus the extra.
		Assert.Equal(gold + gacha.extraGoldReward, User.gold);
		Assert.Equal((gacha.goldReward + gacha.extraGoldReward).ToString(), chest.goldText.text);
		Assert.False(chest.multiplyGoldButton.gameObject.activeSelf);

		Assert.Equal(new[] { "extraCard", "extraGold" }, DDNA.Recorded.Where(e => e.Name == "customADSuccess").Select(e => e.Parameters["customADName"]));
		Assert.Equal(gacha.extraGoldReward, Currency(Last("customADSuccess"), "productsReceived", "GOLD"));
		// Both videos count toward the total, giving 2.
		Assert.Equal(2, GameManager.instance.totalVideos);
	}

	// GAPS D.5: nothing in the battle requests this video (RequestContinueVideo is never called),
	// so the request is made as that method would, once the archer has fallen.
	[Fact]
	public void ContinueVideoRevivesTheArcherAndReplaysTheWave()
	{
		StartFirstLevel();
		Click(LevelSettings.instance.guiManager.startBattleButton);
		EngineHost.StepSeconds(2f);
		// A single point of damage fells the archer, which the game-over panel confirms.
		LevelSettings.instance.characterController.GetDamage(1, "TEST");
		Assert.True(LevelSettings.instance.guiManager.gameOver.activeSelf);

		AdsManager.instance.RequestReward(AD_TYPES.CONTINUE_LEVEL);
		// Four steps let the continue video complete, after which the archer is revived and the
		// stage is back in construction.
		EngineHost.Step(4);

		Assert.False(LevelSettings.instance.characterController.dead);
		Assert.True(LevelSettings.instance.stageInfo.IsConstruction());
		Assert.Equal(1, GameManager.instance.totalVideos);
		Assert.Equal(true, Last("missionStarted").Parameters["missionContinue"]);
		// Only events after customADServed are compared, and they must follow in exactly this
		// order.
		Assert.Equal(new[] { "missionStarted", "oleada_derrota", "customADSuccess" }, Events().SkipWhile(e => e != "customADServed").Skip(1));
		Assert.Equal("continue", Last("customADSuccess").Parameters["customADName"]);
	}

	/// <summary>
	/// Each failure is recorded and gives nothing; the next video still plays (the blocker's
	/// timeout after a failed request does not cancel it).
	/// </summary>
	[Theory]
	[InlineData(FyberTestAnswer.InterruptedVideo, "customADInterrupt")]
	[InlineData(FyberTestAnswer.NoFill, "customADFail")]
	[InlineData(FyberTestAnswer.RequestFail, "customADFail")]
	public void FailedVideoIsRecordedAndGivesNothing(FyberTestAnswer answer, string analyticsEvent)
	{
		StartMenu();
		User.SetEnergy(1, false, false);

		// The chosen answer applies to the next video request only.
		FyberTestControl.NextAnswer = answer;
		AdsManager.instance.EnergyVideo();
		EngineHost.Step(4);
		// The failure event must be the last event recorded, named after the requested video.
		Assert.Equal(analyticsEvent, Events().Last());
		Assert.Equal("refillEnergy", Last(analyticsEvent).Parameters["customADName"]);
		Assert.Equal(1, User.GetEnergy());
		Assert.Equal(0, GameManager.instance.totalVideos);
		// Thirteen seconds runs past the blocker's timeout, which must have hidden it.
		EngineHost.StepSeconds(13f);
		Assert.False(GUIManagerMenu.instance.adsBlocker.activeSelf);

		// The second request uses the default answer and succeeds, refilling energy to the level's
		// cap.
		AdsManager.instance.EnergyVideo();
		EngineHost.Step(4);
		Assert.Equal(User.playerLevels[User.level].energy, User.GetEnergy());
	}

	[Fact]
	public void VideoArrivingAfterTheBlockerTimeoutIsDropped()
	{
		StartMenu();
		User.SetEnergy(1, false, false);

		FyberTestControl.NextAnswer = FyberTestAnswer.LateVideo;
		AdsManager.instance.EnergyVideo();
		// After 12.5 seconds the blocker has timed out and the no-connection message is showing.
		EngineHost.StepSeconds(12.5f);
		Assert.False(GUIManagerMenu.instance.adsBlocker.activeSelf);
		Assert.True(GUIManagerMenu.instance.noConnection.gameObject.activeSelf);
		// Three more seconds let the late video arrive; it is dropped, with no served event and no
		// reward.
		EngineHost.StepSeconds(3f);

		Assert.Equal("customADFail", Events().Last());
		Assert.DoesNotContain("customADServed", Events());
		Assert.Equal(1, User.GetEnergy());
		Assert.Equal(0, GameManager.instance.totalVideos);
	}

	// ------------------------------------------------------------------ analytics and notifications

	[Fact]
	public void FtueStepIsSentOnlyWhenItRises()
	{
		StartTitle();
		// The first title start records FTUE steps 1 and 2 and stores 2 as the highest step
		// reached.
		Assert.Equal(new object[] { 1, 2 }, DDNA.Recorded.Where(e => e.Name == "ftueLandmark").Select(e => e.Parameters["ftueStepNumber"]));
		Assert.Equal(2, PlayerPrefsX.GetInt("FTUE_STEP", 0));

		// The recorded events are cleared so that only the second run's events are checked.
		DDNA.Recorded.Clear();
		StartTitle();
		Assert.DoesNotContain("ftueLandmark", Events());
		// On this run a step already reached is logged as failed and not sent again.
		Assert.Contains("FTUE_STEP-FAILED: CargaPantallaSkull", EngineHost.Log);

		PassTitle();
		// Steps sent after passing the title must be above the stored 2.
		Assert.All(DDNA.Recorded.Where(e => e.Name == "ftueLandmark"), e => Assert.True((int)e.Parameters["ftueStepNumber"] > 2));
		Assert.Contains("ftueLandmark", Events());
	}

	[Fact]
	public void NotificationOfAKeyReplacesItsEarlierOneAndCanBeCancelled()
	{
		StartMenu();
		// This holds a reference to the live scheduled list, so later asserts see every change.
		List<UM_NotificationController.Notification> scheduled = Singleton<UM_NotificationController>.Instance.Scheduled;
		UM_NotificationController.Notification missYou = Assert.Single(scheduled);
		// Three days in seconds, which is 259200.
		Assert.Equal(3 * 24 * 3600, missYou.seconds);
		// The message is the localized text with each literal backslash-n turned into a newline.
		Assert.Equal(SmartLocalization.LanguageManager.Instance.GetTextValue("NOTIFICATION_SKULLS_MISS_YOU").Replace("\\n", "\n"), missYou.message);

		// Creating a notification with an existing key replaces the earlier one instead of adding
		// a second.
		NotificationsManager.CreateNotification("SKULLS_MISS_YOU", missYou.title, "again", 60);
		Assert.Equal("again", Assert.Single(scheduled).message);
		// The scheduled id is stored under "LocalNotification_" plus the key, which lets the
		// notification be cancelled by key.
		Assert.Equal(scheduled[0].id, PlayerPrefs.GetInt("LocalNotification_SKULLS_MISS_YOU"));

		NotificationsManager.CancelNotification("SKULLS_MISS_YOU");
		Assert.Empty(scheduled);
		// Cancelling removes both the scheduled notification and its stored key.
		Assert.False(PlayerPrefs.HasKey("LocalNotification_SKULLS_MISS_YOU"));

		NotificationsManager.CreateNotification("A", "t", "a", 10);
		NotificationsManager.CreateNotification("B", "t", "b", 20);
		Assert.Equal(2, scheduled.Count);
		// CancelAllNotifications clears every scheduled notification, whatever its key.
		NotificationsManager.CancelAllNotifications();
		Assert.Empty(scheduled);
	}
}
