/*
 * Tests how a new game lays out its decks, inserts and removes cards, selects equipment for a
 * situation, saves and reloads, fills text expressions, and steps through the tutorial. The base
 * constructor only loads the scene, so each test starts its own game. NewGameWith searches seeds
 * until the first Range(0, 6) draw matches or misses the Navigation skill as asked, then reseeds
 * so NewGame draws that same value, letting tests turn the navigation cards on or off.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BravoVel;
using Xunit;

// Game: decks built from the missions, equipment selection, save and load, localised expressions, the tutorial's order.
public class GameTests : GameTest
{
	static void NewGameWith(bool navigation)
	{
		// The lambda mirrors a Range(0, 6) draw compared with Navigation; Seed reruns it from seed
		// 0 upward until the comparison equals the flag, then restarts the generator from that
		// seed.
		Seed(() => (UnityEngine.Random.Range(0, 6) == (int)EPlayerSkill.Navigation) == navigation);
		NewGame();
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void DecksFollowTheirCategoriesAndRanges(bool navigation)
	{
		NewGameWith(navigation);
		Deck nav = Main.instance.navigationLookup[EDifficultyLevel.Normal];
		// Decks are walked in their Normal order, with NextDeck at the end of each pass so
		// currentDeck keeps step with the loop.
		foreach (Deck deck in Main.instance.deckLookup[EDifficultyLevel.Normal])
		{
			Assert.Equal(deck.name, Game.currentDeck.name);
			List<CardBase> cards = Game.cards;
			// With navigation the navigation deck's cards are added to every deck, so each size
			// check and category count includes them.
			int size = deck.cards + (navigation ? nav.cards : 0);
			Assert.Equal(size, cards.Count);
			Assert.All(cards, c => Assert.Contains(c.deckWeighting, w => w.name == deck.name));
			foreach (DeckCategory cat in deck.categories)
			{
				// Null when navigation is off or the navigation deck has no category of that name,
				// which counts as zero extra cards.
				DeckCategory extra = navigation ? nav.categories.Find(c => c.categoryName == cat.categoryName) : null;
				List<int> at = Enumerable.Range(0, size).Where(i => cards[i].category == cat.categoryName).ToList();
				Assert.Equal(cat.cards + (extra == null ? 0 : extra.cards), at.Count);
				// Positive bounds are 1-based and negative ones count back from the end; with size
				// 30, rangeFrom 1 gives index 0 and rangeTo -1 gives index 29.
				int from = cat.rangeFrom < 0 ? size + cat.rangeFrom : cat.rangeFrom - 1, to = cat.rangeTo < 0 ? size + cat.rangeTo : cat.rangeTo - 1;
				Assert.All(at, i => Assert.InRange(i, from, to));
			}
			Game.NextDeck();
		}
	}

	[Fact]
	public void SpawnedCardsComeRightAfterTheCurrentCard()
	{
		NewGame();
		int count = Game.cards.Count;
		// Asks for two level_1 cards; the test expects them to be enemies with power above zero,
		// inserted straight after cardIndex.
		Event("<Effects><Effect><SpawnCards Name='Extra' Cards='2'><Categories><Category Name='level_1' Cards='2'/></Categories></SpawnCards></Effect></Effects>");
		Assert.Equal(count + 2, Game.cards.Count);
		Assert.All(Game.cards.Skip(Game.cardIndex + 1).Take(2), c => Assert.True(c is Enemy e && e.category == ECardCategory.level_1 && e.Power > 0));
	}

	[Fact]
	public void SpawningWhatTheDeckCannotHoldAddsNothing()
	{
		NewGame();
		// An empty collection is expected for this guardian machine request, rather than null or
		// an exception.
		Assert.Empty(Game.Spawn(typeof(Enemy), ECardCategory.guardian, "machine", null, 1));
	}

	// A plain card dealt twice is one object: the copy still to come is the one removed.
	[Fact]
	public void RemovingACardKeepsTheOnesPlayed()
	{
		NewGame();
		CardBase clearing = Main.instance.allCards.Find(c => c.name == "Card_Clearing");
		// Index 0 counts as played because cardIndex is set to 1; index 3 is still to come, and
		// both slots hold the same object.
		Game.cards[0] = Game.cards[3] = clearing;
		Game.cardIndex = 1;
		CardBase current = Game.cards[1];
		Event("<Effects><Effect Target='Game' Field='RemoveCards[Card_Clearing]' Op='FUNCTION' Val='1'/></Effects>");
		// Removing one copy must leave the played slot and the current card untouched.
		Assert.Same(clearing, Game.cards[0]);
		Assert.Same(current, Game.cards[Game.cardIndex]);
	}

	[Theory]
	[InlineData("<Type Name='Animal'/>", "beast", true)]
	[InlineData("<Type Name='Ranged'/>", "beast", false)]
	[InlineData("<Type Name='Animal'/>", "human", false)]
	public void PassiveEquipmentWorksOnlyAgainstItsEnemies(string types, string subType, bool works)
	{
		NewGame();
		Player.skill = EPlayerSkill.Lore;
		// The passive event should apply only when both EnemyType Animal and SubType beast match,
		// so each theory row breaks one of them or neither.
		Player.AddEquipment(new PlayerEquipment(Xml<Equipment>("<Equipment Name='Equipment_Scanner' Category='Device'><EventUses>"
			+ "<Event State='passive' Type='item' Useage='preCombat' EnemyType='Animal' SubType='beast'><Effects><Effect Target='Player' Field='hthMod' Op='PLUS' Val='1'/></Effects></Event>"
			+ "</EventUses></Equipment>")));
		Enemy enemy = Foe(7, types: types);
		enemy.subType = subType;
		Game.cards[Game.cardIndex] = enemy;
		Game.SetCurrentCard();
		Game.SetTimeSlice(ETimeSlice.PreFlip);
		// Stepping from PreFlip to PreCombat is where the preCombat passive is expected to fire.
		InterfaceManager.instance.NextTime();
		Assert.Equal(ETimeSlice.PreCombat, Game.currentTimeSlice);
		Assert.Equal(works ? 1 : 0, Player.hthMod);
	}

	[Fact]
	public void EquipmentIsSelectedByStateTypeUseageAndCondition()
	{
		NewGame();
		PlayerEquipment fist = Give("Equipment_Fist");
		Func<string, string, PlayerEquipment> add = (attrs, ev) =>
		{
			PlayerEquipment pe = new PlayerEquipment(Xml<Equipment>("<Equipment Name='Equipment_Pistol' " + attrs + "><DeckAvailablity><Deck Name='Jungle'/></DeckAvailablity><EventUses>" + ev + "</EventUses></Equipment>"));
			Player.AddEquipment(pe);
			return pe;
		};
		// Each piece is added in this order, which the multi-item expectations keep: gun, kit,
		// stake, and an unnamed passive item that no active selection should return.
		PlayerEquipment gun = add("UsesMax='6' UsesInit='6'", "<Event State='active' Type='weapon' Useage='ranged'/>");
		PlayerEquipment kit = add("", "<Event State='active' Type='item'/>");
		PlayerEquipment stake = add("", "<Event State='active' Type='item' Useage='melee' SubType='zombie'/>");
		add("", "<Event State='passive' Type='item' Useage='melee'/>");
		Equipment city = Xml<Equipment>("<Equipment Name='Equipment_Medikit'><DeckAvailablity><Deck Name='City'/></DeckAvailablity><EventUses><Event State='active' Type='item'/></EventUses></Equipment>");
		Player.AddEquipment(new PlayerEquipment(city));
		Func<EEquipmentState, EEquipmentType, EEquipmentUseage, string, bool, PlayerEquipment[]> select = (s, t, u, sub, empty) => Game.SelectEquipment(s, t, u, sub, empty).ToArray();

		Assert.Equal(new[] { gun }, select(EEquipmentState.active, EEquipmentType.weapon, EEquipmentUseage.ranged, "beast", false));
		// The fist is the only melee weapon, since the gun's event is ranged.
		Assert.Equal(new[] { fist }, select(EEquipmentState.active, EEquipmentType.weapon, EEquipmentUseage.melee, "beast", false));
		// Kit has no Useage and so matches melee, while stake is for zombies only; the medikit
		// differs from kit only in name and its City deck yet is left out, so deck availability
		// also filters.
		Assert.Equal(new[] { kit }, select(EEquipmentState.active, EEquipmentType.item, EEquipmentUseage.melee, "beast", false));
		Assert.Equal(new[] { kit, stake }, select(EEquipmentState.active, EEquipmentType.item, EEquipmentUseage.melee, "zombie", false));
		Assert.Equal(5, select(EEquipmentState.all, EEquipmentType.all, EEquipmentUseage.all, "zombie", false).Length);
		// With no uses left the gun drops out unless the final argument allows empty equipment;
		// being disabled or broken drops it even then.
		gun.uses = 0;
		Assert.Empty(select(EEquipmentState.active, EEquipmentType.weapon, EEquipmentUseage.ranged, "beast", false));
		Assert.Equal(new[] { gun }, select(EEquipmentState.active, EEquipmentType.weapon, EEquipmentUseage.ranged, "beast", true));
		gun.disabled = 1;
		Assert.Empty(select(EEquipmentState.active, EEquipmentType.weapon, EEquipmentUseage.ranged, "beast", true));
		gun.disabled = 0;
		gun.broken = true;
		Assert.Empty(select(EEquipmentState.active, EEquipmentType.weapon, EEquipmentUseage.ranged, "beast", true));
	}

	[Fact]
	public void SavedGameLoadsBackTheSame()
	{
		NewGame();
		Player.skill = EPlayerSkill.Lore;
		PlayerEquipment gun = Give("Equipment_Chainsaw");
		gun.uses = 2;
		gun.clips = 1;
		Give("Equipment_LaserLance").broken = true;
		// A Rounds buff longer than 3 is picked so it is still present after the game time is
		// later cut by 3.
		Buff buff = Equipment.buffs.First(b => b.durationType == EBuffDurationType.Rounds && b.duration > 3);
		Player.ApplyBuff(buff.name);
		Game.NextCard();
		Game.ReduceGameTime(3);
		InterfaceManager.instance.PlayNextAnimation();
		Play();
		Player.wounds -= 2;
		Game.IncreamentScore("EnemyKills", 2);
		CacheManager.Set("shadeCount", "2");
		Game.SaveCreate();
		// The slot is written from the saveState copies made by SaveCreate.
		Game.SaveGame("Slot_1", "today", Game.saveStateGame, Game.saveStatePlayer);
		// state joins every restored value into one string, so a single equality check compares
		// all of them before and after loading.
		Func<string> state = () => string.Join("|", Game.gameDifficulty, Game.deckIndex, Game.cardIndex, Game.gameTime, Game.currentCard.name,
			string.Join(",", Game.cards.Select(c => c.name)), Player.skill, Player.wounds, Player.woundsValue, Player.venom, Player.radiation,
			Player.enduranceValue, Player.hthValue, Player.marksmanshipValue, Player.reflexValue, Player.equipmentValue,
			string.Join(",", Player.currentEquipment.Select(e => e.name + " " + e.uses + " " + e.clips + " " + e.broken)),
			string.Join(",", Player.playerBuffs.Select(b => b.name + " " + b.durationRemaining)), CacheManager.Get("shadeCount"), Game.GetScore("EnemyKills"));
		string saved = state();

		SaveMeta meta = Game.LoadMeta("Slot_1");
		Assert.Equal("1", meta.deckIndex);
		// Meta fields come back as strings; cards remaining is expected to be the card count less
		// 2.
		Assert.Equal((Game.cards.Count - 2).ToString(), meta.cardsRemaining);
		Assert.Equal(Player.wounds + "/" + Player.woundsValue, meta.currentWounds);
		Assert.Equal("58:30", meta.timeRemaining);

		// Starting a Hard game first overwrites every field, so the match after loading proves the
		// difficulty and state came from the slot.
		Main.instance.CreateNewGame(EDifficultyLevel.Hard);
		Game.LoadGame("Slot_1");
		Assert.Equal(saved, state());
		// Assert.Same requires the loaded buff to be linked back to the shared definition, not a
		// separate object.
		Assert.Same(buff, Player.playerBuffs[0].buff);
		Assert.NotNull(Player.currentEquipment[0].equipmentData);
	}

	[Fact]
	public void LoadedGameKeepsNavigationForTheNextDeck()
	{
		NewGameWith(true);
		// Here the live Game and Player are saved directly, without SaveCreate.
		Game.SaveGame("Slot_2", "today", Game.current, Player.current);
		Game.LoadGame("Slot_2");
		Game.NextDeck();
		// After loading, the next deck must still include the navigation cards.
		Assert.Equal(Game.currentDeck.cards + Main.instance.navigationLookup[EDifficultyLevel.Normal].cards, Game.cards.Count);
	}

	[Fact]
	public void LocalisedTextsFillInTheirExpressions()
	{
		NewGame();
		Game.currentCard = Foe(8);
		Player.wounds = 9;
		Game.currentResult = 4;
		CacheManager.Set("Enemy", "Jaguar");
		CacheManager.Set("Value", "3");
		// Expressions are replaced: cached values, [value] from the Value cache entry, player and
		// enemy fields, and [result]; round is -1 outside combat, and bracketed text that is not
		// an expression stays as written.
		Assert.Equal("[FF0000]Jaguar[-] deals 3 of 9 wounds; power 8, round -1, result 4.",
			LocalisationManager.EvaluateString("[FF0000][cached.Enemy][-] deals [value] of [player.wounds] wounds; power [enemy.Power], round [game.CombatRound], result [result]."), true);

		// Clearing the buffer lets Single find just the message this event queues.
		BufferManager.bufferList.Clear();
		Event("<Effects><Effect><Message><Text>Game_Action_Damage_Wounds</Text></Message></Effect></Effects>");
		// The message key must be localised and its expressions filled, so it shows the 9 wounds
		// with no brackets or key left.
		string shown = ((MessageCached)BufferManager.bufferList.Single()).text;
		Assert.Contains("9", shown);
		Assert.DoesNotContain("[", shown);
		Assert.DoesNotContain("Game_Action", shown);
	}

	[Fact]
	public void TutorialWalksThroughCharacterCreationInOrder()
	{
		string[] names = XMLManager.LoadXMLData<BravoVel.Tutorial.Tutorials>("TutorialXMLData", "Data/Tutorials/").modules.Select(m => m.Name).ToArray();
		// The inactive overlay is searched too (true), since the OK button is looked up before any
		// tutorial is shown.
		UIButton ok = UIManager.instance.GetOverlay("Sub_Tutorial_Mobile").GetComponentsInChildren<UIButton>(true).First(b => b.name == "okButton");
		Main.instance.CreateNewGame(EDifficultyLevel.Normal);
		GameScreen creation = UIManager.instance.GetScreen("CharacterCreation_PC_Panel");
		UIManager.instance.SetActiveScreen(creation, 0, 0, null, false);
		List<string> shown = new List<string>();
		// Twelve steps bound the walk; each step runs a frame, then either dismisses the active
		// tutorial or presses the next creation button.
		for (int step = 0; step < 12; step++)
		{
			UnityEngine.PlayerLoop.Run(1);
			string active = names.FirstOrDefault(TutorialSystem.IsModuleActive);
			if (active != null)
			{
				shown.Add(active);
				Assert.True(UIManager.instance.IsActiveOverlay("Sub_Tutorial_Mobile"));
				ok.Click();
				continue;
			}
			// && binds before ||: the create button is pressed until Character Creation has shown,
			// and the first stats button only after Skills and Blessings has.
			UIButton next = creation.GetComponentsInChildren<UIButton>().FirstOrDefault(b => b.name == "createCharacterButton" && !shown.Contains("Character Creation") || b.name == "firstStatsButton" && shown.Contains("Skills and Blessings"));
			if (next == null)
				break;
			next.Click();
		}
		Assert.Equal(new[] { "Tutorial", "Character Creation", "Wounds", "Resistance", "Combat Stats", "Skills and Blessings", "Inventory" }, shown);
		Assert.All(shown, n => Assert.True(TutorialSystem.IsModuleComplete(n)));
		// Card One belongs to the game itself, so character creation must not complete it.
		Assert.False(TutorialSystem.IsModuleComplete("Card One"));
	}
}
