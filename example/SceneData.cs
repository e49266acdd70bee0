using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using static ELEMENT_TYPE;

/// <summary>
/// The scenes' data: the item catalogue, the enemy prefabs, the stages, the 18 levels of the map,
/// the player levels, the quests and the tutorial battle.
/// </summary>
public static partial class Scenes
{
	// ------------------------------------------------------------------ catalogue

	// Arrows in the order of the player's arrow list (index 0 is the basic arrow, which never runs
	// out) with the amount a new player has; the tutorial loads arrow 1 and then arrow 4 (the fire
	// arrows of its chest) into the quiver.
	static readonly (ELEMENT_TYPE type, Damage.DAMAGE_TYPE damage, int amount)[] ArrowKinds =
	{
		(ARROW_NORMAL, Damage.DAMAGE_TYPE.NORMAL, 0),
		(ARROW_ELECTRIC, Damage.DAMAGE_TYPE.ELECTRIC, 5),
		(ARROW_ICE, Damage.DAMAGE_TYPE.ICE, 0),
		(ARROW_POISON, Damage.DAMAGE_TYPE.POISON, 0),
		(ARROW_FIRE, Damage.DAMAGE_TYPE.FIRE, 0),
		(ARROW_EXPLOSIVE, Damage.DAMAGE_TYPE.EXPLOSIVE, 0),
		(ARROW_STUN, Damage.DAMAGE_TYPE.STUN, 0),
	};

	// Bows with the bonus (percent) each gives to its element; bow 0 is the player's first.
	static readonly (ELEMENT_TYPE type, float effect)[] BowKinds =
	{
		(BOW_BONE, 0f), (BOW_BONE_CRUSHER, 25f), (BOW_GOBLIN, 20f), (BOW_DRAGON, 20f),
		(BOW_ELVEN, 20f), (BOW_GUARDIAN, 20f), (BOW_DARK_ELVEN, 20f), (BOW_MITHRIL, 20f),
	};

	static readonly ELEMENT_TYPE[] BracerKinds = { BRACER_SOFT_LEATHER, BRACER_GOBLIN };

	// Towers with their element, build cost, range and shots a second; the archer tower is the
	// player's first.
	static readonly (ELEMENT_TYPE type, Damage.DAMAGE_TYPE damage, int cost, float range, float rate)[] TowerKinds =
	{
		(TOWER_ARCHER, Damage.DAMAGE_TYPE.NORMAL, 40, 6f, 1f), (TOWER_FIRE, Damage.DAMAGE_TYPE.FIRE, 60, 5f, 0.5f),
		(TOWER_ICE, Damage.DAMAGE_TYPE.ICE, 60, 5f, 0.5f), (TOWER_POISON, Damage.DAMAGE_TYPE.POISON, 60, 5f, 0.5f),
		(TOWER_ELECTRIC, Damage.DAMAGE_TYPE.ELECTRIC, 60, 5f, 0.5f), (TOWER_EXPLOSIVE, Damage.DAMAGE_TYPE.EXPLOSIVE, 80, 4f, 0.25f),
		(TOWER_STUN, Damage.DAMAGE_TYPE.STUN, 80, 4f, 0.25f),
	};

	// The strategic objects are barricades, with their build cost and health.
	static readonly (ELEMENT_TYPE type, int cost, int health)[] StrategicKinds = { (STRATEGIC_BARRICADE_WOOD, 30, 60), (STRATEGIC_BARRICADE_STONE, 50, 120) };

	// Item prefabs by type: ItemInfo, GachaItem and the item's own component.
	static Dictionary<ELEMENT_TYPE, GameObject> items;

	/// <summary>
	/// The chest level of an item: the first of each kind are found from the first world on, the
	/// last ones only in the third.
	/// </summary>
	static GachaManager.LEVELS ItemLevel(int index, int count)
	{
		// The kinds split into thirds by integer division; for 7 kinds the levels run 0, 0, 0, 1,
		// 1, 2, 2, and for 8 they run 0, 0, 0, 1, 1, 1, 2, 2.
		return (GachaManager.LEVELS)Math.Min(2, index * 3 / count);
	}

