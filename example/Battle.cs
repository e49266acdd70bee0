using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The battle scene's objects under LevelSettings: the archer, the battle GUI with its panels, the
/// effects, the damage messages, the cameras and the gold drop.
/// </summary>
public static partial class Scenes
{
	/// <summary>
	/// The battle scene's settings must run after MakeItems and MakeEffects, since the build panels
	/// read the item prefabs and the effects manager takes the effects array as it stands.
	/// </summary>
	static void BattleSettings(LevelSettings settings)
	{
		// The camera looks down on the field at 45 degrees, from the archer's end to the spawn points.
		settings.gameCamera.transform.position = new Vector3(0f, 16f, -2f);
		settings.gameCamera.transform.rotation = Quaternion.Euler(45f, 0f, 0f);
		// For an orthographic camera this is half the visible height, so the view spans 26 world
		// units top to bottom.
		settings.gameCamera.orthographicSize = 13f;
		// Unity's Camera.main finds the camera by this tag, so without it lookups through
		// Camera.main would not find the battle camera.
		settings.gameCamera.tag = "MainCamera";
		// A new BoxCollider is a unit cube, so lifting its centre by 0.5 makes it rest on the
		// chest's origin instead of half below it.
		settings.goldChest.gameObject.AddComponent<BoxCollider>().center = new Vector3(0f, 0.5f, 0f);
		settings.fxManager.prefabs = effects;
		// These two are templates; they stay hidden so only their copies show.
		Hide(settings.messageManager.damagePrefab, settings.goldChest);
		BattleGui(settings.guiManager);
	}

	/// <summary>
	/// The battle GUI: the canvas (a RectTransform the size of the screen), the build, upgrade and
	/// delete panels with their options, the item bar (five slots with their "Amount" labels),
	/// the victory, game over and pause panels and the buttons the scene wires to GUIManager.
	/// </summary>
	static void BattleGui(GUIManager gui)
	{
		// The canvas is sized in pixels to the current screen, so it must be set after the screen
		// size is known.
		gui.gameObject.AddComponent<RectTransform>().sizeDelta = new Vector2(Screen.width, Screen.height);
		Add<Image>(gui.victory);
		// The pause board waits above the screen and drops to the middle.
		gui.pauseUpPos.position = new Vector3(0f, Screen.height, 0f);
		// The build banner stands in the screen's upper half.
		gui.buildYourTowers.transform.position = new Vector3(0f, Screen.height / 4f, 0f);

		// Each kind of build panel comes in a down and an up copy with the same options.
		BuildPanel(gui.buildTowerDown, true);
		BuildPanel(gui.buildTowerUp, true);
		BuildPanel(gui.buildStrategicDown, false);
		BuildPanel(gui.buildStrategicUp, false);
		Add<RectTransform>(gui.upgradeTower);
		Add<UpgradeTowerPanel>(gui.upgradeTower).upgradeCosts = new[] { 60, 90, 120 };
		Add<RectTransform>(gui.deleteStrategic);
		Add<DeleteStrategicPanel>(gui.deleteStrategic);

		// Five slots, like the equipment room's five quiver slots.
		gui.items = new Button[5];
		for (int i = 0; i < gui.items.Length; i++)
		{
			// Slots are named from Item1, not Item0.
			gui.items[i] = Child<Button>(gui.quiverBoxPanel.transform, "Item" + (i + 1));
			Label(gui.items[i], "Amount");
		}

		Button(gui.pause.transform, "ResumeButton", gui.PauseUnpauseGame);
		// Abandoning from the pause board lifts the pause first, as the board's menu button does.
		Button(gui.pause.transform, "AbandonButton", () =>
		{
			GameManager.instance.DoPause();
			gui.AbandonGame();
		});
		Button(gui.sureStartBattlePanel.transform, "ConfirmButton", gui.ConfirmStartBattle);
		Button(gui.sureStartBattlePanel.transform, "CancelButton", gui.CancelStartBattle);

		// Every panel, banner and notice starts hidden; the battle shows them as it needs them.
		Hide(gui.buildTowerDown, gui.buildTowerUp, gui.buildStrategicDown, gui.buildStrategicUp, gui.upgradeTower,
			gui.deleteStrategic, gui.victory, gui.gameOver, gui.pause, gui.buildYourTowers, gui.videoPanel,
			gui.backgroundChest, gui.sureStartBattlePanel);
		Hide(gui.easyStar, gui.mediumStar, gui.hardStar, gui.gameOverParticles, gui.noConnection);
	}

	/// <summary>
	/// A build panel with a button per tower (or strategic object) and its cost; the item prefabs
	/// are what gets built.
	/// </summary>
	static void BuildPanel(GameObject go, bool towers)
	{
		Add<RectTransform>(go);
		BaseElementPanel panel = Add<BaseElementPanel>(go);
		if (towers)
		{
			// One option per tower kind in TowerKinds order, each button found by the type's name;
			// the items lookup needs the prefab already made.
			panel.options = new BaseElementPanel.BuildOption[TowerKinds.Length];
			for (int i = 0; i < TowerKinds.Length; i++)
				panel.options[i] = new BaseElementPanel.BuildOption { button = Child<Button>(panel, TowerKinds[i].type.ToString()), prefab = items[TowerKinds[i].type], cost = TowerKinds[i].cost };
		}
		else
		{
			// Strategic panels list the barricades in StrategicKinds order.
			panel.options = new BaseElementPanel.BuildOption[StrategicKinds.Length];
			for (int i = 0; i < StrategicKinds.Length; i++)
				panel.options[i] = new BaseElementPanel.BuildOption { button = Child<Button>(panel, StrategicKinds[i].type.ToString()), prefab = items[StrategicKinds[i].type], cost = StrategicKinds[i].cost };
		}
	}
}
