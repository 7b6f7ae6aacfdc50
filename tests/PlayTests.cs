using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using BravoVel;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using Xunit;

// One test for each thing a player does, played as the host plays it: its commands on its scene, results read where the player sees them.
public class PlayTests : GameTest
{
	/// <summary>
	/// Path prefix of the character creation screen in the host's commands.
	/// </summary>
	const string Creation = "CharacterCreation_PC_Panel/";

	// Runs the host's commands, none may fail; returns what they printed.
	static string Do(params string[] lines)
	{
		string printed = "";
		foreach (string line in lines)
		{
			string o = Commands.Run(line);
			// A failed command prints "error:", so this check is what stops the test at the first
			// failure.
			Assert.DoesNotContain("error:", o);
			printed += o;
		}
		return printed;
	}

	static string Show() { return Do("show"); }

	/// <summary>
	/// Returns the first group of the first match, or "" when nothing matches.
	/// </summary>
	static string Text(string shown, string pattern) { return Regex.Match(shown, pattern).Groups[1].Value; }

	// Lets the game play on until it waits for the player again (a comic waits for its skip at once).
	static void Settle()
	{
		// Waits at most 30 seconds of animation, then up to 2 more seconds for a comic to start.
		// Game is null before a game has begun.
		for (int i = 0; i < 30 && (InterfaceManager.instance.isAnimating || Game != null && Game.HasAnimations); i++)
			Do("wait 1");
		for (int i = 0; i < 20 && !MotionComicManager.instance.IsComicPlaying; i++)
			Do("wait 0.1");
	}

	// The HUD button that reads this label, clicked and played out.
	static void Act(string label)
	{
		// The label has to fill the line, so "Wait" does not match a longer label that starts with
		// it. An empty result means no such button.
		string button = Text(Show(), @"(\S+_Action)/label: " + label + "\n");
		Assert.True(button != "", "no button " + label);
		Do("click " + button + "/button");
		Settle();
	}

	// A weapon or item of the HUD's list, picked by its digit key (1 is Back).
	static void Pick(string name)
	{
		ItemsPanel list = InterfaceManager.instance.hud.itemPanel;
		int i = 0;
		while (list.GetEquipment(i).name != name)
			i++;
		// Position i in the list is key i + 2, key 1 being Back.
		Do("key " + (i + 2));
		Settle();
	}

	// The card on the table turned over once it has come to rest.
	static string Flip()
	{
		// Two seconds before the tap so the card is at rest, and two after so its front is shown.
		return Do("wait 2", "tap InterfaceManager/cardObject", "wait 2", "show");
	}

	// A card of the game's data as a deck deals it.
	static CardBase Card(string name)
	{
		CardBase card = Main.instance.allCards.Find(c => c.name == name);
		if (card is Enemy enemy)
		{
			// Enemies are copied and given their own rolled stats, so the game's card data stays
			// as loaded.
			card = enemy = (Enemy)enemy.Copy();
			enemy.CreateStats();
		}
		return card;
	}

	// A Normal warrior rolled as a player rolls one, tutorial off: Play, Start, roll, first stats kept.
	// The seed fixes every roll from Start on; the deck begins with the cards given.
	static void Roll(int seed, params CardBase[] first)
	{
		TutorialSystem.DisableTutorial();
		Do("wait 3", "click Frontend_PC_Panel/newGameButton");
		// Seeded after the menu and before Start, so draws made in the menu do not shift the
		// rolls.
		UnityEngine.Random.InitState(seed);
		Do("click Sub_Play/startButton");
		// The deck exists only after Start; the given cards overwrite its front before the
		// character is rolled.
		for (int i = 0; i < first.Length; i++)
			Game.cards[i] = first[i];
		Do("click " + Creation + "createCharacterObject/createCharacterButton", "click " + Creation + "statsSubScreen/firstStatsButton");
	}

	// The rolled warrior sent out: Start, comic skipped, region popup closed.
	static void StartGame()
	{
		Do("click " + Creation + "startButton", "click Confirm_Overlay/buttonConfirm", "click MotionComicManager/buttonParent/buttonSkip",
			"click Sub_MainGame_Popup/button");
	}