	static GameObject Item(ELEMENT_TYPE type, GachaManager.LEVELS level)
	{
		// The prefab is named after the type; the name and description are localisation keys built
		// the same way.
		ItemInfo info = Prefab<ItemInfo>(type.ToString());
		info.previewElementType = type;
		info.objectName = type + "_NAME";
		info.description = type + "_DESCRIPTION";
		Add<GachaItem>(info.gameObject).level = level;
		// Each type is registered once; a second Item for the same type would replace the first in
		// the lookup.
		items[type] = info.gameObject;
		return info.gameObject;
	}

	static void MakeItems()
	{
		// A new dictionary, so every later lookup goes only to prefabs of this run.
		items = new Dictionary<ELEMENT_TYPE, GameObject>();

		for (int i = 0; i < ArrowKinds.Length; i++)
		{
			Arrow arrow = Add<Arrow>(Item(ArrowKinds[i].type, ItemLevel(i, ArrowKinds.Length)));
			arrow.type = ArrowKinds[i].type;
			// Only the basic arrow is NORMAL and hits for 10; every other arrow is elemental and
			// hits for 15.
			arrow.arrowType = i == 0 ? Arrow.ARROW_TYPES.NORMAL : Arrow.ARROW_TYPES.ELEMENTAL;
			arrow.damage = new Damage { damage = i == 0 ? 10 : 15, damageType = ArrowKinds[i].damage, originDamage = Damage.ORIGIN_DAMAGE.ARROW };
		}
		for (int i = 0; i < BowKinds.Length; i++)
		{
			Bow bow = Add<Bow>(Item(BowKinds[i].type, ItemLevel(i, BowKinds.Length)));
			bow.type = BowKinds[i].type;
			bow.percentageEffect = BowKinds[i].effect;
		}
		for (int i = 0; i < BracerKinds.Length; i++)
		{
			Bracer bracer = Add<Bracer>(Item(BracerKinds[i], GachaManager.LEVELS.LVL1));
			bracer.type = BracerKinds[i];
			// Every bracer has the same skill: 10 s of towers dealing 25% more, then 30 s to
			// recharge.
			bracer.skillTime = 10f;
			bracer.rechargeTime = 30f;
			bracer.skillImproveTowerDamage = new Bracer.SkillImproveTowerDamage { percentage = 25f };
		}
		for (int i = 0; i < TowerKinds.Length; i++)
		{
			GameObject go = Item(TowerKinds[i].type, ItemLevel(i, TowerKinds.Length));
			Add<Towers>(go).type = TowerKinds[i].type;
			TowerAttack attack = Add<TowerAttack>(go);
			// All towers hit for 8; they differ in element, range and rate.
			attack.damage = new Damage { damage = 8, damageType = TowerKinds[i].damage, originDamage = Damage.ORIGIN_DAMAGE.OTHER };
			attack.range = TowerKinds[i].range;
			attack.rate = TowerKinds[i].rate;
		}
		for (int i = 0; i < StrategicKinds.Length; i++)
		{
			GameObject go = Item(StrategicKinds[i].type, GachaManager.LEVELS.LVL1);
			Add<StrategicObject>(go).type = StrategicKinds[i].type;
			BarricadeLogic barricade = Add<BarricadeLogic>(go);
			barricade.health = StrategicKinds[i].health;
			barricade.radius = 1.5f;
		}
	}

	/// <summary>
	/// The list keeps the order of the types; a type is UNLOCKED only if it is among the unlocked
	/// ones.
	/// </summary>
	static List<ElementsStore.ElementInfo> Elements(IEnumerable<ELEMENT_TYPE> types, params ELEMENT_TYPE[] unlocked)
	{
		List<ElementsStore.ElementInfo> list = new List<ElementsStore.ElementInfo>();
		foreach (ELEMENT_TYPE t in types)
			list.Add(new ElementsStore.ElementInfo { type = t, state = Array.IndexOf(unlocked, t) >= 0 ? ELEMENT_STATE.UNLOCKED : ELEMENT_STATE.LOCKED });
		return list;
	}

	static void SetElements(ElementsStore store)
	{
		// The electric arrow starts unlocked, matching the five a new player has.
		store.arrows = Elements(ArrowKinds.Select(a => a.type), ARROW_NORMAL, ARROW_ELECTRIC);
		store.towers = Elements(TowerKinds.Select(t => t.type), TOWER_ARCHER);
		store.strategics = Elements(StrategicKinds.Select(t => t.type), STRATEGIC_BARRICADE_WOOD);
		store.bows = Elements(BowKinds.Select(b => b.type), BOW_BONE);
		store.bracers = Elements(BracerKinds, BRACER_SOFT_LEATHER);
	}

