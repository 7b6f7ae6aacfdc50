/*
 * Runs one play-through of a card game: it builds each deck from weighted card definitions, steps
 * the active card through a cycle of time slices, and handles game events that edit the card list
 * in place. The static current instance is the one most code reads, so NewInitialise or
 * LoadInitialise must run first to set it, fetch the difficulty's decks and rebuild caches. Card
 * order lives in cards plus cardIndex, with deckIndex choosing the entry in decks. Three use-count
 * dictionaries cap how often a card may spawn. Only JsonProperty members are saved; LoadInitialise
 * rebuilds the rest.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using BravoVel;

/// <summary>
/// With OptIn, only fields marked JsonProperty are written by the save calls below; runtime
/// references such as currentDeck, currentCard, decks and the flags must be rebuilt after loading.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class Game : SaveDataBase, ITutorial
{
	#region Properties

	// Singleton
	public static Game current;
	/// <summary>
	/// Snapshots made by SaveCreate from a serialise-then-deserialise round trip of the live game
	/// and player.
	/// </summary>
	public static Game saveStateGame;
	public static Player saveStatePlayer;

	// State
	[JsonProperty]
	public List<CardBase> cards = new List<CardBase>();
	[JsonProperty]
	public EDifficultyLevel gameDifficulty;
	/// <summary>
	/// Position of the active card in cards; NextCard increments it, and Shuffle, SkipCards and
	/// RemoveCards shift it so that the following NextCard lands on the intended card.
	/// </summary>
	[JsonProperty]
	public int cardIndex;
	/// <summary>
	/// Index into decks; NextDeck advances it and CreateDeck builds the deck it points at.
	/// </summary>
	[JsonProperty]
	public int deckIndex;
	/// <summary>
	/// Remaining time in ticks; ReduceGameTime counts it down, IntToTime shows each tick as half an
	/// hour, and reaching zero or below sets the out-of-time ending.
	/// </summary>
	[JsonProperty]
	public int gameTime;
	[JsonProperty]
	public int shades;
	
	// Cache
	[JsonProperty]
	Dictionary<string, int> globalUses;
	/// <summary>
	/// Per-category spawn counts; CreateDeck clears this and cardUses for every deck it builds,
	/// while globalUses is only reset by NewInitialise and so spans the whole run.
	/// </summary>
	[JsonProperty]
	Dictionary<string, int> categoryUses;
	/// <summary>
	/// Per-card spawn counts for the deck being built; Spawn compares them with the maxUses of the
	/// card's weighting for decks[deckIndex].
	/// </summary>
	[JsonProperty]
	Dictionary<string, int> cardUses;
	public ETimeSlice currentTimeSlice;
	/// <summary>
	/// Last change applied to gameTime, negative when time is spent; cached as text for messages.
	/// </summary>
	public int gameTimeDelta;
	public int gameTimeMod = 0;
	public Deck currentDeck;
	public CardBase currentCard;
	public Player player;
	public PlayerEquipment currentEquipment;
	/// <summary>
	/// Extra deck whose card counts are added to every deck when the player has the Navigation
	/// skill.
	/// </summary>
	Deck navigation;
	List<Deck> decks;
	/// <summary>
	/// Cards that Shuffle pushed beyond the end of the current deck, with the deck index and
	/// position they should take; CreateDeck places them when that deck is built.
	/// </summary>
	[JsonProperty]
	List<CardPosition> preassignedCards;
	public int currentResult;

	// Logic
	public bool nextCombatEnemy = false;
	public bool destroyCurrentCard = false;
	public ETimeSlice overrideTimeSlice;
	public bool updateTimeSlice = false;
	public bool showMessageImmediate = false;
	public bool selectEnemies = false;
	public bool instantRefresh = false;
	/// <summary>
	/// Set when the last enemy of a guardian fight outside a temple dies; NextDeck clears it.
	/// </summary>
	public bool hasDeckEnded = false;
	/// <summary>
	/// Makes EvaluateTemple choose the guardian and blessing only once until NextTimeSlice or
	/// EndTimeSlice clears it.
	/// </summary>
	public bool templeEvaluated = false;
	public EGameOver gameOverType;

	// Action overlays for special cases
	public EOverlayType overlayType;
	/// <summary>
	/// Overlay payloads set by EvaluateTemple, DoDestroyEnemy and DestroyEquipment;
	/// ResetOverlayStats clears them together.
	/// </summary>
	public Enemy currentGuardian;
	public PlayerEquipment currentBlessing;
	public Equipment unlockedEquipment;
	public PlayerEquipment currentBrokenWeapon;

	/// <summary>
	/// Saved with the game; LoadInitialise recreates it if the save lacked it.
	/// </summary>
	[JsonProperty]
	public Dictionary<string, string> cacheData;

	// Score
	[JsonProperty]
	protected Dictionary<string, int> scoreValues = new Dictionary<string, int>();

	// Stealth
	public bool playerStealthed = false;

	// Actions and messages
	public List<GameActionData> gameActions = new List<GameActionData>();
	public string currentMessage = string.Empty;
	public bool updateScore = true;
	public EGameAction autoAction = EGameAction.None;
	/// <summary>
	/// Actions placed ahead of all others in every EvaluateActions result; PlayerStealth adds Hide
	/// here on success.
	/// </summary>
	public List<EGameAction> buttonsCached = new List<EGameAction>();
	/// <summary>
	/// Type and useage handed on when EquipmentSelected, UseItem or UseBlessing evaluate equipment
	/// events.
	/// </summary>
	public EquipmentStateData stateData = new EquipmentStateData();

	// Equipment
	public List<PlayerEquipment> allEquipment = new List<PlayerEquipment>();
	/// <summary>
	/// Both lists are rebuilt from the static equipment and blessing tables by each initialiser;
	/// GetDumpEquipment draws its offers from allEquipment.
	/// </summary>
	public List<PlayerEquipment> allBlessings = new List<PlayerEquipment>();

	/// <summary>
	/// Wrapper over shades, the saved field; EvaluateEnemyKilled raises it for each shade enemy
	/// killed.
	/// </summary>
	public int shadeCount
	{
		get
		{
			return shades;
		}
		set
		{
			shades = value;
		}
	}

	/// <summary>
	/// Subtype of the card GetGameCard picks, or empty when it returns null; EvaluateActions passes
	/// it to SelectEquipment so events can be filtered by subtype.
	/// </summary>
	public string CurrentSubType
	{
		get
		{
			return GetGameCard() == null ? string.Empty : GetGameCard().subType;
		}
	}

	#endregion

	#region Initialisation

	/// <summary>
	/// Clears the animation buffer and resets the dice, combat and interface managers; both
	/// initialisers call it before rebuilding their own state.
	/// </summary>
	public void Reset()
	{
		Debug.Log("Game Reset");
		ClearAnimations();
		CDiceManager.instance.Reset();
		CombatManager.Reset();
		InterfaceManager.instance.Reset();
	}

	/// <summary>
	/// Starts a fresh run: makes this object current and a tutorial listener, resets managers,
	/// creates the player, empties every use cache and builds the deck at deckIndex, which is zero
	/// on a new object. Time slice, deck and first card are set last, then a first snapshot is
	/// taken.
	/// </summary>
	public void NewInitialise(int _gameTime, EDifficultyLevel difficulty)
	{
		current = this;

		TutorialSystem.RegisterInterface(this);

		Reset();

		allEquipment = Equipment.ConvertToPlayerEquipment(Equipment.equipment);
		allBlessings = Equipment.ConvertToPlayerEquipment(Equipment.blessings);
		
		// Player
		gameDifficulty = difficulty;

		player = new Player();
		player.Initialise(gameDifficulty, showDiceRoll:true);

		// Cache
		globalUses = new Dictionary<string, int>();
		categoryUses = new Dictionary<string, int>();
		cardUses = new Dictionary<string, int>();
		cacheData = new Dictionary<string, string>();

		gameTime = _gameTime;
		// Timer starts hidden; ReduceGameTime shows it when gameTime first reaches sunsetTime.
		InterfaceManager.instance.hud.SetTimerObject(false);

		// Must exist before CreateDeck, which walks it to place carried-over cards.
		preassignedCards = new List<CardPosition>();

		cards = new List<CardBase>();
		navigation = Main.instance.navigationLookup[gameDifficulty];
		decks = Main.instance.deckLookup[gameDifficulty];

		// CreateDeck fills cards and currentDeck, resets cardIndex to 0 and sets the PreFlip
		// slice; the following lines then take the first card.
		CreateDeck(deckIndex);

		// Set initial time slice
		currentTimeSlice = ETimeSlice.PreFlip;
		overrideTimeSlice = ETimeSlice.Unassigned;
		currentDeck = decks[deckIndex];
		// cardIndex is 0 here, so an empty deck makes this indexer throw.
		currentCard = cards[cardIndex];

		// Gives saveStateGame and saveStatePlayer values from the first card onward.
		SaveCreate();
		
		// Cache values
		CacheManager.Set("shadeCount", shades.ToString());
	}

	/// <summary>
	/// Rebinds a deserialised game: saved fields are kept, missing dictionaries are recreated and
	/// unsaved references are rebuilt. Saved cards, equipment and buffs are matched by name against
	/// the static definitions and dropped when no definition has that name. LoadGame sets current
	/// and Player.current before calling this, which the equipment and buff loops rely on.
	/// </summary>
	public void LoadInitialise(int _gameTime, EDifficultyLevel difficulty)
	{
		current = this;

		CombatManager.Reset();
		Reset();
		
		gameDifficulty = difficulty;
		
		allEquipment = Equipment.ConvertToPlayerEquipment(Equipment.equipment);
		allBlessings = Equipment.ConvertToPlayerEquipment(Equipment.blessings);
		
		// Cache
		if(globalUses == null)
		{
			globalUses = new Dictionary<string, int>();
		}
		if(categoryUses == null)
		{
			categoryUses = new Dictionary<string, int>();
		}
		if(cardUses == null)
		{
			cardUses = new Dictionary<string, int>();
		}
		if(cacheData == null)
		{
			cacheData = new Dictionary<string, string>();
		}

		gameTime = _gameTime;

		// Timer
		if(gameTime <= Main.instance.sunsetTime)
		{
			InterfaceManager.instance.hud.SetTimerObject(true);
		}
		else
		{
			InterfaceManager.instance.hud.SetTimerObject(false);
		}

		decks = Main.instance.deckLookup[gameDifficulty];
		navigation = Main.instance.navigationLookup[gameDifficulty];

		// Cards
		if(preassignedCards == null)
		{
			preassignedCards = new List<CardPosition>();
		}

		// Set initial time slice
		currentTimeSlice = ETimeSlice.PreFlip;
		overrideTimeSlice = ETimeSlice.Unassigned;

		// Restore Card
		for(int i = 0; i < cards.Count; i++)
		{
			CardBase linkCard = cards[i];
			CardBase found = Main.instance.allCards.Find(delegate(CardBase c)
			{
				return c.name == linkCard.name;
			});
			CardBase card = found == null ? null : found.Copy() as CardBase;
	
			if(card == null)
			{
				cards.RemoveAt(i);
				i--;
			}
			else
			{
	           	cards[i] = card;
			}
		}

		// Restore equipment
		for(int i = 0; i < Player.current.currentEquipment.Count; i++)
		{
			PlayerEquipment linkEq = Player.current.currentEquipment[i];

			// Search equipment
			Equipment eq = Equipment.equipment.Find(delegate(Equipment e){
				return e.name == linkEq.name;
			});

			// Search blessing
			if(eq == null)
			{
				eq = Equipment.blessings.Find(delegate(Equipment e){
					return e.name == linkEq.name;
				});
			}
			
			if(eq == null)
			{
				Player.current.currentEquipment.RemoveAt(i);
				i--;
			}
			else
			{
				Player.current.currentEquipment[i].LoadEquipment(eq);
			}
		}

		// Restore buffs
		for(int i = 0; i < Player.current.playerBuffs.Count; i++)
		{
			PlayerBuff linkBuff = Player.current.playerBuffs[i];
			
			// Search buffs
			Buff buff = Equipment.buffs.Find(delegate(Buff e){
				return e.name == linkBuff.name;
			});
			
			if(buff == null)
			{
				Player.current.playerBuffs.RemoveAt(i);
				i--;
			}
			else
			{
				Player.current.playerBuffs[i].LoadBuff(buff);
			}
		}


		// deckIndex and cardIndex are the saved values and must be in range for the rebuilt lists.
		currentDeck = decks[deckIndex];
		currentCard = cards[cardIndex];

		if(cacheData == null)
		{
			Debug.Log("ERROR: Cache manager was null - recreating, data lost");
			cacheData = new Dictionary<string, string>();
			CacheManager.Set("shadeCount", shades.ToString());
		}

		Debug.Log("CacheData: " + cacheData.Count);
		Debug.Log("Current Card: " + currentCard.name + " " + currentCard.GetType());
	}

	/// <summary>
	/// Advances to the following deck and builds it; past the last deck it only logs and cards keep
	/// the finished deck. The slice is then set to PostCard, overriding the PreFlip set by
	/// CreateDeck, so the next NextTimeSlice moves to PreFlip and takes a snapshot.
	/// </summary>
	public void NextDeck()
	{
		CombatManager.Reset();

		deckIndex++;
		if(deckIndex < decks.Count)
		{
			CreateDeck(deckIndex);
		}
		else
		{
			Debug.Log("*** GAME COMPLETED ***");
		}

		// Set initial time slice
		currentTimeSlice = ETimeSlice.PostCard;
		hasDeckEnded = false;
	}

	/// <summary>
	/// Builds the deck at deckID into cards, then applies carried-over cards: a stored position
	/// inside the new deck replaces the card in that slot, while one past its end is cut by the
	/// deck size and moved to the next deck. Example: with 20 cards built, an entry at index 23
	/// becomes index 3 of the following deck. An out-of-range deckID returns with nothing changed.
	/// </summary>
	void CreateDeck(int deckID)
	{
		if(deckID < 0 || deckID >= decks.Count)
		{
			return;
		}
		currentDeck = decks[deckID];
		cards = CreateDeck(currentDeck, Main.instance.allCards);

		Debug.Log("Create Deck: " + currentDeck.name);

		// Insert any cards that were redirected from previous deck
		foreach(CardPosition cp in preassignedCards)
		{
			if(cp.deckIndex == deckID)
			{
				if(cp.cardIndex < cards.Count)
				{
					// The card already in the slot is overwritten, not pushed along.
					cards[cp.cardIndex] = cp.card;
				}
				else
				{
					cp.cardIndex = cp.cardIndex - cards.Count;
					cp.deckIndex++;
				}
			}
		}

		// Remove all nulls
		for(int i = cards.Count - 1; i >= 0; i--)
		{
			CardBase card = cards[i];
			if(card == null)
			{
				cards.RemoveAt(i);
			}
		}

		cards.ForEach(delegate(CardBase c) {
			Debug.Log(c.name + " " + cards.Count);
		});

		if(cards.Count != currentDeck.cards)
		{
			Debug.Log("Logic Error: Cards extected in deck: " + currentDeck.cards + " actual: " + cards.Count);
		}

		// Writes through the static current, which is this object once an initialiser has run.
		current.currentTimeSlice = ETimeSlice.PreFlip;
		cardIndex = 0;
	}
	#endregion

	#region Overlay
	public bool IsOverlayNeeded
	{
		get
		{
			return overlayType != EOverlayType.None;
		}
	}
	public void SetOverlayType(EOverlayType type)
	{
		overlayType = type;
	}

	public void ResetOverlayStats()
	{
		currentGuardian = null;
		unlockedEquipment = null;
		currentBlessing = null;
		currentBrokenWeapon = null;
	}
	#endregion

	#region Card logic
	/// <summary>
	/// Cards after the active one: with 10 cards and cardIndex 7 it returns 2, and it turns
	/// negative once cardIndex reaches cards.Count.
	/// </summary>
	public int GetCardRemaining()
	{
		return cards.Count - cardIndex - 1;
	}

	public int GetDeckID()
	{
		return deckIndex;
	}
	public int GetDeckMax()
	{
		return decks.Count;
	}

	/// <summary>
	/// Names never counted read as zero uses.
	/// </summary>
	int GetCardUsed(string cardName)
	{
		if(cardUses.ContainsKey(cardName))
		{
			return cardUses[cardName];
		}
		return 0;
	}

	int GetGlobalUsed(string cardName)
	{
		if(globalUses.ContainsKey(cardName))
		{
			return globalUses[cardName];
		}
		return 0;
	}

	/// <summary>
	/// Adds val, default 1, creating the entry on first use; RemoveCards passes -1 to give a use
	/// back.
	/// </summary>
	void SetCardUsed(string cardName, int val = 1)
	{
		if(cardUses.ContainsKey(cardName))
		{
			cardUses[cardName] += val;
		}
		else
		{
			cardUses[cardName] = val;
		}
	}
	void SetCategoryUsed(string categoryName, int val = 1)
	{
		if(categoryUses.ContainsKey(categoryName))
		{
			categoryUses[categoryName] += val;
		}
		else
		{
			categoryUses[categoryName] = val;
		}
	}
	void SetGlobalUsed(string cardName, int val = 1)
	{
		if(globalUses.ContainsKey(cardName))
		{
			globalUses[cardName] += val;
		}
		else
		{
			globalUses[cardName] = val;
		}
	}

	/// <summary>
	/// Builds a fixed-size deck in three steps: every definition with a weighting for this deck is
	/// spawned that many times through Spawn, which applies the use caps; the pool is shuffled;
	/// then each DeckCategory takes up to its card count of matching pool entries and drops each
	/// into a random empty slot within its position range. Unfilled slots stay null in the returned
	/// list, and callers strip them.
	/// </summary>
	public List<CardBase> CreateDeck(Deck deck, List<CardBase> cardList, bool disableNavigate = false)
	{
		// Per-deck counts restart for each deck built; globalUses keeps counting across decks.
		categoryUses = new Dictionary<string, int>();
		cardUses = new Dictionary<string, int>();
		
		List<CardBase> spawnedCards = new List<CardBase>();
		
		foreach(CardBase card in cardList)
		{
			if(card.deckWeighting.Exists(d => d.name == deck.name))
			{
				int weighting = card.deckWeighting.Find(d => d.name == deck.name).weighting;
				List<CardBase> selectedCards = Spawn(card, weighting);
				spawnedCards.AddRange(selectedCards);
			}
		}
	
		spawnedCards = spawnedCards.Randomise();

		// Add on navigation card values
		int maxCards = deck.cards;
		// With the Navigation skill and a navigation deck, the slot count grows by
		// navigation.cards; AddCardsToDeck turns this off through disableNavigate.
		if(Player.current.skill == EPlayerSkill.Navigation && navigation != null && !disableNavigate)
		{
			maxCards += navigation.cards;
		}

		CardBase[] cardDeck = new CardBase[maxCards];

		foreach(DeckCategory item in deck.categories)
		{
			int curCount = 0;
			int maxCount = item.cards;

			// Navigation also raises this category's quota by the matching navigation category's
			// card count.
			if(Player.current.skill == EPlayerSkill.Navigation && navigation != null && navigation.categories.Exists(c => c.categoryName.Equals(item.categoryName)) && !disableNavigate)
			{
				maxCount += navigation.categories.FirstOrDefault(c => c.categoryName.Equals(item.categoryName)).cards;
			}

			foreach(CardBase itemCard in spawnedCards)
			{
				// Stops once the category has placed its quota; curCount grows only when a card is
				// actually placed.
				if(curCount >= maxCount)
				{
					break;
				}

				if(itemCard.category == item.categoryName)
				{

					// -1 rule for climax (as in end is 0)
					int rStart = item.rangeFrom - 1;
					if(item.rangeFrom < 0)
					{
						rStart = maxCards + item.rangeFrom;
					}

					// -1 rule for climax
					int rStop = item.rangeTo - 1;
					if(item.rangeTo < 0)
					{
						rStop = maxCards + item.rangeTo;
					}

					// A reversed or out-of-bounds range, such as a rangeFrom of 0 which becomes
					// -1, is logged and the card skipped without counting toward the quota.
					if(rStart > rStop || rStart >= maxCards || rStart < 0 || rStop >= maxCards || rStop < 0)
					{
						Debug.LogError("Logic Error: Deck creation - Check range values for " + item.categoryName);
						continue;
					}

					// rStop becomes exclusive so the array lists each slot from rStart to the old
					// rStop inclusive; 17 to 19 gives three entries.
					rStop++;
					int[] range = new int[rStop - rStart];

					int rCount = 0;
					for(int i = rStart; i < rStop; i++)
					{
						range[rCount] = i;
						rCount++;
					}

					// Fisher-Yates shuffle of the candidate slots; the int overload of
					// Random.Range excludes its upper bound, so r lies between i and Length - 1.
					for (int i = 0; i < range.Length; i ++) {
						int tmp = range[i];
						int r = UnityEngine.Random.Range(i, range.Length);
						range[i] = range[r];
						range[r] = tmp;
					}

					// Takes the first empty slot from the back of the shuffled list; if every slot
					// in the range is taken the card is not placed and curCount stays the same.
					for(int i = range.Length - 1; i >= 0; i--)
					{
						if(cardDeck[range[i]] == null)
						{
							cardDeck[range[i]] = itemCard;
							curCount++;
							break;
						}
					}
				}
			}
		}

		// The result has maxCards entries, nulls included.
		return cardDeck.ToList();
	}


	/// <summary>
	/// Asks for amount copies of one specific card by passing its name, with its type, category and
	/// subtype.
	/// </summary>
	public List<CardBase> Spawn(CardBase card, int amount)
	{
		return Spawn(card.GetType(), card.category, card.subType, card.name, amount);
	}

	/// <summary>
	/// Makes amount picks, rebuilding the eligible pool from allCards each time: a card qualifies
	/// while its global uses are below globalMaxUses and it has a weighting for decks[deckIndex]
	/// whose maxUses exceeds its per-deck uses. A name other than empty or the text null selects
	/// that card; otherwise category (unless all) and an optional subtype narrow the pool and a
	/// random member is taken.
	/// </summary>
	public List<CardBase> Spawn(Type type, ECardCategory category, string subType, string name, int amount)
	{
		List<CardBase> eligibleCards = new List<CardBase>();
		List<CardBase> spawnedCards = new List<CardBase>();

		for(int i = 0; i < amount; i++)
		{
			eligibleCards = Main.instance.allCards.FindAll(c => 
				GetGlobalUsed(c.name) < c.globalMaxUses &&
				(c.deckWeighting.Exists(d => d.name == decks[deckIndex].name)  && 
					GetCardUsed(c.name) < c.deckWeighting.Find(d => d.name == decks[deckIndex].name).maxUses)
			);

			CardBase card = null;

			if(!string.IsNullOrEmpty(name) && name.ToLower() != "null")
			{
				// Find specific card
				card = eligibleCards.Find(c => c.name.ToLower() == name.ToLower());
			}
			else if(category != ECardCategory.all)
			{
				// Find all cards typeof
				if(!string.IsNullOrEmpty(subType) && subType.ToLower() != "null")
				{
					card = eligibleCards.FindAll(c => c.category == category && c.subType.ToLower() == subType.ToLower()).Randomise().FirstOrDefault();
				}
				else
				{
					card = eligibleCards.FindAll(c => c.category == category).Randomise().FirstOrDefault();
				}
			}
			else
			{
				// Find any cards
				card = eligibleCards.Randomise().FirstOrDefault();
			}

			// Picks do not update the use counts, so every pick can return the same card; the
			// trimming loop below enforces the caps.
			if(card != null)
			{
				// Copy enemy
				if(card is Enemy)
				{
					Enemy addEnemy = (Enemy)card.Copy();
					addEnemy.CreateStats();
					card = addEnemy;
				}

				// Add to spawned cards
				spawnedCards.Add(card);
			}
		}

		// Clear those that are over weighted
		for(int i = spawnedCards.Count - 1; i >= 0; i--)
		{
			CardBase card = spawnedCards[i];
			if(card != null 
				&& GetGlobalUsed(card.name) < card.globalMaxUses
				&& GetCardUsed(card.name) < card.deckWeighting.Find(d => d.name == decks[deckIndex].name).maxUses)
			{
				// Update cache
				SetCardUsed(card.name);
				SetGlobalUsed(card.name);
				SetCategoryUsed(card.category.ToString());
			}
			else
			{
				spawnedCards.RemoveAt(i);
			}
		}

		return spawnedCards;
	}

	/// <summary>
	/// Priority: the enemy combat is focused on, then the first enemy in combatList, then
	/// currentCard, and only when that is null the card at cardIndex.
	/// </summary>
	public CardBase GetGameCard()
	{
		if(CombatManager.currentEnemy != null)
		{
			return CombatManager.currentEnemy;
		}
		else if(CombatManager.combatList.Count > 0)
		{
			return CombatManager.combatList[0];
		}
		else if(currentCard != null)
		{
			return currentCard;
		}
		else
		{
			return cards[cardIndex];
		}
	}

	public void SetCurrentCard()
	{
		currentCard = cards[cardIndex];
	}
	#endregion

	#region Combat

	public int CombatEnemyCount
	{
		get
		{
			return CombatManager.combatList.Count;
		}
	}

	public int CombatRound
	{
		get
		{
			// -1 means no combat has started.
			return CombatManager.combatStarted ? CombatManager.roundNum : -1;
		}
	}

	public List<Enemy> GetCombatEnemies
	{
		get
		{
			return CombatManager.combatList;
		}
	}

	/// <summary>
	/// Focuses combat on the given enemy and raises nextCombatEnemy, the same flag StartTemple sets
	/// after adding its guardian.
	/// </summary>
	public void UpdateCombatOrder(Enemy enemy)
	{
		CombatManager.SetCombatEnemy(enemy);
		nextCombatEnemy = true;
	}
	#endregion

	#region Game events
	/// <summary>
	/// Moves to the next card; past the end currentCard is left as it was and cardIndex stays out
	/// of range until a new deck is built. On the last deck the achievement call fires from five
	/// cards before the end onward: with 30 cards, from index 25.
	/// </summary>
	public void NextCard()
	{
		cardIndex++;
		if(cardIndex < cards.Count)
		{
			currentCard = cards[cardIndex];
			Debug.Log("Next Card: " + currentCard.name);
		}

		if(deckIndex == decks.Count - 1 && cardIndex >= cards.Count - 5)
		{
			SetAchievement(Achievements.A_Call_Kenny);
		}
	}

	public void ImplosionVest()
	{
		if(currentCard.category == ECardCategory.darkness)
		{
			gameOverType = EGameOver.ImplosionVest_Draw;
		}
		else
		{
			gameOverType = EGameOver.ImplosionVest_Premature;
		}
	}

	/// <summary>
	/// data[0] must name an EGameOver member exactly, as Enum.IsDefined compares case-sensitively;
	/// any other text leaves gameOverType as it was.
	/// </summary>
	public void GameOver(object[] data, object value)
	{
		string param = data[0].ToString();

		if(Enum.IsDefined(typeof(EGameOver), param))
		{
			gameOverType = (EGameOver)Enum.Parse(typeof(EGameOver), param);
		}
	}

	public void AddGameEndStat(EGameOver type)
	{
		StatsAndAchievements.instance.SetIntStat("Ending_" + type.ToString(), 1);
		CheckAchievementAllEndings();
	}

	/// <summary>
	/// Recounts endings by checking the Ending_ stat of every EGameOver value and writes
	/// Stat_Endings_Seen only when the total differs from the stored one.
	/// </summary>
	public void CheckAchievementAllEndings()
	{
		int totalEndings = StatsAndAchievements.instance.GetIntStat("Stat_Endings_Seen");
		int amount = 0;
		foreach(EGameOver type in Enum.GetValues(typeof(EGameOver)))
		{
			if(StatsAndAchievements.instance.GetIntStat("Ending_" + type.ToString()) == 1)
			{
				amount++;
			}
		}
		if(totalEndings != amount)
		{
			StatsAndAchievements.instance.SetIntStat("Stat_Endings_Seen", amount);	
		}
	}

	/// <summary>
	/// Remove takes the first equal entry; when the card was not in the list Insert still adds it,
	/// lengthening the deck, and cardIndex is not touched.
	/// </summary>
	public void MoveCardToStart(CardBase card)
	{
		cards.Remove(card);
		cards.Insert(0, card);
	}

	/// <summary>
	/// Picks the temple guardian through Spawn, so it counts against use caps, and the first
	/// blessing from GetBlessings; indexing [0] throws if either list is empty. Lore players are
	/// told both in advance, each name cached just before the message queued after it.
	/// </summary>
	public void EvaluateTemple()
	{
		if(templeEvaluated)
		{
			return;
		}
		templeEvaluated = true;

		currentGuardian = (Enemy)(Spawn(typeof(Enemy), ECardCategory.guardian, null, null, 1)).Randomise()[0];
		currentBlessing = null;

		currentBlessing = Player.current.GetBlessings(1)[0];

		if(Player.current.skill == EPlayerSkill.Lore)
		{
			BufferManager.Add(new MessageCached(LocalisationManager.Text("Player_Skill_Lore")));
			CacheManager.Set("Guardian", LocalisationManager.Text(currentGuardian.name));
			BufferManager.Add(new MessageCached(LocalisationManager.Text("Player_Skill_Lore_Guardian")));
			CacheManager.Set("Blessing", LocalisationManager.Text(currentBlessing.name));
			BufferManager.Add(new MessageCached(LocalisationManager.Text("Player_Skill_Lore_Blessing")));
		}
	}

	/// <summary>
	/// Reads currentGuardian, so EvaluateTemple must have run first; fires the temple and guardian
	/// events, then starts a guardian combat with the guardian as its only enemy.
	/// </summary>
	public void StartTemple()
	{
		Debug.Log("Entering Temple");

		CardBase card = currentCard;
		CacheManager.Set("Temple", LocalisationManager.Text(card.name));
		GameEventManager.Evaluate(card.eventEnterTemple);
		GameEventManager.Evaluate(currentGuardian.eventFlip);

		// Combat
		CombatManager.StartNewCombat(this, Player.current, true);
		CombatManager.AddToCombat(currentGuardian);

		SoundManager.instance.StopMusicAll();
		SoundManager.instance.PlayMusic("MiniBoss_Theme", true);

		nextCombatEnemy = true;

		IncreamentScore("Temples", 1);
	}

	public void Wait()
	{
		Debug.Log("Wait");
		SoundManager.instance.PlaySFX("Wait_Ticking", false, 1);
		// Waiting costs one tick, with the same sunset and timeout checks as any other time spend.
		ReduceGameTime(1);
	}
	
	/// <summary>
	/// With both amount and target non-zero, adds progress toward a counted achievement through its
	/// Stat_ stat; otherwise unlocks it outright unless already earned. Stats are stored on every
	/// call.
	/// </summary>
	public void SetAchievement(Achievements name, int amount = 0, int target = 0)
	{
		if(amount != 0 && target != 0)
		{
			StatsAndAchievements.instance.IncrementAchievementStat("Stat_" + name.ToString(), name.ToString(), amount, target);				
		}
		else if(!StatsAndAchievements.instance.DidGetAchievement(name.ToString()))
		{
			StatsAndAchievements.instance.SetAchievement(name.ToString());	
		}
		StatsAndAchievements.instance.StoreStats();
	}

	/// <summary>
	/// During combat the active card is cast to Enemy and handled by DoDestroyEnemy; outside combat
	/// the card is simply cleared with the Destroy slice.
	/// </summary>
	public void DestroyEnemy()
	{
		CardBase card = GetGameCard();
	
		if(CombatManager.combatStarted)
		{
			DoDestroyEnemy((Enemy)card);
		}
		else
		{
			Debug.Log("Destroy Card: " + card.name);		
			currentTimeSlice = ETimeSlice.Destroy;
			ClearCard();
		}
	}

	/// <summary>
	/// Queues the kill message, updates stats and ends the player's combat before removing the
	/// enemy, so EvaluateEnemyKilled still sees combat state as it was. The float overload of
	/// Random.Range returns a value from 0 to 4, so the Jaguar unlock has a one-in-four chance and
	/// is granted only while its Unlock_ stat is below 1.
	/// </summary>
	public void DoDestroyEnemy(Enemy enemy)
	{
		Debug.Log("Destroy Enemy: " + enemy.name);

		// Update cache
		CacheManager.Set("Enemy", LocalisationManager.Text(enemy.name));
		BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Enemy_Destroyed")));

		// Update stats - This could be more optimised
		EvaluateEnemyKilled(enemy);

		// Update player
		Player.current.CombatEnd();

		// If it is the last enemy that we have destroyed
		CombatManager.isEnemyKilled = true;

		CombatManager.combatList.Remove(enemy);

		if(enemy.name == "Enemy_JaguarMatriarch" && UnityEngine.Random.Range(0f, 4f) < 1f)
		{
			string item = "Equipment_Jaguar";
			if(StatsAndAchievements.instance.GetIntStat("Unlock_" + item) < 1)
			{
				StatsAndAchievements.instance.SetIntStat("Unlock_" + item, 1);
				SetOverlayType(EOverlayType.ItemGained);
				unlockedEquipment = Equipment.equipment.Find(e => e.name == item);
				current.SetAchievement(Achievements.A_Sooner_Or_Later);
			}
		}

		if(CombatManager.combatList.Count > 0)
		{
			Debug.Log("Enemies Remaining: " + CombatManager.combatList.Count);
			selectEnemies = true;
		}
		else
		{
			// Once the last enemy falls: a guardian fight outside a temple ends the deck and
			// returns without clearing; a temple grants its blessing; a darkness enemy counts as a
			// win only with laser equipment selected and otherwise returns uncleared; every other
			// case clears the card with the Destroy slice.
			bool isTemple = currentCard.category == ECardCategory.temple;

			selectEnemies = false;
			if(!isTemple && CombatManager.isGuardian)
			{
				CombatManager.currentGame.hasDeckEnded = true;

				return;
			}
			else if(isTemple)
			{
				ReceiveTempleBlessings();
			}
			else if(enemy.category == ECardCategory.darkness)
			{
				if(currentEquipment.name.Contains("Laser"))
				{
					gameOverType = EGameOver.Darkness_Win;	
				}
				else
				{
					return;
				}
			}

			currentTimeSlice = ETimeSlice.Destroy;
			ClearCard();
		}
	}

	/// <summary>
	/// Fires the enemy's destroyed event, then scores the kill: level_1, level_2 and shade enemies
	/// add one EnemyKills, guardians and darkness also add GuardianKills. Shade kills raise
	/// shadeCount before the darkness check below, so a darkness kill after five shades earns the
	/// extra achievement.
	/// </summary>
	public void EvaluateEnemyKilled(Enemy enemy)
	{
		GameEventManager.Evaluate(enemy.eventDestroyed);

		if(enemy.category == ECardCategory.level_1 || enemy.category == ECardCategory.level_2 || enemy.category == ECardCategory.shade)
		{
			IncreamentScore("EnemyKills",1);
		}
		else if(enemy.category == ECardCategory.guardian || enemy.category == ECardCategory.darkness)
		{
			IncreamentScore("EnemyKills",1);
			IncreamentScore("GuardianKills",1);
		}
		
		if(enemy.name.Contains("Enemy_Shade"))
		{
			shadeCount++;
		}

		if(enemy.types.Exists(t => t.name == EEnemyType.Animal))
		{
			SetAchievement(Achievements.A_Cruelty_Zoo, 1, 200);
		}
		if(enemy.types.Exists(t => t.name == EEnemyType.MoonCultist))
		{
			SetAchievement(Achievements.A_Waning, 1, 200);
		}
		if(enemy.subType.ToLower() == "zombie")
		{
			SetAchievement(Achievements.A_Re_Dead, 1, 200);
		}

		if(enemy.category == ECardCategory.darkness)
		{
			SetAchievement(Achievements.A_John_15, 1, 25);
			if(shadeCount >= 5)
			{
				SetAchievement(Achievements.A_Please_Stand_Up);
			}
		}

		// Only a statue destroyed while the combat round is still 0.
		if(enemy.name == "Enemy_Statue" && CombatManager.roundNum == 0)
		{
			SetAchievement(Achievements.A_Vandal);
		}

		// The added score is the kill score of CombatManager.currentEnemy, which must therefore be
		// set when this runs.
		IncreamentScore("PlayerScore", CombatManager.currentEnemy.killScore);
	}

	public void Teleport()
	{
		currentTimeSlice = ETimeSlice.Hide;
		ClearCard();
	}
	
	/// <summary>
	/// val is converted to bool and only decides whether messages are shown. Guardians cannot be
	/// escaped. A darkness card is replaced by a fresh copy of its definition and shuffled 1 to
	/// cardsRemaining places ahead, as the int Range excludes its maximum: with 4 cards left it
	/// lands 1 to 4 places later, and with none left it stays. Other cards are cleared with the
	/// Hide slice.
	/// </summary>
	public void Escape(object val)
	{
		bool showMsg = (bool)Convert.ChangeType(val, typeof(bool));
		
		if(currentCard.category == ECardCategory.guardian)
		{
			if(showMsg)
			{
				BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Escape_Fail")));
			}
			return;
		}
		else if(currentCard.category == ECardCategory.darkness)
		{
			int cardsRemaining = GetCardRemaining();

            int rand = UnityEngine.Random.Range(1, cardsRemaining + 1);

            if (cardsRemaining >= 1 && rand >= 0)
            {
                // Make a copy of the card to avoid odd interactions with the original
                currentCard = cards[cardIndex] = (Enemy)Main.instance.allCards.Find(c => c.name.Equals(currentCard.name)).Copy();
                currentTimeSlice = ETimeSlice.Hide;
                Shuffle(rand);
            }
		}
		else
		{
			currentTimeSlice = ETimeSlice.Hide;
			ClearCard();
		}

		// Show message
		if(showMsg)
		{
			BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Escape_Success")));	
		}
	}

	/// <summary>
	/// Removes up to value cards named data[0], scanning from the end so removals do not shift
	/// unvisited indices. Each removal gives one use back to all three caches, and removals before
	/// the active card lower cardIndex so the active card keeps its place. Example: A,X,B,X with
	/// cardIndex 2 and value 2 removes indices 3 and 1, leaving A,B with cardIndex 1 still on B.
	/// </summary>
	public void RemoveCards(object[] data, object value)
	{
		string cardName = data[0].ToString();
		int count = int.Parse(value.ToString());

		if(count <= 0)
		{
			return;
		}

		for(int i = cards.Count - 1; i >= 0; i--)
		{
			if(cards[i].name == cardName)
			{
				count--;

				// Remove cache
				CardBase card = cards[i];
				SetGlobalUsed(cardName, -1);
				SetCardUsed(cardName, -1);
				SetCategoryUsed(card.category.ToString(), -1);

				cards.RemoveAt(i);

				// Bring back into card list
				if(i < cardIndex)
				{
					cardIndex--;
				}

				if(count <= 0)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Empties combat and trap state so GetGameCard falls back to currentCard; cards and cardIndex
	/// are unchanged.
	/// </summary>
	public void ClearCard()
	{
		CombatManager.combatList.Clear();
		CombatManager.currentEnemy = null;
		TrapManager.currentTrap = null;
	}

	/// <summary>
	/// value is the number of ticks spent; each tick runs Player.Tick and equipment disable
	/// counters drop by the same count. Sunset fires only on the call that crosses from above
	/// sunsetTime to at or below it. Example: sunsetTime 10, gameTime 11, value 2 gives wasBefore
	/// false and gameTime 9, so the Sunset buff and screen effect apply once.
	/// </summary>
	public void ReduceGameTime(object value)
	{
		bool wasBefore = gameTime <= Main.instance.sunsetTime;
		int change = int.Parse(value.ToString());
		gameTimeDelta = -change;

		gameTime += gameTimeDelta;
		
		for(int i = 0; i < change; i++)
		{
			Player.current.Tick();
		}

		UpdateEquipment(gameTimeDelta);
		
		CacheManager.Set("GameTimeDelta", IntToTime(gameTimeDelta));
		CacheManager.Set("GameTime", IntToTime(gameTime));
		BufferManager.Add(new MessageCached(LocalisationManager.Text("ReduceGameTime")));

		// It is now sunset
		if(!wasBefore && gameTime <= Main.instance.sunsetTime)
		{
			Player.current.ApplyBuff("Sunset");
			BufferManager.Add(new AnimationCached("FX_Screen_Sunset", EAnimationType.Neutral, 0));
			InterfaceManager.instance.hud.SetTimerObject(true);
		}

		if(gameTime <= 0)
		{
			gameOverType = EGameOver.OutOfTime;
		}
	}

	/// <summary>
	/// Each tick is half an hour: 5 ticks gives 02:30 and -3 gives -01:30.
	/// </summary>
	string IntToTime(int ticks)
	{
		string sign = string.Empty;
		if(ticks < 0)
		{
			sign = "-";
		}

		ticks = Mathf.Abs(ticks);
		int hours = Mathf.FloorToInt(ticks / 2);
		int mins = (ticks % 2) * 30;

		return sign + hours.ToString("00") + ":" + mins.ToString("00");
	}

	/// <summary>
	/// Moves the active card value places later; a temple shuffled away still grants its blessing.
	/// When the target lies past this deck and a later deck exists, the card is stored for that
	/// deck at the overflow index: with 10 cards, cardIndex 7 and move 5, the 9 cards left give
	/// index 3 of the next deck. On the last deck it goes to the end instead.
	/// </summary>
	public void Shuffle(object value)
	{
		if(currentCard.category == ECardCategory.temple)
		{
			ReceiveTempleBlessings();
			Main.instance.ChangeMusic();
		}

		int cardMove = int.Parse(value.ToString());

		cards.RemoveAt(cardIndex);
		if(cardIndex + cardMove < cards.Count)
		{
			cards.Insert(cardIndex + cardMove, currentCard);
		}
		else
		{
			if(deckIndex + 1 < decks.Count)
			{
				CardPosition cp = new CardPosition();
				cp.card = currentCard;
				cp.cardIndex = cardIndex + cardMove - cards.Count;
				cp.deckIndex = deckIndex + 1;

				preassignedCards.Add(cp);
			}
			else
			{
				cardMove = GetCardRemaining() + 1;
				cards.Insert(cardIndex + cardMove, currentCard);
			}
		}
		currentTimeSlice = ETimeSlice.Hide;
		ClearCard();
		// The removal slid the following card into cardIndex, so stepping back lets the next
		// NextCard land on it.
		cardIndex --;
	}

	/// <summary>
	/// Clamps the count to the cards from the active one to the end, then stops at the first
	/// guardian or darkness card, the active card being checked first. Example: cardIndex 4, value
	/// 3, guardian at 6: cards 4 and 5 pass, skipCount becomes 2 and cardIndex 5, so the next
	/// NextCard reaches the guardian. A guardian as the active card gives a count of 0 and the fail
	/// message.
	/// </summary>
	public void SkipCards(object value)
	{
		int skipCount = int.Parse(value.ToString());

		Debug.Log("Skip cards: " + skipCount);

		if(skipCount > GetCardRemaining())
		{
			skipCount = GetCardRemaining() + 1;
		}

		for(int i = 0; i < skipCount; i++)
		{
			CardBase skippingCard = cards[cardIndex + i];
			if(skippingCard.category == ECardCategory.guardian || skippingCard.category == ECardCategory.darkness)
			{
				BufferManager.Add(new MessageCached(LocalisationManager.Text("SkipCards_Guardian")));
				skipCount = i;
				break;
			}
		}

		// If Any of the cards are guardians or lack... Do not move
		if(skipCount > 0)
		{
			// Moves to the last skipped card and clears it through DestroyEnemy, leaving the
			// following NextCard to step past it.
			cardIndex += skipCount - 1;
			CacheManager.Set("Value", skipCount.ToString());
			BufferManager.Add(new MessageCached(LocalisationManager.Text("SkipCards_Success")));	
			DestroyEnemy();
		}
		else
		{
			BufferManager.Add(new MessageCached(LocalisationManager.Text("SkipCards_Fail")));
		}
	}

	/// <summary>
	/// info[0] selects the target: random disables one working, unprotected item; electrical
	/// disables every electric item, protected or broken ones included; other text does nothing.
	/// value is the number of ticks; UpdateEquipment counts it down and the item is usable again
	/// once disabled reaches zero or less.
	/// </summary>
	public void DisableEquipment(object[] info, object value)
	{
		string type = info[0].ToString();

		if(value == null)
		{
			Debug.Log("Event Error: No Value has been assigned");
			return;
		}

		int val = int.Parse(value.ToString());

		Debug.Log("Time disabled: " + val);

		if(type.ToLower() == "random")
		{
			List<PlayerEquipment> eq = new List<PlayerEquipment>();
			
			foreach(PlayerEquipment item in Player.current.currentEquipment)
			{
				if(!item.broken && !item.protect)
				{
					eq.Add(item);
				}
			}

			if(eq.Count > 0)
			{
				int rand = UnityEngine.Random.Range(0, eq.Count);
				PlayerEquipment equipment = eq[rand];
				equipment.disabled = val;

				// Update cache
				CacheManager.Set("equipment", LocalisationManager.Text(equipment.name));
				BufferManager.Add(new MessageCached(LocalisationManager.Text("DisableEquipment_Random")));

				Debug.Log("Equipment Disabled: " + equipment.name + " " + val);
			}
			else
			{
				BufferManager.Add(new MessageCached(LocalisationManager.Text("NoEquipment")));
			}
		}
		else if(type.ToLower() == "electrical")
		{
			BufferManager.Add(new MessageCached(LocalisationManager.Text("DisableEquipment_Electrical")));

			foreach(PlayerEquipment item in Player.current.currentEquipment)
			{
				if(item.electric)
				{
					item.disabled = val;

					Debug.Log("Equipment Disabled: " + item.name + " " + val);
				}
			}
		}
	}

	/// <summary>
	/// random breaks one unprotected, unbroken item, except against a card named with Lunatic while
	/// any Implanted equipment is held, where only the achievement is granted; electrical breaks
	/// every electric item and leaves the last one in currentBrokenWeapon; any other text names one
	/// item to break. currentBrokenWeapon then picks the failure message or the broken-item
	/// overlay, which the Jaguar item never shows.
	/// </summary>
	public void DestroyEquipment(object[] info, object value)
	{
		string type = info[0].ToString();

		currentBrokenWeapon = null;

		if(type.ToLower() == "random")
		{
			List<PlayerEquipment> eq = Player.current.currentEquipment.FindAll(e => !e.protect && !e.broken);

			if(eq.Count > 0)
			{
				// Get achievement for destroying implanted equipment on lunatic
				if(currentCard.name.Contains("Lunatic") && Player.current.currentEquipment.Exists(e => e.name.Contains("Implanted")))
				{
					SetAchievement(Achievements.A_Groovy);
				}
				else
				{
				
					int rand = UnityEngine.Random.Range(0, eq.Count);
					PlayerEquipment equipment = eq[rand];

					if(!equipment.protect)
					{
						Debug.Log("Equipment Destroyed: " + equipment.name);
						equipment.broken = true;
						GameEventManager.Evaluate(equipment.equipmentData.eventRemoved);

						// Update cache
						CacheManager.Set("equipment", LocalisationManager.Text(equipment.name));
						BufferManager.Add(new MessageCached(LocalisationManager.Text("DestroyEquipment_Random")));

						currentBrokenWeapon = equipment;
					}
				}
			}
			else
			{
				BufferManager.Add(new MessageCached(LocalisationManager.Text("NoEquipment")));
			}
		}
		else if(type.ToLower() == "electrical")
		{
			Debug.Log("All Electrical Equipment Destroyed");
			BufferManager.Add(new MessageCached(LocalisationManager.Text("DestroyEquipment_Electrical")));

			foreach(PlayerEquipment item in Player.current.currentEquipment)
			{
				if(item.electric)
				{
					item.broken = true;
					GameEventManager.Evaluate(item.equipmentData.eventRemoved);
					currentBrokenWeapon = item;
					Debug.Log("All Electrical Equipment Destroyed");
					
				}
			}
		}
		else
		{
			// Update cache
			CacheManager.Set("equipment", LocalisationManager.Text(type));
			BufferManager.Add(new MessageCached(LocalisationManager.Text("DestroyEquipment_Specific")));
			
			PlayerEquipment equipment = Player.current.currentEquipment.Find(e => e.name == type);

			if(equipment != null && !equipment.protect)
			{
				Debug.Log("Equipment Destroyed: " + equipment.name);
				equipment.broken = true;
				GameEventManager.Evaluate(equipment.equipmentData.eventRemoved);
				currentBrokenWeapon = equipment;
			}
		}

		if(currentBrokenWeapon == null)
		{
			BufferManager.Add(new MessageCached(LocalisationManager.Text("DestroyEquipment_Fail")));
		}
		else
		{
			if(currentBrokenWeapon.name != "Equipment_Jaguar")
			{
				SetOverlayType(EOverlayType.ItemBroken);
			}

			// Losing a laser earns one achievement, and losing a second across the run earns
			// another through the LasersLost score.
			if(currentBrokenWeapon.name.Contains("Laser"))
			{
				SetAchievement(Achievements.A_Laser_Lost);

				current.IncreamentScore("LasersLost",1);
				if(current.GetScore("LasersLost") >= 2)
				{
					SetAchievement(Achievements.A_Laser_Loser);
				}
			}
		}
	}

	public void UserDisabled(PlayerEquipment eq)
	{
	}

	/// <summary>
	/// Offers six items: the extra clip first when the player lacks it, taking one of the six
	/// places, then random picks without repeats from equipment the player lacks, leaving out
	/// chainsaws and locked items whose Unlock_ stat is below 1. Fewer available items than places
	/// makes the indexer throw.
	/// </summary>
	public List<PlayerEquipment> GetDumpEquipment()
	{
		List<PlayerEquipment> items = new List<PlayerEquipment>();

		int maxItems = 6;

		// Only give clip if not owned
		PlayerEquipment clip = current.allEquipment.Find(e => e.name == "Equipment_ExtraClip");
		if(!Player.HasEquipment(clip.name))
		{
			maxItems -= 1;
			items.Add(clip);
		}

		// Add available equipment
		List<PlayerEquipment> availableItems = current.allEquipment.FindAll(e => !Player.HasEquipment(e.name) && !e.name.Contains("Chainsaw"));
		availableItems.Remove(clip);

		availableItems.RemoveAll(pe => pe.locked && StatsAndAchievements.instance.GetIntStat("Unlock_" + pe.name) < 1);

		// Give random items
		for(int i = 0; i < maxItems; i ++)
		{
			int rand = UnityEngine.Random.Range(0, availableItems.Count);

			items.Add(availableItems[rand]);
			availableItems.RemoveAt(rand);
		}

		return items;
	}

	/// <summary>
	/// Builds extra cards from a deck template and inserts them straight after the active card. The
	/// template's name is overwritten with the current deck's so weightings and caps are read for
	/// the current deck, and navigation bonuses are off; building through CreateDeck also restarts
	/// the per-deck card and category counts.
	/// </summary>
	public void AddCardsToDeck(Deck deck)
	{
		// Override name, deck could be wrong and weighting will be incorrect
		deck.name = currentDeck.name;
		List<CardBase> deckList = CreateDeck(deck, Main.instance.allCards, disableNavigate:true);
		
		Debug.Log("AddCardsToDeck: " + deck.cards);

		int countBefore = deckList.Count;
		// Empty slots of the built deck are dropped; the count only feeds the warning.
		deckList.RemoveAll(c => c == null);
		if(countBefore != deckList.Count)
		{
			int notFound = countBefore - deckList.Count;
			Debug.LogWarning("Logic Error: AddCardsToDeck " + notFound + " missing");
		}

		deckList.ForEach(delegate(CardBase c) {
			Debug.Log("Adding Deck: " + c.name);
		});

		cards.InsertRange(cardIndex + 1, deckList);
	}

	/// <summary>
	/// enemyData holds a category, an optional subtype where the text null becomes empty, and an
	/// optional name; value is the count, default 1. Spawn may return fewer than asked once caps
	/// are reached, and the cached Value is the actual count. A category text that Enum.Parse
	/// rejects throws into the catch, so nothing spawns.
	/// </summary>
	public void AddEnemiesToCombat(object[] enemyData, object value)
	{
		List<Enemy> spawnedEnemies = new List<Enemy>();
		
		int amount = 1;
		if(value != null)
		{
			amount = int.Parse(value.ToString());
		}
		Debug.Log("AddEnemiesToCombat: " + amount);
		
		if(enemyData.Length > 0)
		{
			try
			{
				ECardCategory category = (ECardCategory)Enum.Parse(typeof(ECardCategory), enemyData[0].ToString());

				string subType = null;
				string name = null;
				if(enemyData.Length > 1)
				{
					subType = enemyData[1].ToString();
					if(subType.ToLower() == "null")
					{
						subType = string.Empty;
					}

					if(enemyData.Length > 2)
					{
						name = enemyData[2].ToString();
					}
				}

				spawnedEnemies = Spawn(typeof(Enemy), category, subType, name, amount).Cast<Enemy>().ToList();
				CacheManager.Set("Value", spawnedEnemies.Count.ToString());
				BufferManager.Add(new MessageCached(LocalisationManager.Text("AddEnemies")));

				selectEnemies = true;
			}
			catch
			{
				Debug.LogError("Event Error: First Param is not ECardCategory");
			}
		}

		// Combat is started here if no enemy is focused, even when nothing spawned; it counts as a
		// guardian fight when the active card is a guardian.
		if(CombatManager.currentEnemy == null)
		{
			CombatManager.StartNewCombat(this, Player.current, current.currentCard.IsGuardian);
		}

		foreach(Enemy enemy in spawnedEnemies)
		{
			Debug.Log("Combat Adding: " + enemy.name);
			CombatManager.AddToCombat(enemy);
		}
	}

	/// <summary>
	/// Only Stealth players roll; Range(0, 6) gives 0 to 5, so success is one in six.
	/// playerStealthed is reset first so it is never left true from an earlier card, and success
	/// puts Hide into buttonsCached for EvaluateActions.
	/// </summary>
	public void PlayerStealth()
	{
		playerStealthed = false;

		if(Player.current.skill != EPlayerSkill.Stealth)
		{
			return;
		}
		
		BufferManager.Add(new MessageCached(LocalisationManager.Text("Player_Skill_Stealth")));
		
		if(UnityEngine.Random.Range(0, 6) == 0)
		{
			Debug.Log("Stealth Success");
			playerStealthed = true;

			if(currentCard.name.Contains("Assassin"))
			{
				SetAchievement(Achievements.A_Surprise);
			}
			
			BufferManager.Add(new MessageCached(LocalisationManager.Text("Player_Skill_Stealth_Success")));
		}

		if(playerStealthed)
		{
			buttonsCached.Add(EGameAction.Hide);
		}
		else
		{
			BufferManager.Add(new MessageCached(LocalisationManager.Text("Player_Skill_Stealth_Fail")));
		}
	}
	#endregion
	
	#region Animations
	public Cache GetNextAnimation()
	{
		return BufferManager.instance.GetNextAnimation();
	}

	public bool HasAnimations
	{
		get
		{
			return BufferManager.bufferList.Count > 0;
		}
	}
	
	public int AnimationCount
	{
		get
		{
			return BufferManager.bufferList.Count;
		}
	}

	public void ClearAnimations()
	{
		BufferManager.bufferList.Clear();
	}

    public delegate void AnimationAction();
	public static event AnimationAction PlayAnimationEvent;

    /// <summary>
    /// Returns early with an empty buffer; otherwise notifies PlayAnimationEvent subscribers, and
    /// with none subscribed nothing happens.
    /// </summary>
    public void PlayAnimations(bool nextTimeSlice = false)
    {
        if (!HasAnimations)
        {
            return;
        }

        if (PlayAnimationEvent != null)
            PlayAnimationEvent();
    }
	#endregion
	
	#region Message
	/// <summary>
	/// Each piece ends with a newline; refresh empties the message first.
	/// </summary>
	public void AddToMessage(string str, bool refresh = false)
	{
		if(refresh)
		{
			currentMessage = string.Empty;
		}

		currentMessage += str + Environment.NewLine;
	}
	public void ClearMessage()
	{
		currentMessage = string.Empty;
	}
	public string GetMessage()
	{
		return currentMessage;
	}
	#endregion
	
	#region Blessing
	/// <summary>
	/// Reads currentBlessing, so EvaluateTemple must have chosen one; adds it to the player's
	/// equipment and requests the blessing overlay.
	/// </summary>
	public void ReceiveTempleBlessings()
	{
		Debug.Log("Gain blessing: " + currentBlessing.name);
		
		// Update cache
		CacheManager.Set("Blessing", LocalisationManager.Text(currentBlessing.name));
		BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Blessing")));

		Player.AddEquipment(currentBlessing);

		SetOverlayType(EOverlayType.Blessing);
	}
	#endregion

	#region Equipment
	/// <summary>
	/// Collects equipment that is neither broken nor disabled and has at least one passive event
	/// matching the request, then evaluates every event of each such item. In each filter a value
	/// of all on either side matches anything; enemy types only restrict when the card is an Enemy,
	/// and an empty event subtype matches any card. Returns whether any item applied.
	/// </summary>
	public bool EvaluatePassiveEquipment(EEquipmentType type, EEquipmentUseage useage, CardBase card)
	{
		ECardCategory cardCategory = card.category;
		List<EnemyType> cardTypes = null;
		string cardSubType = card.subType;
		if(card is Enemy)
		{
			cardTypes = ((Enemy)card).types;
		}

		List<PlayerEquipment> available = new List<PlayerEquipment>();
		foreach(PlayerEquipment eq in Player.current.currentEquipment)
		{
			if(null != eq.equipmentData.eventUses.Find(ev => ev.state == EEquipmentState.passive &&
				(ev.type == type || type == EEquipmentType.all || ev.type == EEquipmentType.all) &&
				(ev.useage == useage || useage == EEquipmentUseage.all || ev.useage == EEquipmentUseage.all) &&
				(ev.target == cardCategory || cardCategory == ECardCategory.all || ev.target == ECardCategory.all) &&
				(cardTypes == null || cardTypes.Any(t => t.name.Equals(ev.enemyType)) || ev.enemyType == EEnemyType.All) &&
				(string.IsNullOrEmpty(ev.subType) || ev.subType == cardSubType)
			))
			{
				if(!eq.broken && eq.disabled <= 0)
				{
					available.Add(eq);
				}
			}
		}

		// Apply the equipment
		available.ForEach(eq => EvaluateEquipment(eq, EEquipmentState.passive, type, useage, card));
		
		return available.Count > 0;
	}

	/// <summary>
	/// Passes each event of the item to GameEventManager.Evaluate with the card's category, enemy
	/// types and subtype; no filtering happens in this method.
	/// </summary>
	public void EvaluateEquipment(PlayerEquipment eq, EEquipmentState state, EEquipmentType type, EEquipmentUseage useage, CardBase card)
	{
		ECardCategory cardCategory = card.category;
		List<EnemyType> cardTypes = null;
		string cardSubType = card.subType;
		if(card is Enemy)
		{
			cardTypes = ((Enemy)card).types;
		}

		// Evaluate equipment
		for(int i = 0; i < eq.equipmentData.eventUses.Count; i ++)
		{
			GameEventManager.Evaluate(eq.equipmentData.eventUses[i], state, type, useage, cardCategory, cardTypes, cardSubType);
		}
	}

	public List<PlayerEquipment> SelectEquipment(EEquipmentState state, EEquipmentType type, EEquipmentUseage useage, string subType, bool allowEmpty = false)
	{
		return SelectEquipment(state, type, useage, ECardCategory.all, subType, allowEmpty);
	}

	/// <summary>
	/// Lists equipment usable now. Items with a use limit and no uses left are skipped unless
	/// allowEmpty is set, as are items limited to other decks, a null or empty deckAvailablity
	/// meaning every deck. An item is added once, at its first matching event, provided it is not
	/// broken and disabled is zero or less; all acts as a wildcard for state, type and useage, and
	/// subtype must match unless the event's is empty.
	/// </summary>
	public List<PlayerEquipment> SelectEquipment(EEquipmentState state, EEquipmentType type, EEquipmentUseage useage, ECardCategory target, string subType, bool allowEmpty = false)
	{
		Player player = Player.current;
		
		List<PlayerEquipment> available = new List<PlayerEquipment>();
		for(int i = 0; i < player.currentEquipment.Count; i ++)
		{
			PlayerEquipment eq = player.currentEquipment[i];
			
			// Not enough uses
			if(!allowEmpty && eq.equipmentData.usesMax > 0 && eq.uses <= 0)
			{
				continue;
			}

			// Is not available this deck
			bool isUsable = false;
			if(eq.equipmentData.deckAvailablity == null || eq.equipmentData.deckAvailablity.Count == 0)
			{
				isUsable = true;
			}
			else
			{
				for(int j = 0; j < eq.equipmentData.deckAvailablity.Count; j ++)
				{
					if(eq.equipmentData.deckAvailablity[j].name == currentDeck.name)
					{
						isUsable = true;
					}
				}
			}

			if(isUsable)
			{
				for(int j = 0; j < eq.equipmentData.eventUses.Count; j ++)
				{
					GameEvent gameEvent = eq.equipmentData.eventUses[j];
					if(gameEvent == null)
					{
						continue;
					}
					if((gameEvent.state == state || gameEvent.state == EEquipmentState.all || state == EEquipmentState.all) &&
						(gameEvent.type == type || gameEvent.type == EEquipmentType.all || type == EEquipmentType.all) &&
						(gameEvent.useage == useage || gameEvent.useage == EEquipmentUseage.all || useage == EEquipmentUseage.all) &&
						(gameEvent.subType == subType || string.IsNullOrEmpty(gameEvent.subType)))
					{
						if(!eq.broken && eq.disabled <= 0)
						{
							available.Add(eq);
							break;
						}
					}
				}
			}
		}
		return available;
	}

	/// <summary>
	/// Any held item with an upgrade defined, whatever its state.
	/// </summary>
	public List<PlayerEquipment> SelectUpgrades()
	{
		Player player = Player.current;
		
		List<PlayerEquipment> available = new List<PlayerEquipment>();
		for(int i = 0; i < player.currentEquipment.Count; i ++)
		{
			PlayerEquipment upgrading = player.currentEquipment[i];
			
			if(upgrading.upgrade != null)
			{
				available.Add(upgrading);
			}
		}
		return available;
	}

	/// <summary>
	/// Exact type and useage match with no all wildcard; broken and disabled items are included.
	/// </summary>
	public List<PlayerEquipment> GetEquipmentOfType(EEquipmentType type, EEquipmentUseage useage)
	{
		Player player = Player.current;
		
		List<PlayerEquipment> available = new List<PlayerEquipment>();
		for(int i = 0; i < player.currentEquipment.Count; i ++)
		{
			PlayerEquipment eq = player.currentEquipment[i];
			
			if(eq.equipmentData.eventUses.Find(ev => ev.type == type && ev.useage == useage) != null)
			{
				available.Add(eq);
			}
		}
		return available;
	}

	/// <summary>
	/// Adds time to every disabled counter; ReduceGameTime passes the negative tick count, so
	/// counters fall one per tick and can go below zero.
	/// </summary>
	public void UpdateEquipment(int time = -1)
	{
		foreach(PlayerEquipment eq in Player.current.currentEquipment)
		{
			eq.disabled += time;
		}
	}

	/// <summary>
	/// Records the choice, fires its active events against the card GetGameCard picks using
	/// stateData, then spends one use.
	/// </summary>
	public void EquipmentSelected(PlayerEquipment eq)
	{
		currentEquipment = eq;
		current.EvaluateEquipment(eq, EEquipmentState.active, stateData.type, stateData.useage, current.GetGameCard());
		EquipmentDepleteUses(eq);
	}

	public void UseEquipment(object[] info, object value)
	{
		string eqName = info[0].ToString();
		
		PlayerEquipment item = Player.current.currentEquipment.Find(e => e.name == eqName);
		if(item != null)
		{
			EquipmentDepleteUses(item);
		}
	}

	/// <summary>
	/// Uses stop at zero.
	/// </summary>
	public void EquipmentDepleteUses(PlayerEquipment eq)
	{
		if(eq.uses > 0)
		{
			eq.uses--;
		}
	}

	public void EquipmentCallback(Action<PlayerEquipment> callbackEquipment, PlayerEquipment eq)
	{
		callbackEquipment(eq);
	}

	public List<CardBase> GetCardsOfType(List<CardBase> cardList, ECardCategory category)
	{
		return GetCardsOfType(cardList, category, null);
	}

	/// <summary>
	/// A null or empty subtype accepts every card of the category.
	/// </summary>
	public List<CardBase> GetCardsOfType(List<CardBase> cardList, ECardCategory category, string subType)
	{
		List<CardBase> typeList = new List<CardBase>();
		for(int i = 0; i < cardList.Count; i ++)
		{
			CardBase item = cardList[i];
			if(item.category == category)
			{
				if(string.IsNullOrEmpty(subType) || item.subType == subType)
				{
					typeList.Add(item);
				}
			}
		}
		return typeList;
	}
	#endregion

	#region Game flow
	/// <summary>
	/// Advances the active card one step: PostCard to PreFlip with a snapshot; PreFlip to Trap,
	/// Temple, AirDrop, Clear or PreCombat by category; PreCombat and Temple to Combat; Trap to
	/// Combat only if enemies were added; Combat, Clear and Destroy to PostCard. Other slices such
	/// as AirDrop and Hide are left as they are. Combat, trap and temple flags are cleared first.
	/// </summary>
	public void NextTimeSlice()
	{
		CombatManager.combatStarted = false;
		TrapManager.trapStarted = false;
		updateTimeSlice = false;
		templeEvaluated = false;

		GameEvent cardEvent = null;

		EEquipmentUseage equipmentUseage = EEquipmentUseage.none;

		ETimeSlice previousTimeSlice = currentTimeSlice;

		switch(currentTimeSlice)
		{
			case ETimeSlice.PostCard:
				// Nothing here advances cardIndex; the event belongs to whichever card NextCard or
				// SetCurrentCard last made current.
				cardEvent = currentCard.eventPreFlip;
				currentTimeSlice = ETimeSlice.PreFlip;					
				// A snapshot is taken at the start of each card's PreFlip.
				SaveCreate();
			break;
			case ETimeSlice.Destroy:
				currentTimeSlice = ETimeSlice.PostCard;
			break;
			case ETimeSlice.PreFlip:
				cardEvent = currentCard.eventFlip;
				if(currentCard.category == ECardCategory.trap)
				{
					currentTimeSlice = ETimeSlice.Trap;
				}
				else if(currentCard.category == ECardCategory.temple)
				{
					currentTimeSlice = ETimeSlice.Temple;
				}
				else if(currentCard.category == ECardCategory.airdrop)
				{
					currentTimeSlice = ETimeSlice.AirDrop;
				}
				else if(currentCard.category == ECardCategory.clear)
				{
					currentTimeSlice = ETimeSlice.Clear;
				}
				else	
				{
					currentTimeSlice = ETimeSlice.PreCombat;	
				}
			break;
			case ETimeSlice.PreCombat:
				currentTimeSlice = ETimeSlice.Combat;
			break;
			case ETimeSlice.Temple:
				currentTimeSlice = ETimeSlice.Combat;
			break;
			case ETimeSlice.Combat:
				currentTimeSlice = ETimeSlice.PostCard;
			break;
			case ETimeSlice.Trap:
				if(CombatManager.combatList.Count > 0)
				{
					currentTimeSlice = ETimeSlice.Combat;
				}
				else
				{
					currentTimeSlice = ETimeSlice.PostCard;
				}
			break;
			case ETimeSlice.Clear:
				currentTimeSlice = ETimeSlice.PostCard;
			break;
		}

		if(currentTimeSlice == ETimeSlice.PreCombat)
		{
			if(currentCard.IsGuardian)
			{
				SoundManager.instance.StopMusicAll();
				SoundManager.instance.PlayMusic("MiniBoss_Theme", true);
			}
			else if(currentCard.category == ECardCategory.darkness)
			{
				SoundManager.instance.StopMusicAll();
				SoundManager.instance.PlayMusic("Darkness_Theme", true);
			}
			
			PlayerStealth();
		}

		// Reduce clock
		if(currentTimeSlice != ETimeSlice.PostCard && currentTimeSlice != ETimeSlice.PreFlip && currentTimeSlice != ETimeSlice.Combat)
		{
			ReduceGameTime(1);
		}

		// The card event fires after the slice change, music and time spend, so it sees the new
		// slice.
		if(cardEvent != null)
		{
			GameEventManager.Evaluate(cardEvent);
		}

		// Passive item and blessing effects run only in PreFlip, PreCombat, Trap and Clear.
		switch(currentTimeSlice)
		{
			case ETimeSlice.PreFlip:
				equipmentUseage = EEquipmentUseage.preFlip;
			break;
			case ETimeSlice.PreCombat:
				equipmentUseage = EEquipmentUseage.preCombat;
			break;
			case ETimeSlice.Trap:
				equipmentUseage = EEquipmentUseage.trap;
			break;
			case ETimeSlice.Clear:
				equipmentUseage = EEquipmentUseage.clear;
			break;
		}

		if(equipmentUseage != EEquipmentUseage.none)
		{
			EvaluatePassiveEquipment(EEquipmentType.item, equipmentUseage, GetGameCard());
			EvaluatePassiveEquipment(EEquipmentType.blessing, equipmentUseage, GetGameCard());
		}

		Debug.Log("TimeSlice: " + previousTimeSlice + " -> " + currentTimeSlice);
	}

	/// <summary>
	/// Jumps straight to PostCard, clearing the same flags as NextTimeSlice without firing events
	/// or spending time.
	/// </summary>
	public void EndTimeSlice()
	{
		CombatManager.combatStarted = false;
		TrapManager.trapStarted = false;
		updateTimeSlice = false;
		templeEvaluated = false;

		currentTimeSlice = ETimeSlice.PostCard;
	}

	public void SetTimeSlice(ETimeSlice timeSlice)
	{
		currentTimeSlice = timeSlice;
	}

	/// <summary>
	/// Builds the action list for the current slice, starting with buttonsCached. Equipment actions
	/// appear only when SelectEquipment finds something for that slice's useage. In combat the
	/// enemy position picks the melee or ranged set, and actions switched off through Action are
	/// left out; ones never registered count as enabled.
	/// </summary>
	public List<EGameAction> EvaluateActions()
	{
		List<EGameAction> actions = new List<EGameAction>();
		List<PlayerEquipment> availableEquipment = new List<PlayerEquipment>();
		
		actions.AddRange(buttonsCached);

		switch(currentTimeSlice)
		{
			case ETimeSlice.PreFlip:
				actions.Add(EGameAction.Wait);

				availableEquipment = SelectEquipment(EEquipmentState.active, EEquipmentType.item, EEquipmentUseage.preFlip, CurrentSubType);
				if(availableEquipment.Count > 0)
				{
					actions.Add(EGameAction.Item);
				}
				availableEquipment = SelectEquipment(EEquipmentState.active, EEquipmentType.blessing, EEquipmentUseage.preFlip, CurrentSubType);
				if(availableEquipment.Count > 0)
				{
					actions.Add(EGameAction.Blessing);
				}

				availableEquipment = SelectEquipment(EEquipmentState.active, EEquipmentType.weapon, EEquipmentUseage.ranged, CurrentSubType, allowEmpty:true);
				// Reload needs a limited-use ranged weapon below its maximum with a clip left;
				// allowEmpty lets empty weapons into the search.
				bool reloadAvailable = availableEquipment.Find(e => e.equipmentData.usesMax > 0 && e.uses < e.equipmentData.usesMax && e.clips > 0) != null;
						
				if(reloadAvailable)
				{
					actions.Add(EGameAction.Reload);
				}

			break;
			case ETimeSlice.PreCombat:
				actions.Add(EGameAction.Fight);

                availableEquipment = SelectEquipment(EEquipmentState.active, EEquipmentType.item, EEquipmentUseage.preCombat, CurrentSubType);
				if(availableEquipment.Count > 0)
				{
					actions.Add(EGameAction.Item);
				}
				availableEquipment = SelectEquipment(EEquipmentState.active, EEquipmentType.blessing, EEquipmentUseage.preCombat, CurrentSubType);
				if(availableEquipment.Count > 0)
				{
					actions.Add(EGameAction.Blessing);
				}
			break;
			case ETimeSlice.Clear:
				actions.Add(EGameAction.Continue);

				availableEquipment = SelectEquipment(EEquipmentState.active, EEquipmentType.item, EEquipmentUseage.clear, CurrentSubType);
                if(availableEquipment.Count > 0)
				{
					actions.Add(EGameAction.Item);
				}
			break;
			case ETimeSlice.AirDrop:
				actions.Add(EGameAction.AirDrop);
			break;
			case ETimeSlice.Trap:
				actions.Add(EGameAction.EnterTrap);

				availableEquipment = SelectEquipment(EEquipmentState.active, EEquipmentType.item, EEquipmentUseage.trap, CurrentSubType);
				if(availableEquipment.Count > 0)
				{
					actions.Add(EGameAction.Item);
				}
			break;
			case ETimeSlice.Temple:
				actions.Add(EGameAction.EnterTemple);
				actions.Add(EGameAction.SkipTemple);
			break;
			case ETimeSlice.Combat:
				
				if(CombatManager.currentPosition == EEnemyPosition.Melee)
				{
					actions.Add(EGameAction.MoveRanged);
					
					if(IsActionEnabled(EGameAction.Melee))
					{
						actions.Add(EGameAction.Melee);
					}
					if(IsActionEnabled(EGameAction.Item))
					{
                        availableEquipment = SelectEquipment(EEquipmentState.active, EEquipmentType.item, EEquipmentUseage.melee, CurrentSubType);
						if(availableEquipment.Count > 0)
						{
							actions.Add(EGameAction.Item);
						}
					}
					
					if(IsActionEnabled(EGameAction.DesperateShot))
					{
                        availableEquipment = SelectEquipment(EEquipmentState.active, EEquipmentType.weapon, EEquipmentUseage.ranged, CurrentSubType);
						if(availableEquipment.Count > 0)
						{
							actions.Add(EGameAction.DesperateShot);
						}
					}

					// Once the Enemy! tutorial module is done, the Melee! module is checked and
					// its check hides the HUD message; OnTutorialComplete shows it again.
					if(TutorialSystem.IsModuleComplete("Enemy!"))
					{
						TutorialSystem.CheckModule(() => {
							HudScreen hudScreen = UIManager.instance.GetScreen("HudScreen") as HudScreen;
							hudScreen.messageObject.SetActive(false);
							return true;
						}, "Melee!");
					}
				}	
				else if(CombatManager.currentPosition == EEnemyPosition.Ranged)
				{
					actions.Add(EGameAction.MoveMelee);

					if(IsActionEnabled(EGameAction.Ranged))
					{
						availableEquipment = SelectEquipment(EEquipmentState.active, EEquipmentType.weapon, EEquipmentUseage.ranged, CurrentSubType);
						if(availableEquipment.Count > 0)
						{
							actions.Add(EGameAction.Ranged);
						}
					}

					if(IsActionEnabled(EGameAction.Item))
					{
						availableEquipment = SelectEquipment(EEquipmentState.active, EEquipmentType.item, EEquipmentUseage.ranged, CurrentSubType);
						if(availableEquipment.Count > 0)
						{
							actions.Add(EGameAction.Item);
						}
					}

					if(TutorialSystem.IsModuleComplete("Enemy!"))
					{
						TutorialSystem.CheckModule(() => {
							HudScreen hudScreen = UIManager.instance.GetScreen("HudScreen") as HudScreen;
							hudScreen.messageObject.SetActive(false);
							return true;
						}, "Combat!");
					}
				}
				
				if(IsActionEnabled(EGameAction.Escape))
				{
					actions.Add(EGameAction.Escape);
				}
				
				break;
		}

		return actions;
	}

	/// <summary>
	/// Restores the HUD message that the Combat! and Melee! checks in EvaluateActions hid.
	/// </summary>
	public void OnTutorialComplete(BravoVel.Tutorial.Module completedModule)
	{
		switch(completedModule.Name)
		{
		case "Combat!":
			HudScreen combatScreen = UIManager.instance.GetScreen("HudScreen") as HudScreen;
			combatScreen.messageObject.SetActive(true);
			break;
		case "Melee!":
			HudScreen meleeScreen = UIManager.instance.GetScreen("HudScreen") as HudScreen;
			meleeScreen.messageObject.SetActive(true);
			break;
		default:
			break;
		}
	}

	public void OnTutorialSkip(BravoVel.Tutorial.Module currentModule)
	{
		// Do nothing
	}

    public void RefillItem(PlayerEquipment eq) {
		eq.uses = eq.equipmentData.usesMax;
	}

	/// <summary>
	/// Spends one clip to refill uses to the maximum; the remaining uses of the old clip are
	/// replaced, not added to, and with no clips nothing changes.
	/// </summary>
	public void ReloadWeapon(PlayerEquipment eq)
	{
		if(eq.clips > 0)
		{
			eq.uses = eq.equipmentData.usesMax;
			eq.clips--;
		}
	}

	/// <summary>
	/// Against a focused enemy the item is refused if that enemy lists it as invalid, or keeps a
	/// non-empty valid list without it; names compare case-insensitively.
	/// </summary>
	public void UseItem(PlayerEquipment equipment)
	{
		if(CombatManager.currentEnemy != null)
		{
			Enemy enemy = CombatManager.currentEnemy;

			if(enemy.invalidEquipment.Exists(eq => eq.name.ToLower() == equipment.name.ToLower()) ||
				(enemy.validEquipment.Count > 0 && !enemy.validEquipment.Exists(eq => eq.name.ToLower() == equipment.name.ToLower())))
			{
				CacheManager.Set("Equipment", LocalisationManager.Text(equipment.name));
				BufferManager.Add(new MessageCached(LocalisationManager.Text("Equipment_Disabled")));
				return;
			}
		}

		Debug.Log("Used Item: " + equipment.name);		
		GameEventManager.Evaluate(equipment.equipmentData.eventHit, EEquipmentState.active, EEquipmentType.item, stateData.useage, ECardCategory.all, null, string.Empty);
	}

    public void UseBlessing(PlayerEquipment equipment)
    {
        Debug.Log("Used Blessing: " + equipment.name);
        GameEventManager.Evaluate(equipment.equipmentData.eventHit, EEquipmentState.active, EEquipmentType.blessing, stateData.useage, ECardCategory.all, null, string.Empty);
    }
	#endregion
	
	#region Stats
	/// <summary>
	/// Dispatches on the runtime type of stat: EEnemyStat reads from ob as an Enemy, EPlayerStat
	/// from ob as a Player, and any other type or unlisted player stat gives 0. ob must match the
	/// stat kind or the cast throws.
	/// </summary>
	public int GetStatValue(object ob, object stat)
	{
		if(stat.GetType() == typeof(EEnemyStat))
		{
			Enemy enemy = (Enemy)ob;

			return enemy.GetStatValue((EEnemyStat)stat);
		}
		else if(stat.GetType() == typeof(EPlayerStat))
		{
			Player player = (Player)ob;
			EPlayerStat modStat = (EPlayerStat)stat;

			if(modStat == EPlayerStat.Endurance)
			{
				return player.enduranceValue;
			}
			else if(modStat == EPlayerStat.Equipment)
			{
				return player.equipmentValue;
			}
			else if(modStat == EPlayerStat.HtH)
			{
				return player.hthValue;
			}
			else if(modStat == EPlayerStat.Marksmanship)
			{
				return player.marksmanshipValue;
			}
			else if(modStat == EPlayerStat.Reflex)
			{
				return player.reflexValue;
			}
			else if(modStat == EPlayerStat.Wounds)
			{
				return player.woundsValue;
			}
			else if(modStat == EPlayerStat.Desperate)
			{
				return player.desperateShotValue;
			}
			else if(modStat == EPlayerStat.Arp)
			{
				return player.arpValue;
			}
			else if(modStat == EPlayerStat.Escape)
			{
				return player.escapeValue;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Takes the first modifier matching the stat and state; for active Arp with no modifier found,
	/// or one of value 0, the item's apVal is used. A null item gives 0.
	/// </summary>
	public int GetModValue(PlayerEquipment eq, EPlayerStat playerStat, EEquipmentState state)
	{
		int mod = 0;
		if(eq != null && eq.statModifiers.Exists(m => m.name.Equals(playerStat) && m.state.Equals(state)))
		{
			mod += eq.statModifiers.FirstOrDefault(m => m.name.Equals(playerStat) && m.state.Equals(state)).value;
		}

		if(eq != null && state == EEquipmentState.active && playerStat == EPlayerStat.Arp && mod == 0)
		{
			mod += eq.apVal;
		}
		
		return mod;
	}

	/// <summary>
	/// Updates the entry if the action is registered, otherwise registers it.
	/// </summary>
	public void Action(EGameAction name, bool enabled)
	{
		if(gameActions.Exists(a => a.name == name))
		{
			gameActions.Find(a => a.name == name).enabled = enabled;
		}
		else
		{
			current.gameActions.Add(new GameActionData(name, enabled));
		}
	}

	/// <summary>
	/// Unregistered actions count as enabled.
	/// </summary>
	public bool IsActionEnabled(EGameAction name)
	{
		if(gameActions.Exists(a => a.name == name))
		{
			GameActionData action = gameActions.Find(a => a.name == name);
			if(action.enabled)
			{
				return true;
			}
			else
			{
				return false;
			}
		}
		return true;
	}
	#endregion
	
	#region Save Game
	/// <summary>
	/// Encodes pairs as key,value; so {a:1, b:2} gives a,1;b,2; keys must not contain a comma or
	/// semicolon.
	/// </summary>
	static string CreateStringFromDictionary(Dictionary<string, int> map)
	{
		string final = string.Empty;
		foreach(KeyValuePair<string, int> pair in map)
		{
			final += pair.Key + "," + pair.Value + ";";
		}
		
		return final;
	}
	
	/// <summary>
	/// The empty piece after the last semicolon is skipped, and a repeated key keeps its last
	/// value.
	/// </summary>
	static Dictionary<string, int> CreateDictionaryFromString(string str)
	{
		Dictionary<string, int> map = new Dictionary<string, int>();
		string[] row = str.Split(';');
		foreach(string data in row)
		{
			if(string.IsNullOrEmpty(data))
			{
				continue;
			}
			
			string[] keyVal = data.Split(',');
			map[keyVal[0]] = int.Parse(keyVal[1]);
		}

		return map;
	}

	/// <summary>
	/// Snapshots current and Player.current by serialising each and parsing it back; both must be
	/// set.
	/// </summary>
	public static void SaveCreate()
	{
		saveStateGame = JsonWrapper.Deserialise<Game>(JsonWrapper.Serialise(current));
		saveStatePlayer = JsonWrapper.Deserialise<Player>(JsonWrapper.Serialise(Player.current));
	}

	/// <summary>
	/// Writes the game and player as one JSON payload and a separate metadata JSON under saveName.
	/// </summary>
	public static void SaveGame(string saveName, string date, Game game, Player player)
	{
		SaveData save = new SaveData(game, player);
		string jsonData = JsonWrapper.Serialise(save);

		SaveMeta meta = new SaveMeta(saveName, date, game, player);
		string metaJsonData = JsonWrapper.Serialise(meta);

		SaveLoad.Save(saveName, jsonData, metaJsonData);
	}

	/// <summary>
	/// An empty or missing save leaves everything as it was. Otherwise time scale returns to 1, and
	/// current and Player.current are set before LoadInitialise, which restores Player.current's
	/// equipment and buffs; the interface loads after state is rebuilt, then a fresh snapshot is
	/// taken. Music follows deckIndex 0 to 2; any other index leaves it silent.
	/// </summary>
	public static void LoadGame(string saveName)
	{
		string jsonData = SaveLoad.Load(saveName);
		
		if(string.IsNullOrEmpty(jsonData))
		{
			return;
		}

		Time.timeScale = 1;
		SaveData save = JsonWrapper.Deserialise<SaveData>(jsonData);
		current = save.game;
		Player.current = save.player;
		
		current.LoadInitialise(current.gameTime, current.gameDifficulty);
		
		InterfaceManager.instance.LoadGameState();

		SaveCreate();

		// Restore music
		SoundManager.instance.StopMusicAll();
		if(current.deckIndex == 0)
		{
			SoundManager.instance.PlayMusic("Jungle_Theme", true);
		}
		else if(current.deckIndex == 1)
		{
			SoundManager.instance.PlayMusic("City_Theme", true);
		}
		else if(current.deckIndex == 2)
		{
			SoundManager.instance.PlayMusic("Pyramid_Theme", true);
		}
	}

	/// <summary>
	/// Returns null when no metadata is stored under the name.
	/// </summary>
	public static SaveMeta LoadMeta(string saveName)
	{
		string jsonData = SaveLoad.LoadMeta(saveName);

		if(string.IsNullOrEmpty(jsonData))
		{
			return null;
		}

		return JsonWrapper.Deserialise<SaveMeta>(jsonData);
	}

	public static void DeleteGame(string saveName)
	{
		SaveLoad.Delete(saveName);
	}
	#endregion

	#region Score
	public void ResetScore(string scoreName)
	{
		scoreValues[scoreName] = 0;
	}
	
	/// <summary>
	/// Creates the entry at zero first. A PlayerScore change also flags the score display and
	/// advances the score achievement toward 10000 by the kill score of the card GetGameCard picks.
	/// </summary>
	public void IncreamentScore(string scoreName, int change)
	{
		if(!scoreValues.ContainsKey(scoreName))
		{
			scoreValues[scoreName] = 0;
		}

		scoreValues[scoreName] += change;
		
		if(scoreName == "PlayerScore")
		{
			updateScore = true;
			SetAchievement(Achievements.A_Score, GetGameCard().killScore, 10000);
		}
	}
	
	/// <summary>
	/// Unknown scores read as 0.
	/// </summary>
	public int GetScore(string scoreName)
	{
		if(!scoreValues.ContainsKey(scoreName))
		{
			return 0;
		}
		
		return scoreValues[scoreName];
	}
	#endregion

	/// <summary>
	/// Heavy is worth 3, Gun 2, Blessing and Special 0, and every other category 1.
	/// </summary>
	public static int GetCategoryPointValue(EEquipmentCategory category)
	{
		switch(category)
		{
		case EEquipmentCategory.Heavy:
			return 3;
		case EEquipmentCategory.Gun:
			return 2;
		case EEquipmentCategory.Blessing:
		case EEquipmentCategory.Special:
			return 0;
		default:
			return 1;
		}
	}
}
