/*
 * These tests press the equipment room's buttons and the inventory's cards by invoking their
 * onClick handlers, step the engine clock where animations or fades run, and then check the room's
 * UI together with the user's quiver, selected bow and selected bracer, and the recorded analytics
 * events. Each test starts from StartMenu's fresh save. Any Unlock call comes before OpenRoom, so
 * the items are already unlocked when the room opens. The static helpers only read state. They
 * re-resolve the singletons on every call, so they still work after the game is launched again.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The equipment room (EquipmentPanel, QuiverButton, PreviewElement), opened on the way to a
/// level's battle, and the inventory's PreviewElementContainer.
/// </summary>
public class EquipmentTests : GameTest
{
	/// <summary>
	/// A property rather than a cached field, so after StartTitle relaunches the game it returns
	/// the room of the new menu scene, not the old one.
	/// </summary>
	static EquipmentPanel Room => GUIManagerMenu.instance.equipmentPanelScript;
	static UserManager User => UserManager.instance;

	/// <summary>Level 1 on the map, its Play button, and the room once the fade has swapped it in.</summary>
	static void OpenRoom()
	{
		// Press level 1, wait a second for the level-selected panel, press Play, then allow up to
		// 120 steps for the fade to activate the room; if it never appears, the assertion fails
		// the test.
		Click(LevelManager.instance.levels[0].lvlButton.notCompletedButton);
		EngineHost.StepSeconds(1f);
		Click(GUIManagerMenu.instance.levelSelectedPanelScript.playButton);
		Assert.True(EngineHost.StepUntil(() => Room.gameObject.activeSelf, 120));
	}

	/// <summary>
	/// Unlocks each given type through the store; called with no types it does nothing.
	/// </summary>
	static void Unlock(params ELEMENT_TYPE[] types)
	{
		foreach (ELEMENT_TYPE t in types)
			ElementsStore.instance.UnlockElement(t);
	}

	/// <summary>
	/// The icon comes from the arrow prefab's ItemInfo. Tests compare it by reference, and index n
	/// here matches arrowsButtons[n], for example Icon(1) for the electric arrow's button.
	/// </summary>
	static Sprite Icon(int arrow) => User.arrows[arrow].arrow.GetComponent<ItemInfo>().gameIcon;

	/// <summary>
	/// Text of the slot's "Amount" child: "x5" for a filled slot, "" for an emptied one.
	/// </summary>
	static string Amount(Button b) => b.transform.Find("Amount").GetComponent<Text>().text;

	/// <summary>
	/// Types in selectedArrows order, so each comparison also checks which slot each arrow is in.
	/// </summary>
	static ELEMENT_TYPE[] Quiver() => User.selectedArrows.Select(a => a.arrow.type).ToArray();

	/// <summary>
	/// Last throws when no useGUI event exists, which fails the test, so each use also asserts that
	/// the click was reported.
	/// </summary>
	static string LastGui() => (string)DeltaDNA.DDNA.Recorded.Last(e => e.Name == "useGUI").Parameters["guiInteractor"];

	/// <summary>
	/// Single throws unless exactly one preview is active, so each use also proves that no second
	/// model is showing.
	/// </summary>
	static ELEMENT_TYPE Shown(System.Collections.Generic.List<PreviewElement> previews) => previews.Single(p => p.gameObject.activeSelf).type;

	[Fact]
	public void RoomOpensOnArrowsTabWithDefaultArrowInQuiverAndUnlockedItemsListed()
	{
		StartMenu();
		OpenRoom();

		// The open tab is the one that cannot be pressed; the other two stay interactable.
		Assert.False(Room.arrowsButton.interactable);
		Assert.True(Room.bowsButton.interactable && Room.bracersButton.interactable);
		Assert.Equal(new[] { ELEMENT_TYPE.ARROW_NORMAL }, Quiver());
		Assert.Same(Icon(0), Room.quiverButtons[0].image.sprite);
		Assert.Equal("x0", Amount(Room.quiverButtons[0]));
		// The default arrow is never offered; the unlocked electric arrow is, the locked ice arrow is not.
		Assert.Equal(new[] { false, true, false }, Room.arrowsButtons.Take(3).Select(b => b.gameObject.activeSelf));
		Assert.Equal("x5", Room.arrowsButtons[1].transform.Find("Text").GetComponent<Text>().text);
		Assert.Equal("LVL1", Room.arrowsButtons[1].transform.Find("LevelFrame/Text").GetComponent<Text>().text);
		Assert.Equal(ELEMENT_TYPE.BOW_BONE, Shown(Room.bowPreviews));
		Assert.Equal(ELEMENT_TYPE.BRACER_SOFT_LEATHER, Shown(Room.bracerPreviews));
	}

	[Fact]
	public void ShowUiSlidesThePartsInAndPlaysTheBowThenHideUiDropsTheArcher()
	{
		StartMenu();
		OpenRoom();
		// Straight after opening, the quiver and inventory panels are still at their start
		// positions and the bow animation is running.
		Assert.Equal(Room.quiverLeftPos.position, Room.quiverPanel.transform.position);
		Assert.Equal(Room.inventoryUpPos.position, Room.inventoryPanel.transform.position);
		Assert.True(Room.anim.isPlaying);

		// 1.5 s is enough for every slide-in to reach its target position and for the 1 s ShowBow
		// to hand over to Idle.
		EngineHost.StepSeconds(1.5f);
		Assert.Equal(Room.quiverPos.position, Room.quiverPanel.transform.position);
		Assert.Equal(Room.backPos.position, Room.backButton.transform.position);
		Assert.Equal(Room.goToBattlePos.position, Room.goToBattlePanel.transform.position);
		Assert.Equal(Room.inventoryPos.position, Room.inventoryPanel.transform.position);
		// ShowBow (1 s) has ended and the looping Idle has taken over.
		Assert.True(Room.anim.isPlaying && Room.anim["Idle"].time > 0f);

		Click(Room.backButton);
		EngineHost.StepSeconds(0.3f);
		// 0.3 s after Back, the archer has dropped to playerDownPos while the quiver panel has not
		// moved yet; one more second and the room is inactive.
		Assert.Equal(Room.playerDownPos.position, Room.anim.transform.position);
		Assert.Equal(Room.quiverPos.position, Room.quiverPanel.transform.position);
		EngineHost.StepSeconds(1f);
		Assert.False(Room.gameObject.activeSelf);
	}

	[Fact]
	public void TabsSwitchTheListAndReportTheTab()
	{
		StartMenu();
		Unlock(ELEMENT_TYPE.BOW_BONE_CRUSHER);
		OpenRoom();

		Click(Room.bowsButton);
		Assert.Equal("cambia_armeria_arco", LastGui());
		Assert.False(Room.bowsButton.interactable);
		Assert.True(Room.arrowsButton.interactable);
		// The pressed tab's label sits at its DownPos and the released tab's label returns to
		// NormalPos.
		Assert.Equal(Room.bowsButton.transform.Find("DownPos").position, Room.bowsButton.transform.Find("Text").position);
		Assert.Equal(Room.arrowsButton.transform.Find("NormalPos").position, Room.arrowsButton.transform.Find("Text").position);
		// Unlike the arrows list, the bows list shows the default bow (slot 0) next to the
		// unlocked Crusher.
		Assert.Equal(new[] { true, true, false }, Room.bowsButtons.Take(3).Select(b => b.gameObject.activeSelf));
		Assert.False(Room.arrowsButtons[1].gameObject.activeSelf);

		Click(Room.bracersButton);
		Assert.Equal("cambia_armeria_brazal", LastGui());
		// With no bracer unlocked, only the default bracer's button is shown.
		Assert.Equal(new[] { true, false }, Room.bracersButtons.Select(b => b.gameObject.activeSelf));
		Assert.False(Room.bowsButtons[1].gameObject.activeSelf);

		Click(Room.arrowsButton);
		Assert.Equal("cambia_armeria_flecha", LastGui());
		Assert.True(Room.arrowsButtons[1].gameObject.activeSelf);
	}

	[Fact]
	public void ArrowButtonLoadsTheNextSlotAndDisablesItself()
	{
		StartMenu();
		OpenRoom();

		// The first filled slot is 0, so the electric arrow goes into slot 1 with its five arrows.
		// The slot keeps a reference to the list button so it can enable that button again later.
		Click(Room.arrowsButtons[1]);

		Assert.Equal(new[] { ELEMENT_TYPE.ARROW_NORMAL, ELEMENT_TYPE.ARROW_ELECTRIC }, Quiver());
		Assert.Same(Icon(1), Room.quiverButtons[1].image.sprite);
		Assert.Equal("x5", Amount(Room.quiverButtons[1]));
		Assert.False(Room.arrowsButtons[1].interactable);
		Assert.Same(Room.arrowsButtons[1], Room.quiverButtons[1].GetComponent<QuiverButton>().arrowButton);
		Assert.Equal("equipa_MUNICION_LVL1_ELEMENTAL_ELECTRIC", LastGui());
	}

	[Fact]
	public void QuiverSlotGivesItsArrowBackAndLaterSlotsCloseUp()
	{
		StartMenu();
		Unlock(ELEMENT_TYPE.ARROW_ICE, ELEMENT_TYPE.ARROW_FIRE);
		OpenRoom();
		// Slots 1 to 3 now hold electric (button 1), ice (button 2) and fire (button 4).
		Click(Room.arrowsButtons[1]);
		Click(Room.arrowsButtons[2]);
		Click(Room.arrowsButtons[4]);

		// Removing slot 1 moves ice and fire up to slots 1 and 2. Slot 3 falls back to emptyItem,
		// with no linked button and no amount, and button 1 becomes pressable again.
		Click(Room.quiverButtons[1]);

		Assert.Equal(new[] { ELEMENT_TYPE.ARROW_NORMAL, ELEMENT_TYPE.ARROW_ICE, ELEMENT_TYPE.ARROW_FIRE }, Quiver());
		Assert.Equal(new[] { Icon(0), Icon(2), Icon(4), Room.emptyItem }, Room.quiverButtons.Take(4).Select(b => b.image.sprite));
		Assert.Equal(new[] { Room.arrowsButtons[2], Room.arrowsButtons[4], null }, Room.quiverButtons.Skip(1).Take(3).Select(b => b.GetComponent<QuiverButton>().arrowButton));
		Assert.Equal("", Amount(Room.quiverButtons[3]));
		Assert.True(Room.arrowsButtons[1].interactable);
		Assert.Equal("desequipa_MUNICION_LVL1_ELEMENTAL_ELECTRIC", LastGui());

		// The last filled slot is only cleared; an empty slot gives nothing back.
		Click(Room.quiverButtons[2]);
		Click(Room.quiverButtons[3]);
		Assert.Equal(new[] { ELEMENT_TYPE.ARROW_NORMAL, ELEMENT_TYPE.ARROW_ICE }, Quiver());
		Assert.Equal(new[] { Icon(2), Room.emptyItem }, Room.quiverButtons.Skip(1).Take(2).Select(b => b.image.sprite));
		Assert.True(Room.arrowsButtons[4].interactable);

		// The next arrow goes to the first free slot.
		Click(Room.arrowsButtons[1]);
		Assert.Same(Icon(1), Room.quiverButtons[2].image.sprite);
		Assert.Equal(ELEMENT_TYPE.ARROW_ELECTRIC, Quiver()[2]);
	}

	[Fact]
	public void EmptySlotAndTheBasicArrowsSlotGiveNothingBack()
	{
		StartMenu();
		OpenRoom();
		// Neither an empty slot (4) nor the default-arrow slot (0) removes anything from the
		// quiver.
		Click(Room.quiverButtons[4]);
		Click(Room.quiverButtons[0]);
		Assert.Equal(new[] { ELEMENT_TYPE.ARROW_NORMAL }, Quiver());
	}

	[Fact]
	public void SelectingABowSwapsThePreviewAndAReselectedBowStaysDisabled()
	{
		StartMenu();
		Unlock(ELEMENT_TYPE.BOW_BONE_CRUSHER);
		OpenRoom();
		Click(Room.bowsButton);

		Click(Room.bowsButtons[1]);
		Assert.Equal(ELEMENT_TYPE.BOW_BONE_CRUSHER, Shown(Room.bowPreviews));
		Assert.Equal(1, User.GetSelectedBow());
		// Selecting the Crusher re-enables the bone bow's button, and the unequip event is
		// recorded before the equip event.
		Assert.Equal((true, false), (Room.bowsButtons[0].interactable, Room.bowsButtons[1].interactable));
		string[] gui = DeltaDNA.DDNA.Recorded.Where(e => e.Name == "useGUI").Select(e => (string)e.Parameters["guiInteractor"]).ToArray();
		Assert.Equal(new[] { "desequipa_ARCO_LVL1_BOW_BONE", "equipa_ARCO_LVL1_BOW_BONE_CRUSHER" }, gui.TakeLast(2));

		// Click calls onClick directly and ignores interactable, so this checks that the handler
		// itself leaves the selection and the preview unchanged.
		Click(Room.bowsButtons[1]);
		Assert.False(Room.bowsButtons[1].interactable);
		Assert.Equal(ELEMENT_TYPE.BOW_BONE_CRUSHER, Shown(Room.bowPreviews));
	}

	[Fact]
	public void ChosenBracerIsSavedAndSelectedWhenTheRoomOpensOnTheNextLaunch()
	{
		StartMenu();
		Unlock(ELEMENT_TYPE.BRACER_GOBLIN);
		OpenRoom();
		Click(Room.bracersButton);
		Click(Room.bracersButtons[1]);
		Assert.Equal(ELEMENT_TYPE.BRACER_GOBLIN, Shown(Room.bracerPreviews));
		Assert.Equal("equipa_BRAZAL_LVL1_BRACER_GOBLIN", LastGui());

		// A relaunch without EngineHost.Reset keeps the same prefs file, so the saved bracer is
		// loaded while the bow stays the default one.
		StartTitle();
		PassTitle();
		Assert.Equal(1, User.GetSelectedBracer());
		OpenRoom();
		Assert.Equal(ELEMENT_TYPE.BRACER_GOBLIN, Shown(Room.bracerPreviews));
		Assert.Equal(ELEMENT_TYPE.BOW_BONE, Shown(Room.bowPreviews));
		Click(Room.bracersButton);
		Assert.Equal((true, false), (Room.bracersButtons[0].interactable, Room.bracersButtons[1].interactable));
	}

	[Fact]
	public void BeforeTheTutorialIsDoneOnlyTheTutorialsPicksAreTaken()
	{
		StartMenu();
		Unlock(ELEMENT_TYPE.ARROW_FIRE, ELEMENT_TYPE.BOW_BONE_CRUSHER, ELEMENT_TYPE.BRACER_GOBLIN);
		// Back in the tutorial, at the level panel, with the tutorial battle's quiver.
		GameManager.instance.tutorialDone = false;
		TutorialManager.instance.currentStep = TutorialManager.TUTORIAL_STEPS.STEP27;
		User.selectedArrows.Add(new UserManager.ArrowAmount { arrow = User.arrows[1].arrow, amount = 5 });
		OpenRoom();
		Assert.Equal(TutorialManager.TUTORIAL_STEPS.STEP28, TutorialManager.instance.currentStep);
		Assert.Equal(new[] { ELEMENT_TYPE.ARROW_NORMAL }, Quiver());

		// Off the path: another tab, another arrow.
		Click(Room.bowsButton);
		Click(Room.arrowsButtons[4]);
		Assert.False(Room.arrowsButton.interactable);
		Assert.False(Room.bowsButtons[0].gameObject.activeSelf);
		Assert.Equal(new[] { ELEMENT_TYPE.ARROW_NORMAL }, Quiver());
		Assert.Equal(TutorialManager.TUTORIAL_STEPS.STEP28, TutorialManager.instance.currentStep);

		// Following the tutorial's order (electric, then fire, then the bows tab, bow 0, bow 1,
		// the bracers tab and bracer 1) reaches STEP34 and records six landmarks.
		Click(Room.arrowsButtons[1]);
		Click(Room.arrowsButtons[4]);
		Click(Room.bowsButton);
		Click(Room.bowsButtons[0]);
		Click(Room.bowsButtons[1]);
		Click(Room.bracersButton);
		Click(Room.bracersButtons[1]);

		Assert.Equal(TutorialManager.TUTORIAL_STEPS.STEP34, TutorialManager.instance.currentStep);
		Assert.Equal(new[] { ELEMENT_TYPE.ARROW_NORMAL, ELEMENT_TYPE.ARROW_ELECTRIC, ELEMENT_TYPE.ARROW_FIRE }, Quiver());
		Assert.Equal((1, 1), (User.GetSelectedBow(), User.GetSelectedBracer()));
		string[] steps = DeltaDNA.DDNA.Recorded.Where(e => e.Name == "ftueLandmark").Select(e => e.Parameters["ftueStepName"].ToString()).ToArray();
		Assert.Equal(new[] { "PulsaLevel1x0", "PulsaLevel2x12", "PulsaBows", "PulsaBowsLevel1", "PulsaBracers", "PulsaBracersLevel1" }, steps);
	}

	[Fact]
	public void InventoryPreviewShowsOnlyTheItemsModelWithItsNameAndDescription()
	{
		StartMenu();
		GUIManagerMenu.instance.OpenInventoryPanel();
		InventoryPanel inventory = GUIManagerMenu.instance.inventoryPanelScript;
		PreviewElementContainer preview = inventory.preview;

		// Card 1, then tab 1, then card 0 must leave the preview showing the bone bow from the
		// second tab.
		Click(inventory.cards[1]);
		Click(inventory.tabs[1]);
		Click(inventory.cards[0]);

		// Names of the active children of elementsParent in hierarchy order; exactly one model,
		// BOW_BONE, should be visible.
		string[] shown = preview.elementsParent.Cast<Transform>().Where(t => t.gameObject.activeSelf).Select(t => t.name).ToArray();
		Assert.Equal(new[] { "BOW_BONE" }, shown);
		Assert.Equal("Bone bow", preview.objectName.GetComponent<Text>().text);
		Assert.Equal("Your first bow, made of old bones.", preview.description.GetComponent<Text>().text);
	}
}