	// Player levels: the energy cap, the stars that complete the level (counted from the start)
	// and the element the level gives at some star within it.
	static readonly (int energy, int stars, ELEMENT_TYPE item, int itemStars)[] PlayerLevels =
	{
		(12, 3, TOWER_FIRE, 2), (14, 7, ARROW_ICE, 3), (16, 12, TOWER_ICE, 4), (18, 18, STRATEGIC_BARRICADE_STONE, 4),
		(20, 25, TOWER_POISON, 5), (22, 32, ARROW_POISON, 5), (24, 39, TOWER_ELECTRIC, 5),
		(26, 46, TOWER_EXPLOSIVE, 5), (28, 54, TOWER_STUN, 6),
	};

	static void SetUser(UserManager user)
	{
		user.gold = 200;
		user.gems = 20;
		user.goldPerGem = 10;
		user.gemsPerEnergy = 2;
		user.recoverArrowsCost = 5;
		user.energyRecoveryTime = 300f;

		// Star counts are cumulative; reaching the second level takes 7 stars in all.
		user.starLevels = new int[PlayerLevels.Length];
		for (int i = 0; i < PlayerLevels.Length; i++)
		{
			user.starLevels[i] = PlayerLevels[i].stars;
			user.playerLevels.Add(new UserManager.PlayerLevel
			{
				energy = PlayerLevels[i].energy,
				items = new List<UserManager.PlayerLevelItem> { new UserManager.PlayerLevelItem { type = PlayerLevels[i].item, stars = PlayerLevels[i].itemStars } },
			});
		}

		// GetComponent reads the prefabs MakeItems made, so this must run after it.
		foreach (var a in ArrowKinds)
			user.arrows.Add(new UserManager.ArrowAmount { arrow = items[a.type].GetComponent<Arrow>(), amount = a.amount });
		// The tutorial battle is fought with the basic arrow and the five electric ones.
		for (int i = 0; i < 2; i++)
			user.selectedArrows.Add(new UserManager.ArrowAmount { arrow = user.arrows[i].arrow, amount = user.arrows[i].amount });
		foreach (var b in BowKinds)
			user.bows.Add(items[b.type].GetComponent<Bow>());
		foreach (ELEMENT_TYPE b in BracerKinds)
			user.bracers.Add(items[b].GetComponent<Bracer>());
		foreach (var t in TowerKinds)
			user.towers.Add(items[t.type].GetComponent<Towers>());
	}

	static void SetGacha(GachaManager gacha)
	{
		// Every item but the player's first ones can come out of a chest.
		foreach (KeyValuePair<ELEMENT_TYPE, GameObject> item in items)
			if (item.Key != ARROW_NORMAL && item.Key != BOW_BONE && item.Key != BRACER_SOFT_LEATHER && item.Key != TOWER_ARCHER && item.Key != STRATEGIC_BARRICADE_WOOD)
				gacha.elements.Add(item.Value);

		gacha.minArrows = 5;
		gacha.maxArrows = 15;
		// Each row holds the item count and the gold and gem ranges; the free and wooden chests
		// give no gems.
		var chests = new (GachaManager.CHEST_TYPES type, int items, int minGold, int maxGold, int minGems, int maxGems)[]
		{
			(GachaManager.CHEST_TYPES.FREE_CHEST, 1, 20, 50, 0, 0),
			(GachaManager.CHEST_TYPES.SKULL_CHEST, 2, 50, 100, 0, 2),
			(GachaManager.CHEST_TYPES.WOODEN_CHEST, 2, 50, 100, 0, 0),
			(GachaManager.CHEST_TYPES.EPIC_CHEST, 3, 100, 200, 1, 5),
			(GachaManager.CHEST_TYPES.MAGIC_CHEST, 4, 200, 400, 5, 10),
			(GachaManager.CHEST_TYPES.EVIL_CHEST, 5, 400, 800, 10, 20),
		};
		foreach (var c in chests)
			gacha.chests.Add(new GachaManager.ChestInfo { type = c.type, items = c.items, minGold = c.minGold, maxGold = c.maxGold, minGems = c.minGems, maxGems = c.maxGems });
	}

	// ------------------------------------------------------------------ enemies and stages