	// A Normal game begun as a player begins one.
	static void Begin(int seed, params CardBase[] first)
	{
		Roll(seed, first);
		StartGame();
	}

	// Fights on, chainsaw in hand, until no enemy is left or the game is over.
	static void Battle()
	{
		// Capped at 30 rounds. Several enemies bring up the select screen first. Melee is taken
		// with the chainsaw when offered, otherwise Charge.
		for (int round = 0; round < 30 && CombatManager.combatList.Count > 0 && UIManager.instance.GetCurrentScreen().name != "EndScreen_Panel_PC"; round++)
		{
			string shown = Show();
			if (shown.Contains("screen: EnemySelectScreen"))
				Do("tap EnemySelectScreen/grid/MultiCard_Prefab", "click EnemySelectScreen/buttonSelect", "wait 2");
			else if (shown.Contains("label: Melee\n"))
			{
				Act("Melee");
				Pick("Equipment_Chainsaw");
			}
			else
				Act("Charge");
		}
		Settle();
	}

	// The next run of the game: the scene built anew on a copy of the save folder, so every file is read again.
	static void Restart()
	{
		string next = Path.Combine(Application.persistentDataPath, "next");
		Directory.CreateDirectory(next);
		// Only files directly in the folder are copied. The copy sits inside the old folder, so
		// Dispose removes both.
		foreach (string file in Directory.GetFiles(Application.persistentDataPath))
			File.Copy(file, Path.Combine(next, Path.GetFileName(file)));
		// Load clears the statics and builds the scene over the copy.
		Load(next);
	}

	static IAchievement Achievement(Achievements name)
	{
		IAchievement[] all = null;
		Social.LoadAchievements(a => all = a);
		// Achievements are matched by the id GetID gives for the enum name.
		return all.FirstOrDefault(a => a.id == GooglePlayAchievementManager.GetID(name.ToString()));
	}

	[Fact]
	public void StartShowsSplashThenMainMenuWithMusic()
	{
		Assert.Contains("screen: Splash", Show());
		// The splash is gone within 3 seconds, leaving the menu.
		string menu = Do("wait 3", "show");
		Assert.Contains("screen: Frontend_PC_Panel", menu);
		Assert.Contains("click Frontend_PC_Panel/newGameButton", menu);
		Assert.Contains("music: CW2_Frontend", menu);
	}

	[Fact]
	public void NewGameStartsAtTheChosenDifficultyAndRemembersIt()
	{
		Game before = Game;
		Player player = Player;
		Assert.Contains("toggle Sub_Play/toggleNormal (on)", Do("wait 3", "click Frontend_PC_Panel/newGameButton", "show"));
		Do("toggle Sub_Play/toggleHard", "click Sub_Play/startButton");
		Assert.NotSame(before, Game);
		Assert.NotSame(player, Player);
		Assert.Equal(EDifficultyLevel.Hard, Game.gameDifficulty);
		Assert.Contains("screen: CharacterCreation_PC_Panel", Show());

		// The chosen difficulty is read back from disk after the restart.
		Restart();
		Assert.Contains("toggle Sub_Play/toggleHard (on)", Do("wait 3", "click Frontend_PC_Panel/newGameButton", "show"));
	}

