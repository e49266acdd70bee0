/*
 * Exercises the quest system by driving the running game through the GameTest helpers (StartMenu,
 * StartFirstLevel, Draw, Click) and reading the results back from QuestManager.instance and the
 * menu's QuestPanel. Credit is either reported straight to QuestManager's Cast methods through
 * Credit, or earned in a real battle through KillNextEnemy. Progress values are then compared with
 * the panel's rows. In every panel array, index 0 is the all-quests row and indexes 1 to 3 follow
 * activeQuests in order, so a quest's slot is always one less than its row.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static QuestManager;

/// <summary>
/// The quests (issue 10): the three quests and the all-quests row of the menu's quest panel, their
/// credit from kills and bracer skills in battle, claiming and changing them.
/// </summary>
public class QuestTests : GameTest
{
	/// <summary>
	/// Both shorthands are read on each access, so after a scene change they resolve to whatever
	/// singleton instances currently exist.
	/// </summary>
	static QuestManager Quests => QuestManager.instance;
	static QuestPanel Panel => GUIManagerMenu.instance.questPanelScript;

	/// <summary>
	/// Quests that are not an ItemQuest carry no item, so ARROW_NORMAL is passed in its place and
	/// the Cast calls still receive a type.
	/// </summary>
	static ELEMENT_TYPE Item(Quest q) => q is ItemQuest item ? item.itemType : ELEMENT_TYPE.ARROW_NORMAL;

	/// <summary>What the battle reports for a quest's kind and item, as often as asked.</summary>
	static void Credit(Quest q, int times)
	{
		// Each iteration is one battle report, so passing the quest's target fills it exactly and
		// a larger count tests the cap.
		for (int i = 0; i < times; i++)
		{
			// A quest type outside these four cases receives no credit at all.
			switch (q.questType)
			{
				case QUEST_TYPES.ARROWS: Quests.CastDeadArrow(Item(q)); break;
				case QUEST_TYPES.BOWS: Quests.CastDeadBow(Item(q)); break;
				case QUEST_TYPES.TOWERS: Quests.CastDeadTower(Item(q)); break;
				case QUEST_TYPES.BRACERS: Quests.CastUseBracer(Item(q)); break;
			}
		}
	}

	/// <summary>
	/// Collects the fill texts in row order, all-quests row first, so all four rows can be compared
	/// in one assert.
	/// </summary>
	static string[] Rows() => Panel.fillTexts.Select(t => t.text).ToArray();

	/// <summary>Starts the next wave and hits its first enemy with this damage until it dies.</summary>
	static void KillNextEnemy(Damage damage, ELEMENT_TYPE type)
	{
		StageInfo stage = LevelSettings.instance.stageInfo;
		// A wave is only confirmed from the construction phase here; StepUntil gives up after 3600
		// steps and returns false, so the assert fails instead of the test hanging.
		Assert.True(EngineHost.StepUntil(stage.IsConstruction, 3600));
		LevelSettings.instance.guiManager.ConfirmStartBattle();
		Assert.True(EngineHost.StepUntil(() => stage.enemies.Any(e => !e.IsDead()), 3600));
		// Earlier, already dead enemies in the list are skipped, so the kill always goes to a
		// living one.
		EnemyController enemy = stage.enemies.First(e => !e.IsDead());
		// Critical hits repeat until the enemy dies, whatever its health, so the kill is credited
		// with the passed damage type.
		while (!enemy.IsDead())
			enemy.GetDamageCritical(damage, type);
	}

	[Fact]
	public void MenuHoldsThreeQuestsOfThePlayersLevel()
	{
		StartMenu();
		Assert.Equal(3, Quests.activeQuests.Count);
		// The two lists are compared element by element and must hold the same quest states in the
		// same order.
		Assert.Equal(Quests.activeQuests, Quests.allQuests.quests);

		GUIManagerMenu.instance.OpenQuestsPanel();
		EngineHost.StepSeconds(1f);
		Assert.True(GUIManagerMenu.instance.questPanel.activeSelf);
		for (int i = 0; i < 3; i++)
		{
			Quest q = Quests.activeQuests[i].quest;
			// Each quest's target and reward come from its progression entry indexed by the
			// player's current level.
			Quest.QuestProgression entry = q.questProgression[UserManager.instance.level];
			Assert.Equal(entry.target, q.target);
			// The reward amount follows the reward type: the entry's gold for GOLD, its gems
			// otherwise.
			Assert.Equal(q.rewardType == REWARD_TYPES.GOLD ? entry.gold : entry.gems, q.rewardAmount);
			Assert.Equal("0/" + q.target, Panel.fillTexts[i + 1].text);
			Assert.Equal(0f, Panel.fillAmounts[i + 1].fillAmount);
			Assert.Same(q.rewardType == REWARD_TYPES.GOLD ? Panel.goldIcon : Panel.gemsIcon, Panel.icons[i + 1].sprite);
			Assert.Equal(q.rewardAmount.ToString(), Panel.amounts[i + 1].text);
			Assert.False(Panel.buttons[i + 1].interactable);
		}
		// The all-quests row counts completed quests out of three and shows the wooden chest with
		// its amount hidden; nothing is claimable yet.
		Assert.Equal("0/3", Panel.fillTexts[0].text);
		Assert.Same(Panel.woodenChestIcon, Panel.icons[0].sprite);
		Assert.False(Panel.amounts[0].gameObject.activeSelf);
		Assert.False(Panel.buttons[0].interactable);
	}

	[Fact]
	public void ArrowAndTowerKillsInBattleCreditTheirOwnQuests()
	{
		StartFirstLevel();
		// Draw pins slots 0 to 2 to quests of known kinds, so the credit each kill should give can
		// be predicted.
		Quest arrows = Draw(0, QUEST_TYPES.ARROWS);
		Quest towers = Draw(1, QUEST_TYPES.TOWERS);
		Quest bows = Draw(2, QUEST_TYPES.BOWS);

		Arrow arrow = UserManager.instance.arrows[0].arrow;
		KillNextEnemy(arrow.damage, arrow.type);
		// One arrow kill credits both the arrow quest and the bow quest, while the tower quest
		// stays at 0.
		Assert.Equal((1, 0, 1), (arrows.progress, towers.progress, bows.progress));

		// The tower is picked by the tower quest's item so that its kill matches that quest.
		Towers tower = UserManager.instance.towers.First(t => t.type == Item(towers));
		KillNextEnemy(tower.GetComponent<TowerAttack>().damage, tower.type);
		// The tower kill moves the tower quest and the bow quest again, so the bow quest now holds
		// 2 from the two kills.
		Assert.Equal((1, 1, 2), (arrows.progress, towers.progress, bows.progress));

		// Back in the menu the panel shows the battle's progress.
		LevelSettings.instance.guiManager.AbandonGame();
		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene == Scenes.Menu, 3600));
		// The menu is given 1.5 seconds to settle before the panel is opened.
		EngineHost.StepSeconds(1.5f);
		GUIManagerMenu.instance.OpenQuestsPanel();
		Assert.Equal(new[] { "0/3", "1/" + arrows.target, "1/" + towers.target, "2/" + bows.target }, Rows());
		// The fill is progress over target; for example, 1 of a target of 4 gives 0.25.
		Assert.Equal(1f / arrows.target, Panel.fillAmounts[1].fillAmount);
	}

	[Fact]
	public void BracerSkillCreditsOnlyTheQuestOfTheEquippedBracer()
	{
		StartMenu();
		// The goblin bracer is unlocked so it can be equipped, and each of the two bracer quests
		// names a different bracer item.
		ElementsStore.instance.UnlockElement(ELEMENT_TYPE.BRACER_GOBLIN);
		Quest goblin = Draw(0, QUEST_TYPES.BRACERS, q => Item(q) == ELEMENT_TYPE.BRACER_GOBLIN);
		Quest leather = Draw(1, QUEST_TYPES.BRACERS, q => Item(q) == ELEMENT_TYPE.BRACER_SOFT_LEATHER);

		Click(LevelManager.instance.levels[0].lvlButton.notCompletedButton);
		EngineHost.StepSeconds(1f);
		Click(GUIManagerMenu.instance.levelSelectedPanelScript.playButton);
		EngineHost.StepSeconds(2f);
		EquipmentPanel equipment = GUIManagerMenu.instance.equipmentPanelScript;
		Click(equipment.bracersButton);
		// The test expects the second bracer button to equip the goblin bracer; the asserts below
		// depend on that.
		Click(equipment.bracersButtons[1]);
		Click(equipment.goToBattleButton);
		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene == Scenes.Level, 3600));
		EngineHost.StepSeconds(2f);
		GUIManager gui = LevelSettings.instance.guiManager;
		gui.ConfirmStartBattle();
		// The bracer skill is pressed only once the stage has left construction, waiting at most
		// 600 steps.
		Assert.True(EngineHost.StepUntil(() => !LevelSettings.instance.stageInfo.IsConstruction(), 600));

		Click(gui.bracerButton);
		// A single skill use gives exactly one credit, and only to the quest whose item is the
		// equipped bracer.
		Assert.Equal(1, goblin.progress);
		Assert.Equal(0, leather.progress);
	}

	[Theory]
	[InlineData(REWARD_TYPES.GOLD)]
	[InlineData(REWARD_TYPES.GEMS)]
	public void CompletedQuestIsClaimedOnceForItsReward(REWARD_TYPES reward)
	{
		StartMenu();
		Quest q = Draw(0, QUEST_TYPES.ARROWS, x => x.rewardType == reward);
		Quest towers = Draw(1, QUEST_TYPES.TOWERS);
		Draw(2, QUEST_TYPES.BOWS);
		GUIManagerMenu.instance.OpenQuestsPanel();

		// Progress stops at the target.
		Credit(q, q.target + 2);
		Assert.True(Quests.activeQuests[0].completed);
		Assert.Equal(q.target + "/" + q.target, Panel.fillTexts[1].text);
		Assert.Equal(1f, Panel.fillAmounts[1].fillAmount);
		// The all-quests row now counts this one completed quest.
		Assert.Equal("1/3", Panel.fillTexts[0].text);
		Assert.True(Panel.buttons[1].interactable);

		// Both balances are captured so the same asserts cover either reward type; the currency
		// not rewarded must stay unchanged.
		int gold = UserManager.instance.gold, gems = UserManager.instance.gems;
		Click(Panel.buttons[1]);
		// The row's claim handler run again gives nothing more.
		Quests.ClaimReward(0);
		Assert.Equal(gold + (reward == REWARD_TYPES.GOLD ? q.rewardAmount : 0), UserManager.instance.gold);
		Assert.Equal(gems + (reward == REWARD_TYPES.GEMS ? q.rewardAmount : 0), UserManager.instance.gems);
		// After a claim the row's button stays disabled even though the quest is still complete.
		Assert.False(Panel.buttons[1].interactable);

		// Later refreshes leave the claimed row as it was.
		Credit(towers, towers.target);
		Assert.Equal("2/3", Panel.fillTexts[0].text);
		Assert.Equal(q.target + "/" + q.target, Panel.fillTexts[1].text);
		Assert.False(Panel.buttons[1].interactable);
	}

	[Fact]
	public void ChangeQuestDrawsAFreshQuestOfTheCurrentLevel()
	{
		StartMenu();
		QuestState state = Quests.activeQuests[1];
		Quest old = state.quest;
		// Slot 0 gets a kind different from the old quest's kind, so crediting the old quest
		// cannot complete the kept one.
		Quest kept = Draw(0, old.questType == QUEST_TYPES.BRACERS ? QUEST_TYPES.ARROWS : QUEST_TYPES.BRACERS);
		Credit(old, old.target);
		Assert.True(Panel.buttons[2].interactable);
		// Adding the first star level's star raises the player to level 1, so newly drawn quests
		// read progression entry 1.
		UserManager.instance.AddStar(UserManager.instance.starLevels[0]);
		Assert.Equal(1, UserManager.instance.level);
		// A quest drawn before the level rose completes at the target it showed.
		Credit(kept, kept.target);
		Assert.True(Quests.activeQuests[0].completed);
		Assert.Equal(kept.target + "/" + kept.target, Panel.fillTexts[1].text);

		// ChangeQuest replaces slot 1's quest; one engine step is needed before the old quest
		// reads as destroyed.
		Quests.ChangeQuest(1);
		EngineHost.Step();
		// This relies on Unity's overloaded equality, under which a destroyed object compares
		// equal to null.
		Assert.True(old == null);
		Quest fresh = state.quest;
		Assert.NotNull(fresh);
		// The QuestState object itself is kept in place, and only its quest and completed flag are
		// renewed.
		Assert.Same(state, Quests.allQuests.quests[1]);
		Assert.False(state.completed);
		Assert.Equal(fresh.questProgression[1].target, fresh.target);
		// Another row of the same kind and item may have been completed by the same credit.
		Assert.Equal(Quests.activeQuests.Count(s => s.completed) + "/3", Panel.fillTexts[0].text);
		Assert.Equal("0/" + fresh.target, Panel.fillTexts[2].text);
		Assert.False(Panel.buttons[2].interactable);
	}

	[Fact]
	public void AllQuestsCompletedGiveTheChestAndThreeNewQuests()
	{
		StartMenu();
		// The quests are snapshotted before claiming, because the claim replaces all three.
		Quest[] done = Quests.activeQuests.Select(s => s.quest).ToArray();
		foreach (Quest q in done)
			Credit(q, q.target);
		Assert.Equal("3/3", Panel.fillTexts[0].text);
		Assert.Equal(1f, Panel.fillAmounts[0].fillAmount);
		Assert.True(Panel.buttons[0].interactable);

		Click(Panel.buttons[0]);
		EngineHost.StepSeconds(1f);
		Assert.True(GUIManagerMenu.instance.chestPanel.activeSelf);
		// LastScreen reads the screenNext parameter of the most recent screenChange analytics
		// event.
		Assert.Equal("cofre", LastScreen());
		Assert.Equal(3, Quests.activeQuests.Count);
		// None of the new quests may be one of the completed ones, and every slot starts
		// uncompleted.
		Assert.All(Quests.activeQuests, s => Assert.DoesNotContain(s.quest, done));
		Assert.All(Quests.activeQuests, s => Assert.False(s.completed));
		Assert.Equal(Quests.activeQuests, Quests.allQuests.quests);
		Assert.Equal("0/3", Panel.fillTexts[0].text);
		Assert.False(Panel.buttons[0].interactable);
	}

	/// <summary>
	/// Last throws if no screenChange event was recorded, which fails the test.
	/// </summary>
	static string LastScreen() => (string)DeltaDNA.DDNA.Recorded.Last(e => e.Name == "screenChange").Parameters["screenNext"];
}