	// The 15 enemy kinds: the controller and animation controller of each prefab and the element
	// it is weak to. The assassin throws like the Gaul it borrows its attack clip from. A kind
	// with no animation controller of its own borrows the Gaul's, whose states serve any walker
	// (one never sent to a THROW waypoint never throws); the base class plays nothing, so its
	// dying would never end.
	static readonly (ELEMENT_TYPE type, Type controller, Type animation, Damage.DAMAGE_TYPE weakness)[] EnemyKinds =
	{
		(ASESINO, typeof(GaloController), typeof(AsesinoAnimationController), Damage.DAMAGE_TYPE.FIRE),
		(BRUJO, typeof(GuerreroCeltaController), typeof(BrujoAnimationController), Damage.DAMAGE_TYPE.ELECTRIC),
		(ESCUDERO, typeof(EscuderoController), typeof(EscuderoAnimationController), Damage.DAMAGE_TYPE.ELECTRIC),
		(ESPARTANO, typeof(EspartanoController), typeof(EspartanoAnimationController), Damage.DAMAGE_TYPE.ICE),
		(FRAILE, typeof(FraileController), typeof(FraileAnimationController), Damage.DAMAGE_TYPE.FIRE),
		(GALO, typeof(GaloController), typeof(GaloAnimationController), Damage.DAMAGE_TYPE.POISON),
		(GLADIADOR_MEDIANO, typeof(GladiadorMedianoController), typeof(GladiadorMedianoAnimationController), Damage.DAMAGE_TYPE.STUN),
		(GLADIADOR_PESADO, typeof(GladiadorPesadoController), typeof(GladiadorPesadoAnimationController), Damage.DAMAGE_TYPE.EXPLOSIVE),
		(GUERRERO_CELTA, typeof(GuerreroCeltaController), typeof(GaloAnimationController), Damage.DAMAGE_TYPE.FIRE),
		(HEREJE, typeof(HerejeController), typeof(GaloAnimationController), Damage.DAMAGE_TYPE.ICE),
		(LEGIONARIO, typeof(LegionarioController), typeof(GaloAnimationController), Damage.DAMAGE_TYPE.ELECTRIC),
		(MEDIEVAL, typeof(MedievalController), typeof(GaloAnimationController), Damage.DAMAGE_TYPE.FIRE),
		(SAMURAI, typeof(SamuraiController), typeof(GaloAnimationController), Damage.DAMAGE_TYPE.POISON),
		(VIKINGO, typeof(VikingoController), typeof(GaloAnimationController), Damage.DAMAGE_TYPE.ICE),
		(VIKINGO_GRANDE, typeof(VikingoGrandeController), typeof(GaloAnimationController), Damage.DAMAGE_TYPE.EXPLOSIVE),
	};

	// The kinds whose controllers walk their path to the end and whose dying ends, which the
	// levels send (the warlock walks, but his animation controller plays nothing, so he never
	// finishes dying).
	static readonly ELEMENT_TYPE[] Walkers = { ESCUDERO, GUERRERO_CELTA, MEDIEVAL, VIKINGO_GRANDE, HEREJE, GALO, GLADIADOR_MEDIANO, ASESINO, GLADIADOR_PESADO };

	static EnemyController[] enemyPrefabs;