	[Fact]
	public void CharacterCreationRollsAndEquipsAWarriorWithinHisPoints()
	{
		TutorialSystem.DisableTutorial();
		// Seed 3 fixes the rolled warrior.
		UnityEngine.Random.InitState(3);
		Do("wait 3", "click Frontend_PC_Panel/newGameButton", "click Sub_Play/startButton");
		string rolled = Do("click " + Creation + "createCharacterObject/createCharacterButton", "show");
		Assert.Contains("statsSubScreen/woundsLabel: " + Player.wounds + "\n", rolled);
		Assert.Contains("statsSubScreen/skillAuto/label: " + LocalisationManager.Text("Skill_" + Player.skill) + "\n", rolled);

		// These are the points left once the first stats are kept. Diamond Teeth and the Pistol
		// take 3 together, and removing the Pistol leaves only Diamond Teeth's 1 taken.
		int points = int.Parse(Text(Do("click " + Creation + "statsSubScreen/firstStatsButton", "show"), @"equipmentPointsLeft: (\d+)"));
		const string slots = Creation + "slotSubScreen/", list = Creation + "invSubScreen/equipmentListTable/", use = "click " + Creation + "infoSubScreen/useItemButton";
		string equipped = Do("click " + slots + "Section_Device/buttonObject/addButton", "click " + list + "BB_Diamond Teeth/button", use,
			"click " + slots + "Section_Gun/buttonObject/addButton", "click " + list + "BB_Pistol/button", use, "show");
		Assert.Contains("Section_Gun/table/ZZ_0000/autoTitle/label: Pistol", equipped);
		Assert.Contains("equipmentPointsLeft: " + (points - 3) + "\n", equipped);
		string removed = Do("click " + slots + "Section_Gun/table/ZZ_0000/button", "click " + Creation + "invSubScreen/noneObject", "show");
		Assert.DoesNotContain("Pistol", removed);
		Assert.Contains("equipmentPointsLeft: " + (points - 1) + "\n", removed);

		Assert.Contains("overlays: Confirm_Overlay", Do("click " + Creation + "startButton", "show"));
		string upgrade = Do("click Confirm_Overlay/buttonConfirm", "show");
		// Diamond Teeth is an upgrade; after confirming, it is offered and applied to the
		// chainsaw.
		Assert.Contains("Sub_Upgrade/upgradeLabel: Diamond Teeth", upgrade);
		string comic = Do("click Sub_Upgrade/table/00_Upgrade/button", "show");
		Assert.Contains("Equipment_DiamondTeeth", Player.currentEquipment.Find(e => e.name == "Equipment_Chainsaw").appliedUpgrades);
		Assert.Contains("comic: Comic_1", comic);
		string hud = Do("click MotionComicManager/buttonParent/buttonSkip", "show");
		Assert.Contains("screen: HudScreen", hud);
		Assert.Contains("Sub_MainGame_Popup/autoTitle/label: The Jungle", hud);
		Assert.Contains("music: Jungle_Theme", hud);
	}

	[Fact]
	public void CardsAreFlippedAndPlayedAgainstTheClock()
	{
		Begin(1, Card("Card_Clearing"));
		string back = Show();
		// cardCurrentLabel counts down as cards are played: 7, then 6.
		Assert.Contains("cardObject/cardCurrentLabel: 7\n", back);
		Assert.Contains("timeLabel: 60:00", back);
		Act("Wait");
		string front = Flip();
		Assert.Contains("frontTitle/label: Clearing", front);
		Assert.Contains("timeLabel: 59:00", front);
		Act("Continue");
		string next = Show();
		Assert.Contains("cardObject/cardCurrentLabel: 6\n", next);
		Assert.Contains("_Action/label: Wait", next);
		Assert.Equal(1, Game.cardIndex);
	}

	[Fact]
	public void CombatAgainstSeveralEnemiesChosenOneAtATime()
	{
		Begin(1, Card("Enemy_Mercenary"));
		Flip();
		Act("Fight");
		string choice = Show();
		Assert.Contains("screen: EnemySelectScreen", choice);
		// The Mercenary fight brings a Jaguar as well; #2 is the second card in the grid.
		Assert.Contains("MultiCard_Prefab#2/frontTitle/label: Jaguar", choice);
		Assert.Contains("frontTitle/label: Jaguar", Do("tap EnemySelectScreen/grid/MultiCard_Prefab#2", "click EnemySelectScreen/buttonSelect", "wait 2", "show"));

		Act("Shoot");
		Pick("Equipment_LaserLance");
		Assert.Matches(@"message: .*Jaguar rolls \d+ \+", Show());
		Assert.Equal(2, Player.currentEquipment.Find(e => e.name == "Equipment_LaserLance").uses);
		Battle();
		Assert.Equal(2, Game.GetScore("EnemyKills"));
		Assert.Equal(200, Game.GetScore("PlayerScore"));
		Assert.Contains("_Action/label: Wait", Show());
	}

