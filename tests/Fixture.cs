using System;
using System.IO;
using System.Xml.Serialization;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test gets the scene the host builds, its own save folder, and a new game in the HUD.
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// Each test instance gets a fresh folder, so saves and settings never carry over; Dispose
	/// deletes it.
	/// </summary>
	readonly string folder = Path.Combine(Path.GetTempPath(), "cardgame-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest()
	{
		Load(folder);
	}

	// The scene built anew, as at a start of the game, over the given save folder.
	protected static void Load(string dataPath)
	{
		// Set before the scene is built, so whatever the scene reads from disk comes from this
		// folder.
		Application.persistentDataPath = dataPath;
		// Static state outlives a test and is cleared here; because it is shared, tests are not
		// run in parallel.
		PlayerLoop.Reset();
		BufferManager.bufferList.Clear();
		CombatManager.Reset();
		Commands.roots = SceneBuilder.Build();
		// One frame is played so the built scene has run once before anything reads it.
		PlayerLoop.RunFrame();
	}

	public void Dispose()
	{
		PlayerLoop.Reset();
		// Recursive, so the "next" folder that Restart makes inside goes too.
		Directory.Delete(folder, true);
	}

	protected static Game Game { get { return Game.current; } }
	protected static Player Player { get { return Player.current; } }

	// A new game shown in the HUD, tutorial off, as after character creation.
	protected static void NewGame(EDifficultyLevel difficulty = EDifficultyLevel.Normal)
	{
		Main.instance.CreateNewGame(difficulty);
		BravoVel.TutorialSystem.DisableTutorial();
		Main.instance.GameSetActive(true);
		UIManager.instance.SetActiveScreen(InterfaceManager.instance.hud, 0, 0, null, false);
		InterfaceManager.instance.Initialise();
		Play();
	}

	// Runs the frames until the queued messages, dice and effects have played.
	protected static void Play()
	{
		// Capped at 9000 frames, so an animation that never ends stops the loop instead of
		// hanging; the asserts then fail.
		for (int i = 0; i < 9000 && (InterfaceManager.instance.isAnimating || Game.current.HasAnimations); i++)
			PlayerLoop.RunFrame();
	}

	protected static T Xml<T>(string xml)
	{
		return (T)new XmlSerializer(typeof(T)).Deserialize(new StringReader(xml));
	}

	protected static void Event(string xml)
	{
		// Wraps the parts in a GameEvent root, so callers pass only Conditions, Effects or
		// EventActions.
		GameEventManager.Evaluate(Xml<GameEvent>("<GameEvent>" + xml + "</GameEvent>"));
	}

	// Starts the generator from the first seed whose rolls (drawn in the game's order) satisfy the test.
	protected static void Seed(Func<bool> rolls)
	{
		for (int s = 0; ; s++)
		{
			UnityEngine.Random.InitState(s);
			if (rolls())
			{
				// The predicate has used up draws, so the generator is seeded again to give the
				// game the same rolls. If no seed satisfies the predicate, the loop never ends.
				UnityEngine.Random.InitState(s);
				return;
			}
		}
	}

	/// <summary>
	/// For ints, Range leaves out its upper bound: 1 to 6.
	/// </summary>
	protected static int D6() { return UnityEngine.Random.Range(1, 7); }

	protected static PlayerEquipment Give(string name)
	{
		// This is the item from the game's own list, not a copy, so changes made through the
		// returned object are the player's.
		PlayerEquipment pe = Game.allEquipment.Find(e => e.name == name);
		Player.AddEquipment(pe);
		return pe;
	}

	protected static Enemy Foe(int power, int reflex = 7, int armour = 0, string types = "", string category = "level_1", string extra = "")
	{
		// Every stat has Min equal to Max, so power, reflex and armour are fixed. A hit on the
		// player takes 2 from woundsDelta.
		return Xml<Enemy>("<Enemy Name='Enemy_Jaguar' Category='" + category + "' SubType='beast' KillScore='100'><Types>" + types + "</Types>"
			+ "<Stats><Stat Name='Power' Min='" + power + "' Max='" + power + "'/><Stat Name='Reflex' Min='" + reflex + "' Max='" + reflex + "'/>"
			+ "<Stat Name='Armour' Min='" + armour + "' Max='" + armour + "'/></Stats>"
			+ "<EventPlayerHit><Effects><Effect Target='Player' Field='woundsDelta' Op='MINUS' Val='2'/></Effects></EventPlayerHit>" + extra + "</Enemy>");
	}

	// The Fight button on an enemy card; more enemies join as AddEnemiesToCombat adds them.
	protected static void Fight(Enemy card, params Enemy[] more)
	{
		// The card replaces the current one, and the slice is set to PreCombat so the Fight button
		// acts on it.
		Game.cards[Game.cardIndex] = card;
		Game.SetCurrentCard();
		Game.SetTimeSlice(ETimeSlice.PreCombat);
		InterfaceManager.instance.ButtonClicked(EGameAction.Fight);
		foreach (Enemy e in more)
			CombatManager.AddToCombat(e);
		Play();
	}

	protected static void Click(EGameAction action)
	{
		InterfaceManager.instance.ButtonClicked(action);
		Play();
	}

	// An action button, then a weapon or item picked in the HUD's list.
	protected static void Use(EGameAction action, PlayerEquipment pe, Action<PlayerEquipment> callback)
	{
		InterfaceManager.instance.ButtonClicked(action);
		InterfaceManager.instance.EquipmentSelected(pe);
		InterfaceManager.instance.EquipmentCallback(callback, pe);
		InterfaceManager.instance.PlayNextAnimation();
		Play();
	}
}