	/// <summary>
	/// An enemy prefab: the controller and its animation controller on the root, the "Model" child
	/// with the legacy Animation (a clip for each clip field) and the listener of its animation
	/// events, a collider, the head-shot collider, the health bar and the kind's own parts.
	/// </summary>
	static EnemyController Enemy(ELEMENT_TYPE type, Type controllerType, Type animationType, Damage.DAMAGE_TYPE weakness)
	{
		// Enemy prefabs are children of prefabs, named Enemy_ plus the type.
		GameObject go = Wiring.Child(prefabs, "Enemy_" + type);
		// The body box spans heights 0 to 2.
		BoxCollider body = go.AddComponent<BoxCollider>();
		body.center = new Vector3(0f, 1f, 0f);
		body.size = new Vector3(1f, 2f, 1f);
		GameObject model = Wiring.Child(go.transform, "Model");
		Animation anim = model.AddComponent<Animation>();

		EnemyAnimationController animation = (EnemyAnimationController)Wiring.Add(go, animationType);
		// Every public field of the animation type that holds a clip gets one on the legacy
		// Animation; empty fields fail the pattern and are skipped.
		foreach (System.Reflection.FieldInfo f in animationType.GetFields())
			if (f.GetValue(animation) is AnimationClip clip)
			{
				// Attack clips, named with ataque, attack or special, last 5 s; all others last 2
				// s.
				clip.length = f.Name.StartsWith("ataque") || f.Name == "attack" || f.Name == "special" ? 5f : 2f;
				anim.AddClip(clip, clip.name);
			}
		// Unity sends animation events to components on the object with the Animation, so the
		// listener goes on Model, not on the root.
		Add<EnemyAnimationListener>(model).enemyAnimation = animation;

		EnemyController enemy = (EnemyController)Wiring.Add(go, controllerType, 3, "selectedPath");
		enemy.type = type;
		enemy.sensibleToDamage = weakness;
		enemy.costume = enemy is MedievalController || enemy is GladiadorPesadoController ? EnemyController.COSTUME_TYPE.METAL : EnemyController.COSTUME_TYPE.CLOTH;
		// Twenty health levels, from 30 at level 0 to 315 at level 19.
		enemy.healthLevel = new int[20];
		for (int i = 0; i < 20; i++)
			enemy.healthLevel[i] = 30 + 15 * i;
		enemy.deadSounds = new[] { new AudioClip { name = "Dead_" + type } };
		enemy.normalMaterial = new Material((Shader)null) { name = "Normal_" + type };
		enemy.poisonMaterial = new Material((Shader)null) { name = "Poison_" + type };
		enemy.iceMaterial = new Material((Shader)null) { name = "Ice_" + type };
		// The head sphere spans heights 2.0 to 2.6, just above the top of the body box.
		enemy.headShot.transform.localPosition = new Vector3(0f, 2.3f, 0f);
		enemy.headShot.AddComponent<SphereCollider>().radius = 0.3f;
		// The hit layers: the body takes normal hits, the head critical ones, a shield shield hits.
		go.layer = LayerMask.NameToLayer("HitNormal");
		enemy.headShot.layer = LayerMask.NameToLayer("HitCritical");
		Hide(enemy.healthBar);

		// A thrown object flies for 2.5 s: the throw lesson, which freezes the game 2 s after the
		// throw, finds it still on its way. The archer can shoot it down.
		if (enemy is GaloController galo)
			Throwable(galo.throwable);
		else if (enemy is GladiadorMedianoController gladiador)
			Throwable(gladiador.throwable);
		else if (enemy is HerejeController hereje)
		{
			// Explosion damage grows like health, from 20 at level 0 to 210 at level 19.
			hereje.explosionDamageLevel = new int[20];
			for (int i = 0; i < 20; i++)
				hereje.explosionDamageLevel[i] = 20 + 10 * i;
		}
		else if (enemy is MedievalController medieval)
		{
			medieval.shieldHealth = 30;
			medieval.visorHealth = 20;
			// The shield stands around the body's middle, so it is met before the body; it goes
			// with the shield's whole part when that breaks off.
			BoxCollider shield = medieval.shieldEjectScript.wholePart.AddComponent<BoxCollider>();
			shield.center = new Vector3(0f, 1f, 0f);
			// A 1.4 cube around the body's middle spans heights 0.3 to 1.7 and stands 0.2 in front
			// of the body box.
			shield.size = new Vector3(1.4f, 1.4f, 1.4f);
			medieval.shieldCollider = shield;
			shield.gameObject.layer = LayerMask.NameToLayer("HitShield");
		}
		else if (enemy is GladiadorPesadoController pesado)
			pesado.visorHealth = 20;

		return enemy;
	}

	static void Throwable(GameObject go)
	{
		// 1 / 0.4 gives the 2.5 s flight above.
		Add<ThrowableObject>(go).GetComponent<ParabolicMove>().moveSpeed = 0.4f;
		go.AddComponent<SphereCollider>();
		// On the normal hit layer the archer's shots can hit it like a body.
		go.layer = LayerMask.NameToLayer("HitNormal");
	}

	static void MakeEnemies()
	{
		enemyPrefabs = new EnemyController[EnemyKinds.Length];
		for (int i = 0; i < EnemyKinds.Length; i++)
			enemyPrefabs[i] = Enemy(EnemyKinds[i].type, EnemyKinds[i].controller, EnemyKinds[i].animation, EnemyKinds[i].weakness);
	}

	static FXSettings[] effects;