	[Fact]
	public void TrapsAreEnteredWithAReflexRollOrSkipped()
	{
		// Two pits: the first is entered with a reflex roll, the second is passed using the
		// grappling hook.
		Begin(1, Card("Trap_Pit"), Card("Trap_Pit"));
		PlayerEquipment hook = Give("Equipment_GrapplingHook");
		int wounds = Player.wounds;
		Flip();
		Act("Enter Trap");
		Assert.Matches(@"message: Reflex test: .* You roll \d", Show());
		// Entering the trap costs between 0 and 2 wounds.
		Assert.InRange(Player.wounds, wounds - 2, wounds);
		Assert.Equal(1, Game.cardIndex);

		wounds = Player.wounds;
		Flip();
		Act("Item");
		Pick("Equipment_GrapplingHook");
		Do("wait 3");
		Assert.Equal(1, hook.uses);
		// Using the hook passes the trap with no wounds lost and one use taken, and the card moves
		// on.
		Assert.Equal(wounds, Player.wounds);
		Assert.Equal(2, Game.cardIndex);
	}

	[Fact]
	public void TempleGuardianGivesABlessingThatLoreForetells()
	{
		// Seed 13 rolls a Lore warrior, whose flip message names the guardian and the blessing
		// before the temple is entered.
		Begin(13, Card("Card_Temple"));
		Assert.Equal(EPlayerSkill.Lore, Player.skill);
		string lore = Flip();
		string guardian = LocalisationManager.Text(Game.currentGuardian.name), blessing = Game.currentBlessing.name;
		Assert.Contains(guardian, Text(lore, "message: (.*)"));
		Assert.Contains(LocalisationManager.Text(blessing), Text(lore, "message: (.*)"));
		Act("Enter Temple");
		string fight = Show();
		Assert.Contains("frontTitle/label: " + guardian, fight);
		Assert.Contains("music: MiniBoss_Theme", fight);
		Battle();
		string blessed = Do("show");
		Assert.Contains("Sub_MainGame_Popup/autoTitle/label: Blessing", blessed);
		Assert.Contains(Player.currentEquipment, e => e.name == blessing);
		Assert.Contains("_Action/label: Wait", Do("click MotionComicManager/buttonParent/buttonSkip", "click Sub_MainGame_Popup/button", "wait 3", "show"));
	}

	[Fact]
	public void AirDropRefillsTheLanceAndGivesUpgradesWithinPoints()
	{
		Begin(3, Card("Card_AirDrop"));
		PlayerEquipment lance = Player.currentEquipment.Find(e => e.name == "Equipment_LaserLance");
		// Emptied so the air drop's refill to 3 shows.
		lance.uses = 0;
		Flip();
		Act("Air Drop");
		string drop = Show();
		Assert.Contains("screen: Dump_PC_Panel", drop);
		Assert.Equal(3, lance.uses);
		// Two points to spend; Diamond Teeth takes 1.
		Assert.Contains("pointsText: 2\n", drop);
		string teeth = Text(drop, @"(\S+)/autoTitle/label: Diamond Teeth\n");
		Assert.Contains("pointsText: 1\n", Do("click " + teeth + "/button", "click Dump_PC_Panel/dumpInfoSubScreen/useItemButton", "show"));
		string upgrade = Do("click Dump_PC_Panel/buttonExit", "click Confirm_Overlay/buttonConfirm", "show");
		Assert.Contains("Sub_Upgrade/upgradeLabel: Diamond Teeth", upgrade);
		// The upgrade is offered for the chainsaw, on the first row.
		Assert.Contains("Sub_Upgrade/table/00_Upgrade/label: Chainsaw", upgrade);
		Do("click Sub_Upgrade/table/00_Upgrade/button");
		Settle();
		Assert.Contains("Equipment_DiamondTeeth", Player.currentEquipment.Find(e => e.name == "Equipment_Chainsaw").appliedUpgrades);
		Assert.Contains("screen: HudScreen", Show());
		Assert.Equal(1, Game.cardIndex);
	}

