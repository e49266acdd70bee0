using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The host's part: builds in code the objects Unity would load from the game's three scenes (the
/// title, "1_MainMenu" and "2_Level") and registers the builders with the engine stand-in's
/// SceneManager. Every scene starts by making sure the persistent managers exist, created in the
/// order their Awake methods need them; scene data (catalogue, levels, enemies, prices) is set
/// here in plain code, and buttons get the listeners the scenes' inspectors give them.
/// </summary>
public static partial class Scenes
{
	public const string Title = "0_Title";
	public const string Menu = "1_MainMenu";
	public const string Level = "2_Level";

	/// <summary>
	/// Holds the prefabs (items, quests, enemies, stages, effects): kept across loads and inactive,
	/// so a prefab only comes alive in its instantiated copies.
	/// </summary>
	static Transform prefabs;

	/// <summary>
	/// Each scene name is tied to the builder that runs when that scene loads.
	/// </summary>
	public static void Register()
	{
		EngineHost.RegisterScene(Title, BuildTitle);
		EngineHost.RegisterScene(Menu, BuildMenu);
		EngineHost.RegisterScene(Level, BuildLevel);
	}

	/// <summary>
	/// Launches the game: a fresh engine reading and writing the save at prefsPath, the builders
	/// registered and the title scene loaded (after one frame, as the first scene of a build).
	/// </summary>
	public static void Start(string prefsPath)
	{
		EngineHost.Reset(prefsPath);
		Register();
		SceneManager.LoadScene(Title);
		// LoadScene only queues the load; this step runs it, so the title exists when Start
		// returns.
		EngineHost.Step();
	}

	/// <summary>
	/// A launch starts with no subscribers on the game's static events: the objects of an earlier
	/// run in this process (before EngineHost.Reset) are gone, so their handlers go too.
	/// </summary>
	static void ClearStaticEvents()
	{
		// Static fields of open generic types have no storage to set, so those types are skipped.
		// Every other writable static delegate field, event backing fields included, goes back to
		// null.
		foreach (Type t in typeof(GameManager).Assembly.GetTypes())
			foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
				if (typeof(Delegate).IsAssignableFrom(f.FieldType) && !f.IsInitOnly && !t.ContainsGenericParameters)
					f.SetValue(null, null);
	}

	/// <summary>
	/// The title: the logo and the blinking prompt (InitDirector), the black fade and the loading
	/// screen that outlives the switch to the next scene.
	/// </summary>
	public static void BuildTitle()
	{
		Persistent();

		// Fader runs while the root is still inactive, so the fade is hidden and clear before its
		// script wakes.
		FadeBlack fade = Root<FadeBlack>("FadeBlack", f => Fader(f));

		LoadingScreenInit loading = LoadingScreen();

		// The two skipped fields get no children from Wire; setup points them at the fade and
		// loading screen built above.
		Root<InitDirector>("Title", d =>
		{
			d.loadingScreen = loading;
			d.fadeBlack = fade;
			d.tutorialManager = TutorialManager.instance;
			d.logo.transform.position = new Vector3(0f, 300f, 0f);
			d.touchToStart.color = Color.black;
		}, "loadingScreen", "fadeBlack");
	}

	/// <summary>
	/// The menu scene itself only holds the map's camera: the menu canvas with the map, its panels
	/// and the managers behind them are persistent.
	/// </summary>
	public static void BuildMenu()
	{
		Persistent();
		Root<Camera>("MapCamera", c => c.tag = "MainCamera");
	}

	/// <summary>
	/// The battle: LevelSettings with the archer, the battle GUI, effects, damage messages, the
	/// cameras and the gold drop. LevelSettings instantiates the stage of the level chosen (or of
	/// the tutorial) when it wakes.
	/// </summary>
	public static void BuildLevel()
	{
		Persistent();

		// The skipped fields get no placeholder children and are left empty for the script.
		Root<LevelSettings>("LevelSettings", BattleSettings, "stageInfo", "characterPos", "scenario", "baseElements");
	}

	/// <summary>
	/// The managers every scene carries and only the first keeps (DontDestroyOnLoad). Awake order:
	/// GameManager needs SoundManager and PersistentDataObject; the store, the user and the gacha
	/// need GameManager; the menu's panels need the products PurchasesManager fetched; LevelManager
	/// needs the menu's map; QuestManager needs the quest panel and the user; TutorialManager
	/// needs GameManager. Built only on a launch (no GameManager yet), which also clears the game's
	/// static events.
	/// </summary>
	static void Persistent()
	{
		// Any later load finds GameManager alive, so the first set of managers is kept and nothing
		// is built twice.
		if (GameManager.instance != null)
			return;

		// This is cleared before any manager wakes, so handlers they subscribe in Awake survive.
		ClearStaticEvents();

		// The holder is made inactive before anything goes under it, so no prefab script ever
		// wakes. DontDestroyOnLoad keeps it alongside the managers.
		GameObject holder = new GameObject("Prefabs");
		holder.SetActive(false);
		UnityEngine.Object.DontDestroyOnLoad(holder);
		prefabs = holder.transform;

		Root<SoundManager>("SoundManager");
		Root<PersistentDataObject>("PersistentDataObject");
		Root<AnalyticsManager>("AnalyticsManager");
		Root<AdsManager>("AdsManager");
		Root<PurchasesManager>("PurchasesManager");
		Root<GameManager>("GameManager");

		MakeItems();
		MakeEnemies();
		MakeEffects();

		Root<ElementsStore>("ElementsStore", SetElements);
		Root<UserManager>("UserManager", SetUser);
		Root<GachaManager>("GachaManager", SetGacha);
		Root<GUIManagerMenu>("GUIManagerMenu", MenuCanvas, "loadingScreen");
		Root<LevelManager>("LevelManager", SetLevels);
		Root<QuestManager>("QuestManager", SetQuests);
		Root<TutorialManager>("TutorialManager", SetTutorial);
	}

	/// <summary>
	/// The loading screen: the title's is its own root, inactive until the fade to black shows
	/// it; the menu's is a prefab it copies for each load (parent: the prefab holder).
	/// </summary>
	static LoadingScreenInit LoadingScreen(Transform parent = null)
	{
		GameObject go = new GameObject("LoadingScreenInit");
		go.SetActive(false);
		// With no parent, the object stays a scene root.
		go.transform.SetParent(parent, false);
		LoadingScreenInit loading = Wiring.Add<LoadingScreenInit>(go);
		// There is one icon for each enemy kind, in EnemyKinds order, named "Icon_" plus that
		// kind's type.
		loading.enemies = new Sprite[EnemyKinds.Length];
		for (int i = 0; i < EnemyKinds.Length; i++)
			loading.enemies[i] = new Sprite { name = "Icon_" + EnemyKinds[i].type };
		return loading;
	}

	/// <summary>
	/// A black fade starts hidden and clear.
	/// </summary>
	static void Fader(FadeBlack fade)
	{
		fade.blackImage.color = new Color(0f, 0f, 0f, 0f);
		fade.blackImage.gameObject.SetActive(false);
	}

	// ------------------------------------------------------------------ helpers

	/// <summary>
	/// A scene root with the component, wired and set up while inactive, then woken as a scene
	/// load wakes it: the root's scripts first, then its children's. skip names fields the scene
	/// leaves empty (the script fills them itself).
	/// </summary>
	static T Root<T>(string name, Action<T> setup = null, params string[] skip) where T : Component
	{
		// The object stays inactive through wiring and setup, so no Awake or OnEnable sees an
		// unwired field. Activating it last wakes it with everything in place.
		GameObject go = new GameObject(name);
		go.SetActive(false);
		// Wired children are themselves wired, down to three levels.
		T c = Wiring.Add<T>(go, 3, skip);
		setup?.Invoke(c);
		go.SetActive(true);
		return c;
	}

	/// <summary>
	/// A prefab: an object under the inactive holder, wired.
	/// </summary>
	static T Prefab<T>(string name, params string[] skip) where T : Component
	{
		return Wiring.Add<T>(Wiring.Child(prefabs, name), 3, skip);
	}

	static GameObject Child(Component parent, string name)
	{
		return Wiring.Child(parent.transform, name);
	}

	static T Child<T>(Component parent, string name) where T : Component
	{
		return Wiring.Add<T>(Wiring.Child(parent.transform, name));
	}

	/// <summary>
	/// A button under parent that calls the handler when clicked, as an inspector-wired button
	/// does.
	/// </summary>
	static Button Button(Component parent, string name, Action onClick)
	{
		Button b = Child<Button>(parent, name);
		// The Action is wrapped in a lambda because AddListener takes a UnityAction.
		b.onClick.AddListener(() => onClick());
		return b;
	}

	static void Click(Button b, Action onClick)
	{
		b.onClick.AddListener(() => onClick());
	}

	/// <summary>
	/// A Text child named name under parent (the labels the scripts look up with Find).
	/// </summary>
	static Text Label(Component parent, string name)
	{
		return Child<Text>(parent, name);
	}

	static T Add<T>(GameObject go) where T : Component
	{
		return Wiring.Add<T>(go);
	}

	static void Hide(params Component[] components)
	{
		foreach (Component c in components)
			c.gameObject.SetActive(false);
	}

	static void Hide(params GameObject[] objects)
	{
		foreach (GameObject go in objects)
			go.SetActive(false);
	}
}