	static void MakeEffects()
	{
		// One effect per FX_TYPE value, in the enum's order, each named FX_ plus the value.
		Array types = Enum.GetValues(typeof(FX_TYPE));
		effects = new FXSettings[types.Length];
		for (int i = 0; i < types.Length; i++)
		{
			effects[i] = Prefab<FXSettings>("FX_" + types.GetValue(i));
			effects[i].type = (FX_TYPE)types.GetValue(i);
			effects[i].particles = new[] { Child<ParticleSystem>(effects[i], "Particles") };
		}
	}

	/// <summary>
	/// A stage prefab: the wave director with two paths from the far end of the field to the
	/// archer (each a spawn point, a waypoint halfway and the finish where the enemies reach him)
	/// and the enemy prefabs. The tutorial's halfway waypoint holds its first enemies while the
	/// lesson about them runs (TUTORIAL_FROZEN); in the first world's levels it is walked through,
	/// in the later worlds' the throwers throw there (THROW) and the others walk on.
	/// </summary>
	static GameObject Stage(string name, int waves, ENEMY_STATE halfway)
	{
		StageInfo stage = Prefab<StageInfo>(name);
		stage.totalWaves = waves;
		stage.timeBetweenEnemies = 2f;
		// Ectoplasm starts at 120 and rises by 40 a wave.
		stage.initialEctoplasm = 120;
		stage.ectoplasmPerWave = 40;
		stage.enemyPrefabs = enemyPrefabs;
		stage.paths = new PathLogic[2];
		for (int p = 0; p < 2; p++)
		{
			PathLogic path = Child<PathLogic>(stage, "Path" + (p + 1));
			// The two paths mirror each other across the field's centre line.
			float x = p == 0 ? -4f : 4f;
			Transform spawn = Child(path, "Spawn").transform;
			spawn.position = new Vector3(x, 0f, 30f);
			WayPointLogic middle = Child<WayPointLogic>(path, "WayPoint");
			middle.transform.position = new Vector3(x, 0f, 15f);
			middle.exitState = halfway;
			WayPointLogic finish = Child<WayPointLogic>(path, "Finish");
			// The finish pulls in to x = ±1 at z 3, near the archer.
			finish.transform.position = new Vector3(x * 0.25f, 0f, 3f);
			finish.exitState = ENEMY_STATE.FINISH;
			middle.nextWayPoints = new[] { finish.transform };
			// The finish is not in the initial list; it is reached through the halfway point's
			// next waypoints.
			path.wayPointsInit = new[] { spawn, middle.transform };
			stage.paths[p] = path;
		}
		return stage.gameObject;
	}

	/// <summary>
	/// The bases where towers (four, beside the paths) and strategic objects (two, on the paths)
	/// are built.
	/// </summary>
	static GameObject Bases(string name)
	{
		GameObject go = Wiring.Child(prefabs, name);
		for (int i = 0; i < 6; i++)
		{
			BaseElement b = Add<BaseElement>(Wiring.Child(go.transform, "Base" + (i + 1)));
			b.type = i < 4 ? BASE_TYPE.TOWER : BASE_TYPE.STRATEGIC;
			// Odd bases are on the right, so their panel opens upward.
			b.panelUp = i % 2 == 1;
			// Tower bases sit at ±2.5, rows z 6 and 10. At z 12 each path from (±4, 15) to (±1, 3)
			// passes x = ±3.25, so the strategic bases sit on it.
			b.transform.position = i < 4 ? new Vector3(i % 2 == 0 ? -2.5f : 2.5f, 0f, 6f + 4f * (i / 2)) : new Vector3(i % 2 == 0 ? -3.25f : 3.25f, 0f, 12f);
			b.gameObject.AddComponent<BoxCollider>().size = new Vector3(2f, 0.5f, 2f);
		}
		return go;
	}

	static CharacterPosition Position(string name)
	{
		CharacterPosition pos = Prefab<CharacterPosition>(name);
		pos.iphonePos.position = new Vector3(0f, 1.5f, 0f);
		// The tablet's spot is 1 unit further back than the phone's at the same height.
		pos.ipadPos.position = new Vector3(0f, 1.5f, -1f);
		return pos;
	}

	// ------------------------------------------------------------------ levels