	[Fact]
	public void ItemsAndBlessingsAreUsedInPlay()
	{
		Begin(1);
		PlayerEquipment kit = Give("Equipment_Medikit"), timeBlessing = Game.allBlessings.Find(b => b.name == "Blessing_Time");
		// The blessing is added directly rather than dealt.
		Player.AddEquipment(timeBlessing);
		Player.wounds -= 4;
		int wounds = Player.wounds;
		Act("Wait");
		Act("Blessing");
		Pick("Blessing_Time");
		Assert.Contains("timeLabel: 61:30", Show());
		// After one use, the time blessing has none left.
		Assert.Equal(0, timeBlessing.uses);
		Act("Item");
		Pick("Equipment_Medikit");
		Assert.Equal(1, kit.uses);
		// The medikit heals 1 to 3 wounds.
		Assert.InRange(Player.wounds, wounds + 1, wounds + 3);
		Assert.Contains("statWounds: " + Player.wounds + "\n", Show());
	}

	[Fact]
	public void InventoryScreenShowsEquipmentAndStatsInPlay()
	{
		Begin(1);
		string inventory = Do("click HudScreen/buttonInventory", "show");
		Assert.Contains("screen: Inventory_PC_Panel", inventory);
		Assert.Contains("autoTitle/label: Laser Lance", inventory);
		Assert.Contains("statsSubScreen/woundsLabel: " + Player.wounds + "\n", inventory);
		string info = Do("click Inventory_PC_Panel/invSubScreen/equipmentListTable/Section_1/table/equipmentObjectPrefab(Clone)/button", "show");
		Assert.Contains("descriptionAuto/label: " + LocalisationManager.Text("Equipment_Chainsaw_Desc"), info);
		Assert.Contains("screen: HudScreen", Do("click Inventory_PC_Panel/buttonExit", "show"));
	}

	[Fact]
	public void BeatingTheGuardianLeadsToTheNextDeck()
	{
		Begin(1, Card("Enemy_JaguarMatriarch"));
		// Only the guardian is left in the deck, so beating it ends the deck.
		Game.cards.RemoveRange(1, Game.cards.Count - 1);
		Flip();
		Act("Fight");
		Battle();
		string comic = Show();
		Assert.Contains("comic: Comic_2", comic);
		Assert.Contains("music: City_Theme", comic);
		string region = Do("click MotionComicManager/buttonParent/buttonSkip", "show");
		Assert.Contains("Sub_MainGame_Popup/autoTitle/label: The City", region);
		string city = Do("click Sub_MainGame_Popup/button", "wait 2", "show");
		Assert.Contains("deckObject/backAuto/label: City", city);
		Assert.Contains("_Action/label: Wait", city);
		Assert.Equal(1, Game.deckIndex);
		Assert.Equal(0, Game.cardIndex);
		// The new deck starts at card 0.
		Assert.Contains("frontTitle/label: " + LocalisationManager.Text(Game.cards[0].name), Flip());
	}

	[Fact]
	public void WinningShowsTheEndScreenAndUnlocksEquipment()
	{
		// Under seed 1 the Darkness falls to one lance shot, which wins the game.
		Begin(1, Card("Enemy_Darkness"));
		Flip();
		Act("Fight");
		Act("Shoot");
		Pick("Equipment_LaserLance");
		string end = Do("wait 3", "show");
		int score = Game.GetScore("PlayerScore");
		Assert.Contains("screen: EndScreen_Panel_PC", end);
		Assert.Contains("titleTextAuto/label: Victory", end);
		Assert.Contains("scoreLabel: " + score + "\n", end);
		Assert.Contains("monstersKilledLabel: 1\n", end);
		Assert.Contains("music: CW2_Win_Game", end);
		// In a fresh folder, the winning score becomes the stored high score.
		Assert.Equal(score, PlayerPrefs.GetInt("HighScore"));
		Assert.True(Achievement(Achievements.A_Normal).completed);
		Assert.Equal(1, StatsAndAchievements.instance.GetIntStat("Ending_Darkness_Win"));
		// The unlocked equipment's name is read from prefs to check its own stat.
		string unlock = PlayerPrefs.GetString("CHainsawWarrior2_Unlock");
		Assert.Equal(1, StatsAndAchievements.instance.GetIntStat("Unlock_" + unlock));

		string again = Do("click EndScreen_Panel_PC/restartButton", "show");
		Assert.Contains("screen: CharacterCreation_PC_Panel", again);
		Assert.Contains("autoTitle/label: Equipment Unlocked", again);
	}

