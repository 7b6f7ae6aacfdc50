/*
 * Loads the game's static data as the scene wakes: localisation, equipment, blessings and buffs;
 * every card, enemy and trap into allCards; and each mission's decks and navigation, keyed by
 * difficulty. It then sets up the mobile stats service. Start sets up comics and the UI and hides
 * the card, deck and dice, which GameSetActive always shows or hides together.
 */
using System.Collections.Generic;
using UnityEngine;
using BravoVel;

public class Main : MonoBehaviour
{
	public static Main instance;

	public int sunsetTime = 60;
	public List<CardBase> allCards = new List<CardBase>();
	public Dictionary<EDifficultyLevel, List<Deck>> deckLookup = new Dictionary<EDifficultyLevel, List<Deck>>();
	public Dictionary<EDifficultyLevel, Deck> navigationLookup = new Dictionary<EDifficultyLevel, Deck>();

	void Awake()
	{
		instance = this;

		LocalisationManager.Initialise();

		Equipment.LoadEquipment(XMLManager.LoadXMLData<EquipmentData>("equipment", "Data/Equipment/"));
		Equipment.LoadBlessings(XMLManager.LoadXMLData<BlessingData>("blessings", "Data/Equipment/"));
		Equipment.LoadBuffs(XMLManager.LoadXMLData<BuffData>("buffs", "Data/Equipment/"));

		allCards.AddRange(XMLManager.LoadXMLData<CardData>("cards", "Data/Cards/").cards);
		allCards.AddRange(XMLManager.LoadXMLData<EnemyData>("enemies", "Data/Cards/").InitialiseEnemies());
		allCards.AddRange(XMLManager.LoadXMLData<TrapData>("traps", "Data/Cards/").traps);

		foreach (Mission mission in XMLManager.LoadXMLData<MissionData>("missions", "Data/Missions/").missions)
		{
			// A later mission with the same difficulty replaces an earlier one's decks and
			// navigation.
			deckLookup[mission.difficulty] = mission.decks;
			navigationLookup[mission.difficulty] = mission.navigation;
		}

		new StatsAndAchievementsMobile().Initialize();
	}

	void Start()
	{
		FindObjectOfType<MotionComicManager>().Initialise();
		UIManager.instance.Initialise();
		GameSetActive(false);
	}

	public void CreateNewGame(EDifficultyLevel difficulty)
	{
		GameSetActive(false);
		// The world is hidden before the new Game is initialised.
		new Game().NewInitialise(120, difficulty);
	}

	public void GameSetActive(bool active)
	{
		InterfaceManager.instance.cardObject.gameObject.SetActive(active);
		InterfaceManager.instance.deckObject.gameObject.SetActive(active);
		CDiceManager.instance.diceRoller.gameObject.SetActive(active);
	}

	public void ChangeMusic()
	{
		SoundManager.instance.StopMusicAll();
		// The theme is named after the deck type; e.g. type X plays "X_Theme".
		SoundManager.instance.PlayMusic(InterfaceManager.GetDeckType() + "_Theme", true);
	}
}