	static void SetLevels(LevelManager manager)
	{
		// One stage, scenario and set of bases per world of six levels.
		GameObject[] stages = new GameObject[3], scenarios = new GameObject[3], bases = new GameObject[3];
		for (int w = 0; w < 3; w++)
		{
			// The first world's enemies walk through the halfway point; the later worlds' throwers
			// throw there.
			stages[w] = Stage("Stage_World" + (w + 1), 3, w == 0 ? ENEMY_STATE.MOVING : ENEMY_STATE.THROW);
			scenarios[w] = Wiring.Child(prefabs, "Scenario_World" + (w + 1));
			bases[w] = Bases("Bases_World" + (w + 1));
		}
		CharacterPosition position = Position("CharacterPosition");
		ELEMENT_TYPE[] rewards = { ARROW_FIRE, ARROW_ICE, ARROW_POISON, ARROW_EXPLOSIVE, ARROW_STUN, ARROW_ELECTRIC };
		GachaManager.CHEST_TYPES[] chestTypes = { GachaManager.CHEST_TYPES.WOODEN_CHEST, GachaManager.CHEST_TYPES.EPIC_CHEST, GachaManager.CHEST_TYPES.MAGIC_CHEST, GachaManager.CHEST_TYPES.EVIL_CHEST };

		for (int i = 0; i < 18; i++)
		{
			// Levels 1 to 6 are world 0, 7 to 12 world 1 and 13 to 18 world 2.
			int w = i / 6;
			LevelManager.LevelInfo level = new LevelManager.LevelInfo();
			level.lvlButton = mapButtons[i];
			level.stageInfo = stages[w];
			level.scenario = scenarios[w];
			level.baseElements = bases[w];
			level.characterPosition = position;
			// Only the first level starts unlocked.
			level.levelInfoData = new LevelManager.LevelInfoData { levelName = (LevelManager.LEVEL_NAME)i, levelState = i == 0 ? LevelManager.LEVEL_STATE.UNCOMPLETED : LevelManager.LEVEL_STATE.LOCKED };
			// Coins grow per level; the last level pays 190, 285 and 380.
			level.coinsReward = new LevelManager.CoinsLevels { easy = 20 + 10 * i, medium = 30 + 15 * i, hard = 40 + 20 * i };
			// Energy rises by one per world; the third world needs 6, 7 and 8.
			level.energyNeeded = new LevelManager.EnergyLevels { easy = 4 + i / 6, medium = 5 + i / 6, hard = 6 + i / 6 };
			level.itemsReward = new LevelManager.ItemLevels
			{
				easy = new LevelManager.ItemReward { item = rewards[i % rewards.Length], amount = 5 },
				medium = new LevelManager.ItemReward { item = TowerKinds[1 + i % (TowerKinds.Length - 1)].type, amount = 1 },
				hard = new LevelManager.ItemReward { item = BowKinds[1 + i % (BowKinds.Length - 1)].type, amount = 1 },
			};
			level.enemies = new List<LevelManager.EnemyInfo>();
			// The first level sends 3 enemies and the last 11; their level rises every two levels.
			for (int e = 0; e < 3 + i / 2; e++)
			{
				EnemyController.ENEMY_LEVEL lvl = (EnemyController.ENEMY_LEVEL)(i / 2);
				level.enemies.Add(new LevelManager.EnemyInfo
				{
					enemy = Walkers[(i + e) % Math.Min(Walkers.Length, 3 + i / 2)],
					levels = new LevelManager.EnemyLevels { easy = lvl, medium = lvl + 1, hard = lvl + 2 },
				});
			}
			// Every third level has a chest, cycling wooden, epic, magic, evil; levels 3, 6, 9 and
			// 12 get one of each, and 15 starts again with wooden.
			level.chestType = i % 3 == 2 ? chestTypes[i / 3 % chestTypes.Length] : GachaManager.CHEST_TYPES.NO_CHEST;
			level.chestState = LevelManager.CHEST_STATE.LOCKED;
			manager.levels.Add(level);
			// Chests are added in step with levels, so both lists share an index.
			manager.chests.Add(mapChests[i]);
		}
	}

	// ------------------------------------------------------------------ quests

	/// <summary>
	/// The quest prefabs QuestManager picks from, one of each kind, with a target and rewards for
	/// every player level. The bow quest's item is set on its prefab: kills with the first bow.
	/// </summary>
	static void SetQuests(QuestManager manager)
	{
		manager.allQuests.chestReward = GachaManager.CHEST_TYPES.WOODEN_CHEST;
		manager.quests.Add(QuestPrefab<Quest>(QuestManager.QUEST_TYPES.ARROWS, 10));
		ItemQuest bowQuest = QuestPrefab<ItemQuest>(QuestManager.QUEST_TYPES.BOWS, 15);
		bowQuest.itemType = BOW_BONE;
		manager.quests.Add(bowQuest);
		manager.quests.Add(QuestPrefab<BracersQuest>(QuestManager.QUEST_TYPES.BRACERS, 3));
		manager.quests.Add(QuestPrefab<TowersQuest>(QuestManager.QUEST_TYPES.TOWERS, 10));
	}