	[Fact]
	public void PauseStopsTheGameUntilContinuedOrQuit()
	{
		Begin(1);
		string paused = Do("click HudScreen/pauseButton", "show");
		Assert.Contains("overlays: Pause_Panel", paused);
		// While paused, the HUD's buttons are covered: none is offered, and a click reports it.
		Assert.DoesNotContain("click HudScreen/", paused);
		Assert.Contains("HudScreen/buttonsParent/buttonTable/00_Action/button is covered", Commands.Run("click HudScreen/buttonsParent/buttonTable/00_Action/button"));
		Assert.Equal(0f, Time.timeScale);
		string resumed = Do("click Pause_Panel/continueButton", "show");
		Assert.Contains("tap InterfaceManager/cardObject", resumed);
		Assert.Equal(1f, Time.timeScale);
		string menu = Do("click HudScreen/pauseButton", "click Pause_Panel/quitButton", "show");
		Assert.Contains("screen: Frontend_PC_Panel", menu);
		Assert.Contains("music: CW2_Frontend", menu);
	}

	[Fact]
	public void SaveToASlotOverwritesWithConfirmAndDeletes()
	{
		// The second save button, kept as "Save 2".
		const string slot = "Sub_Save/table/prefabSaveButton(Clone)#2";
		Begin(1);
		Do("click HudScreen/pauseButton", "click Pause_Panel/saveButton", "click " + slot + "/button", "click Sub_Save/buttonAccept");
		Assert.True(SaveLoad.IsValid("Save 2"));
		string slots = Do("click Pause_Panel/saveButton", "show");
		Assert.Contains(slot + "/statsObject/labelGameTime: 60:00", slots);
		Assert.Contains(slot + "/statsObject/labelCardNumber: 6", slots);

		string overwrite = Do("click " + slot + "/button", "click Sub_Save/buttonAccept", "show");
		Assert.Contains("Sub_Confirm_Standard/msgText/label: Overwrite this saved game?", overwrite);
		// Confirming the overwrite returns to the pause panel.
		Assert.Contains("overlays: Pause_Panel", Do("click Sub_Confirm_Standard/buttonConfirm", "show"));

		Do("click Pause_Panel/saveButton", "click " + slot + "/button", "click Sub_Save/buttonDelete", "click Sub_Confirm_Standard/buttonConfirm");
		Assert.False(SaveLoad.IsValid("Save 2"));
		// A deleted slot shows no stats.
		Assert.DoesNotContain(slot + "/statsObject", Show());
	}

	[Fact]
	public void LoadFromASlotResumesTheSavedGame()
	{
		Begin(1, Card("Card_Clearing"));
		Flip();
		Act("Continue");
		// Saved to the third slot after one card has been played.
		Do("click HudScreen/pauseButton", "click Pause_Panel/saveButton", "click Sub_Save/table/prefabSaveButton(Clone)#3/button", "click Sub_Save/buttonAccept");
		string card = Game.currentCard.name;

		// The load below reads the save back from the copied files.
		Restart();
		string slots = Do("wait 3", "click Frontend_PC_Panel/LoadButton", "show");
		Assert.Contains("Sub_Load/table/prefabSaveButton(Clone)#3/statsObject/labelCardNumber: 5", slots);
		string loaded = Do("click Sub_Load/table/prefabSaveButton(Clone)#3/button", "click Sub_Load/buttonAccept", "wait 2", "show");
		Assert.Contains("screen: HudScreen", loaded);
		Assert.Contains("timeLabel: 59:30", loaded);
		Assert.Contains("cardObject/cardCurrentLabel: 6\n", loaded);
		Assert.Equal(card, Game.currentCard.name);
	}

