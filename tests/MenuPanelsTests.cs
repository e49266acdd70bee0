/*
 * Drives the main menu through clicks and simulated time, then checks panel positions, active
 * flags, wallet values and recorded analytics events. Each test starts the menu, presses the same
 * button a player would, steps the engine by fixed amounts of seconds and asserts what must hold
 * at each point, so the step lengths act as timing windows around each transition. Static
 * shortcuts reach the menu and user singletons, and small helpers find buttons by child name, read
 * the last recorded event of a name and walk a map chest to its summary. The chest tests call
 * OpenMapChest before ToSummary, because the summary walk needs the panel that OpenMapChest
 * opened.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DeltaDNA;
using FyberPlugin;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The main menu's screens (GUIManagerMenu): the sliding and popping panels with their blockers
/// and screen analytics, the chest panel with its video extras, the ad blocker's timeout, the
/// settings, the player info bar with its energy refill, the buy-more panel and the level bar.
/// </summary>
public class MenuPanelsTests : GameTest
{
	/// <summary>
	/// Expression-bodied, so each use reads the instance that is current at that moment rather than
	/// one captured earlier.
	/// </summary>
	static GUIManagerMenu Menu => GUIManagerMenu.instance;
	static UserManager User => UserManager.instance;

	/// <summary>
	/// Uses Vector3's == operator, which in Unity is equality within a tiny tolerance, so a panel
	/// counts as in place only once its tween has finished.
	/// </summary>
	static bool At(GameObject go, Transform place) => go.transform.position == place.position;

	/// <summary>
	/// If the child is missing, Find returns null and GetComponent throws, which fails the test at
	/// the lookup.
	/// </summary>
	static Button ButtonIn(GameObject parent, string name) => parent.transform.Find(name).GetComponent<Button>();

	/// <summary>
	/// LINQ's Last throws when no event of that name was recorded, so asserting on its parameters
	/// also checks that the event happened.
	/// </summary>
	static GameEvent Last(string name) => DDNA.Recorded.Last(e => e.Name == name);

	/// <summary>
	/// Reads the Text that the localization component filled, so tests compare it against
	/// LanguageManager's value instead of a fixed string.
	/// </summary>
	static string Localized(LocalizedAsset label) => label.GetComponent<Text>().text;

	/// <summary>Unlocks the first map chest, as completing its level does, and taps it.</summary>
	static ChestPanel OpenMapChest()
	{
		// Skips slots without a chest type. The map chest test repeats this query to find the same
		// chest's info.
		MapChestButton chest = LevelManager.instance.chests.First(c => c.type != GachaManager.CHEST_TYPES.NO_CHEST);
		chest.UnlockChest();
		Click(chest.GetComponent<Button>());
		// The half second lets the chest panel open before callers use it.
		EngineHost.StepSeconds(0.5f);
		return Menu.chestPanelScript;
	}

	/// <summary>Opens the chest on the panel and taps through its cards to the summary.</summary>
	static void ToSummary(ChestPanel panel)
	{
		Click(panel.openButton);
		// Polls for up to 600 frames for the first card instead of stepping a fixed time before it
		// shows.
		Assert.True(EngineHost.StepUntil(() => panel.rewardCard.activeSelf, 600));
		// One tap per rolled reward moves past the last card. Fewer taps would leave a card
		// showing, and the summary assert would fail.
		for (int i = 0; i < GachaManager.instance.currentRewards.Count; i++)
			Click(panel.nextButton);
		EngineHost.StepSeconds(0.5f);
		Assert.True(panel.summaryPanel.activeSelf);
	}

	/// <summary>
	/// Each row pairs a screen with the screenNext value its opening should send. Null marks the
	/// quests screen, which must send no screenChange event at all.
	/// </summary>
	public static IEnumerable<object[]> SlidePanels()
	{
		yield return new object[] { "inventory", "inventario" };
		yield return new object[] { "darkBook", "darkbook" };
		yield return new object[] { "quests", null };
		yield return new object[] { "shop", "tienda" };
	}

	[Theory]
	[MemberData(nameof(SlidePanels))]
	public void SlidePanelHoldsItsBlockersUntilTheSlideEndsBothWays(string screen, string analyticsScreen)
	{
		StartMenu();
		(GameObject panel, GameObject blocker, Action open, Action close) = screen switch
		{
			"inventory" => (Menu.inventoryPanel, Menu.inventoryPanelBlocker, () => Click(Menu.inventoryButton), () => Click(Menu.inventoryPanelScript.backButton)),
			"darkBook" => (Menu.darkBookPanel, Menu.darkBookPanelBlocker, () => Click(Menu.darkBookButton), () => Click(ButtonIn(Menu.darkBookPanel, "BackButton"))),
			"quests" => (Menu.questPanel, Menu.questPanelBlocker, () => Click(ButtonIn(Menu.leftUI, "QuestsButton")), () => Click(ButtonIn(Menu.questPanel, "BackButton"))),
			_ => (Menu.shopPanel, Menu.shopPanelBlocker, (Action)(() => Click(ButtonIn(Menu.playerInfoPanel, "GoldShortcut"))), (Action)(() => Click(Menu.shopPanelScript.backButton))),
		};
		// Counted before opening, so the quests row can check that the open added no screenChange
		// event.
		int screens = Events().Count(e => e == "screenChange");

		// Right after the click the panel is active but still parked at downPosIphone, which is
		// where its slide starts.
		open();
		Assert.True(panel.activeSelf && At(panel, Menu.downPosIphone));
		// The slide ends between 0.85 and 0.95 s. At 0.85 both blockers are still up and the panel
		// is short of normalPos. By 0.95 both are down and the panel, the main panel and the left
		// UI have all reached their places.
		EngineHost.StepSeconds(0.85f);
		Assert.True(blocker.activeSelf && Menu.mainBlockerPanel.activeSelf);
		Assert.False(At(panel, Menu.normalPos));
		EngineHost.StepSeconds(0.1f);
		Assert.False(blocker.activeSelf || Menu.mainBlockerPanel.activeSelf);
		Assert.True(At(panel, Menu.normalPos) && At(Menu.mainPanel, Menu.upPosIphone) && At(Menu.leftUI, Menu.leftPanelLeftPos));
		if (analyticsScreen == null)
			Assert.Equal(screens, Events().Count(e => e == "screenChange"));
		else
			Assert.Equal(analyticsScreen, Last("screenChange").Parameters["screenNext"]);
		// The extra second lets all motion settle, so the close starts from a still state.
		EngineHost.StepSeconds(1f);

		// Closing mirrors opening. For the first 0.85 s the panel stays active behind both
		// blockers. By 0.95 s all three are off and the main panel is back at normalPos. Only 0.6
		// s later is the info bar shown again at playerInfoPos, with the left UI back at
		// leftPanelPos.
		close();
		EngineHost.StepSeconds(0.85f);
		Assert.True(panel.activeSelf && blocker.activeSelf && Menu.mainBlockerPanel.activeSelf);
		EngineHost.StepSeconds(0.1f);
		Assert.False(panel.activeSelf || blocker.activeSelf || Menu.mainBlockerPanel.activeSelf);
		Assert.True(At(Menu.mainPanel, Menu.normalPos));
		EngineHost.StepSeconds(0.6f);
		Assert.True(Menu.playerInfoPanel.activeSelf && At(Menu.playerInfoPanel, Menu.playerInfoPos) && At(Menu.leftUI, Menu.leftPanelPos));
	}

	[Fact]
	public void ShopFromInventoryMovesOnlyTheInfoBarAndClosesBackToTheInventory()
	{
		StartMenu();
		Click(Menu.inventoryButton);
		EngineHost.StepSeconds(2f);

		// Opened over the inventory, the shop raises neither its own blocker nor the main one.
		// Only the info bar moves: it is up at playerInfoUpPos by 0.45 s and back at playerInfoPos
		// once the shop is in place.
		Click(ButtonIn(Menu.playerInfoPanel, "GemsShortcut"));
		Assert.False(Menu.shopPanelBlocker.activeSelf || Menu.mainBlockerPanel.activeSelf);
		EngineHost.StepSeconds(0.45f);
		Assert.True(At(Menu.playerInfoPanel, Menu.playerInfoUpPos));
		EngineHost.StepSeconds(1.6f);
		Assert.True(At(Menu.shopPanel, Menu.normalPos) && At(Menu.playerInfoPanel, Menu.playerInfoPos));
		// The inventory stays open beneath the shop, and the main panel stays up.
		Assert.True(Menu.inventoryPanel.activeSelf && At(Menu.mainPanel, Menu.upPosIphone));
		// The gems shortcut leaves the shop's scroll bar at 0.3, and closing the shop puts it back
		// at 1.
		Assert.Equal(0.3f, Menu.shopPanelScript.scrollBar.value);
		Assert.Equal("atajo_hardcoin", Last("useGUI").Parameters["guiInteractor"]);

		// Back returns to the inventory, not to the map: the main panel stays up and the left UI
		// stays out at leftPanelLeftPos.
		Click(Menu.shopPanelScript.backButton);
		EngineHost.StepSeconds(2f);
		Assert.False(Menu.shopPanel.activeSelf);
		Assert.Equal(1f, Menu.shopPanelScript.scrollBar.value);
		Assert.True(Menu.inventoryPanel.activeSelf && At(Menu.inventoryPanel, Menu.normalPos) && At(Menu.playerInfoPanel, Menu.playerInfoPos));
		Assert.True(At(Menu.mainPanel, Menu.upPosIphone) && At(Menu.leftUI, Menu.leftPanelLeftPos));
	}

	[Fact]
	public void SettingsPopInTurnMusicAndSoundsOffAndOnSaveThemAndShrinkAway()
	{
		StartMenu();
		Click(ButtonIn(Menu.settingsUI, "SettingsButton"));
		SettingsPanel settings = Menu.settingsPanel.GetComponent<SettingsPanel>();
		// The popup starts at scale zero behind the blocker and reaches full scale 0.35 s later.
		Assert.True(Menu.blockerPanel.activeSelf && Menu.settingsPanel.transform.localScale == Vector3.zero);
		EngineHost.StepSeconds(0.35f);
		Assert.True(Menu.settingsPanel.transform.localScale == Vector3.one);

		// Sounds off, then music off and on again, leaves sound at 0 and music at 1, both in
		// SoundManager and in the saved prefs. The -1 default would reveal a key that was never
		// saved.
		Click(settings.soundsOffButton);
		Click(settings.musicOffButton);
		Click(settings.musicOnButton);
		Assert.Equal((0f, 1f), (SoundManager.instance.soundVolume, SoundManager.instance.musicVolume));
		Assert.Equal((0f, 1f), (PlayerPrefsX.GetFloat("SOUND_ACTIVE", -1), PlayerPrefsX.GetFloat("MUSIC_ACTIVE", -1)));
		Click(settings.soundsOnButton);
		Assert.Equal(1f, PlayerPrefsX.GetFloat("SOUND_ACTIVE", -1));

		// On close the blocker drops at once, while the panel stays active to shrink and turns
		// inactive 0.35 s later.
		Click(settings.closeButton);
		Assert.False(Menu.blockerPanel.activeSelf);
		Assert.True(Menu.settingsPanel.activeSelf);
		EngineHost.StepSeconds(0.35f);
		Assert.False(Menu.settingsPanel.activeSelf);
	}

	[Fact]
	public void MapButtonSlidesUpTheLevelPanelWithItsCostAndItClosesDown()
	{
		StartMenu();
		LevelManager.LevelInfo level = LevelManager.instance.levels[0];
		// Tapping an uncompleted level sends a useGUI event named after the level. It also raises
		// the blocker and slides the panel up from downPosIphone to normalPos within 0.4 s.
		Click(level.lvlButton.notCompletedButton);
		LevelSelectedPanel panel = Menu.levelSelectedPanelScript;
		Assert.Equal("nivel_" + level.levelInfoData.levelName, Last("useGUI").Parameters["guiInteractor"]);
		Assert.True(Menu.blockerPanel.activeSelf && At(Menu.levelSelectedPanel, Menu.downPosIphone));
		EngineHost.StepSeconds(0.4f);
		Assert.True(At(Menu.levelSelectedPanel, Menu.normalPos));
		// The panel shows the easy difficulty's energy cost and coin reward.
		Assert.Equal(level.energyNeeded.easy.ToString(), panel.energyNeeded.text);
		Assert.Equal(level.coinsReward.easy.ToString(), panel.coinsReward.text);

		// Closing drops the blocker at once, and the panel turns inactive 0.4 s later.
		Click(panel.closeButton);
		Assert.False(Menu.blockerPanel.activeSelf);
		EngineHost.StepSeconds(0.4f);
		Assert.False(Menu.levelSelectedPanel.activeSelf);
	}

	[Fact]
	public void PlayerLevelButtonSlidesUpWhatTheLevelGives()
	{
		StartMenu();
		Click(ButtonIn(Menu.playerUI, "PlayerLevelButton"));
		LevelUnlockPanel panel = Menu.levelUnlockPanelScript;
		// playerLevels is indexed by the zero-based level, while the panel shows level + 1.
		UserManager.PlayerLevel level = User.playerLevels[User.level];
		Assert.Equal("unlock_panel", Last("useGUI").Parameters["guiInteractor"]);
		EngineHost.StepSeconds(0.4f);
		Assert.True(Menu.blockerPanel.activeSelf && At(Menu.levelUnlockPanel, Menu.normalPos));
		Assert.Equal(((User.level + 1).ToString(), level.energy.ToString()), (panel.levelText.text, panel.energyText.text));
		// The first icon and star text match the level's first item. Only as many icons are active
		// as the level lists items.
		Assert.Equal(InventoryPanel.GetItemInfo(level.items[0].type).gameIcon, panel.itemIcons[0].sprite);
		Assert.Equal(level.items[0].stars.ToString(), panel.itemStars[0].text);
		Assert.Equal(level.items.Count, panel.itemIcons.Count(i => i.gameObject.activeSelf));

		Click(ButtonIn(Menu.levelUnlockPanel, "CloseButton"));
		Assert.False(Menu.blockerPanel.activeSelf);
		EngineHost.StepSeconds(0.4f);
		Assert.False(Menu.levelUnlockPanel.activeSelf);
	}

	[Fact]
	public void LevelBarShowsStarsWithinTheLevelWithSeparatorsAndItemMarks()
	{
		StartMenu();
		// Adding one star more than the first threshold puts the player on level 2, one star into
		// it.
		User.AddStar(User.starLevels[0] + 1);
		EngineHost.Step();

		// Progress counts from starLevels[0] to starLevels[1]. With thresholds of 10 and 20, for
		// example, the span is 10, the fill is 0.1 and the text reads 1/10.
		int from = User.starLevels[0], span = User.starLevels[1] - from;
		// Each star's width on the bar is the back's width less 9, divided by the span. An item
		// mark therefore sits at step times its star count.
		float step = (Menu.levelBack.rectTransform.rect.width - 9f) / span;
		UserManager.PlayerLevelItem item = User.playerLevels[1].items[0];
		Assert.Equal("2", Menu.playerLevel.text);
		Assert.Equal(1f / span, Menu.levelFill.fillAmount, 4);
		Assert.Equal("1/" + span, Menu.starsInfo.text);

		// Active children of the separator are either plain separators or item marks carrying a
		// sprite. A span of N stars needs N - 1 separators, and exactly one mark is expected, for
		// the single item of playerLevels[1].
		Transform[] marks = Menu.starsSeparator.transform.Cast<Transform>().Where(t => t.gameObject.activeSelf).ToArray();
		Image[] icons = marks.Select(t => t.GetComponent<Image>()).Where(i => i != null && i.sprite != null).ToArray();
		Assert.Equal(span - 1, marks.Length - icons.Length);
		Assert.Equal(InventoryPanel.GetItemInfo(item.type).gameIcon, icons.Single().sprite);
		Assert.Equal(step * item.stars, icons.Single().transform.localPosition.x, 3);
		// The unlock panel already holds the energy of playerLevels[1] without being opened.
		Assert.Equal(User.playerLevels[1].energy.ToString(), Menu.levelUnlockPanelScript.energyText.text);
	}

	[Fact]
	public void MapChestRollsItsRewardsGivesThemAndShowsThemCardByCard()
	{
		StartMenu();
		// Read before opening, because the chest's gold and gems are credited when it opens,
		// before any card is shown.
		int gold = User.gold, gems = User.gems;
		ChestPanel panel = OpenMapChest();
		GachaManager gacha = GachaManager.instance;
		// Repeats OpenMapChest's query to find the opened chest's type and its entry in
		// GachaManager.
		GachaManager.ChestInfo info = gacha.chests.Single(c => c.type == LevelManager.instance.chests.First(m => m.type != GachaManager.CHEST_TYPES.NO_CHEST).type);

		Assert.Contains("cofre_mapa", Events());
		Assert.Equal("cofre", Last("screenChange").Parameters["screenNext"]);
		Assert.True(Menu.chestPanel.activeSelf && !Menu.playerInfoPanel.activeSelf && !Menu.mainPanel.activeSelf);
		// The GUI camera's culling mask reads 32 while the chest shows and 288 after continue. The
		// test pins both values.
		Assert.Equal(32, Menu.guiCamera.cullingMask);
		Assert.Equal(info.items, gacha.currentRewards.Count);
		Assert.InRange(gacha.goldReward, info.minGold, info.maxGold);
		Assert.Equal((gold + gacha.goldReward, gems + gacha.gemsReward), (User.gold, User.gems));
		// Every rolled item's element is already unlocked in ElementsStore before any card is
		// shown.
		Assert.All(gacha.currentRewards, r => Assert.Equal(ELEMENT_STATE.UNLOCKED, ElementsStore.instance.GetElement(r.element.GetComponent<ItemInfo>().previewElementType).state));

		Click(panel.openButton);
		Assert.True(EngineHost.StepUntil(() => panel.rewardCard.activeSelf, 600));
		// The first card shows the first reward's name key, and its amount as x followed by the
		// number.
		Assert.Equal(gacha.currentRewards[0].element.GetComponent<ItemInfo>().objectName, panel.rewardName.localizedKey);
		Assert.Equal("x" + gacha.currentRewards[0].amount, panel.rewardAmount.text);
		for (int i = 0; i < gacha.currentRewards.Count; i++)
			Click(panel.nextButton);
		Assert.True(panel.summaryPanel.activeSelf && !panel.rewardCard.activeSelf);
		Assert.Equal(gacha.goldReward.ToString(), panel.goldText.text);
		// A map chest's summary offers both video extras.
		Assert.True(panel.itemExtraButton.gameObject.activeSelf && panel.multiplyGoldButton.gameObject.activeSelf);

		Click(panel.continueButton);
		Assert.False(Menu.chestPanel.activeSelf);
		Assert.True(Menu.mainPanel.activeSelf && Menu.playerInfoPanel.activeSelf);
		Assert.Equal(288, Menu.guiCamera.cullingMask);
		Assert.Equal("mapa", Last("screenChange").Parameters["screenNext"]);
	}

	[Fact]
	public void LevelChestAfterVictoryGivesTheLevelsGoldAndItem()
	{
		StartFirstLevel();
		LevelManager.LevelInfo level = LevelManager.instance.levels[0];
		LevelManager.ItemReward item = LevelManager.instance.currentItemReward;
		// Single throws unless exactly one arrow entry matches the reward's item type.
		int gold = User.gold, arrows = User.arrows.Single(a => a.arrow.type == item.item).amount;
		GUIManager gui = LevelSettings.instance.guiManager;
		// Forcing the win and then waiting 3 s lets the victory screen show before its rewards
		// button is tapped.
		gui.ForceVictory();
		EngineHost.StepSeconds(3f);

		// The button loads the menu scene and opens the chest panel with one reward, the level's
		// item. The level's easy coins and the item's amount are added to the counts read before
		// the win.
		Click(gui.victoryRewardsButton);
		EngineHost.StepSeconds(1f);
		Assert.Equal(Scenes.Menu, EngineHost.ActiveScene);
		Assert.True(Menu.chestPanel.activeSelf);
		Assert.Equal(item.item, GachaManager.instance.currentRewards.Single().element.GetComponent<ItemInfo>().previewElementType);
		Assert.Equal(gold + level.coinsReward.easy, User.gold);
		Assert.Equal(arrows + item.amount, User.arrows.Single(a => a.arrow.type == item.item).amount);
	}

	[Fact]
	public void ShopChestKeepsTheShopUpAndOffersNoVideo()
	{
		StartMenu();
		Click(ButtonIn(Menu.playerInfoPanel, "GemsShortcut"));
		EngineHost.StepSeconds(2f);
		// Buying a wooden chest goes through the buy-more confirmation. The chest panel then opens
		// over the shop, which stays active.
		Click(ButtonIn(Menu.shopPanelScript.content.gameObject, "WoodenChest"));
		Click(Menu.buyMorePanelScript.buyMoreButton);
		EngineHost.StepSeconds(0.5f);
		ChestPanel panel = Menu.chestPanelScript;
		Assert.True(Menu.chestPanel.activeSelf && Menu.shopPanel.activeSelf);

		ToSummary(panel);
		// A bought chest's summary offers neither video extra.
		Assert.False(panel.itemExtraButton.gameObject.activeSelf || panel.multiplyGoldButton.gameObject.activeSelf);

		// Continue returns to the shop with the info bar shown and sends a screenChange with the
		// chest's screen name.
		Click(panel.continueButton);
		Assert.True(Menu.shopPanel.activeSelf && Menu.playerInfoPanel.activeSelf);
		Assert.Equal("cofre", Last("screenChange").Parameters["screenNext"]);
	}

	[Fact]
	public void MultiplyGoldVideoGivesTheChestsGoldAgain()
	{
		StartMenu();
		ChestPanel panel = OpenMapChest();
		ToSummary(panel);
		// Read at the summary, after the chest's own gold was given, so only the extra gold is
		// measured.
		int gold = User.gold;

		Click(panel.multiplyGoldButton);
		// The ad blocker is up during the video. Five frames are enough here for the video to end
		// and the reward to be given.
		Assert.True(Menu.adsBlocker.activeSelf);
		EngineHost.Step(5);
		Assert.Equal(gold + GachaManager.instance.extraGoldReward, User.gold);
		// The summary's gold text then shows the chest's gold plus the extra.
		Assert.Equal((GachaManager.instance.goldReward + GachaManager.instance.extraGoldReward).ToString(), panel.goldText.text);
		Assert.False(panel.multiplyGoldButton.gameObject.activeSelf || Menu.adsBlocker.activeSelf);
		// Only the used offer disappears; the item offer stays.
		Assert.True(panel.itemExtraButton.gameObject.activeSelf);
		Assert.Equal("extraGold", Last("customADSuccess").Parameters["customADName"]);
	}

	[Fact]
	public void ItemExtraVideoGivesTheExtraItemAndShowsItsCard()
	{
		StartMenu();
		ChestPanel panel = OpenMapChest();
		ToSummary(panel);
		// The extra reward can already be read at the summary, before its video is played.
		ItemInfo extra = GachaManager.instance.extraReward.element.GetComponent<ItemInfo>();

		Click(panel.itemExtraButton);
		EngineHost.Step(5);
		Assert.Equal(ELEMENT_STATE.UNLOCKED, ElementsStore.instance.GetElement(extra.previewElementType).state);
		// After the video the extra item is unlocked and shown on its own card, and its offer is
		// gone.
		Assert.True(panel.rewardCard.activeSelf);
		Assert.Equal(extra.objectName, panel.rewardName.localizedKey);
		Assert.False(panel.itemExtraButton.gameObject.activeSelf);
		Assert.Equal("extraCard", Last("customADSuccess").Parameters["customADName"]);
	}

	[Fact]
	public void EachVideoExtraIsGivenOncePerChest()
	{
		StartMenu();
		ChestPanel panel = OpenMapChest();
		ToSummary(panel);
		Click(panel.multiplyGoldButton);
		EngineHost.Step(5);
		Click(panel.itemExtraButton);
		EngineHost.Step(5);
		// The next tap leaves the extra card and returns to the summary.
		Click(panel.nextButton);
		EngineHost.StepSeconds(0.5f);
		Assert.False(panel.itemExtraButton.gameObject.activeSelf || panel.multiplyGoldButton.gameObject.activeSelf);
		// Neither offer comes back. The doubled total means the extra gold equals the chest's
		// gold.
		Assert.Equal((GachaManager.instance.goldReward * 2).ToString(), panel.goldText.text);
	}

	[Theory]
	[InlineData(FyberTestAnswer.InterruptedVideo)]
	[InlineData(FyberTestAnswer.ErrorVideo)]
	public void InterruptedOrFailedVideoGivesNothingAndKeepsTheOffer(FyberTestAnswer answer)
	{
		StartMenu();
		ChestPanel panel = OpenMapChest();
		ToSummary(panel);
		int gold = User.gold;

		// Set before the click, so that this video ends with the given answer.
		FyberTestControl.NextAnswer = answer;
		Click(panel.multiplyGoldButton);
		EngineHost.Step(5);
		Assert.Equal(gold, User.gold);
		Assert.True(panel.multiplyGoldButton.gameObject.activeSelf);
		// Both answers leave the gold unchanged, keep the offer and log the same message. Only an
		// interrupted video sends customADInterrupt, and neither answer sends customADSuccess.
		Assert.Contains("Video not finished, no reward: MULTIPLY_GOLD", EngineHost.Log);
		Assert.Equal(answer == FyberTestAnswer.InterruptedVideo, Events().Contains("customADInterrupt"));
		Assert.DoesNotContain("customADSuccess", Events());
	}

	[Fact]
	public void AdBlockerGivesUpAfter12SecondsWithTheNoConnectionNotice()
	{
		StartMenu();
		ChestPanel panel = OpenMapChest();
		ToSummary(panel);
		int gold = User.gold;

		// With no fill, only the blocker's timeout ends the wait. The blocker is still up at 11.9
		// s and gone by 12.1 s, when the no-connection notice shows and AdsManager's cancelVideo
		// is set.
		FyberTestControl.NextAnswer = FyberTestAnswer.NoFill;
		Click(panel.multiplyGoldButton);
		EngineHost.StepSeconds(11.9f);
		Assert.True(Menu.adsBlocker.activeSelf);
		Assert.False(Menu.noConnection.gameObject.activeSelf);
		EngineHost.StepSeconds(0.2f);
		Assert.False(Menu.adsBlocker.activeSelf);
		Assert.True(Menu.noConnection.gameObject.activeSelf && AdsManager.instance.cancelVideo);
		// The notice hides again within 3.5 s, no gold was given and the offer stays.
		EngineHost.StepSeconds(3.5f);
		Assert.False(Menu.noConnection.gameObject.activeSelf);
		Assert.Equal(gold, User.gold);
		Assert.True(panel.multiplyGoldButton.gameObject.activeSelf);

		// The label's pulse ended with the blocker: opened again, it waits to pop in from nothing.
		Click(panel.multiplyGoldButton);
		EngineHost.Step();
		Assert.Equal(Vector3.zero, Menu.loadingLabel.localScale);
	}

	[Fact]
	public void ChestUpgradePopsInAfterTheChestThatEndsAWorld()
	{
		StartMenu();
		ChestPanel panel = OpenMapChest();
		ToSummary(panel);
		// Set before continue so that the upgrade popup follows the chest. Afterwards the value
		// reads WORLD1, and only the second of three world elements is shown.
		Menu.chestUpgradeWorld = ChestUpgradePanel.WORLDS.WORLD2;

		Click(panel.continueButton);
		Assert.Equal(ChestUpgradePanel.WORLDS.WORLD1, Menu.chestUpgradeWorld);
		// The popup pops in from scale zero behind the blocker and reaches full scale within 0.6
		// s.
		Assert.True(Menu.blockerPanel.activeSelf && Menu.chestUpgradePanel.transform.localScale == Vector3.zero);
		Assert.Equal(new[] { false, true, false }, Menu.chestUpgradePanelScript.worldElements.Select(w => w.activeSelf));
		EngineHost.StepSeconds(0.6f);
		Assert.True(Menu.chestUpgradePanel.transform.localScale == Vector3.one);

		// Closing drops the blocker at once, and the popup turns inactive 0.35 s later.
		Click(ButtonIn(Menu.chestUpgradePanel, "CloseButton"));
		Assert.False(Menu.blockerPanel.activeSelf);
		EngineHost.StepSeconds(0.35f);
		Assert.False(Menu.chestUpgradePanel.activeSelf);
	}

	[Fact]
	public void EquipmentRoomSwapsInOnTheFadeAndGoesToBattleOnlyWithTheEnergy()
	{
		StartMenu();
		Click(LevelManager.instance.levels[0].lvlButton.notCompletedButton);
		int need = LevelManager.instance.levels[0].energyNeeded.easy;
		// Play swaps in the equipment room on a fade. The room is still hidden at the click and is
		// shown 0.5 s later with the info bar hidden.
		Click(Menu.levelSelectedPanelScript.playButton);
		Assert.False(Menu.equipmentPanel.activeSelf);
		EngineHost.StepSeconds(0.5f);
		Assert.True(Menu.equipmentPanel.activeSelf && !Menu.playerInfoPanel.activeSelf);
		Assert.Equal("armeria", Last("screenChange").Parameters["screenNext"]);

		// Back swaps the room out on the same fade and brings the info bar back.
		Click(Menu.equipmentPanelScript.backButton);
		EngineHost.StepSeconds(0.5f);
		Assert.True(!Menu.equipmentPanel.activeSelf && Menu.playerInfoPanel.activeSelf);

		Click(Menu.levelSelectedPanelScript.playButton);
		EngineHost.StepSeconds(1f);
		// With one point less than the level's easy cost, going to battle spends nothing and stays
		// in the menu with the room open.
		User.SetEnergy(need - 1, false, false);
		Click(Menu.equipmentPanelScript.goToBattleButton);
		EngineHost.StepSeconds(1f);
		Assert.Equal(need - 1, User.GetEnergy());
		Assert.True(Menu.equipmentPanel.activeSelf);
		Assert.Equal(Scenes.Menu, EngineHost.ActiveScene);

		// With exactly the cost, energy drops to zero on the tap and the spent amount is stored in
		// energySelected. The level scene then loads within 3600 frames.
		User.SetEnergy(need, false, false);
		Click(Menu.equipmentPanelScript.goToBattleButton);
		Assert.Equal(0, User.GetEnergy());
		Assert.Equal(need, LevelManager.instance.energySelected);
		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene == Scenes.Level, 3600));
	}

	[Fact]
	public void InfoBarShowsTheWalletAndOffersRefillOnlyBelowTheCap()
	{
		StartMenu();
		PlayerInfoPanel info = Menu.playerInfoPanelScript;
		// The energy cap is the current level's energy. At full energy the text reads max/max, and
		// neither the refill button nor the timer shows.
		int max = User.playerLevels[User.level].energy;
		Assert.Equal((User.gold.ToString(), User.gems.ToString(), max + "/" + max), (info.goldAmount.text, info.gemsAmount.text, info.energyAmount.text));
		Assert.False(info.buyEnergyButton.gameObject.activeSelf || info.timerObject.activeSelf);

		// Dropping below the cap shows both. The bar updates on SetEnergy and ModifyGems without
		// any stepping.
		User.SetEnergy(max - 3, false, false);
		User.ModifyGems(5);
		Assert.Equal((User.gems.ToString(), (max - 3) + "/" + max), (info.gemsAmount.text, info.energyAmount.text));
		Assert.True(info.buyEnergyButton.gameObject.activeSelf && info.timerObject.activeSelf);
	}

	[Fact]
	public void RefillWithEnoughGemsFillsTheEnergyForTheMissingPoints()
	{
		StartMenu();
		int max = User.playerLevels[User.level].energy, gems = User.gems;
		// The missing points are chosen so the gems cover them exactly. With 25 gems at 2 per
		// point, for example, 12 points are missing and the cost is 24.
		int missing = gems / User.gemsPerEnergy, cost = missing * User.gemsPerEnergy;
		User.SetEnergy(max - missing, false, false);

		Click(Menu.playerInfoPanelScript.buyEnergyButton);
		BuyMorePanel buy = Menu.buyMorePanelScript;
		Assert.Equal("muestra_refillEnergia", Last("useGUI").Parameters["guiInteractor"]);
		Assert.True(Menu.buyMorePanel.activeSelf);
		Assert.Equal(cost.ToString(), buy.cost.text);
		// The panel's title and question come from the energy refill keys.
		Assert.Equal(LanguageManager.Instance.GetTextValue("REFILL_ENERGY_LABEL"), Localized(buy.title));
		Assert.Equal(LanguageManager.Instance.GetTextValue("REFILL_ENERGY_QUESTION"), Localized(buy.question));

		Click(buy.buyMoreButton);
		// Confirming fills energy to the cap and takes exactly the cost. The buy event's
		// transaction name ends with the cap.
		Assert.Equal((max, gems - cost), (User.GetEnergy(), User.gems));
		Assert.Equal("ENERGY_ENERGY_" + max, Last("buy").Parameters["transactionName"]);
		// The panel closes 0.4 s after the purchase.
		EngineHost.StepSeconds(0.4f);
		Assert.False(Menu.buyMorePanel.activeSelf);
	}

	[Fact]
	public void RefillWithoutEnoughGemsClosesTheLevelPanelAndOpensTheGemShop()
	{
		StartMenu();
		User.SetEnergy(0, false, false);
		int gems = User.gems;
		// Precondition: a full refill from zero costs more gems than the player has.
		Assert.True(User.playerLevels[User.level].energy * User.gemsPerEnergy > gems);
		Click(LevelManager.instance.levels[0].lvlButton.notCompletedButton);
		// At zero energy the level panel's play button is disabled.
		Assert.False(Menu.levelSelectedPanelScript.playButton.interactable);

		Click(Menu.playerInfoPanelScript.buyEnergyButton);
		// Confirming without enough gems buys nothing and sends no buy event. Instead it closes
		// the level panel, the buy panel and the blocker, and slides in the shop with its scroll
		// bar at 0.3.
		Click(Menu.buyMorePanelScript.buyMoreButton);
		EngineHost.StepSeconds(2f);
		Assert.Equal((0, gems), (User.GetEnergy(), User.gems));
		Assert.DoesNotContain("buy", Events());
		Assert.False(Menu.levelSelectedPanel.activeSelf || Menu.buyMorePanel.activeSelf || Menu.blockerPanel.activeSelf);
		Assert.True(Menu.shopPanel.activeSelf && At(Menu.shopPanel, Menu.normalPos));
		Assert.Equal(0.3f, Menu.shopPanelScript.scrollBar.value);
		Assert.Equal("tienda", Last("screenChange").Parameters["screenNext"]);
	}

	[Fact]
	public void BuyMoreConfirmRunsOnlyTheLatestAction()
	{
		StartMenu();
		int max = User.playerLevels[User.level].energy;
		User.SetEnergy(max - 1, false, false);
		Click(Menu.playerInfoPanelScript.buyEnergyButton);
		// An energy refill offer is opened and dismissed first, so the confirm button already had
		// an energy action bound.
		Click(Menu.buyMorePanelScript.closeButton);
		EngineHost.StepSeconds(0.4f);
		Assert.False(Menu.buyMorePanel.activeSelf);

		ShopPanel shop = Menu.shopPanelScript;
		int gold = User.gold, gems = User.gems;
		// The shop's first gold pack then rebinds the panel. Confirming turns gems into gold and
		// leaves energy at max - 1, so the earlier refill did not run.
		Click(ButtonIn(shop.content.gameObject, "Gold1"));
		Assert.Equal(LanguageManager.Instance.GetTextValue("GOLD1_NAME"), Localized(Menu.buyMorePanelScript.title));
		Assert.Equal(shop.firstGoldCost.ToString(), Menu.buyMorePanelScript.cost.text);
		Click(Menu.buyMorePanelScript.buyMoreButton);
		Assert.Equal((gold + shop.firstGoldReward, gems - shop.firstGoldCost, max - 1), (User.gold, User.gems, User.GetEnergy()));
	}
}
