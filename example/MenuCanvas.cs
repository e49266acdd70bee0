using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The menu canvas (GUIManagerMenu and everything it opens): the map with its 18 levels and their
/// chests, the player info bar, the inventory, the equipment room, the shop, the quests, the
/// settings, the chest, level and buy panels, and the buttons that open and close them.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// Map fills these and SetLevels reads them by level index, so Map must run before SetLevels.
	/// </summary>
	static MapElementButton[] mapButtons;
	static MapChestButton[] mapChests;

	static void MenuCanvas(GUIManagerMenu menu)
	{
		// The map is built first, while the main panel is still shown; the panel is hidden at the
		// end with the rest.
		Map(menu);
		Transitions(menu);

		Add<Image>(menu.adsBlocker);
		Fader(menu.fadeBlack);
		menu.loadingScreen = LoadingScreen(prefabs);

		PlayerInfo(Add<PlayerInfoPanel>(menu.playerInfoPanel), menu);
		Inventory(Add<InventoryPanel>(menu.inventoryPanel));
		Equipment(Add<EquipmentPanel>(menu.equipmentPanel), menu);
		Shop(Add<ShopPanel>(menu.shopPanel));
		Quests(Add<QuestPanel>(menu.questPanel), menu);
		Settings(Add<SettingsPanel>(menu.settingsPanel));
		Add<BuyMorePanel>(menu.buyMorePanel);
		Add<LevelSelectedPanel>(menu.levelSelectedPanel);

		ChestPanel chest = Wiring.Add<ChestPanel>(menu.chestPanel, 3, "chestPrefab");
		// The chest model under the panel replaces the value Wiring set and stays hidden as a
		// template.
		chest.chestPrefab = Child<ChestModel>(chest, "Chest");
		chest.chestPrefab.chains = new[] { Child<MeshRenderer>(chest.chestPrefab, "Chain1"), Child<MeshRenderer>(chest.chestPrefab, "Chain2") };
		Hide(chest.chestPrefab);
		// One look per chest type, so every value of CHEST_TYPES, NO_CHEST included, has its own
		// chains material.
		foreach (GachaManager.CHEST_TYPES type in Enum.GetValues(typeof(GachaManager.CHEST_TYPES)))
			chest.looks.Add(new ChestPanel.ChestLook { type = type, chains = new Material((Shader)null) { name = "Chains_" + type } });

		ChestUpgradePanel upgrade = Add<ChestUpgradePanel>(menu.chestUpgradePanel);
		// World1 to World3 match the three worlds of six levels each that SetLevels makes.
		for (int i = 0; i < 3; i++)
			upgrade.worldElements.Add(Child(upgrade, "World" + (i + 1)));
		Button(upgrade, "CloseButton", menu.CloseChestUpgradePanel);

		LevelUnlockPanel unlock = Add<LevelUnlockPanel>(menu.levelUnlockPanel);
		// Three icons and three star labels, one pair per slot, kept in step by index.
		for (int i = 0; i < 3; i++)
		{
			unlock.itemIcons.Add(Child<Image>(unlock, "ItemIcon" + (i + 1)));
			unlock.itemStars.Add(Label(unlock, "ItemStars" + (i + 1)));
		}
		Button(unlock, "CloseButton", menu.CloseLevelUnlockPanel);
		Button(menu.playerUI.transform, "PlayerLevelButton", menu.OpenLevelUnlockPanel);

		// The separator and the item are templates for the stars bar, so they stay hidden.
		Hide(menu.starsSeparator.separatorPrefab, menu.starsSeparator.itemPrefab.gameObject);

		Click(menu.inventoryButton, menu.OpenInventoryPanel);
		Click(menu.darkBookButton, menu.OpenDarkBookPanel);
		Click(menu.shopButton, menu.OpenShopPanelMenu);
		Button(menu.settingsUI.transform, "SettingsButton", menu.OpenSettingsPanel);
		Button(menu.leftUI.transform, "QuestsButton", menu.OpenQuestsPanel);
		Button(menu.darkBookPanel.transform, "BackButton", menu.HideDarkBookPanel);
		Button(menu.creditsPanel.transform, "CloseButton", menu.CloseCreditsPanel);
		Button(menu.rateUsPanel.transform, "RateButton", () => GameManager.instance.DoRateUs());
		Button(menu.rateUsPanel.transform, "CloseButton", menu.CloseRateUs);

		// Panels, blockers and notices start hidden; the menu opens them.
		Hide(menu.mainPanel, menu.inventoryPanel, menu.darkBookPanel, menu.shopPanel, menu.questPanel,
			menu.settingsPanel, menu.chestPanel, menu.chestUpgradePanel, menu.creditsPanel, menu.levelUnlockPanel,
			menu.levelSelectedPanel, menu.equipmentPanel, menu.buyMorePanel, menu.rateUsPanel, menu.adsBlocker,
			menu.blockerPanel, menu.mainBlockerPanel, menu.darkBookPanelBlocker, menu.inventoryPanelBlocker,
			menu.shopPanelBlocker, menu.questPanelBlocker, menu.levelSelectedPanelBlocker, menu.equipmentPanelBlocker,
			menu.levelUnlockPanelBlocker, menu.playerInfoPanel, menu.canUpgradeIcon);
		Hide(menu.chestBackground, menu.noConnection);
	}

	/// <summary>
	/// Where the panels and the map's side UI rest on screen and where they wait off screen (the
	/// panels above or below, by the device's form, the side UI beyond its own edge), with the side
	/// UI, the info bar and the level bar's background at rest.
	/// </summary>
	static void Transitions(GUIManagerMenu menu)
	{
		// The phone's waiting spots are 1080 above and below the middle and the tablet's 1440;
		// panels slide from these.
		menu.upPosIphone.localPosition = new Vector3(0f, 1080f, 0f);
		menu.downPosIphone.localPosition = new Vector3(0f, -1080f, 0f);
		menu.upPosIpad.localPosition = new Vector3(0f, 1440f, 0f);
		menu.downPosIpad.localPosition = new Vector3(0f, -1440f, 0f);
		// Each side part waits 240 units beyond its rest spot: up for the player, the info bar and
		// settings, left for the left UI, right for the chest.
		menu.playerPos.localPosition = new Vector3(-700f, 460f, 0f);
		menu.playerUpPos.localPosition = new Vector3(-700f, 700f, 0f);
		menu.playerInfoPos.localPosition = new Vector3(300f, 460f, 0f);
		menu.playerInfoUpPos.localPosition = new Vector3(300f, 700f, 0f);
		menu.leftPanelPos.localPosition = new Vector3(-860f, 0f, 0f);
		menu.leftPanelLeftPos.localPosition = new Vector3(-1100f, 0f, 0f);
		menu.chestPos.localPosition = new Vector3(860f, -380f, 0f);
		menu.chestRightPos.localPosition = new Vector3(1100f, -380f, 0f);
		menu.settingsPos.localPosition = new Vector3(860f, 460f, 0f);
		menu.settingsUpPos.localPosition = new Vector3(860f, 700f, 0f);

		// The markers' local positions must be set before these lines, which copy world positions
		// so the parts land there whatever their parents are.
		menu.playerUI.transform.position = menu.playerPos.position;
		menu.playerInfoPanel.transform.position = menu.playerInfoPos.position;
		menu.leftUI.transform.position = menu.leftPanelPos.position;
		menu.chestUI.transform.position = menu.chestPos.position;
		menu.settingsUI.transform.position = menu.settingsPos.position;
		menu.levelBack.rectTransform.sizeDelta = new Vector2(209f, 30f);
	}

	/// <summary>
	/// The map on the main panel: a button per level (a peon while not completed, a flag with
	/// three stars once it is) and a chest beside each.
	/// </summary>
	static void Map(GUIManagerMenu menu)
	{
		Transform map = Child(menu.mainPanel.transform, "Map").transform;
		// Eighteen levels; the arrays are sized to match the 18 levels SetLevels reads.
		mapButtons = new MapElementButton[18];
		mapChests = new MapChestButton[18];
		for (int i = 0; i < 18; i++)
		{
			// The levels zigzag up the map: even indices left and odd ones right, 150 higher each;
			// the third level sits at (-200, 300).
			Vector3 pos = new Vector3(i % 2 == 0 ? -200f : 200f, 150f * i, 0f);

			// "00" pads to two digits, Level01 to Level18.
			MapElementButton button = Child<MapElementButton>(map, "Level" + (i + 1).ToString("00"));
			button.transform.localPosition = pos;
			button.stars = new Image[3];
			button.starsEffect = new ParticleSystem[3];
			for (int s = 0; s < 3; s++)
			{
				// The stars belong to the completed look, so they show only with it.
				button.stars[s] = Child<Image>(button.completedButton, "Star" + (s + 1));
				button.starsEffect[s] = Child<ParticleSystem>(button.stars[s], "Effect");
			}
			mapButtons[i] = button;

			GameObject chest = Child(map, "Chest" + (i + 1).ToString("00"));
			// Each chest sits 120 to the right of its level; the second level's chest is at (320,
			// 150).
			chest.transform.localPosition = pos + new Vector3(120f, 0f, 0f);
			Add<Button>(chest);
			mapChests[i] = Add<MapChestButton>(chest);
		}
	}

	static void PlayerInfo(PlayerInfoPanel panel, GUIManagerMenu menu)
	{
		Button(panel, "GoldShortcut", menu.OpenGoldShortcut);
		Button(panel, "GemsShortcut", menu.OpenGemsShortcut);
		Button(panel, "EnergyVideoButton", () => AdsManager.instance.EnergyVideo());
	}

	/// <summary>
	/// The inventory: a tab per kind, a card per item and the preview, which holds a model of
	/// every item of the catalogue.
	/// </summary>
	static void Inventory(InventoryPanel panel)
	{
		// Four tabs in this order; the panel keeps them by index.
		foreach (string tab in new[] { "Arrows", "Bows", "Bracers", "Towers" })
			panel.tabs.Add(Child<Button>(panel, tab + "Tab"));
		for (int i = 0; i < 8; i++)
			panel.cards.Add(Child<Button>(panel, "Card" + (i + 1)));
		// One preview per catalogue entry, so MakeItems must already have filled items.
		foreach (ELEMENT_TYPE type in items.Keys)
			Child<PreviewElement>(panel.preview.elementsParent, type.ToString()).type = type;
		Hide(panel.selectedItemPanel);
	}

	/// <summary>
	/// The equipment room: the tabs (with the label that drops on the open tab), the quiver's five
	/// slots, a button per arrow, bow and bracer of the player's lists, the previews of the bows and
	/// bracers, and the archer's model that shows the bow.
	/// </summary>
	static void Equipment(EquipmentPanel panel, GUIManagerMenu menu)
	{
		Button[] tabs = { panel.arrowsButton, panel.bowsButton, panel.bracersButton };
		for (int i = 0; i < tabs.Length; i++)
		{
			Label(tabs[i], "Text");
			Child(tabs[i], "NormalPos");
			// The label drops 10 units on the open tab; NormalPos keeps its default spot.
			Child(tabs[i], "DownPos").transform.localPosition = new Vector3(0f, -10f, 0f);
			// The loop variable is copied because a lambda that captured i itself would see its
			// final value, 3, on every tab.
			int tab = i;
			Click(tabs[i], () => panel.ChangeTabAction(tab));
		}

		// Five quiver slots, each told its index so its click acts on the right slot.
		for (int i = 0; i < 5; i++)
		{
			Button slot = Child<Button>(panel.quiverPanel.transform, "QuiverSlot" + (i + 1));
			Label(slot, "Amount");
			QuiverButton quiver = Wiring.Add<QuiverButton>(slot.gameObject, 3, "arrowButton");
			quiver.index = i;
			Click(slot, quiver.OnClickButton);
			panel.quiverButtons.Add(slot);
		}

		// One button per kind in the player's list order; only arrows have an amount to show.
		panel.arrowsButtons = ItemButtons(panel.inventoryPanel.transform, "Arrow", ArrowKinds.Length, true);
		panel.bowsButtons = ItemButtons(panel.inventoryPanel.transform, "Bow", BowKinds.Length, false);
		panel.bracersButtons = ItemButtons(panel.inventoryPanel.transform, "Bracer", BracerKinds.Length, false);

		foreach (var bow in BowKinds)
			panel.bowPreviews.Add(Preview(panel.bowParent, bow.type));
		foreach (ELEMENT_TYPE bracer in BracerKinds)
			panel.bracerPreviews.Add(Preview(panel.bracerParent, bracer));

		// ShowBow plays once for one second; Idle loops every two.
		panel.anim.AddClip(new AnimationClip { name = "ShowBow", length = 1f }, "ShowBow");
		panel.anim.AddClip(new AnimationClip { name = "Idle", length = 2f, wrapMode = WrapMode.Loop }, "Idle");

		// Where each part rests on screen and where it waits off screen for ShowUI to slide it in;
		// HideUI drops the archer below the screen.
		panel.quiverPos.localPosition = new Vector3(-600f, -100f, 0f);
		// From rest the quiver travels 800 units, the back button 350, the battle button 550 and
		// the inventory 1050.
		panel.quiverLeftPos.localPosition = new Vector3(-1400f, -100f, 0f);
		panel.backPos.localPosition = new Vector3(-850f, 450f, 0f);
		panel.backLeftPos.localPosition = new Vector3(-1200f, 450f, 0f);
		panel.goToBattlePos.localPosition = new Vector3(750f, -420f, 0f);
		panel.goToBattleRightPos.localPosition = new Vector3(1300f, -420f, 0f);
		panel.inventoryPos.localPosition = new Vector3(450f, 50f, 0f);
		panel.inventoryUpPos.localPosition = new Vector3(450f, 1100f, 0f);
		panel.playerDownPos.localPosition = new Vector3(0f, -900f, 0f);

		Click(panel.backButton, menu.CloseEquipmentPanel);
	}

	/// <summary>
	/// Item buttons with the amount label ("Text", arrows only) and the level frame with its label.
	/// </summary>
	static Button[] ItemButtons(Transform parent, string name, int count, bool amount)
	{
		Button[] buttons = new Button[count];
		for (int i = 0; i < count; i++)
		{
			// Names run from 1, as Arrow1, Bow1 or Bracer1.
			buttons[i] = Child<Button>(parent, name + (i + 1));
			if (amount)
				Label(buttons[i], "Text");
			Label(Child(buttons[i], "LevelFrame").transform, "Text");
		}
		return buttons;
	}

	static PreviewElement Preview(Transform parent, ELEMENT_TYPE type)
	{
		PreviewElement preview = Child<PreviewElement>(parent, type.ToString());
		preview.type = type;
		// Previews start inactive, so each shows only when its item is picked.
		preview.gameObject.SetActive(false);
		return preview;
	}

	/// <summary>
	/// The shop: chests bought with gems, gold bought with gems, gem packs and the starter pack.
	/// The gem packs are named Gems1 to Gems4, which the shop finds by name.
	/// </summary>
	static void Shop(ShopPanel shop)
	{
		// Chest costs are in gems, by chest: wooden, epic, magic, evil.
		shop.woodenChestCost = 20;
		shop.epicChestCost = 50;
		shop.magicChestCost = 100;
		shop.evilChestCost = 200;
		// Bigger gold packs pay more per gem: 10 gems give 100 gold, while 350 give 5000, about 14
		// each.
		shop.firstGoldCost = 10;
		shop.secondGoldCost = 45;
		shop.thirdGoldCost = 80;
		shop.fourthGoldCost = 350;
		shop.firstGoldReward = 100;
		shop.secondGoldReward = 500;
		shop.thirdGoldReward = 1000;
		shop.fourthGoldReward = 5000;
		shop.firstGemsReward = 80;
		shop.secondGemsReward = 500;
		shop.thirdGemsReward = 1200;
		shop.fourthGemsReward = 2500;
		shop.starterPackReward = new ShopPanel.StarterPackReward { gemsReward = 100, goldReward = 1000, chestType = GachaManager.CHEST_TYPES.EPIC_CHEST };

		// Every button is found by name under the shop's content.
		Button(shop.content, "WoodenChest", shop.OnClickWoodenChest);
		Button(shop.content, "EpicChest", shop.OnClickEpicChest);
		Button(shop.content, "MagicChest", shop.OnClickMagicChest);
		Button(shop.content, "EvilChest", shop.OnClickEvilChest);
		Button(shop.content, "Gold1", shop.OnClickFirstGold);
		Button(shop.content, "Gold2", shop.OnClickSecondGold);
		Button(shop.content, "Gold3", shop.OnClickThirdGold);
		Button(shop.content, "Gold4", shop.OnClickFourthGold);
		Button(shop.content, "Gems1", shop.OnClickFirstGems);
		Button(shop.content, "Gems2", shop.OnClickSecondGems);
		Button(shop.content, "Gems3", shop.OnClickThirdGems);
		Button(shop.content, "Gems4", shop.OnClickFourthGems);
		Button(shop.starterPackPanel.transform, "StarterPackButton", shop.OnClickStarterPack);
	}

	/// <summary>
	/// The quests: row 0 is the goal of completing all three (its button claims the chest), rows 1
	/// to 3 the quests, each with a button to claim its reward and one to change it.
	/// </summary>
	static void Quests(QuestPanel panel, GUIManagerMenu menu)
	{
		for (int i = 0; i < 4; i++)
		{
			// Rows are named from Quest0, which is the goal of all three.
			Transform row = Child(panel, "Quest" + i).transform;
			panel.questNames.Add(Child<LocalizedAsset>(row, "Name"));
			panel.fillTexts.Add(Label(row, "FillText"));
			panel.fillAmounts.Add(Child<Image>(row, "Fill"));
			panel.icons.Add(Child<Image>(row, "Icon"));
			panel.amounts.Add(Label(row, "Amount"));
			// The copy is taken per pass so each row's lambdas keep their own quest; row 1 acts on
			// quest 0.
			int quest = i - 1;
			if (i == 0)
			{
				// Row 0 claims the goal of all quests and has no change button.
				panel.buttons.Add(Button(row, "ClaimButton", () => QuestManager.instance.allQuests.ClaimReward()));
			}
			else
			{
				Button claim = Button(row, "ClaimButton", () => QuestManager.instance.ClaimReward(quest));
				// A claimed row is no longer refreshed, so its button turns itself off once pressed.
				claim.onClick.AddListener(() => claim.interactable = false);
				panel.buttons.Add(claim);
				Button(row, "ChangeButton", () => QuestManager.instance.ChangeQuest(quest));
			}
		}
		Button(panel, "BackButton", menu.HideQuestsPanel);
	}

	/// <summary>
	/// The settings: music and sounds on and off, credits, privacy and restoring purchases. The
	/// lower part ("PanelDown") is hidden by the panel itself.
	/// </summary>
	static void Settings(SettingsPanel panel)
	{
		Click(panel.musicOnButton, () => panel.SetMusic(true));
		Click(panel.musicOffButton, () => panel.SetMusic(false));
		Click(panel.soundsOnButton, () => panel.SetSounds(true));
		Click(panel.soundsOffButton, () => panel.SetSounds(false));
		Click(panel.creditsButton, panel.ShowCredits);
		Click(panel.privacySettingsButton, panel.ShowPrivacySettings);
		Click(panel.restoreButton, () => PurchasesManager.instance.RestorePurchases());
		// Made so the panel finds PanelDown and hides it itself.
		Child(panel, "PanelDown");
	}
}