	[Fact]
	public void SettingsAreAppliedAndKeptAcrossRuns()
	{
		const string s = "Sub_Settings/";
		Do("wait 3", "click Frontend_PC_Panel/settingsButton", "slide " + s + "musicVolume 0.5", "slide " + s + "sfxVolume 0.25",
			"pick " + s + "windowList Fullscreen", "pick " + s + "vSyncList Off", "pick " + s + "antiAliasingList 4x",
			"toggle " + s + "rollToggle", "toggle " + s + "tutorialToggle", "toggle " + s + "resolutionToggle");
		// The fourth resolution in the list, 1600 x 900 per the checks below. The change waits for
		// confirmation with a countdown.
		string confirm = Do("click " + s + "resolutionBoxObj/resolutionTable/resolutionObject(Clone)#4/Item_Button", "show");
		Assert.Contains("overlays: Sub_Settings, Sub_Video_Confirm", confirm);
		Assert.Matches(@"Sub_Video_Confirm/countdownLabel: \d\n", confirm);
		Do("click Sub_Video_Confirm/acceptButton");
		Assert.Equal(1600, Screen.width);
		// Music volume is 0.5 within 2 decimals.
		Assert.Equal(0.5f, SoundManager.instance.musicVolume, 2);

		// Every setting has to be read back after the restart.
		Restart();
		string kept = Do("wait 3", "click Frontend_PC_Panel/settingsButton", "show");
		foreach (string shown in new[] { "musicLabel: 50", "sfxLabel: 25", "resolutionLabel: 1600 x 900", "windowLabel: Fullscreen", "vSyncLabel: Off",
			"antiAliasingLabel: 4x", "rollToggle (on)", "tutorialToggle (off)" })
			Assert.Contains(shown, kept);
	}

	[Fact]
	public void ExtrasShowCreditsSocialLinksAndCinematics()
	{
		Do("wait 3", "click Frontend_PC_Panel/extrasButton");
		GameObject credits = ((CreditsOverlay)UIManager.instance.GetOverlay("Sub_Credits")).mpCreditParent;
		Do("click Sub_Extra/creditsButton");
		// y is taken right after the click, so the rise shows the credits scrolling.
		float y = credits.transform.localPosition.y;
		Assert.Contains("overlays: Sub_Extra, Sub_Credits", Do("wait 2", "show"));
		Assert.True(credits.transform.localPosition.y > y);
		// The twitter button opens its page through OpenURL.
		Assert.Contains("OpenURL: https://twitter.com/examplestudio", Do("click Sub_Extra/socialButton", "click Sub_Social/twitterButton"));
		Assert.Contains("overlays: Sub_Extra, Sub_Cinematics", Do("click Sub_Extra/cinematicsButton", "show"));
	}

	[Fact]
	public void TutorialPopupsAdvanceWithOkAndSkipTurnsThemOffForGood()
	{
		const string title = "Sub_Tutorial_Mobile/titleLabel: (.*)\n";
		string first = Do("wait 3", "click Frontend_PC_Panel/newGameButton", "click Sub_Play/startButton", "show");
		Assert.Equal("Tutorial", Text(first, title));
		// Skip in the first popup turns the tutorial off for good: no overlay in creation, state
		// 0, and the setting still off after a restart.
		Do("click " + Text(first, @"click (\S+/skipButton)"));
		Assert.Contains("overlays: \n", Do("click " + Creation + "createCharacterObject/createCharacterButton", "wait 1", "show"));
		Assert.Equal(0, TutorialSystem.Instance.TutorialState);

		Restart();
		Assert.Contains("tutorialToggle (off)", Do("wait 3", "click Frontend_PC_Panel/settingsButton", "show"));
		// Turning it back on starts again from the first module.
		string again = Do("toggle Sub_Settings/tutorialToggle", "click Frontend_PC_Panel/newGameButton", "click Sub_Play/startButton", "show");
		Assert.Equal("Tutorial", Text(again, title));
		string next = Do("click " + Text(again, @"click (\S+/okButton)"), "click " + Creation + "createCharacterObject/createCharacterButton", "wait 1", "show");
		Assert.Equal("Character Creation", Text(next, title));
	}

