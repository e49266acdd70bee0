/*
 * Runs the game's guided lessons as a state machine on currentStep: a main lesson from STEP0 to
 * STEP34 and short barricade, bracer and throw lessons, each ending at COMPLETED and reporting to
 * GameManager. Callers work in pairs. A Finish method turns every blocker off and advances
 * currentStep, then the matching Start method switches on the blocker overlays that step allows
 * and shows, hides or delays the pointing hand. Blockers come in a phone set and an iPad set
 * chosen by GameManager.instance.isIpad, and the hand's position comes from that device's array,
 * indexed by the step value. Update finishes and restarts four hand-only steps itself when the
 * player touches near the hand.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TutorialManager : MonoBehaviour
{
  /// <summary>
  /// Values are contiguous from 0, so the Finish methods advance with ++. The lesson groups sit
  /// back to back, so the last step of one group would run into the next group's first value unless
  /// it is caught. STEPn has value n+1, which ActivateHandDelayed turns into hand-position index n.
  /// </summary>
  public enum TUTORIAL_STEPS
  {
    /// <summary>
    /// Default for a fresh component; Awake's FinishStep turns 0 into STEP0 (1) when the tutorial
    /// is not done.
    /// </summary>
    DISABLED = 0,
    STEP0 = 1,
    STEP1 = 2,
    STEP2 = 3,
    STEP3 = 4,
    STEP4 = 5,
    STEP5 = 6,
    STEP6 = 7,
    STEP7 = 8,
    STEP8 = 9,
    STEP9 = 10,
    STEP10 = 11,
    STEP11 = 12,
    STEP12 = 13,
    STEP13 = 14,
    STEP14 = 15,
    STEP15 = 16,
    STEP16 = 17,
    STEP17 = 18,
    STEP18 = 19,
    STEP19 = 20,
    STEP20 = 21,
    STEP21 = 22,
    STEP22 = 23,
    STEP23 = 24,
    STEP24 = 25,
    STEP25 = 26,
    STEP26 = 27,
    STEP27 = 28,
    STEP28 = 29,
    STEP29 = 30,
    STEP30 = 31,
    STEP31 = 32,
    STEP32 = 33,
    STEP33 = 34,
    STEP34 = 35,
    BARRICADE_STEP0 = 36,
    BARRICADE_STEP1 = 37,
    BARRICADE_STEP2 = 38,
    BRACER_STEP0 = 39,
    BRACER_STEP1 = 40,
    THROW_STEP0 = 41,
    THROW_STEP1 = 42,
    /// <summary>
    /// Shared end value for every lesson; none of the Start methods has a case for it, so starting
    /// it does nothing.
    /// </summary>
    COMPLETED = 43
  }

  /// <summary>
  /// Serializable so Unity shows and saves it in the inspector as part of this component.
  /// </summary>
  [Serializable]
  public class TutorialInfo
  {
    public GameObject stageInfo;
    public GameObject scenario;
    public CharacterPosition characterPosition;
    public GameObject baseElements;
    public int coinsReward;
    public LevelManager.ItemReward[] itemsReward;
    public List<EnemyInfo> enemies;
  }

  /// <summary>
  /// Pairs an element type with an enemy level; serialized as the entries of TutorialInfo.enemies.
  /// </summary>
  [Serializable]
  public struct EnemyInfo
  {
    public ELEMENT_TYPE enemy;
    public EnemyController.ENEMY_LEVEL level;
  }

  /// <summary>
  /// Every Start, Finish and hand method reads this state. Its serialized value is where Awake's
  /// first FinishStep starts counting from, and both FinishStep's ++ and Update's touch check key
  /// on it.
  /// </summary>
  public TUTORIAL_STEPS currentStep;
  public TutorialInfo tutorial;

  // Blockers Phone
  [Header("Blockers Phone")] public GameObject blocker;
  /// <summary>
  /// Each named blocker covers one control; blocker, above, is switched on by every Activate method
  /// alongside them.
  /// </summary>
  public GameObject quiverBlocker;
  public GameObject bracerBlocker;
  public GameObject pauseBlocker;
  public GameObject startGameBlocker;
  public GameObject destructBlocker;
  public GameObject topBlocker;
  public GameObject playerUnlockBlocker;
  public GameObject inventoryBlocker;
  public GameObject darkBookBlocker;
  public GameObject shopBlocker;
  public GameObject levelBlocker;
  public GameObject chestsMenuBlocker;
  public GameObject backBlocker;
  public GameObject buttonsInventoryBlocker;
  public GameObject defaultArrowInventoryBlocker;
  public GameObject closeSelectedItemBlocker;
  public GameObject levelSelectedBlocker;
  public GameObject arrowsBlocker;
  public GameObject bowsBlocker;
  public GameObject bracersBlocker;
  public GameObject goToBattleBlocker;

  // Blockers Ipad
  [Header("Blockers Ipad")] public GameObject blockerIpad;
  /// <summary>
  /// Mirror of the phone set, field for field. GameManager.instance.isIpad picks which set every
  /// blocker method touches, and the other set is left as it is.
  /// </summary>
  public GameObject quiverBlockerIpad;
  public GameObject bracerBlockerIpad;
  public GameObject pauseBlockerIpad;
  public GameObject startGameBlockerIpad;
  public GameObject destructBlockerIpad;
  public GameObject topBlockerIpad;
  public GameObject playerUnlockBlockerIpad;
  public GameObject inventoryBlockerIpad;
  public GameObject darkBookBlockerIpad;
  public GameObject shopBlockerIpad;
  public GameObject levelBlockerIpad;
  public GameObject chestsMenuBlockerIpad;
  public GameObject backBlockerIpad;
  public GameObject buttonsInventoryBlockerIpad;
  public GameObject defaultArrowInventoryBlockerIpad;
  public GameObject closeSelectedItemBlockerIpad;
  public GameObject levelSelectedBlockerIpad;
  public GameObject arrowsBlockerIpad;
  public GameObject bowsBlockerIpad;
  public GameObject bracersBlockerIpad;
  public GameObject goToBattleBlockerIpad;

  // Hand
  [Header("Hand")] public GameObject hand;
  /// <summary>
  /// Child image that pulses; Awake starts the pulse once and it keeps running for the object's
  /// life.
  /// </summary>
  public GameObject handImage;
  /// <summary>
  /// Switched on and off together with the hand.
  /// </summary>
  public GameObject tutorialCamera;
  /// <summary>
  /// Indexed by step value minus one, so each step that calls ActivateHand needs an entry at that
  /// index. For example, STEP5 (6) reads element 5 and BARRICADE_STEP1 (37) reads element 36.
  /// </summary>
  public Transform[] handPositionsPhone;
  public Transform[] handPositionsIpad;

  /// <summary>
  /// Set by the first TutorialManager to wake; later copies destroy themselves, so other code
  /// reaches the survivor through this.
  /// </summary>
  public static TutorialManager instance;

  // How far from the hand, in screen points, a touch counts as on it.
  const float handReach = 100f;

  /// <summary>
  /// Handles kept so the bracer timeout, the throw start delay and a pending delayed hand can be
  /// stopped before they fire.
  /// </summary>
  private Coroutine deactivateBracerRoutine;
  private Coroutine waitForThrowRoutine;
  private Coroutine activateHandRoutine;

  /// <summary>
  /// GameManager.instance must already be set, since tutorialDone is read here. When the tutorial
  /// is not done, FinishStep clears all blockers and advances currentStep by one, so a component
  /// saved at DISABLED begins at STEP0. StartStep is not called here.
  /// </summary>
  void Awake()
  {
    if (instance == null)
    {
      instance = this;
      DontDestroyOnLoad(gameObject);

      // The pulse starts before the tutorialDone check, so the hand also pulses for the barricade,
      // bracer and throw lessons.
      ScaleDownHand();

      if (!GameManager.instance.tutorialDone)
      {
        FinishStep();
      }
    }
    else
    {
      // Any second copy removes its whole GameObject, keeping the first instance and its
      // currentStep.
      Destroy(gameObject);
    }
  }

  /// <summary>
  /// The lesson steps that only show the hand (the arrows got and loaded, the destructor monster
  /// and its end) end with the player's touch where the hand points.
  /// </summary>
  void Update()
  {
    // Only these four steps are finished here; all others are not. The hand.activeSelf check also
    // ignores touches while a delayed hand is still hidden.
    if (hand.activeSelf && (currentStep.Equals(TUTORIAL_STEPS.STEP1) || currentStep.Equals(TUTORIAL_STEPS.STEP2) || currentStep.Equals(TUTORIAL_STEPS.STEP11) || currentStep.Equals(TUTORIAL_STEPS.STEP12)))
    {
      foreach (Touch touch in Input.touches)
      {
        // Only the first frame of a touch counts, and the test is strictly less than. A touch at
        // (500, 300) with the hand at (560, 380) is exactly 100 away, so it does not count.
        if (touch.phase == TouchPhase.Began && (touch.position - (Vector2)hand.transform.position).magnitude < handReach)
        {
          // FinishStep moves, for example, STEP1 to STEP2, and StartStep then sets up STEP2. The
          // break keeps a second touch in the same frame from skipping another step.
          FinishStep();
          StartStep(currentStep);
          break;
        }
      }
    }
  }

  void ScaleUpHand()
  {
    // Each tween's OnComplete starts the other, so the image swings between 0.9 and 1.1 scale
    // every 0.75 seconds. SetUpdate(true) runs it on unscaled time, so it keeps moving while
    // WaitForStartStepThrow holds Time.timeScale at 0.
    handImage.transform.DOScale(1.1f, 0.75f).OnComplete(ScaleDownHand).SetEase(Ease.InOutQuad).SetUpdate(true);
  }
  void ScaleDownHand()
  {
    // Entry point of the pulse loop, called once from Awake.
    handImage.transform.DOScale(0.9f, 0.75f).OnComplete(ScaleUpHand).SetEase(Ease.InOutQuad).SetUpdate(true);
  }

  /// <summary>
  /// Activate methods only switch blockers on, never off. A caller wanting exactly one set calls
  /// DeactivateBlocker first, as many StartStep cases do. This set covers the quiver, bracer, pause
  /// and start-game controls.
  /// </summary>
  public void ActivateBlockerGameplay()
  {
    if (GameManager.instance.isIpad)
    {
      blockerIpad.SetActive(true);
      quiverBlockerIpad.SetActive(true);
      bracerBlockerIpad.SetActive(true);
      pauseBlockerIpad.SetActive(true);
      startGameBlockerIpad.SetActive(true);
    }
    else
    {
      blocker.SetActive(true);
      quiverBlocker.SetActive(true);
      bracerBlocker.SetActive(true);
      pauseBlocker.SetActive(true);
      startGameBlocker.SetActive(true);
    }
  }

  /// <summary>
  /// Menu set: top bar, player unlock, inventory, dark book, shop, level and chests menu. StartStep
  /// then reopens one of these to leave a gap under the hand.
  /// </summary>
  public void ActivateBlockerMenu()
  {
    if (GameManager.instance.isIpad)
    {
      blockerIpad.SetActive(true);
      topBlockerIpad.SetActive(true);
      playerUnlockBlockerIpad.SetActive(true);
      inventoryBlockerIpad.SetActive(true);
      darkBookBlockerIpad.SetActive(true);
      shopBlockerIpad.SetActive(true);
      levelBlockerIpad.SetActive(true);
      chestsMenuBlockerIpad.SetActive(true);
    }
    else
    {
      blocker.SetActive(true);
      topBlocker.SetActive(true);
      playerUnlockBlocker.SetActive(true);
      inventoryBlocker.SetActive(true);
      darkBookBlocker.SetActive(true);
      shopBlocker.SetActive(true);
      levelBlocker.SetActive(true);
      chestsMenuBlocker.SetActive(true);
    }
  }

  /// <summary>
  /// Inventory set: top bar, back, inventory buttons and the default arrow card.
  /// </summary>
  public void ActivateBlockerInventory()
  {
    if (GameManager.instance.isIpad)
    {
      blockerIpad.SetActive(true);
      topBlockerIpad.SetActive(true);
      backBlockerIpad.SetActive(true);
      buttonsInventoryBlockerIpad.SetActive(true);
      defaultArrowInventoryBlockerIpad.SetActive(true);
    }
    else
    {
      blocker.SetActive(true);
      topBlocker.SetActive(true);
      backBlocker.SetActive(true);
      buttonsInventoryBlocker.SetActive(true);
      defaultArrowInventoryBlocker.SetActive(true);
    }
  }

  /// <summary>
  /// Equipment set: quiver, arrows, bows, bracers, back and go-to-battle.
  /// </summary>
  public void ActivateBlockerEquipment()
  {
    if (GameManager.instance.isIpad)
    {
      blockerIpad.SetActive(true);
      quiverBlockerIpad.SetActive(true);
      arrowsBlockerIpad.SetActive(true);
      bowsBlockerIpad.SetActive(true);
      bracersBlockerIpad.SetActive(true);
      backBlockerIpad.SetActive(true);
      goToBattleBlockerIpad.SetActive(true);
    }
    else
    {
      blocker.SetActive(true);
      quiverBlocker.SetActive(true);
      arrowsBlocker.SetActive(true);
      bowsBlocker.SetActive(true);
      bracersBlocker.SetActive(true);
      backBlocker.SetActive(true);
      goToBattleBlocker.SetActive(true);
    }
  }

  /// <summary>
  /// Covers the top bar and the level-selected view.
  /// </summary>
  public void ActivateBlockerLevelSelected()
  {
    if (GameManager.instance.isIpad)
    {
      blockerIpad.SetActive(true);
      topBlockerIpad.SetActive(true);
      levelSelectedBlockerIpad.SetActive(true);
    }
    else
    {
      blocker.SetActive(true);
      topBlocker.SetActive(true);
      levelSelectedBlocker.SetActive(true);
    }
  }

  /// <summary>
  /// Turns off all 22 blockers of the current device's set. Every Finish method calls it first, so
  /// each step starts from no blockers.
  /// </summary>
  public void DeactivateBlocker()
  {
    if (GameManager.instance.isIpad)
    {
      blockerIpad.SetActive(false);
      quiverBlockerIpad.SetActive(false);
      bracerBlockerIpad.SetActive(false);
      pauseBlockerIpad.SetActive(false);
      startGameBlockerIpad.SetActive(false);
      destructBlockerIpad.SetActive(false);
      topBlockerIpad.SetActive(false);
      playerUnlockBlockerIpad.SetActive(false);
      inventoryBlockerIpad.SetActive(false);
      darkBookBlockerIpad.SetActive(false);
      shopBlockerIpad.SetActive(false);
      levelBlockerIpad.SetActive(false);
      chestsMenuBlockerIpad.SetActive(false);
      backBlockerIpad.SetActive(false);
      buttonsInventoryBlockerIpad.SetActive(false);
      defaultArrowInventoryBlockerIpad.SetActive(false);
      closeSelectedItemBlockerIpad.SetActive(false);
      levelSelectedBlockerIpad.SetActive(false);
      arrowsBlockerIpad.SetActive(false);
      bowsBlockerIpad.SetActive(false);
      bracersBlockerIpad.SetActive(false);
      goToBattleBlockerIpad.SetActive(false);
    }
    else
    {
      blocker.SetActive(false);
      quiverBlocker.SetActive(false);
      bracerBlocker.SetActive(false);
      pauseBlocker.SetActive(false);
      startGameBlocker.SetActive(false);
      destructBlocker.SetActive(false);
      topBlocker.SetActive(false);
      playerUnlockBlocker.SetActive(false);
      inventoryBlocker.SetActive(false);
      darkBookBlocker.SetActive(false);
      shopBlocker.SetActive(false);
      levelBlocker.SetActive(false);
      chestsMenuBlocker.SetActive(false);
      backBlocker.SetActive(false);
      buttonsInventoryBlocker.SetActive(false);
      defaultArrowInventoryBlocker.SetActive(false);
      closeSelectedItemBlocker.SetActive(false);
      levelSelectedBlocker.SetActive(false);
      arrowsBlocker.SetActive(false);
      bowsBlocker.SetActive(false);
      bracersBlocker.SetActive(false);
      goToBattleBlocker.SetActive(false);
    }
  }

  /// <summary>
  /// The hand appears after time seconds of scaled game time. It is placed for whatever currentStep
  /// is when the delay ends, not when this is called.
  /// </summary>
  public void ActivateHand(float time = 0)
  {
    activateHandRoutine = StartCoroutine(ActivateHandDelayed(time));
  }

  IEnumerator ActivateHandDelayed(float time)
  {
    yield return new WaitForSeconds(time);
    tutorialCamera.SetActive(true);
    hand.SetActive(true);
    if (GameManager.instance.isIpad)
    {
      // For example, STEP0 (1) uses element 0 and STEP34 (35) uses element 34.
      hand.transform.position = handPositionsIpad[(int)currentStep - 1].position;
    }
    else
    {
      hand.transform.position = handPositionsPhone[(int) currentStep - 1].position;
    }
  }

  public void DeactivateHand()
  {
    // A hand still waiting for its delay is not shown either.
    if (activateHandRoutine != null) StopCoroutine(activateHandRoutine);
    hand.SetActive(false);
    tutorialCamera.SetActive(false);
  }

  /// <summary>
  /// Sets up one step and does not change currentStep; values with no case, such as DISABLED,
  /// COMPLETED and the other lessons' steps, do nothing. Cases up to STEP14 only add blockers and
  /// rely on a preceding FinishStep having cleared them. STEP15, STEP16 and the cases from STEP22
  /// on clear the blockers first themselves.
  /// </summary>
  public void StartStep(TUTORIAL_STEPS step)
  {
    Utils.Log("StartStep: " + step);

    switch (step)
    {
      // main menu: tap to start
      case TUTORIAL_STEPS.STEP0:
        ActivateBlockerGameplay();
        DeactivateHand();
        break;

      // main menu: get arrows
      case TUTORIAL_STEPS.STEP1:
        ActivateBlockerGameplay();
        ActivateHand();
        break;

      // main menu: loaded arrows
      case TUTORIAL_STEPS.STEP2:
        ActivateBlockerGameplay();
        ActivateHand();
        break;

      // main menu: start scenario
      case TUTORIAL_STEPS.STEP3:
        // All gameplay blockers except start-game, leaving that control open under the hand.
        ActivateBlockerGameplay();
        if (GameManager.instance.isIpad)
        {
          startGameBlockerIpad.SetActive(false);
        }
        else
        {
          startGameBlocker.SetActive(false);
        }
        ActivateHand();
        break;

      // main menu: single shot
      case TUTORIAL_STEPS.STEP4:
        ActivateBlockerGameplay();
        DeactivateHand();
        break;

      // main menu: out of arrows
      case TUTORIAL_STEPS.STEP5:
        ActivateBlockerGameplay();
        // The hand waits 3 seconds of scaled time before showing.
        ActivateHand(3);
        break;

      // main menu: lost arrow
      case TUTORIAL_STEPS.STEP6:
        ActivateBlockerGameplay();
        DeactivateHand();
        break;

      // main menu: out of arrows
      case TUTORIAL_STEPS.STEP7:
        ActivateBlockerGameplay();
        ActivateHand(3);
        break;

      // main menu: use quiver
      case TUTORIAL_STEPS.STEP8:
        ActivateBlockerGameplay();
        if (GameManager.instance.isIpad)
        {
          quiverBlockerIpad.SetActive(false);
        }
        else
        {
          quiverBlocker.SetActive(false);
        }
        ActivateHand();
        break;

      // main menu: catch trampling monster
      case TUTORIAL_STEPS.STEP9:
        ActivateBlockerGameplay();
        ActivateHand();
        break;

      // main menu: trampling monster is dead
      case TUTORIAL_STEPS.STEP10:
        ActivateBlockerGameplay();
        if (GameManager.instance.isIpad)
        {
          quiverBlockerIpad.SetActive(false);
        }
        else
        {
          quiverBlocker.SetActive(false);
        }
        DeactivateHand();
        break;

      // main menu: catch destructor monster
      case TUTORIAL_STEPS.STEP11:
        ActivateBlockerGameplay();
        ActivateHand();
        break;

      // main menu: destructor is dead
      case TUTORIAL_STEPS.STEP12:
        ActivateBlockerGameplay();
        // Adds the destruct blocker on top of the gameplay set.
        if (GameManager.instance.isIpad)
        {
          destructBlockerIpad.SetActive(true);
        }
        else
        {
          destructBlocker.SetActive(true);
        }
        ActivateHand();
        break;

      // main menu: start level #
      case TUTORIAL_STEPS.STEP13:
        ActivateBlockerGameplay();
        if (GameManager.instance.isIpad)
        {
          destructBlockerIpad.SetActive(false);
          startGameBlockerIpad.SetActive(false);
        }
        else
        {
          destructBlocker.SetActive(false);
          startGameBlocker.SetActive(false);
        }
        ActivateHand();
        break;

      // main menu: bracer help
      case TUTORIAL_STEPS.STEP14:
        ActivateBlockerGameplay();
        if (GameManager.instance.isIpad)
        {
          // Destruct blocker on, while quiver and start-game are left open.
          destructBlockerIpad.SetActive(true);
          quiverBlockerIpad.SetActive(false);
          startGameBlockerIpad.SetActive(false);
        }
        else
        {
          destructBlocker.SetActive(true);
          quiverBlocker.SetActive(false);
          startGameBlocker.SetActive(false);
        }
        DeactivateHand();
        break;

      // main menu: bracer cannot be used
      case TUTORIAL_STEPS.STEP15:
        // All blockers off, and the hand is shown right away.
        DeactivateBlocker();
        ActivateHand();
        break;

      // main menu: stop the game after end
      case TUTORIAL_STEPS.STEP16:
        DeactivateBlocker();
        // DeactivateHand first hides the previous hand and cancels any pending one. The hand then
        // reappears 0.5 seconds later at STEP16's position instead of lingering at STEP15's.
        DeactivateHand();
        ActivateHand(0.5f);
        break;

      // main menu: play again
      case TUTORIAL_STEPS.STEP17:
        // Steps 17 to 20 leave the blockers as FinishStep left them, which is all off when reached
        // through FinishStep.
        DeactivateHand();
        break;

      // main menu: play again
      case TUTORIAL_STEPS.STEP18:
        ActivateHand();
        break;

      // main menu: menu to continue - disabled
      case TUTORIAL_STEPS.STEP19:
        DeactivateHand();
        break;

      // main menu: window of menu
      case TUTORIAL_STEPS.STEP20:
        ActivateHand();
        break;

      // main menu: inventory
      case TUTORIAL_STEPS.STEP21:
        // Menu set with only the inventory button open; the hand shows after 0.7 seconds.
        ActivateBlockerMenu();
        if (GameManager.instance.isIpad)
        {
          inventoryBlockerIpad.SetActive(false);
        }
        else
        {
          inventoryBlocker.SetActive(false);
        }
        DeactivateHand();
        ActivateHand(0.7f);
        break;

      // inventory
      case TUTORIAL_STEPS.STEP22:
        // Clearing first keeps no menu blocker from STEP21 on under the inventory set.
        DeactivateBlocker();
        ActivateBlockerInventory();
        DeactivateHand();
        ActivateHand(1);
        break;

      // inventory basic card
      case TUTORIAL_STEPS.STEP23:
        // Only the base blocker and the close-selected-item blocker.
        DeactivateBlocker();
        if (GameManager.instance.isIpad)
        {
          blockerIpad.SetActive(true);
          closeSelectedItemBlockerIpad.SetActive(true);
        }
        else
        {
          blocker.SetActive(true);
          closeSelectedItemBlocker.SetActive(true);
        }
        ActivateHand();
        break;

      // inventory back to all cards
      case TUTORIAL_STEPS.STEP24:
        DeactivateBlocker();
        ActivateBlockerInventory();
        if (GameManager.instance.isIpad)
        {
          buttonsInventoryBlockerIpad.SetActive(false);
          closeSelectedItemBlockerIpad.SetActive(false);
        }
        else
        {
          buttonsInventoryBlocker.SetActive(false);
          closeSelectedItemBlocker.SetActive(false);
        }
        ActivateHand();
        break;

      // inventory exit
      case TUTORIAL_STEPS.STEP25:
        // Inventory set with the back button open.
        DeactivateBlocker();
        ActivateBlockerInventory();
        if (GameManager.instance.isIpad)
        {
          backBlockerIpad.SetActive(false);
        }
        else
        {
          backBlocker.SetActive(false);
        }
        ActivateHand();
        break;

      // main menu: level button
      case TUTORIAL_STEPS.STEP26:
        DeactivateBlocker();
        ActivateBlockerMenu();
        if (GameManager.instance.isIpad)
        {
          levelBlockerIpad.SetActive(false);
        }
        else
        {
          levelBlocker.SetActive(false);
        }
        DeactivateHand();
        ActivateHand(1);
        break;

      // level selected
      case TUTORIAL_STEPS.STEP27:
        DeactivateBlocker();
        // Level-selected set, with the hand after 0.2 seconds.
        ActivateBlockerLevelSelected();
        DeactivateHand();
        ActivateHand(0.2f);
        break;

      // equipment: quiver
      case TUTORIAL_STEPS.STEP28:
        // Steps 28 to 34 rebuild the same equipment set each time. They differ only in which
        // control they reopen and where the hand goes; 28, 29, 31 and 33 reopen none.
        DeactivateBlocker();
        ActivateBlockerEquipment();
        DeactivateHand();
        ActivateHand(1);
        break;

      // equipment: arrows
      case TUTORIAL_STEPS.STEP29:
        DeactivateBlocker();
        ActivateBlockerEquipment();
        ActivateHand();
        break;

      // equipment: bows
      case TUTORIAL_STEPS.STEP30:
        DeactivateBlocker();
        ActivateBlockerEquipment();
        if (GameManager.instance.isIpad)
        {
          bowsBlockerIpad.SetActive(false);
        }
        else
        {
          bowsBlocker.SetActive(false);
        }
        ActivateHand();
        break;

      // equipment: arrows
      case TUTORIAL_STEPS.STEP31:
        DeactivateBlocker();
        ActivateBlockerEquipment();
        ActivateHand();
        break;

      // equipment: bracers
      case TUTORIAL_STEPS.STEP32:
        DeactivateBlocker();
        ActivateBlockerEquipment();
        if (GameManager.instance.isIpad)
        {
          bracersBlockerIpad.SetActive(false);
        }
        else
        {
          bracersBlocker.SetActive(false);
        }
        ActivateHand();
        break;

      // equipment: arrows
      case TUTORIAL_STEPS.STEP33:
        DeactivateBlocker();
        ActivateBlockerEquipment();
        ActivateHand();
        break;

      // equipment: go to battle
      case TUTORIAL_STEPS.STEP34:
        DeactivateBlocker();
        ActivateBlockerEquipment();
        if (GameManager.instance.isIpad)
        {
          goToBattleBlockerIpad.SetActive(false);
        }
        else
        {
          goToBattleBlocker.SetActive(false);
        }
        ActivateHand();
        break;
    }
  }

  /// <summary>
  /// Clears every blocker, then moves currentStep forward one enum value, for example STEP21 (22)
  /// to STEP22 (23). The hand is left alone except at the end, so a step's hand stays until the
  /// next StartStep changes it.
  /// </summary>
  public void FinishStep()
  {
    DeactivateBlocker();
    Utils.Log("FinishStep: " + currentStep);

    // STEP34 is special-cased because ++ would land on BARRICADE_STEP0 (36).
    if (!currentStep.Equals(TUTORIAL_STEPS.STEP34))
    {
      currentStep++;
    }
    else
    {
      currentStep = TUTORIAL_STEPS.COMPLETED;
      DeactivateHand();
      // TutorialDone runs after currentStep is already COMPLETED.
      GameManager.instance.TutorialDone();
    }
  }

  /// <summary>
  /// Only sets the step; StartStepBarricade must be called separately to set up BARRICADE_STEP0.
  /// </summary>
  public void StartBarricadeTutorial()
  {
    currentStep = TUTORIAL_STEPS.BARRICADE_STEP0;
  }

  /// <summary>
  /// Same pattern as StartStep; its two hand steps read elements 36 and 37 of the device's position
  /// array.
  /// </summary>
  public void StartStepBarricade(TUTORIAL_STEPS step)
  {
    Utils.Log("StartStepBarricade: " + currentStep);

    switch (step)
    {
      // intro ~ barricade ~ introduce barricade
      case TUTORIAL_STEPS.BARRICADE_STEP0:
        ActivateBlockerGameplay();
        DeactivateHand();
        break;

      // player shots enemy behind barricade
      case TUTORIAL_STEPS.BARRICADE_STEP1:
        ActivateBlockerGameplay();
        ActivateHand();
        break;

      // shots enemy behind barricade
      case TUTORIAL_STEPS.BARRICADE_STEP2:
        ActivateBlockerGameplay();
        ActivateHand();
        break;
    }
  }

  public void FinishStepBarricade()
  {
    DeactivateBlocker();
    Utils.Log("FinishStepBarricade: " + currentStep);

    // BARRICADE_STEP2 is caught because ++ would give BRACER_STEP0 (39).
    if (!currentStep.Equals(TUTORIAL_STEPS.BARRICADE_STEP2))
    {
      currentStep++;
    }
    else
    {
      currentStep = TUTORIAL_STEPS.COMPLETED;
      DeactivateHand();
      GameManager.instance.TutorialBarricadeDone();
    }
  }

  /// <summary>
  /// Only sets the step; StartStepBracer does the setup.
  /// </summary>
  public void StartBracerTutorial()
  {
    currentStep = TUTORIAL_STEPS.BRACER_STEP0;
  }

  public void StartStepBracer(TUTORIAL_STEPS step)
  {
    Utils.Log("StartStepBracer: " + currentStep);

    switch (step)
    {
      case TUTORIAL_STEPS.BRACER_STEP0:
        // Shows the hand at element 38 and starts a 10-second timeout that ends the lesson if
        // nothing finishes it first.
        ActivateHand();
        DeactivateBracerTutorialDelayed();
        break;

      case TUTORIAL_STEPS.BRACER_STEP1:
        DeactivateHand();
        break;
    }
  }

  /// <summary>
  /// Goes straight to COMPLETED from any bracer step.
  /// </summary>
  public void FinishStepBracer()
  {
    DeactivateBlocker();
    Utils.Log("FinishStepBracer: " + currentStep);

    currentStep = TUTORIAL_STEPS.COMPLETED;
    DeactivateHand();
    GameManager.instance.TutorialBracerDone();
    // Stopping the timer keeps TutorialBracerDone from being called a second time when the 10
    // seconds run out.
    if (deactivateBracerRoutine != null) StopCoroutine(deactivateBracerRoutine);
  }

  void DeactivateBracerTutorialDelayed()
  {
    deactivateBracerRoutine = StartCoroutine(WaitForDeactivateBracerTutorial());
  }
  IEnumerator WaitForDeactivateBracerTutorial()
  {
    // WaitForSeconds counts scaled time, so the timeout pauses while Time.timeScale is 0.
    yield return new WaitForSeconds(10);
    currentStep = TUTORIAL_STEPS.COMPLETED;
    DeactivateHand();
    GameManager.instance.TutorialBracerDone();
  }

  /// <summary>
  /// Sets THROW_STEP0 and leaves the setup to the delayed routine; the stored handle lets the
  /// completing FinishStepThrow stop it.
  /// </summary>
  public void StartThrowTutorial(GameObject throwable)
  {
    currentStep = TUTORIAL_STEPS.THROW_STEP0;
    waitForThrowRoutine = StartCoroutine(WaitForStartStepThrow(throwable));
  }

  /// <summary>
  /// Works in two stages. A call at THROW_STEP0 moves to THROW_STEP1; a call at any other step
  /// completes the lesson, stops the start routine and hides the hand.
  /// </summary>
  public void FinishStepThrow()
  {
    DeactivateBlocker();
    Utils.Log("FinishStepThrow: " + currentStep);

    if (currentStep.Equals(TUTORIAL_STEPS.THROW_STEP0))
    {
      currentStep = TUTORIAL_STEPS.THROW_STEP1;
    }
    else
    {
      currentStep = TUTORIAL_STEPS.COMPLETED;
      if (waitForThrowRoutine != null) StopCoroutine(waitForThrowRoutine);
      DeactivateHand();
      GameManager.instance.TutorialThrowDone();
    }
  }

  /// <summary>
  /// After 2 seconds of scaled time, the hand is placed on the throwable and the game is frozen.
  /// </summary>
  public IEnumerator WaitForStartStepThrow(GameObject throwable)
  {
    yield return new WaitForSeconds(2);
    ActivateHandThrow(throwable.transform);
    Time.timeScale = 0;
    // Needs a ThrowableObject component on the throwable, whose flying-sound channel is stopped
    // through SoundManager.
    SoundManager.instance.StopChannel(throwable.GetComponent<ThrowableObject>().flyingSoundChannel);
    FinishStepThrow();
    // Runs after FinishStepThrow because that call clears every blocker; in the other order, no
    // blocker would stay on.
    ActivateBlockerGameplay();
  }

  /// <summary>
  /// Places the hand directly over the throwable instead of using the position arrays.
  /// </summary>
  void ActivateHandThrow(Transform throwable)
  {
    hand.SetActive(true);
    tutorialCamera.SetActive(true);
    Vector3 viewportPos = LevelSettings.instance.gameCamera.WorldToViewportPoint(throwable.transform.position);
    // The viewport runs 0 to 1 across the game camera; subtracting 0.5 makes the centre 0, so
    // after scaling by the canvas size the value is an offset from the canvas centre.
    viewportPos.x -= 0.5f;
    viewportPos.y -= 0.5f;
    // Example: a throwable at viewport (0.75, 0.5) on a 1920 by 1080 canvas gives (0.25 × 1920 +
    // 128, 0 × 1080 − 128) = (608, −128).
    hand.GetComponent<RectTransform>().anchoredPosition3D = new Vector3 (viewportPos.x * LevelSettings.instance.guiManager.canvasRect.width + 128, viewportPos.y * LevelSettings.instance.guiManager.canvasRect.height - 128, 0); // + hand offset
  }
}
