/*
 * Drives level 1 through the menus with a chosen list of enemy kinds, then checks how enemies
 * behave in battle: walking and turning on their paths, stop, throw and barricade waypoints,
 * damage numbers and colours, bow and bracer bonuses, shields and visors, status effects and
 * deaths. Each test calls Battle, which rewrites the level's enemy list, clicks through the menu
 * scenes and returns the stage's enemies once the battle has begun. Battle's optional setup runs
 * after the battle scene is up and before the start button is clicked, so waypoint states and
 * barricades are in place before the wave starts. Time then moves on through EngineHost steps, and
 * small helpers read facing, playing clips, lost health and playing effects.
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;
using static ELEMENT_TYPE;

public class EnemyTests : GameTest
{
	/// <summary>
	/// The fifteen kinds the first test sends together; Battle asserts that the stage holds exactly
	/// as many enemies as kinds given, so all of them must come out in the first wave.
	/// </summary>
	static readonly ELEMENT_TYPE[] AllKinds =
	{
		ASESINO, BRUJO, ESCUDERO, ESPARTANO, FRAILE, GALO, GLADIADOR_MEDIANO, GLADIADOR_PESADO,
		GUERRERO_CELTA, HEREJE, LEGIONARIO, MEDIEVAL, SAMURAI, VIKINGO, VIKINGO_GRANDE,
	};

	// The kinds the levels send: they walk to the end and their dying ends.
	static readonly ELEMENT_TYPE[] Walkers =
	{
		ASESINO, ESCUDERO, GALO, GLADIADOR_MEDIANO, GLADIADOR_PESADO, GUERRERO_CELTA, HEREJE, MEDIEVAL, VIKINGO_GRANDE,
	};

	/// <summary>
	/// Set by Battle and read by Halfway, so Halfway can be used only after Battle has reached the
	/// battle scene; Battle's setup runs after this is set, so setups may call Halfway.
	/// </summary>
	StageInfo stage;

	/// <summary>
	/// Level 1 from the map with the given kinds as each wave's enemies (all at the given level),
	/// the player's bow and bracer chosen by their index in his lists; once the level is up, setup
	/// changes its scene, the battle starts and the first wave's enemies are returned, all out
	/// together.
	/// </summary>
	EnemyController[] Battle(ELEMENT_TYPE[] kinds, EnemyController.ENEMY_LEVEL level = EnemyController.ENEMY_LEVEL.LVL1, Action setup = null, int bow = 0, int bracer = 0)
	{
		StartMenu();
		LevelManager.LevelInfo info = LevelManager.instance.levels[0];
		// The level's own enemy list is replaced, with one entry per kind for every wave: with two
		// kinds and three waves it holds six entries, and each entry's level is set on easy alone.
		info.enemies.Clear();
		for (int wave = 0; wave < info.stageInfo.GetComponent<StageInfo>().totalWaves; wave++)
			foreach (ELEMENT_TYPE kind in kinds)
				info.enemies.Add(new LevelManager.EnemyInfo { enemy = kind, levels = new LevelManager.EnemyLevels { easy = level } });
		UserManager.instance.SetSelectedBow(bow);
		UserManager.instance.SetSelectedBracer(bracer);

		// The three clicks are the level button, the play button of the level panel and the battle
		// button of the equipment panel, with game time stepped between them.
		Click(info.lvlButton.notCompletedButton);
		EngineHost.StepSeconds(1f);
		Click(GUIManagerMenu.instance.levelSelectedPanel.GetComponent<LevelSelectedPanel>().playButton);
		EngineHost.StepSeconds(2f);
		Click(GUIManagerMenu.instance.equipmentPanelScript.goToBattleButton);
		// StepUntil's result is asserted, so the test fails here at once if the battle scene is
		// never reached.
		Assert.True(EngineHost.StepUntil(() => EngineHost.ActiveScene == Scenes.Level, 3600));

		GUIManager gui = LevelSettings.instance.guiManager;
		stage = LevelSettings.instance.stageInfo;
		Assert.True(EngineHost.StepUntil(() => gui.startBattleButton.gameObject.activeSelf, 600));
		// Set after the battle scene is up and before the start click, so the first wave is
		// released with no gap between its enemies.
		stage.timeBetweenEnemies = 0f;
		setup?.Invoke();
		Click(gui.startBattleButton);
		EngineHost.Step(kinds.Length + 1);
		// The count must match the kinds given exactly, so the returned array holds the first wave
		// alone, which the tests index by position.
		Assert.Equal(kinds.Length, stage.enemies.Count);
		return stage.enemies.ToArray();
	}

	/// <summary>The waypoint halfway along each of the level's two paths.</summary>
	WayPointLogic[] Halfway() => stage.paths.Select(p => p.wayPointsInit[1].GetComponent<WayPointLogic>()).ToArray();

	/// <summary>
	/// Points within the tolerance pass, 0.05 by default: points 0.03 apart pass and 0.06 apart
	/// fail.
	/// </summary>
	static bool Near(Vector3 a, Vector3 b, float tolerance = 0.05f) => (a - b).magnitude <= tolerance;

	/// <summary>
	/// The rotation applied to +z; an enemy walking towards -z gives (0, 0, -1).
	/// </summary>
	static Vector3 Facing(Component c) => c.transform.rotation * Vector3.forward;

	/// <summary>
	/// The defaults make a NORMAL arrow hit; tests pass OTHER as the origin for hits that must not
	/// get the bow's bonus.
	/// </summary>
	static Damage Hit(int damage, Damage.DAMAGE_TYPE type = Damage.DAMAGE_TYPE.NORMAL, Damage.ORIGIN_DAMAGE origin = Damage.ORIGIN_DAMAGE.ARROW) =>
		new Damage { damage = damage, damageType = type, originDamage = origin };

	/// <summary>The effects of the type playing now.</summary>
	static FXSettings[] Playing(FX_TYPE type) =>
		LevelSettings.instance.fxManager.GetComponentsInChildren<FXSettings>().Where(f => f.type == type).ToArray();

	/// <summary>
	/// Counted from maxHealth, so it stays right across several hits and poison ticks.
	/// </summary>
	static int Lost(EnemyController e) => e.maxHealth - e.health;

	/// <summary>Whether the enemy's model is playing the clip (its time runs; each clip checked here plays for the first time).</summary>
	static bool Plays(EnemyController e, AnimationClip clip) => e.transform.Find("Model").GetComponent<Animation>()[clip.name].time > 0f;

	static EnemyAnimationController Clips(EnemyController e) => e.GetComponent<EnemyAnimationController>();

	/// <summary>Builds a barricade on the first strategic base of the lower panel.</summary>
	static BarricadeLogic BuildBarricade()
	{
		// Touching the base's position opens its build panel and option 0 builds there; the
		// BarricadeLogic is then read from the base's strategic object.
		BaseElement spot = LevelSettings.instance.baseElements.GetComponentsInChildren<BaseElement>().First(b => b.type == BASE_TYPE.STRATEGIC && !b.panelUp);
		TouchAt(spot.transform.position);
		Click(LevelSettings.instance.guiManager.buildStrategicDown.GetComponent<BaseElementPanel>().options[0].button);
		return spot.strategic.GetComponent<BarricadeLogic>();
	}

	[Fact]
	public void EnemiesWalkTheirPathTurningWithItAndTheFirstAtTheEndFellsTheArcher()
	{
		EnemyController[] enemies = Battle(AllKinds);
		// Read before any time passes, so the later check measures how far each enemy has come
		// from where it started.
		Vector3[] spawns = enemies.Select(e => e.selectedPath.wayPointsInit[0].position).ToArray();
		// Only the walkers are checked for a walk clip; ESCUDERO's controller plays its own
		// walkEscudero, every other walker plays walk.
		foreach (EnemyController e in enemies.Where(e => Walkers.Contains(e.type)))
			Assert.True(Plays(e, Clips(e) is EscuderoAnimationController escudero ? escudero.walkEscudero : Clips(e).walk), e.type.ToString());

		// Four seconds in, every enemy must be over one unit further towards -z than its spawn and
		// face straight along -z.
		EngineHost.StepSeconds(4f);
		for (int i = 0; i < enemies.Length; i++)
		{
			Assert.True(enemies[i].transform.position.z < spawns[i].z - 1f, enemies[i].type.ToString());
			Assert.True(Near(Facing(enemies[i]), new Vector3(0f, 0f, -1f)), enemies[i].type.ToString());
		}

		// Past the halfway waypoint the path bends towards the archer in the middle.
		EnemyController first = enemies[0];
		// The bend is read as a positive x in the first enemy's facing once it is below z 12.
		Assert.True(EngineHost.StepUntil(() => first.transform.position.z < 12f, 3600));
		Assert.True(Facing(first).x > 0.1f);

		// The archer's death is put down to the first enemy's kind, ASESINO, and that enemy is
		// then inactive.
		Assert.True(EngineHost.StepUntil(() => LevelSettings.instance.characterController.IsDead(), 3600));
		Assert.Equal("ASESINO", PersistentDataObject.instance.GetString(STRING_PARAMS.terminationReason));
		Assert.False(first.gameObject.activeSelf);
	}

	[Fact]
	public void AtAStopWaypointEnemiesStopFacingTheCameraThenWalkOn()
	{
		// Every path's halfway waypoint is turned into a stop before the wave starts.
		EnemyController[] enemies = Battle(Walkers, setup: () => Array.ForEach(Halfway(), w => w.exitState = ENEMY_STATE.STOP));

		// Once all the walkers are stopped and a second has passed, each must be within 0.1 of its
		// waypoint, face the camera's position and play its special clip, or, for
		// GLADIADOR_PESADO, risa.
		Assert.True(EngineHost.StepUntil(() => enemies.All(e => e.currentState == ENEMY_STATE.STOP), 3600));
		EngineHost.StepSeconds(1f);
		Vector3 camera = LevelSettings.instance.gameCamera.transform.position;
		foreach (EnemyController e in enemies)
		{
			Assert.Equal(ENEMY_STATE.STOP, e.currentState);
			Assert.True(Near(e.transform.position, e.selectedPath.wayPointsInit[1].position, 0.1f), e.type.ToString());
			Assert.True(Near(Facing(e), (camera - e.transform.position).normalized), e.type.ToString());
			Assert.True(Plays(e, Clips(e).special) || Clips(e) is GladiadorPesadoAnimationController pesado && Plays(e, pesado.risa), e.type.ToString());
		}

		// Their special move over, they walk on to the archer.
		EngineHost.StepSeconds(6f);
		// Six seconds on, every enemy must be MOVING again and at least 0.2 past its waypoint
		// towards -z.
		foreach (EnemyController e in enemies)
		{
			Assert.Equal(ENEMY_STATE.MOVING, e.currentState);
			Assert.True(e.transform.position.z < e.selectedPath.wayPointsInit[1].position.z - 0.2f, e.type.ToString());
		}
	}

	[Theory]
	[InlineData(GALO)]
	[InlineData(ASESINO)]
	[InlineData(GLADIADOR_MEDIANO)]
	public void AtAThrowWaypointAThrowerThrowsItsObjectWhichFellsTheArcher(ELEMENT_TYPE kind)
	{
		// A player who has had the throw lesson.
		EnemyController[] enemies = Battle(new[] { kind, GUERRERO_CELTA }, setup: () =>
		{
			GameManager.instance.TutorialThrowDone();
			Array.ForEach(Halfway(), w => w.exitState = ENEMY_STATE.THROW);
		});
		// The second enemy, GUERRERO_CELTA, is the one that must walk past the throw waypoint.
		EnemyController thrower = enemies[0], celta = enemies[1];
		// A kind added to the InlineData needs a controller that is a GaloController or can be
		// cast to GladiadorMedianoController, or this cast throws; the animation controller cast
		// below has the same rule.
		GameObject thrown = thrower is GaloController galo ? galo.throwable : ((GladiadorMedianoController)thrower).throwable;
		GameObject held = thrower is GaloController galo2 ? galo2.staticThrowable : ((GladiadorMedianoController)thrower).staticThrowable;

		// THROW is reached at the waypoint, THROWING_ATTACK follows, and one step later the attack
		// clip plays while the thrown object is still hidden.
		Assert.True(EngineHost.StepUntil(() => thrower.currentState == ENEMY_STATE.THROW, 3600));
		Assert.True(EngineHost.StepUntil(() => thrower.currentState == ENEMY_STATE.THROWING_ATTACK, 200));
		EngineHost.Step();
		EnemyAnimationController clips = Clips(thrower);
		Assert.True(Plays(thrower, clips is AsesinoAnimationController a ? a.ataqueAsesino : clips is GaloAnimationController g ? g.ataqueGalo : ((GladiadorMedianoAnimationController)clips).ataqueGladiador));
		Assert.False(thrown.activeSelf);
		// The Celtic warrior does not throw: he walks through.
		Assert.Equal(ENEMY_STATE.MOVING, celta.currentState);

		// The attack clip lets the object go, and the thrower walks on.
		Assert.True(EngineHost.StepUntil(() => thrower.currentState == ENEMY_STATE.MOVING, 400));
		// Back to MOVING, the thrower has let go: the thrown object is shown with no parent and
		// the held one is hidden; throwableThrowed is true for GLADIADOR_MEDIANO alone.
		Assert.True(thrown.activeSelf);
		Assert.Null(thrown.transform.parent);
		Assert.False(held.activeSelf);
		Assert.Equal(kind == GLADIADOR_MEDIANO, thrower.throwableThrowed);

		// The reason recorded for the archer's death is the kind's name, such as "GALO", and the
		// thrown object is hidden again.
		Assert.True(EngineHost.StepUntil(() => LevelSettings.instance.characterController.IsDead(), 600));
		Assert.Equal(kind.ToString(), PersistentDataObject.instance.GetString(STRING_PARAMS.terminationReason));
		Assert.False(thrown.activeSelf);
	}

	[Fact]
	public void AtABuiltBarricadeAnEnemyHitsItOnceACycleUntilItFallsThenWalksOn()
	{
		BarricadeLogic barricade = null;
		// At LVL3, and with the barricade built in the setup before the wave starts.
		EnemyController[] pair = Battle(new[] { GUERRERO_CELTA, GUERRERO_CELTA }, EnemyController.ENEMY_LEVEL.LVL3, () => barricade = BuildBarricade());
		// The second, on the other path, falls at once: the attack clip of the kind hits for one enemy alone.
		EnemyController enemy = pair[0];
		pair[1].GetDamageNormal(Hit(1000));

		// The position where it stops is kept to check that it does not move while it attacks.
		Assert.True(EngineHost.StepUntil(() => enemy.currentState == ENEMY_STATE.IN_BARRICADE, 3600));
		Vector3 held = enemy.transform.position;
		EngineHost.Step();
		Assert.True(Plays(enemy, Clips(enemy).idle));
		// It waits, then its attack clip hits once: the damage of its level.
		Assert.True(EngineHost.StepUntil(() => enemy.currentState == ENEMY_STATE.ATTACK_BARRICADE, 200));
		EngineHost.Step();
		Assert.True(Plays(enemy, Clips(enemy).attack));
		// One hit at LVL3 takes 27 from a barricade of 60, leaving 33; 2.5 more seconds bring no
		// second hit and no movement.
		Assert.True(EngineHost.StepUntil(() => barricade.health < 60, 200));
		Assert.Equal(60 - 27, barricade.health);
		Assert.Equal(ENEMY_STATE.IN_BARRICADE, enemy.currentState);
		EngineHost.StepSeconds(2.5f);
		Assert.Equal(60 - 27, barricade.health);
		Assert.True(Near(enemy.transform.position, held));

		// A destroyed object compares equal to null, so this waits for the barricade to be
		// destroyed; a second after that the enemy must be over 0.1 further towards -z.
		Assert.True(EngineHost.StepUntil(() => barricade == null, 1200));
		Assert.Equal(ENEMY_STATE.MOVING, enemy.currentState);
		EngineHost.StepSeconds(1f);
		Assert.True(enemy.transform.position.z < held.z - 0.1f);
	}

	[Fact]
	public void AGladiatorThatHasThrownHitsABarricadeLaterInItsAttack()
	{
		BarricadeLogic barricade = null;
		GladiadorMedianoController gladiator = (GladiadorMedianoController)Battle(new[] { GLADIADOR_MEDIANO }, EnemyController.ENEMY_LEVEL.LVL3, () =>
		{
			GameManager.instance.TutorialThrowDone();
			Array.ForEach(Halfway(), w => w.exitState = ENEMY_STATE.THROW);
			barricade = BuildBarricade();
		})[0];
		// The archer shoots the thrown object down, and the gladiator walks on to the barricade.
		Assert.True(EngineHost.StepUntil(() => gladiator.throwable.activeSelf, 3600));
		EngineHost.StepSeconds(0.5f);
		TouchAt(gladiator.throwable.transform.position);
		// The gladiator goes on towards the barricade only once its thrown object has been shot
		// down.
		Assert.True(EngineHost.StepUntil(() => gladiator.currentState == ENEMY_STATE.ATTACK_BARRICADE, 3600));
		// Its attack hits 1.2 s in, where the other kinds' hit at 1 s.
		EngineHost.StepSeconds(1.15f);
		// 1.15 s into ATTACK_BARRICADE the barricade is untouched and by 1.25 s it has lost
		// health, so the hit falls between the two.
		Assert.Equal(60, barricade.health);
		EngineHost.StepSeconds(0.1f);
		Assert.True(barricade.health < 60);
	}

	[Fact]
	public void AHitShowsItsNumberAndTheHealthBarAndTheEnemyWalksOnAfterIt()
	{
		EnemyController enemy = Battle(new[] { GUERRERO_CELTA })[0];
		EngineHost.StepSeconds(2f);

		// At LVL1, a hit of 10 leaves 20 of 30, so the bar's fill is 20/30, about 0.667, checked
		// to three decimals.
		enemy.GetDamageNormal(Hit(10));
		Assert.Equal(20, enemy.health);
		Assert.True(enemy.healthBar.gameObject.activeSelf);
		Assert.Equal(20f / 30f, enemy.healthBar.fill.fillAmount, 3);
		// Single: exactly one message may exist, showing the amount in the normal colour.
		UnityEngine.UI.Text message = LevelSettings.instance.messageManager.GetComponentsInChildren<UnityEngine.UI.Text>().Single();
		Assert.Equal("10", message.text);
		Assert.Equal(LevelSettings.instance.messageManager.normalColor, message.color);

		// The enemy is in HIT straight after the call; a second later it plays one of its two
		// damage clips and has moved no more than 0.001.
		Assert.Equal(ENEMY_STATE.HIT, enemy.currentState);
		Vector3 at = enemy.transform.position;
		EngineHost.StepSeconds(1f);
		Assert.True(Plays(enemy, Clips(enemy).damage1) || Plays(enemy, Clips(enemy).damage2));
		Assert.True(Near(enemy.transform.position, at, 0.001f));
		Assert.True(EngineHost.StepUntil(() => enemy.currentState == ENEMY_STATE.MOVING, 300));
	}

	[Fact]
	public void ArrowsGainTheMatchingBowsBonusAndTheSensitivityMultiplier()
	{
		// The dragon bow (fire, 20 %); the Celtic warrior is weak to fire, the shield-bearer to
		// electricity (1.5 times).
		EnemyController[] enemies = Battle(new[] { GUERRERO_CELTA, ESCUDERO, ESCUDERO, GUERRERO_CELTA }, EnemyController.ENEMY_LEVEL.LVL3, bow: 3);
		EngineHost.StepSeconds(1f);

		enemies[0].GetDamageNormal(Hit(15, Damage.DAMAGE_TYPE.FIRE));
		enemies[1].GetDamageNormal(Hit(15, Damage.DAMAGE_TYPE.FIRE));
		enemies[2].GetDamageNormal(Hit(15, Damage.DAMAGE_TYPE.ELECTRIC));
		enemies[3].GetDamageNormal(Hit(15, Damage.DAMAGE_TYPE.FIRE, Damage.ORIGIN_DAMAGE.OTHER));

		Assert.Equal(27, Lost(enemies[0]));   // 15 + 20 % = 18, times 1.5
		Assert.Equal(18, Lost(enemies[1]));
		Assert.Equal(22, Lost(enemies[2]));   // 22.5 rounded to even
		Assert.Equal(22, Lost(enemies[3]));   // a tower's fire: no bow bonus
		// The critical colour goes with the hits on an element the enemy is weak to, whether or
		// not the bow's bonus applied: enemies 0, 2 and 3.
		Color[] colors = LevelSettings.instance.messageManager.GetComponentsInChildren<UnityEngine.UI.Text>().Select(t => t.color).ToArray();
		Assert.Equal(new[] { true, false, true, true }, colors.Select(c => c == LevelSettings.instance.messageManager.criticalColor));
	}

	[Fact]
	public void CriticalHitsGainTheBoneCrusherBonusAndTowerHitsTheGoblinBracersWhileItsSkillIsOn()
	{
		EnemyController[] enemies = Battle(new[] { GUERRERO_CELTA, GUERRERO_CELTA, GUERRERO_CELTA, GUERRERO_CELTA }, EnemyController.ENEMY_LEVEL.LVL3, bow: 1, bracer: 1);
		EngineHost.StepSeconds(1f);

		enemies[0].GetDamageCritical(Hit(10), ARROW_NORMAL);
		enemies[1].GetDamageNormal(Hit(10, origin: Damage.ORIGIN_DAMAGE.OTHER));
		// The bracer skill is turned on between the second and third hits, so only enemies 2 and 3
		// are hit while it is on; of them only the tower hit gains 25 %.
		Click(LevelSettings.instance.guiManager.bracerButton);
		enemies[2].GetDamageNormal(Hit(10, origin: Damage.ORIGIN_DAMAGE.OTHER));
		enemies[3].GetDamageNormal(Hit(10));

		Assert.Equal(12, Lost(enemies[0]));   // 10 + 25 % = 12.5, rounded to even
		Assert.Equal(10, Lost(enemies[1]));
		// A tower hit makes the enemy play damageTower one step later.
		EngineHost.Step();
		Assert.True(Plays(enemies[1], Clips(enemies[1]).damageTower));
		Assert.Equal(12, Lost(enemies[2]));   // 10 + 25 %
		Assert.Equal(10, Lost(enemies[3]));

		// Ten seconds on, the skill is over.
		EngineHost.StepSeconds(10.5f);
		// After 10.5 s the skill is off, and a tower hit of 10 costs exactly 10.
		int before = Lost(enemies[2]);
		enemies[2].GetDamageNormal(Hit(10, origin: Damage.ORIGIN_DAMAGE.OTHER));
		Assert.Equal(before + 10, Lost(enemies[2]));
	}

	[Fact]
	public void AShotOnTheShieldGoesToTheShieldOnTheHeadIsCriticalAndOnTheBodyNormal()
	{
		MedievalController knight = (MedievalController)Battle(new[] { MEDIEVAL })[0];
		EjectParts shield = knight.shieldEjectScript;
		EngineHost.StepSeconds(1f);
		// The first shot at the knight hides the whole shield.
		Shoot(knight);
		Assert.False(shield.wholePart.activeSelf);
		// The touch on the head goes into the visor: its health drops below 20, no health is lost
		// and one skullshot is counted.
		TouchAt(knight.headShot.transform.position);
		Assert.True(knight.visorHealth < 20);
		Assert.Equal((0, 1), (Lost(knight), PersistentDataObject.instance.GetInt(INT_PARAMS.missionSkullshots)));
		// With the shield gone, the next shot costs 10.
		Shoot(knight);
		Assert.Equal(10, Lost(knight));
	}

	[Fact]
	public void ShieldsTakeTheFirstHitVisorsTakeHitsUpToTheirHealthAndBothBreakOff()
	{
		EnemyController[] enemies = Battle(new[] { MEDIEVAL, GLADIADOR_PESADO, ESCUDERO, MEDIEVAL }, EnemyController.ENEMY_LEVEL.LVL3);
		MedievalController knight = (MedievalController)enemies[0];
		GladiadorPesadoController gladiator = (GladiadorPesadoController)enemies[1];
		EjectParts shield = knight.shieldEjectScript;
		VisorEject visor = knight.visorScript;
		EngineHost.StepSeconds(1f);

		// The first shield hit only breaks the shield and logs its sound; the second goes to
		// health.
		knight.GetDamageShield(Hit(10), ARROW_NORMAL);
		Assert.Equal(0, Lost(knight));
		Assert.False(shield.wholePart.activeSelf);
		Assert.Contains("Sound: brokenShieldSound", string.Join("\n", EngineHost.Log));
		knight.GetDamageShield(Hit(10), ARROW_NORMAL);
		Assert.Equal(10, Lost(knight));

		// A visor of 20 stays on after a hit of 10 and breaks off at the next.
		knight.GetDamageCritical(Hit(10), ARROW_NORMAL);
		Assert.NotNull(visor.transform.parent);
		knight.GetDamageCritical(Hit(10), ARROW_NORMAL);
		Assert.Equal(10, Lost(knight));
		Assert.Null(visor.transform.parent);
		// With the visor gone, a critical hit of 10 costs 10 more, 20 in all.
		knight.GetDamageCritical(Hit(10), ARROW_NORMAL);
		Assert.Equal(20, Lost(knight));

		// As with the knight, neither visor hit costs GLADIADOR_PESADO any health; the second
		// removes his visorScript.
		gladiator.GetDamageCritical(Hit(10), ARROW_NORMAL);
		Assert.NotNull(gladiator.visorScript);
		gladiator.GetDamageCritical(Hit(10), ARROW_NORMAL);
		Assert.Equal(0, Lost(gladiator));
		Assert.Null(gladiator.visorScript);

		// The shield-bearer has no shield to break; a hit on the element a knight is weak to
		// goes through his visor.
		enemies[2].GetDamageShield(Hit(10), ARROW_NORMAL);
		// A shield hit on ESCUDERO goes to his health in full.
		Assert.Equal(10, Lost(enemies[2]));
		// Fire on the knight: 10 times 1.5 is 15, taken in full while the visor stays on.
		enemies[3].GetDamageCritical(Hit(10, Damage.DAMAGE_TYPE.FIRE), ARROW_FIRE);
		Assert.Equal(15, Lost(enemies[3]));
		Assert.NotNull(((MedievalController)enemies[3]).visorScript);
	}

	[Fact]
	public void PoisonTicksATenthOfTheHitEverySecondUntilTenSecondsAfterIt()
	{
		EnemyController enemy = Battle(new[] { GUERRERO_CELTA }, EnemyController.ENEMY_LEVEL.LVL10)[0];
		EngineHost.StepSeconds(1f);

		enemy.GetDamageNormal(Hit(50, Damage.DAMAGE_TYPE.POISON));
		Assert.Equal(50, Lost(enemy));
		Assert.StartsWith("Poison_", enemy.skinnedMeshRenderer.material.name);
		// Each tick is 5, a tenth of 50: one tick by 1.5 s (55), four by 4.5 s (70), nine by 10.5
		// s (95) and none after; the material is named Poison_ while it lasts and Normal_ after.
		EngineHost.StepSeconds(1.5f);
		Assert.Equal(55, Lost(enemy));
		EngineHost.StepSeconds(3f);
		Assert.Equal(70, Lost(enemy));

		EngineHost.StepSeconds(6f);
		int total = Lost(enemy);
		Assert.Equal(95, total);   // nine ticks: the tenth second ends the poison
		Assert.StartsWith("Normal_", enemy.skinnedMeshRenderer.material.name);
		EngineHost.StepSeconds(3f);
		Assert.Equal(total, Lost(enemy));
	}

	/// <summary>How far along its stretch of path the enemy walks in a second.</summary>
	static float Pace(EnemyController e)
	{
		// Each call moves the game on by one second, which the tests' timings count.
		float start = e.pathEnemyInfo.step;
		EngineHost.StepSeconds(1f);
		return e.pathEnemyInfo.step - start;
	}

	[Fact]
	public void IceSlowsToThreeQuartersAndStunHoldsUntilTheEffectEnds()
	{
		EnemyController[] enemies = Battle(new[] { GUERRERO_CELTA, GUERRERO_CELTA }, EnemyController.ENEMY_LEVEL.LVL10);
		EnemyController frozen = enemies[0], stunned = enemies[1];
		EngineHost.StepSeconds(1f);
		// The pace is taken before any effect, as the full walking pace.
		float pace = Pace(frozen);

		frozen.GetDamageNormal(Hit(10, Damage.DAMAGE_TYPE.ICE));
		stunned.GetDamageNormal(Hit(10, Damage.DAMAGE_TYPE.STUN));
		Assert.StartsWith("Ice_", frozen.skinnedMeshRenderer.material.name);
		Assert.Equal(ENEMY_STATE.HIT, frozen.currentState);
		Assert.Equal(ENEMY_STATE.STUN, stunned.currentState);
		EngineHost.Step();
		Assert.True(Plays(stunned, Clips(stunned).stun));
		Assert.True(EngineHost.StepUntil(() => frozen.currentState == ENEMY_STATE.MOVING, 300));
		// Slowed, the frozen enemy's pace is 0.75 of the full pace, to four decimals; the stunned
		// one does not advance at all.
		Assert.Equal(pace * 0.75f, Pace(frozen), 4);
		Assert.Equal(0f, Pace(stunned));

		// A second freeze six seconds after the first makes the slow last ten seconds from it.
		EngineHost.StepSeconds(2f);
		// After the second freeze come 4.5 s, a one-second Pace and 5 s more, about 10.5 s in all:
		// by 5.5 s the stunned enemy walks at full pace while the other is still iced, and at the
		// end the frozen one is Normal_ and back to full pace.
		frozen.GetDamageNormal(Hit(10, Damage.DAMAGE_TYPE.ICE));
		EngineHost.StepSeconds(4.5f);
		Assert.Equal(ENEMY_STATE.MOVING, stunned.currentState);
		Assert.Equal(pace, Pace(stunned), 4);
		Assert.StartsWith("Ice_", frozen.skinnedMeshRenderer.material.name);
		EngineHost.StepSeconds(5f);
		Assert.StartsWith("Normal_", frozen.skinnedMeshRenderer.material.name);
		Assert.Equal(pace, Pace(frozen), 4);
	}

	[Fact]
	public void AKilledEnemyDiesWithItsSoundAndDropsGoldCreditsTheQuestsAndEndsTheWave()
	{
		EnemyController enemy = Battle(new[] { GUERRERO_CELTA })[0];
		// The player changes his first quest until it is an arrow quest.
		while (QuestManager.instance.activeQuests[0].quest.questType != QuestManager.QUEST_TYPES.ARROWS)
			QuestManager.instance.ChangeQuest(0);
		// Read after the quest changes, so the comparison at the end counts this kill alone.
		int[] progress = QuestManager.instance.activeQuests.Select(q => q.quest.progress).ToArray();
		EngineHost.StepSeconds(2f);
		Vector3 at = enemy.transform.position;

		// GUERRERO_CELTA has 30 health at LVL1, as the health bar test shows, so this hit kills;
		// the enemy stays active while it dies.
		enemy.GetDamageNormal(Hit(30));
		Assert.Contains("Sound: Dead_GUERRERO_CELTA", string.Join("\n", EngineHost.Log));
		Assert.Equal(ENEMY_STATE.DEAD, enemy.currentState);
		Assert.Equal(0, enemy.health);
		Assert.True(enemy.IsDead());
		Assert.True(enemy.gameObject.activeSelf);
		EngineHost.Step();
		EnemyAnimationController clips = Clips(enemy);
		Assert.True(Plays(enemy, clips.dead1) || Plays(enemy, clips.dead2) || Plays(enemy, clips.dead3));
		// The arrow kill is counted in zombiesMatadosConFlecha, and the waves text reads "1/3"
		// until the enemy is gone.
		Assert.Equal(1, LevelSettings.instance.stageInfo.waveAN.zombiesMatadosConFlecha);
		Assert.Equal("1/3", LevelSettings.instance.guiManager.wavesText.text);

		// Once its dying is over it goes, leaving its gold, and the wave is over.
		Assert.True(EngineHost.StepUntil(() => !enemy.gameObject.activeSelf, 300));
		// The gold chest is shown within 0.05 of where the enemy was killed, one FATALITY_DEAD
		// effect plays and the waves text moves to "2/3".
		Assert.True(LevelSettings.instance.goldChest.gameObject.activeSelf);
		Assert.True(Near(LevelSettings.instance.goldChest.transform.position, at));
		Assert.Single(Playing(FX_TYPE.FATALITY_DEAD));
		Assert.Equal("2/3", LevelSettings.instance.guiManager.wavesText.text);

		// An arrow kill with the first bow: the arrow and bow quests count it.
		for (int i = 0; i < progress.Length; i++)
		{
			// Quests of type ARROWS or BOWS must each gain one and every other quest none: an
			// ARROWS quest at 3 must read 4.
			QuestManager.QUEST_TYPES type = QuestManager.instance.activeQuests[i].quest.questType;
			int credit = type == QuestManager.QUEST_TYPES.ARROWS || type == QuestManager.QUEST_TYPES.BOWS ? 1 : 0;
			Assert.Equal(progress[i] + credit, QuestManager.instance.activeQuests[i].quest.progress);
		}
	}

	[Fact]
	public void ElementalDeathsPlayTheirFatalityAndAnExplosiveOneEndsTheEnemyAtOnce()
	{
		EnemyController[] enemies = Battle(new[] { GUERRERO_CELTA, ESCUDERO, MEDIEVAL, VIKINGO_GRANDE });
		EngineHost.StepSeconds(2f);

		// The element of each killing hit picks its fatality effect: FIRE, ELECTRIC and ICE each
		// play their own, and EXPLOSIVE plays SKULL_EXPLODE_SMALL.
		enemies[0].GetDamageNormal(Hit(40, Damage.DAMAGE_TYPE.FIRE));
		enemies[1].GetDamageNormal(Hit(40, Damage.DAMAGE_TYPE.ELECTRIC));
		enemies[2].GetDamageNormal(Hit(40, Damage.DAMAGE_TYPE.ICE));
		enemies[3].GetDamageNormal(Hit(40, Damage.DAMAGE_TYPE.EXPLOSIVE));

		Assert.True(Near(Playing(FX_TYPE.FATALITY_FIRE).Single().transform.position, enemies[0].transform.position));
		Assert.Single(Playing(FX_TYPE.FATALITY_ELECTRIC));
		Assert.Single(Playing(FX_TYPE.FATALITY_ICE));
		Assert.Single(Playing(FX_TYPE.SKULL_EXPLODE_SMALL));
		// Only the explosive death hides the enemy at once; the other three play their fatality
		// clips a step later.
		Assert.False(enemies[3].gameObject.activeSelf);
		EngineHost.Step();
		Assert.True(Plays(enemies[0], Clips(enemies[0]).fatalityFire));
		Assert.True(Plays(enemies[1], Clips(enemies[1]).fatalityElectric));
		Assert.True(Plays(enemies[2], Clips(enemies[2]).fatalityIce));
		// 1.6 s later the fire and electric deaths leave one smoke effect each; no smoke is
		// checked for ice.
		EngineHost.StepSeconds(1.6f);
		Assert.Single(Playing(FX_TYPE.SMOKE_FIRE));
		Assert.Single(Playing(FX_TYPE.SMOKE_ELECTRIC));

		// The fatalities stop when the enemies go; the four of them end the wave.
		Assert.True(EngineHost.StepUntil(() => enemies.All(e => !e.gameObject.activeSelf), 300));
		// Once every enemy is inactive no fatality effect is playing, and the waves text reads
		// "2/3".
		Assert.Empty(Playing(FX_TYPE.FATALITY_FIRE));
		Assert.Empty(Playing(FX_TYPE.FATALITY_ELECTRIC));
		Assert.Empty(Playing(FX_TYPE.FATALITY_ICE));
		Assert.Equal("2/3", LevelSettings.instance.guiManager.wavesText.text);
	}

	[Fact]
	public void TheHereticsFireDeathBlowsUpTheEnemiesAroundHim()
	{
		// The heretic and the Celtic warrior walk the first path together, the shield-bearer the
		// other one.
		EnemyController[] enemies = Battle(new[] { HEREJE, ESCUDERO, GUERRERO_CELTA }, EnemyController.ENEMY_LEVEL.LVL3);
		EngineHost.StepSeconds(2f);

		// One fire hit of 15 at LVL3 kills HEREJE at once and hides him, with one
		// FIRE_EXPLODE_HEREJE effect.
		enemies[0].GetDamageNormal(Hit(15, Damage.DAMAGE_TYPE.FIRE));
		Assert.False(enemies[0].gameObject.activeSelf);
		Assert.Single(Playing(FX_TYPE.FIRE_EXPLODE_HEREJE));
		// His explosion takes 40 from GUERRERO_CELTA on his path and nothing from ESCUDERO on the
		// other.
		Assert.Equal(40, Lost(enemies[2]));   // his explosion at his level
		Assert.Equal(0, Lost(enemies[1]));
	}
}