	static T QuestPrefab<T>(QuestManager.QUEST_TYPES type, int target) where T : Quest
	{
		T quest = Prefab<T>("Quest_" + typeof(T).Name);
		quest.questType = type;
		for (int i = 0; i < PlayerLevels.Length; i++)
			quest.questProgression.Add(new Quest.QuestProgression { target = target + 5 * i, gold = 50 + 25 * i, gems = 2 + i });
		return quest;
	}

	// ------------------------------------------------------------------ tutorial

	/// <summary>
	/// The tutorial: its battle (three waves, started at steps 3, 13 and 14: the shield-bearer and
	/// the knight, then two bigger enemies, then two more), its rewards (the fire arrows, bow and
	/// bracer the equipment steps pick), the blockers and the hand that points at each step's
	/// control (a place of its own for each step from STEP0 to COMPLETED: a delayed hand reads the
	/// step when it shows, which can be COMPLETED by then).
	/// </summary>
	static void SetTutorial(TutorialManager tutorial)
	{
		TutorialManager.TutorialInfo info = tutorial.tutorial;
		// The halfway point freezes the tutorial's enemies while their lesson runs.
		info.stageInfo = Stage("Stage_Tutorial", 3, ENEMY_STATE.TUTORIAL_FROZEN);
		// The knight comes well after the shield-bearer, whose lesson runs first.
		info.stageInfo.GetComponent<StageInfo>().timeBetweenEnemies = 8f;
		info.scenario = Wiring.Child(prefabs, "Scenario_Tutorial");
		info.baseElements = Bases("Bases_Tutorial");
		info.characterPosition = Position("CharacterPosition_Tutorial");
		info.coinsReward = 100;
		info.itemsReward = new[]
		{
			new LevelManager.ItemReward { item = ARROW_FIRE, amount = 12 },
			new LevelManager.ItemReward { item = BOW_BONE_CRUSHER, amount = 1 },
			new LevelManager.ItemReward { item = BRACER_GOBLIN, amount = 1 },
		};
		info.enemies = new List<TutorialManager.EnemyInfo>();
		// Two enemies per wave in wave order, all at LVL1.
		foreach (ELEMENT_TYPE e in new[] { ESCUDERO, MEDIEVAL, VIKINGO_GRANDE, GLADIADOR_PESADO, GUERRERO_CELTA, HEREJE })
			info.enemies.Add(new TutorialManager.EnemyInfo { enemy = e, level = EnemyController.ENEMY_LEVEL.LVL1 });

		// The tutorial's canvas covers the screen, so its points are screen points.
		tutorial.transform.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
		tutorial.hand.AddComponent<RectTransform>();
		int slots = (int)TutorialManager.TUTORIAL_STEPS.COMPLETED;
		tutorial.handPositionsPhone = new Transform[slots];
		tutorial.handPositionsIpad = new Transform[slots];
		for (int i = 0; i < slots; i++)
		{
			tutorial.handPositionsPhone[i] = Child(tutorial, "HandPhone" + (i + 1)).transform;
			// The hands stand 40 apart from x = -900, lower on the tablet than on the phone.
			tutorial.handPositionsPhone[i].localPosition = new Vector3(-900f + 40f * i, -300f, 0f);
			tutorial.handPositionsIpad[i] = Child(tutorial, "HandIpad" + (i + 1)).transform;
			tutorial.handPositionsIpad[i].localPosition = new Vector3(-900f + 40f * i, -500f, 0f);
		}

		// Every public GameObject field whose name contains "locker" (so both "Blocker" and
		// "blocker") starts hidden, with the hand and the tutorial camera.
		foreach (System.Reflection.FieldInfo f in typeof(TutorialManager).GetFields())
			if (f.FieldType == typeof(GameObject) && (f.Name.Contains("locker") || f.Name == "hand" || f.Name == "tutorialCamera"))
				((GameObject)f.GetValue(tutorial)).SetActive(false);
	}
}
