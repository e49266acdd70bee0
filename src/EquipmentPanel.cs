/*
 * Runs an equipment screen where the player fills a quiver with arrows and picks one bow and one
 * bracer. Awake caches the child UI parts of the tabs and slots, and OnEnable fills the bow and
 * bracer slots, restores the saved picks and opens the arrows tab. A tab change hides every slot,
 * marks the chosen tab and rebuilds that tab's slots from the UserManager lists, where slot i
 * always shows list item i and only items ElementsStore reports as unlocked are shown.
 * quiverIndex, the quiver buttons and UserManager.selectedArrows move together through AddArrow
 * and RemoveArrow. Until the tutorial is done, tab switches and slot clicks only act on the
 * TutorialManager step they expect, and each then moves the tutorial on to the next step.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class EquipmentPanel : MonoBehaviour
{
	[Header("Tabs")]
	public Button arrowsButton;
	public Button bowsButton;
	public Button bracersButton;
	/// <summary>
	/// Each tab's label is moved between the tab's NormalPos and DownPos children to show which tab
	/// is open. All nine of these are set in Awake.
	/// </summary>
	private Transform arrowsText;
	private Transform arrowsNormal;
	private Transform arrowsDown;
	private Transform bowsText;
	private Transform bowsNormal;
	private Transform bowsDown;
	private Transform bracersText;
	private Transform bracersNormal;
	private Transform bracersDown;

	[Header("Items")]
	public Sprite emptyItem;
	/// <summary>
	/// Set once arrow 0 has been put into the quiver automatically, so rebuilding the arrows tab
	/// doesn't add it again. Nothing in this class sets it back to false.
	/// </summary>
	private bool defaultArrow;

	[Header("Quiver")]
	public List<Button> quiverButtons;
	private List<QuiverButton> quiverButtonsScripts;
	private List<Text> quiverAmounts;
	/// <summary>
	/// The next free quiver slot, which is also the number of filled slots. AddArrow writes at this
	/// slot and then adds one, and RemoveArrow takes one away after it updates the slots.
	/// </summary>
	private int quiverIndex;

	[Header("")]
	public Button[] arrowsButtons;
	public Button[] bowsButtons;
	public Button[] bracersButtons;
	private Text[] arrowsAmount;
	private Text[] arrowsLevel;
	private Text[] bowsLevel;
	private Text[] bracersLevel;

	[Header("")]
	public Animation anim;
	public Transform bowParent;
	public Transform bracerParent;

	[Header("")]
	public Button goToBattleButton;
	public Button backButton;

	[Header("Previews")]
	public List<PreviewElement> bowPreviews;
	public List<PreviewElement> bracerPreviews;
	/// <summary>
	/// The index into bowPreviews of the preview on show. SelectBow also uses it as an index into
	/// bowsButtons to turn the old button back on.
	/// </summary>
	private int selectedBow;
	private int selectedBracer;

	[Header("Transitions")]
	public GameObject quiverPanel;
	public Transform quiverPos;
	public Transform quiverLeftPos;

	public Transform backPos;
	public Transform backLeftPos;

	public GameObject goToBattlePanel;
	public Transform goToBattlePos;
	public Transform goToBattleRightPos;

	public GameObject inventoryPanel;
	public Transform inventoryPos;
	public Transform inventoryUpPos;

	public Transform playerPos;
	public Transform playerDownPos;

	[Header("Sounds")]
	public AudioClip equipSound;
    public AudioClip discardSound;

	/// <summary>
	/// Caches child parts by name. Each tab needs children named Text, NormalPos and DownPos. Each
	/// quiver button needs an Amount child and a QuiverButton component, and each slot needs Text
	/// and LevelFrame/Text. Transform.Find returns null when a name is missing, so the chained
	/// .transform or GetComponent call then throws.
	/// </summary>
	void Awake()
	{
		arrowsText = arrowsButton.transform.Find("Text");
		arrowsNormal = arrowsButton.transform.Find("NormalPos").transform;
		arrowsDown = arrowsButton.transform.Find("DownPos").transform;

		bowsText = bowsButton.transform.Find("Text");
		bowsNormal = bowsButton.transform.Find("NormalPos").transform;
		bowsDown = bowsButton.transform.Find("DownPos").transform;

		bracersText = bracersButton.transform.Find("Text");
		bracersNormal = bracersButton.transform.Find("NormalPos").transform;
		bracersDown = bracersButton.transform.Find("DownPos").transform;

		quiverAmounts = new List<Text>();
		quiverButtonsScripts = new List<QuiverButton>();
		for (int i = 0; i < quiverButtons.Count; i++) 
		{
			quiverAmounts.Add(quiverButtons[i].transform.Find("Amount").GetComponent<Text>());
			quiverButtonsScripts.Add(quiverButtons[i].GetComponent<QuiverButton>());
		}
		arrowsAmount = new Text[arrowsButtons.Length];
		arrowsLevel = new Text[arrowsButtons.Length];
		for (int i = 0; i < arrowsAmount.Length; i++) 
		{
			arrowsAmount[i] = arrowsButtons[i].transform.Find("Text").GetComponent<Text>();
			arrowsLevel[i] = arrowsButtons[i].transform.Find("LevelFrame").transform.Find("Text").GetComponent<Text>();
		}
		bowsLevel = new Text[bowsButtons.Length];
		for (int i = 0; i < bowsLevel.Length; i++)
		{
			bowsLevel[i] = bowsButtons[i].transform.Find("LevelFrame").transform.Find("Text").GetComponent<Text>();
		}
		bracersLevel = new Text[bracersButtons.Length];
		for (int i = 0; i < bracersLevel.Length; i++)
		{
			bracersLevel[i] = bracersButtons[i].transform.Find("LevelFrame").transform.Find("Text").GetComponent<Text>();
		}
	}

	/// <summary>
	/// Builds the bow and bracer slots before SelectBow and SelectBracer, which set the buttons'
	/// interactable state and fire the unequip/equip analytics for the saved pick. During the
	/// tutorial the saved arrow list is emptied. The arrows tab is opened last, but during the
	/// tutorial ChangeTab only fills it at STEP28.
	/// </summary>
	void OnEnable() 
	{
		GetItems((int)EQUIPMENT_TYPES.BOWS);
		SelectBow(UserManager.instance.GetSelectedBow());
		GetItems((int)EQUIPMENT_TYPES.BRACERS);
		SelectBracer(UserManager.instance.GetSelectedBracer());

		if (!GameManager.instance.tutorialDone) 
		{
			UserManager.instance.selectedArrows.Clear();
		}

		ChangeTab((int)EQUIPMENT_TYPES.ARROWS);
	}

	void OnDisable()
	{
	}

	/// <summary>
	/// Appends each child's PreviewElement to the serialized lists without clearing them first, so
	/// a second call adds every entry twice.
	/// </summary>
	void LoadPreviews ()
	{
		foreach (Transform child in bowParent.transform) 
		{
			bowPreviews.Add(child.GetComponent<PreviewElement>());
		}

		foreach (Transform child in bracerParent.transform) 
		{
			bracerPreviews.Add(child.GetComponent<PreviewElement>());
		}
	}

	/// <summary>
	/// Records which tab was pressed for analytics: 0 is arrows, 1 is bows, and any other index is
	/// counted as bracers. It then switches tabs the normal way.
	/// </summary>
	public void ChangeTabAction (int index)
	{
		if (index == 0) 
		{
			PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "cambia_armeria_flecha");
		}
		else if (index == 1)
		{
			PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "cambia_armeria_arco");
		}
		else
		{
			PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "cambia_armeria_brazal");
		}
		AnalyticsManager.instance.UseGUI();

		ChangeTab(index);
	}

	/// <summary>
	/// Once the tutorial is done, every tab switch goes through. Before that, only arrows at
	/// STEP28, bows at STEP30 and bracers at STEP32 are accepted, and any other press does nothing.
	/// Opening bows at STEP30 moves the tutorial to STEP31, and opening bracers at STEP32 moves it
	/// to STEP33.
	/// </summary>
	void ChangeTab (int index)
	{
		if (GameManager.instance.tutorialDone) 
		{
			ResetItems();
			UpdateButtons(index);
			GetItems(index);
		}
		else
		{
			if ((index == (int)EQUIPMENT_TYPES.ARROWS && TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP28)) ||
				(index == (int)EQUIPMENT_TYPES.BOWS && TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP30))   ||
				(index == (int)EQUIPMENT_TYPES.BRACERS && TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP32))) 
			{
				if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP30)) 
				{
					PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaBows);
					AnalyticsManager.instance.FtueStepEvent(false, false, false);
					TutorialManager.instance.FinishStep();
					TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP31);
				}
				else if (TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP32)) 
				{
					PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaBracers);
					AnalyticsManager.instance.FtueStepEvent(false, false, false);
					TutorialManager.instance.FinishStep();
					TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP33);
				}

				ResetItems();
				UpdateButtons(index);
				GetItems(index);
			}
		}
	}

	/// <summary>
	/// Turns all three tabs back on and returns their labels to NormalPos first, so only the chosen
	/// tab ends up disabled with its label lowered. Any index that is neither arrows nor bows falls
	/// through to bracers.
	/// </summary>
	void UpdateButtons (int index)
	{
		arrowsButton.interactable = true;
		bowsButton.interactable = true;
		bracersButton.interactable = true;

		arrowsText.position = arrowsNormal.position;
		bowsText.position = bowsNormal.position;
		bracersText.position = bracersNormal.position;

		if (index == (int)EQUIPMENT_TYPES.ARROWS) 
		{
			arrowsButton.interactable = false;
			arrowsText.position = arrowsDown.position;
		}
		else if (index == (int)EQUIPMENT_TYPES.BOWS) 
		{
			bowsButton.interactable = false;
			bowsText.position = bowsDown.position;
		}
		else 
		{
			bracersButton.interactable = false;
			bracersText.position = bracersDown.position;
		}
	}

	/// <summary>
	/// Hides the slots of all three kinds, not only the open tab's, so only the slots GetItems
	/// rebuilds stay visible.
	/// </summary>
	void ResetItems ()
	{
		for (int i = 0; i < arrowsButtons.Length; i++) 
		{
			arrowsButtons[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < bowsButtons.Length; i++) 
		{
			bowsButtons[i].gameObject.SetActive(false);
		}
		for (int i = 0; i < bracersButtons.Length; i++) 
		{
			bracersButtons[i].gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Locked items leave their slot hidden, because ResetItems hid every slot before this runs.
	/// The visible slots can therefore have gaps. Item 0 of each list shows "Player Lvl" instead of
	/// a GachaItem level.
	/// </summary>
	void GetItems (int index)
	{
		if (index == (int)EQUIPMENT_TYPES.ARROWS) 
		{
			for (int i = 0; i < UserManager.instance.arrows.Count; i++) 
			{
				if (ElementsStore.instance.GetArrow(UserManager.instance.arrows[i].arrow.type).state.Equals(ELEMENT_STATE.UNLOCKED)) 
				{
					arrowsButtons[i].gameObject.SetActive(true);
					arrowsButtons[i].image.sprite = UserManager.instance.arrows[i].arrow.GetComponent<ItemInfo>().gameIcon;
					if (i > 0) 
					{
						arrowsLevel[i].text = UserManager.instance.arrows[i].arrow.GetComponent<GachaItem>().level.ToString();
					}
					else
					{
						arrowsLevel[i].text = "Player Lvl";
					}
					
					arrowsAmount[i].text = "x" + UserManager.instance.arrows[i].amount.ToString();
					
					// Arrow 0 goes into the quiver automatically the first time the tab is built,
					// and its slot is then hidden, so the player can never click it.
					if (i == 0) 
					{
						if (!defaultArrow) 
						{
							defaultArrow = true;
							AddArrow(0);
						}
						arrowsButtons[i].gameObject.SetActive(false);
					}
					else 
					{
						// The copy gives each listener its own index. A lambda over i would see
						// the one shared loop variable at its final value. RemoveAllListeners
						// keeps listeners from stacking up each time the tab is rebuilt.
						int j = i;
						arrowsButtons[i].onClick.RemoveAllListeners();
						arrowsButtons[i].onClick.AddListener(() =>
						{
							if (GameManager.instance.tutorialDone) 
							{
								AddArrow(j);
							}
							else
							{
								// In the tutorial, only slot 1 at STEP28 and then slot 4 at STEP29
								// are accepted, and every other click is ignored.
								if (j == 1 && TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP28)) 
								{
									PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaLevel1x0);
									AnalyticsManager.instance.FtueStepEvent(false, false, false);
									Utils.Log("AddArrow 1: " + TutorialManager.instance.currentStep);
									TutorialManager.instance.FinishStep();
									TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP29);
									AddArrow(j);
								}
								else if (j == 4 && TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP29)) 
								{
									PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaLevel2x12);
									AnalyticsManager.instance.FtueStepEvent(false, false, false);
									Utils.Log("AddArrow 2: " + TutorialManager.instance.currentStep);
									TutorialManager.instance.FinishStep();
									TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP30);
									AddArrow(j);
								}
							}
						});
					}
				}
			}
		}
		else if (index == (int)EQUIPMENT_TYPES.BOWS) 
		{
			for (int i = 0; i < UserManager.instance.bows.Count; i++)
			{
				if (ElementsStore.instance.GetBow(UserManager.instance.bows[i].type).state.Equals(ELEMENT_STATE.UNLOCKED)) 
				{
					bowsButtons[i].gameObject.SetActive(true);
					bowsButtons[i].image.sprite = UserManager.instance.bows[i].GetComponent<ItemInfo>().gameIcon;
					if (i > 0) 
					{
						bowsLevel[i].text = UserManager.instance.bows[i].GetComponent<GachaItem>().level.ToString();
					} 
					else
					{
						bowsLevel[i].text = "Player Lvl";
					}

					// Same capture and listener reset as the arrow slots. In the tutorial, only
					// slot 1 at STEP31 selects a bow.
					int j = i;
					bowsButtons[i].onClick.RemoveAllListeners();
					bowsButtons[i].onClick.AddListener(() =>
					{
						if (GameManager.instance.tutorialDone) 
						{
							SelectBow(j);
						}
						else
						{
							if (j == 1 && TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP31)) 
							{
								PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaBowsLevel1);
								AnalyticsManager.instance.FtueStepEvent(false, false, false);
								TutorialManager.instance.FinishStep();
								TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP32);
								SelectBow(j);
							}
						}
					});
				}
			}
		}
		else 
		{
			for (int i = 0; i < UserManager.instance.bracers.Count; i++)
			{
				if (ElementsStore.instance.GetBracer(UserManager.instance.bracers[i].type).state.Equals(ELEMENT_STATE.UNLOCKED)) 
				{
					bracersButtons[i].gameObject.SetActive(true);
					bracersButtons[i].image.sprite = UserManager.instance.bracers[i].GetComponent<ItemInfo>().gameIcon;
					if (i > 0) 
					{
						bracersLevel[i].text = UserManager.instance.bracers[i].GetComponent<GachaItem>().level.ToString();
					} 
					else
					{
						bracersLevel[i].text = "Player Lvl";
					}

					// In the tutorial, only bracer slot 1 at STEP33 is accepted, and it moves the
					// tutorial to STEP34.
					int j = i;
					bracersButtons[i].onClick.RemoveAllListeners();
					bracersButtons[i].onClick.AddListener(() =>
					{
						if (GameManager.instance.tutorialDone) 
						{
							SelectBracer(j);
						}
						else
						{
							if (j == 1 && TutorialManager.instance.currentStep.Equals(TutorialManager.TUTORIAL_STEPS.STEP33)) 
							{
								PersistentDataObject.instance.SetFtueStep(FTUE_STEP_NAME.PulsaBracersLevel1);
								AnalyticsManager.instance.FtueStepEvent(false, false, false);
								TutorialManager.instance.FinishStep();
								TutorialManager.instance.StartStep(TutorialManager.TUTORIAL_STEPS.STEP34);
								SelectBracer(j);
							}
						}
					});
				}
			}
		}
	}

	/// <summary>
	/// Copies the icon and the "xN" amount text from inventory slot index into quiver slot
	/// quiverIndex. It disables that inventory button so the same arrow can't be added twice, and
	/// appends a new ArrowAmount with the same arrow and amount to selectedArrows. For example,
	/// OnEnable puts arrow 0 into slot 0 (quiverIndex becomes 1), and then clicking arrow 3 fills
	/// slot 1 (quiverIndex becomes 2).
	/// </summary>
	void AddArrow (int index) 
	{
		Utils.Log("QuiverIndex: " + quiverIndex);
		Utils.Log("AddArrow: " + index);
		quiverButtons[quiverIndex].image.sprite = arrowsButtons[index].image.sprite;
		quiverAmounts[quiverIndex].text = arrowsAmount[index].text;
		arrowsButtons[index].interactable = false;

	    // Player use arrow
	    UserManager.ArrowAmount arrow = new UserManager.ArrowAmount();
		arrow.arrow = UserManager.instance.arrows[index].arrow;
	    arrow.amount = UserManager.instance.arrows[index].amount;
		UserManager.instance.selectedArrows.Add(arrow);

	    // Quiver slot 0 holds the automatic arrow, so it gets no analytics, no sound and no link
	    // back to an inventory button.
	    if (quiverIndex > 0) 
	    {
			PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "equipa_MUNICION_" + arrow.arrow.GetComponent<GachaItem>().level + "_" + arrow.arrow.arrowType + "_" + arrow.arrow.damage.damageType);
			AnalyticsManager.instance.UseGUI();
		    quiverButtonsScripts[quiverIndex].arrowButton = arrowsButtons[index];
		    SoundManager.instance.PlayClip(equipSound, false);
		}

		quiverIndex++;
	}

	/// <summary>
	/// selectedIndex is a quiver position. RemoveAt shifts the later entries of selectedArrows down
	/// by one, and the slots are shifted to match. For example, with quiverIndex 3, removing 1
	/// gives 1 &lt; 2, so slot 2 moves into slot 1 and quiverIndex becomes 2. Removing 2 instead
	/// fails that test, so slot 2 is simply emptied.
	/// </summary>
	public void RemoveArrow (int selectedIndex) 
	{
		Utils.Log("QuiverArrow: " + selectedIndex);
		Utils.Log("QuiverIndex: " + quiverIndex);

		UserManager.ArrowAmount arrow = UserManager.instance.selectedArrows[selectedIndex];
		PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "desequipa_MUNICION_" + arrow.arrow.GetComponent<GachaItem>().level + "_" + arrow.arrow.arrowType + "_" + arrow.arrow.damage.damageType);
		AnalyticsManager.instance.UseGUI();
		UserManager.instance.selectedArrows.RemoveAt(selectedIndex);

		if (selectedIndex < quiverIndex - 1) 
		{
			ReorderArrows(selectedIndex);
		}
		else
		{
			quiverButtons[selectedIndex].image.sprite = emptyItem;
			quiverAmounts[selectedIndex].text = string.Empty;
			quiverButtonsScripts[selectedIndex].arrowButton = null;
		}

		quiverIndex--;
	}

	/// <summary>
	/// Runs before RemoveArrow takes one off quiverIndex, so the bound still uses the old count.
	/// Each pass copies slot i+1 into slot i and blanks slot i+1, which leaves the last filled slot
	/// empty. For example, index 0 with quiverIndex 4 copies 1→0, 2→1 and 3→2, and slot 3 ends up
	/// blank.
	/// </summary>
	void ReorderArrows (int index) 
	{
		Utils.Log("ReorderArrows: " + index);
		for(int i = index; i < quiverIndex - 1; i++) 
		{
			quiverButtons[i].image.sprite = quiverButtons[i + 1].image.sprite;
			quiverButtonsScripts[i].arrowButton = quiverButtonsScripts[i + 1].arrowButton;
			quiverAmounts[i].text = quiverAmounts[i + 1].text;

			quiverButtons[i + 1].image.sprite = emptyItem;
			quiverAmounts[i + 1].text = string.Empty;

			quiverButtonsScripts[i + 1].arrowButton = null;
		}
	}

	/// <summary>
	/// index is a position in UserManager.bows and bowsButtons. The chosen button is disabled, and
	/// the button at selectedBow is turned back on unless it is the same one. The work below runs
	/// only for the preview whose type matches the bow; if none matches, only the buttons change.
	/// SetSelectedBow stores the preview index i, which is then read back as an index into
	/// UserManager.bows, so this relies on the two lists sharing one order. A bow with no GachaItem
	/// is logged as LVL1.
	/// </summary>
	void SelectBow (int index) 
	{
		Utils.Log("Bow: " + index);
		bowsButtons[index].interactable = false;
		if (selectedBow != index) 
		{
			bowsButtons[selectedBow].interactable = true;
		}

		for (int i = 0; i < bowPreviews.Count; i++) 
		{
			if (bowPreviews[i].type.Equals(UserManager.instance.bows[index].type)) 
			{
				Bow lastBow = UserManager.instance.bows[UserManager.instance.GetSelectedBow()];
				GachaItem lastGachaItem = lastBow.GetComponent<GachaItem>();
				if (lastGachaItem != null)
					PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "desequipa_ARCO_" + lastGachaItem.level + "_" + lastBow.type);
				else
					PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "desequipa_ARCO_" + GachaManager.LEVELS.LVL1.ToString() + "_" + lastBow.type);
				AnalyticsManager.instance.UseGUI();
				SoundManager.instance.PlayClip(equipSound, false);
				
				bowPreviews[selectedBow].gameObject.SetActive(false);
				selectedBow = i;
				bowPreviews[selectedBow].gameObject.SetActive(true);
				UserManager.instance.SetSelectedBow(selectedBow);
				Bow bow = UserManager.instance.bows[UserManager.instance.GetSelectedBow()];
				GachaItem gachaItem = bow.GetComponent<GachaItem>();
				if (gachaItem != null)
					PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "equipa_ARCO_" + gachaItem.level + "_" + bow.type);
				else
					PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "equipa_ARCO_" + GachaManager.LEVELS.LVL1.ToString() + "_" + bow.type);
				AnalyticsManager.instance.UseGUI();
			}
		}
	}

	/// <summary>
	/// Works the same way as SelectBow, for bracers, using bracerPreviews, selectedBracer and the
	/// saved bracer in UserManager.
	/// </summary>
	void SelectBracer (int index) 
	{
		Utils.Log("Bracer: " + index);
		bracersButtons[index].interactable = false;
		if (selectedBracer != index) 
		{
			bracersButtons[selectedBracer].interactable = true;
		}
		
		for (int i = 0; i < bracerPreviews.Count; i++) 
		{
			if (bracerPreviews[i].type.Equals(UserManager.instance.bracers[index].type)) 
			{
				Bracer lastBracer = UserManager.instance.bracers[UserManager.instance.GetSelectedBracer()];
				GachaItem lastGachaItem = lastBracer.GetComponent<GachaItem>();
				if (lastGachaItem != null)
					PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "desequipa_BRAZAL_" + lastGachaItem.level + "_" + lastBracer.type);
				else
					PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "desequipa_BRAZAL_" + GachaManager.LEVELS.LVL1.ToString() + "_" + lastBracer.type);
				AnalyticsManager.instance.UseGUI();
				SoundManager.instance.PlayClip(equipSound, false);

				bracerPreviews[selectedBracer].gameObject.SetActive(false);
				selectedBracer = i;
				bracerPreviews[selectedBracer].gameObject.SetActive(true);
				UserManager.instance.SetSelectedBracer(selectedBracer);
				Bracer bracer = UserManager.instance.bracers[UserManager.instance.GetSelectedBracer()];
				GachaItem gachaItem = bracer.GetComponent<GachaItem>();
				if (gachaItem != null)
					PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "equipa_BRAZAL_" + gachaItem.level + "_" + bracer.type);
				else
					PersistentDataObject.instance.SetString(STRING_PARAMS.guiInteractor, "equipa_BRAZAL_" + GachaManager.LEVELS.LVL1.ToString() + "_" + bracer.type);
				AnalyticsManager.instance.UseGUI();
			}
		}
	}

	/// <summary>
	/// Snaps each panel to its off-screen start point first, so every call replays the whole
	/// entrance. Each panel then tweens in over 0.6 s, with delays of 0.3, 0.3, 0.4 and 0.5 s. The
	/// player model goes back to playerPos, plays ShowBow, and cross-fades to Idle once that
	/// animation stops.
	/// </summary>
	public void ShowUI ()
	{
		quiverPanel.transform.position = quiverLeftPos.position;
		backButton.transform.position = backLeftPos.position;
		goToBattlePanel.transform.position = goToBattleRightPos.position;
		inventoryPanel.transform.position = inventoryUpPos.position;
		quiverPanel.transform.DOMove(quiverPos.position, 0.6f).SetDelay(0.3f).SetEase(Ease.OutBack);
		backButton.transform.DOMove(backPos.position, 0.6f).SetDelay(0.3f).SetEase(Ease.OutBack);
		goToBattlePanel.transform.DOMove(goToBattlePos.position, 0.6f).SetDelay(0.4f).SetEase(Ease.OutBack);
		inventoryPanel.transform.DOMove(inventoryPos.position, 0.6f).SetDelay(0.5f).SetEase(Ease.OutBounce);
		anim.gameObject.transform.position = playerPos.position;
		anim.Play("ShowBow");
		StartCoroutine(WaitForAnimationEnd(anim, 
        delegate ()
        {
            anim.CrossFade("Idle");
        }));
	}

	/// <summary>
	/// Only slides the player model down over 0.15 s; the panels stay where they are.
	/// </summary>
	public void HideUI () 
	{
		anim.gameObject.transform.DOMove(playerDownPos.position, 0.15f).SetEase(Ease.InBack);
	}

	/// <summary>
	/// Polls every 0.1 s, so the callback can run up to about 0.1 s after the animation stops. If
	/// nothing is playing at the start, the callback runs at once, inside the StartCoroutine call.
	/// The anim parameter hides the field of the same name.
	/// </summary>
	protected IEnumerator WaitForAnimationEnd(Animation anim, System.Action callback)
    {
        WaitForSeconds wait = new WaitForSeconds(0.1f);

        while (anim.isPlaying)
            yield return wait;

        callback();
    }
}