	[Fact]
	public void AchievementsAndStatsAreKeptForTheEndingReached()
	{
		Begin(1);
		// With one unit of time left, a Wait runs out the clock and ends the game.
		Game.gameTime = 1;
		Act("Wait");
		Assert.Contains("titleTextAuto/label: Game Over", Show());
		Assert.True(Achievement(Achievements.A_Welcome_To_Die).completed);
		Assert.True(Achievement(Achievements.A_It_Gets_Worse_Here_Everyday).completed);
		Assert.Equal(1f, StatsAndAchievements.instance.GetFloatStat("Stat_A_Make_Your_Time"));
		Assert.Equal(1, StatsAndAchievements.instance.GetIntStat("Ending_OutOfTime"));
		Assert.Equal(1, StatsAndAchievements.instance.GetIntStat("Stat_Endings_Seen"));

		// progress is reported a step at a time, up to the step that completes it
		string score = GooglePlayAchievementManager.GetID(Achievements.A_Score.ToString());
		GooglePlayGames.PlayGamesPlatform.Instance.achievementSteps.TryGetValue(score, out int steps);
		Game.SetAchievement(Achievements.A_Score, 5000, 10000);
		Game.SetAchievement(Achievements.A_Score, 5000, 10000);
		Assert.Equal(steps + 100, GooglePlayGames.PlayGamesPlatform.Instance.achievementSteps[score]);
	}

	[Fact]
	public void KeysConfirmFlipPressOpenTheInventoryAndPause()
	{
		Roll(1, Card("Card_Clearing"));
		Do("click " + Creation + "startButton");
		// Return confirms the start dialog.
		Assert.Contains("comic: Comic_1", Do("key Return", "show"));
		Do("click MotionComicManager/buttonParent/buttonSkip", "click Sub_MainGame_Popup/button");
		// F flips the card; key 1 then takes the first action, Continue.
		Assert.Contains("_Action/label: Continue", Do("wait 2", "key F", "wait 2", "show"));
		Do("key 1");
		Settle();
		Assert.Equal(1, Game.cardIndex);
		Assert.Contains("screen: Inventory_PC_Panel", Do("key I", "show"));
		Assert.Contains("screen: HudScreen", Do("key Escape", "show"));
		Assert.Contains("overlays: Pause_Panel", Do("key Escape", "show"));
	}

	[Fact]
	public void EveryShownTextIsLocalised()
	{
		// The settings screen's texts are collected from the menu before the game starts.
		string shown = Do("wait 3", "click Frontend_PC_Panel/settingsButton", "show");
		// A Jaguar comes first, so Fight gives an enemy whose name is checked below.
		Roll(1, Card("Enemy_Jaguar"));
		// every category's list in character creation, and each item's info panel
		foreach (string section in new[] { "HtH", "Gun", "Heavy", "Clothing", "Device" })
		{
			string list = Do("click " + Creation + "slotSubScreen/Section_" + section + "/buttonObject/addButton", "show");
			foreach (Match item in Regex.Matches(list, @"click (\S+/equipmentListTable/[^/\n]+/button)\n"))
				shown += list + Do("click " + item.Groups[1].Value, "show");
			Do("click " + Creation + "invSubScreen/invBackButton");
		}
		StartGame();
		shown += Flip() + Do("click HudScreen/buttonInventory", "show", "click Inventory_PC_Panel/buttonExit");
		Act("Fight");
		shown += Show();
		// Only indented "name: text" lines and messages count as texts, and the part after ": " is
		// kept.
		string texts = string.Join("\n", shown.Split('\n').Where(l => Regex.IsMatch(l, @"^  \S+: |^message: ")).Select(l => l.Substring(l.IndexOf(": ") + 2)));
		Assert.Contains("Jaguar", texts);
		Assert.Contains("Rations", texts);
		// Rejects raw keys such as Equipment_Chainsaw, unfilled expressions such as [player. and
		// %-style placeholders.
		Assert.DoesNotMatch(@"\b[A-Z][A-Za-z]*_[A-Za-z0-9_]+|\[[a-z]+\.|%[a-z]", texts);
	}
}
