/*
 * Runs character creation: showing stats, letting the player spend equipment points through the
 * slot, inventory and info sub-screens, and starting the game. SetCharacter loads the points and
 * starting items, and pointsLeft is the running balance that every add, swap and remove adjusts.
 * The tutorial system gates button visibility through CheckModule callbacks and the skip and
 * complete handlers. Starting the game runs, in order: a confirmation if points remain, a Classic
 * re-roll of the items, any upgrade overlay, the motion comic, and then the HUD or, in Classic,
 * the inventory screen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CharacterCreatorScreen : GameScreen, BravoVel.ITutorial
{
	public StatsSubScreen statsSubScreen;
	public CharSlotSubScreen slotSubScreen;
	public CharInventorySubScreen invSubScreen;
	public CharInfoSubScreen infoSubScreen;
	public UILabel equipmentPointsLeft;
	public UILabel equipmentPointsTotal;
	public UILabelAutoTranslate creationAuto;
	public UIButton startButton;
	public UIButton createCharacterButton;
	public Animator creationAnimation;
	public Animator inventoryAnimation;
	public GameObject equipPointsObject;
	public float AnimationWaitTime = 0.1f;

	private EEquipmentCategory currentSection;
	private EquipmentObjectLarge currentObject;
	private int pointsLeft = 0;

	public StatsSubScreen mobileStatsSubScreen;
	public UIButton firstStatsButton;
	public UIButton invBackButton;

	public GameObject createCharacterObject;

	public override void SetActive(bool b)
	{
		base.SetActive(b);
		if(b)
		{
			mainPanel.enabled = true;

			// Outside Classic, the create and first stats buttons appear at once only when the
			// "Tutorial" module is complete. Otherwise the CheckModule callback hides them, and
			// OnTutorialSkip or OnTutorialComplete brings them back.
			if(Game.current.gameDifficulty != EDifficultyLevel.Classic) {
				if(BravoVel.TutorialSystem.IsModuleComplete("Tutorial")) {
					if(createCharacterObject != null)
						createCharacterObject.SetActive(true);
					firstStatsButton.gameObject.SetActive(true);
				}
				else {
					BravoVel.TutorialSystem.CheckModule(()=>{
						if(createCharacterObject != null)
							createCharacterObject.SetActive(false);
						firstStatsButton.gameObject.SetActive(false);
						return true;
					}, "Tutorial");
				}
			}
			else {
				if(createCharacterObject != null)
					createCharacterObject.SetActive(true);
				firstStatsButton.gameObject.SetActive(true);
			}
			createCharacterButton.gameObject.SetActive(true);
			startButton.gameObject.SetActive(false);
			equipPointsObject.SetActive(false);
			
			creationAuto.SetTag(Game.current.gameDifficulty == EDifficultyLevel.Classic ? "Menu_Character_Info_Classic" : "Menu_Character_Info_Text", true);
			
			creationAnimation.StopPlayback();
			
			slotSubScreen.Refresh();
			
			InterfaceManager.instance.SetInterfaceObjectState(false);

			// A pending unlock name left in PlayerPrefs is shown once as a popup and then cleared.
			// If no Equipment has that name, the key is kept.
			string unlock = UnityEngine.PlayerPrefs.GetString("CHainsawWarrior2_Unlock", string.Empty);
			if(string.IsNullOrEmpty(unlock) == false)
			{
				Equipment item = Equipment.equipment.Find(e=>e.name == unlock);
				if(item != null)
				{
					GameEventOverlay popup = (GameEventOverlay)UIManager.instance.GetOverlay("Sub_MainGame_Popup");
					popup.SetOverlayTexture("Popup_Unlock_Title", "Popup_Unlock_Text", 
					                        "Images/Equipment/"+item.image, null);
					popup.AddTextParams("%equipment", item.name, true);
					UnityEngine.PlayerPrefs.SetString("CHainsawWarrior2_Unlock", string.Empty);
					UIManager.instance.ShowOverlay(popup, -1f);
				}
			}
		}
	}
	public override void Setup()
	{
		base.Setup();

		slotSubScreen.ClearEquipment();
	}
	public override void AddEventDelegates()
	{
		EventDelegate.Add(startButton.onClick, StartGameClicked);
		EventDelegate.Add(createCharacterButton.onClick, StartCharacterCreation);

		// Set equipment callbacks
		invSubScreen.SetEquipmentCallback(SetInfo);
		invSubScreen.SetRemoveCallback(RemoveCurrentEquipment);
		infoSubScreen.SetEquipmentCallback(SetEquipment);
		infoSubScreen.SetCloseCallback(OnClickCloseInfo);

		BravoVel.TutorialSystem.RegisterInterface(this);

		if(firstStatsButton != null)
			EventDelegate.Add(firstStatsButton.onClick, ShowEquipment);

		if(invBackButton != null)
			EventDelegate.Add(invBackButton.onClick, OnClickInventoryBack);
	}
	public override void RemoveEventDelegates()
	{
		EventDelegate.Remove(startButton.onClick, StartGameClicked);
		EventDelegate.Remove(createCharacterButton.onClick, StartCharacterCreation);

		invSubScreen.RemoveCallbacks();
		infoSubScreen.RemoveCallbacks();

		if(firstStatsButton != null)
			EventDelegate.Remove(firstStatsButton.onClick, ShowEquipment);

		if(invBackButton != null)
			EventDelegate.Remove(invBackButton.onClick, OnClickInventoryBack);
	}

	private void StartCharacterCreation()
	{
		if(createCharacterObject != null)
			createCharacterObject.SetActive(false);
		firstStatsButton.gameObject.SetActive(false);
		SetActiveSubScreen(statsSubScreen);
		// EndOfAnimation waits a frame plus AnimationWaitTime before enabling the add buttons from
		// pointsLeft.
		StartCoroutine(EndOfAnimation());
	}
	private IEnumerator EndOfAnimation()
	{
		yield return null;
		yield return new WaitForSeconds(AnimationWaitTime);
		slotSubScreen.UpdateAddButtons(pointsLeft);
		// The first stats button returns here only when "Character Creation" is complete.
		// Otherwise that module starts, and the chain in OnTutorialComplete shows the button after
		// "Skills and Blessings".
		if(BravoVel.TutorialSystem.IsModuleComplete("Character Creation")) {
			firstStatsButton.gameObject.SetActive(true);
		}
		else {
			BravoVel.TutorialSystem.CheckModule(()=>{
				return true;
			}, "Character Creation");
		}
	}
	private void ShowEquipment()
	{
		// Show Inventory Screen
		slotSubScreen.ShowSubScreen();
		bool buttonState = true;
		// buttonState is read right after CheckModule returns, so the start button stays hidden
		// only if the callback runs during that call. OnTutorialComplete shows the button when
		// "Inventory" finishes.
		if(!BravoVel.TutorialSystem.IsModuleComplete("Inventory")) {
			BravoVel.TutorialSystem.CheckModule(()=>{
				buttonState = false;
				return true;
			}, "Inventory");
		}
		startButton.gameObject.SetActive(buttonState);
		mobileStatsSubScreen.SetPlayerStats(Player.current);
		mobileStatsSubScreen.ShowSubScreen();

		equipPointsObject.SetActive(true);
	}
	
	private IEnumerator EndOfSecondAnimation()
	{
		yield return null;
		yield return new WaitForSeconds(inventoryAnimation.GetCurrentAnimationClipState(0).Length);
		
		creationAuto.SetTag(Game.current.gameDifficulty == EDifficultyLevel.Classic ? "Menu_Character_Equipment_Classic" : "Menu_Character_Equipment_Text", true);
		equipPointsObject.SetActive(true);
		startButton.gameObject.SetActive(true);
	}

	private void StartGameClicked()
	{
		// Unspent points trigger a confirmation first, with SetUpgrades passed as its first
		// callback.
		if(pointsLeft == 0)
		{
			SetUpgrades();
		}
		else
		{
			ConfirmOverlay confirm = (ConfirmOverlay)UIManager.instance.GetOverlay("Confirm_Overlay");
			confirm.SetCallbacks(SetUpgrades, null);
			confirm.ShowLocalised("Menu_ConfirmTitle", "Menu_Character_Confirm", "UI_Action_No", "UI_Action_Yes");
		}
	}

	private void SetUpgrades()
	{
		// Classic swaps the chosen items for random ones of the same categories before upgrades
		// are offered, so the upgrade targets come from the re-rolled list.
		if(Game.current.gameDifficulty == EDifficultyLevel.Classic)
			SetClassicPlayerEquipment();

		List<PlayerEquipment> upgrades = Player.GetUpgrades();
		// Both branches end in PlayComic; the overlay calls it as its finished callback once every
		// upgrade is applied or skipped.
		if(upgrades != null && upgrades.Count > 0)
		{
			// Has special upgrade
			UpgradeOverlay overlay = (UpgradeOverlay)UIManager.instance.GetOverlay("Sub_Upgrade");
			overlay.SetUpgrades(upgrades);
			overlay.SetFinishedCallback(PlayComic);
			UIManager.instance.ShowOverlay(overlay, -1f);
		}
		else
		{
			// No specials, continue as normal
			PlayComic();
		}
	}

	private void PlayComic()
	{
		// Disabling the panel hides this screen while the comic plays; EnterHud runs when the
		// comic completes.
		mainPanel.enabled = false;
		MotionComicManager.instance.PlayComic(0, EnterHud, Game.current.gameDifficulty != EDifficultyLevel.Classic);
	}

	private void EnterHud()
	{
		// Add equipment
		List<PlayerEquipment> currentEquipment = new List<PlayerEquipment>(Player.current.currentEquipment);

		// The copy above is needed because the live list is cleared and refilled here. Each item
		// is re-added through Player.AddEquipment instead of the direct list adds used during
		// creation.
		Player.current.currentEquipment.Clear();
		foreach(PlayerEquipment pe in currentEquipment)
		{
			Player.AddEquipment(pe);
		}
		if(Game.current.gameDifficulty == EDifficultyLevel.Classic)
		{
			InventoryScreen screen = UIManager.instance.GetScreen("Inventory_PC_Panel") as InventoryScreen;
			screen.SetEquipment(Player.current.currentEquipment);
			screen.SetShowPopup(true);
			UIManager.instance.SetActiveScreen(screen, 0f, 0f, null, false);
		}
		else
		{
			UIManager.instance.SetActiveScreen("HudScreen", 0f, 0f, null);
		}
	}

	private void OnClickInventoryBack()
	{
		slotSubScreen.ShowSubScreen();
		mobileStatsSubScreen.ShowSubScreen();
		slotSubScreen.Refresh();
		startButton.gameObject.SetActive(true);
	}

	private void OnClickCloseInfo()
	{
		startButton.gameObject.SetActive(true);
	}
	
	public void SetInventory(EEquipmentCategory section, EquipmentObjectLarge ob = null)
	{
		// These record which slot is being edited, so SetEquipment and RemoveCurrentEquipment can
		// act on it after the player picks.
		currentObject = ob;
		currentSection = section;
		
		List<PlayerEquipment> equipmentList;
		string title;
		bool isChainsaw = false;

		bool isClassic = Game.current.gameDifficulty == EDifficultyLevel.Classic;

		// Outside Classic, tapping an equipped chainsaw lists only chainsaws. Every other case
		// lists the section's category with chainsaws removed. Hidden items are dropped in both
		// cases.
		if(isClassic == false && ob != null && ob.equipment.equipmentData.name.Contains("Chainsaw"))
		{
			isChainsaw = true;
			title = "UI_Chainsaw";
			equipmentList = Game.current.allEquipment.FindAll(e=>e.name.Contains("Chainsaw"));
		}
		else
		{
			isChainsaw = false;
			title = "UI_" + section.ToString();
			equipmentList = Game.current.allEquipment.FindAll(e=>e.category == section);
		}

		if(isChainsaw == false)
		{
			equipmentList.RemoveAll(e=>e.name.Contains("Chainsaw"));
		}

		equipmentList.RemoveAll(e=>e.equipmentData.hidden);
		
		invSubScreen.SetTitle(title);
		// The "none" option appears only when replacing an existing item that is neither Special
		// nor a chainsaw.
		invSubScreen.SetButtonState(section != EEquipmentCategory.Special && isChainsaw == false && ob != null);
		invSubScreen.SetEquipment(equipmentList, isClassic);
		// A new slot gives no credit, so choices are limited by pointsLeft alone.
		invSubScreen.SetDisabledStates((currentObject == null ? 0 : currentObject.equipment.cost), pointsLeft);

		// Hide info screen if shown
		HideSubScreen("Info");
		// Hide if already there, reposition, and show
		SetActiveSubScreen(invSubScreen);

		// If clicked on an item, then show the info.
		if(ob != null)
		{
			SetInfo(ob.equipment);
		}
	}
	
	public void SetInfo(PlayerEquipment pe)
	{
		if(pe == null)
			return;
		if(Game.current.gameDifficulty == EDifficultyLevel.Classic) {
			infoSubScreen.SetEquipmentClassic(pe);
		}
		else {
			infoSubScreen.SetEquipment(pe);
		}
		infoSubScreen.ShowSubScreen();
		// The start button stays hidden while the info panel is open; closing the panel or picking
		// an item shows it again.
		startButton.gameObject.SetActive(false);
	}
	
	public void SetEquipment(PlayerEquipment pe)
	{
		// Swapping refunds the old item before charging the new one: with 4 points left, replacing
		// a 2-point item by a 3-point one gives 4 + 2 - 3 = 3. A null pick on an existing slot
		// removes its entry and keeps the refund.
		if(currentObject != null)
		{
			Player.current.currentEquipment.Remove(currentObject.equipment);
			pointsLeft += currentObject.equipment.cost;
			if(pe != null)
			{
				if(Game.current.gameDifficulty == EDifficultyLevel.Classic) {
					currentObject.SetDataClassic(pe);
				}
				else {
					currentObject.SetData(pe);
				}

				Player.current.currentEquipment.Add(pe);
				pointsLeft -= pe.cost;
			}
			else {
				slotSubScreen.RemoveEquipment(currentSection, currentObject);
			}
			currentObject = null;
		}
		else if(pe != null)
		{
			// A pick with no slot being edited is charged and becomes a new entry in
			// currentSection.
			Player.current.currentEquipment.Add(pe);
			pointsLeft -= pe.cost;
			slotSubScreen.AddEquipment(pe, currentSection, null);
		}

		slotSubScreen.ShowSubScreen();
		mobileStatsSubScreen.ShowSubScreen();
		startButton.gameObject.SetActive(true);

		slotSubScreen.UpdateAddButtons(pointsLeft);
		equipmentPointsLeft.text = pointsLeft.ToString();
	}
	
	public void RemoveCurrentEquipment()
	{
		// With no slot being edited there is nothing to refund or remove.
		if(currentObject == null)
			return;
		
		PlayerEquipment playerEquip = currentObject.equipment;
		Player.current.currentEquipment.Remove(playerEquip);
		pointsLeft += playerEquip.cost;
		slotSubScreen.RemoveEquipment(currentSection, currentObject);
		
		currentObject = null;
		invSubScreen.HideSubScreen();
		infoSubScreen.HideSubScreen();
		slotSubScreen.ShowSubScreen();
		startButton.gameObject.SetActive(true);
		slotSubScreen.UpdateAddButtons(pointsLeft);
		equipmentPointsLeft.text = pointsLeft.ToString();
	}

	private void SetClassicPlayerEquipment()
	{
		List<PlayerEquipment> newEquipment = new List<PlayerEquipment>();
		Dictionary<EEquipmentCategory, List<PlayerEquipment>> newEquipmentMap = new Dictionary<EEquipmentCategory, List<PlayerEquipment>>();

		// Build category maps
		foreach(PlayerEquipment equip in Game.current.allEquipment)
		{
			// Only the base "Equipment_Chainsaw" enters the pool; picking it is replaced below by
			// a random chainsaw that is not still locked.
			if(equip.name.Contains("Chainsaw") && equip.name != "Equipment_Chainsaw")
				continue;

			// Skip if locked and not unlocked in store.
			if(equip.locked && BravoVel.StatsAndAchievements.instance.GetIntStat("Unlock_"+equip.name) < 1)
				continue;

			if(!newEquipmentMap.ContainsKey(equip.category))
				newEquipmentMap[equip.category] = new List<PlayerEquipment>();

			newEquipmentMap[equip.category].Add(equip);
		}

		// Build new list as randomly as first
		foreach(PlayerEquipment inv in Player.current.currentEquipment)
		{
			// Integer Random.Range excludes the upper bound, so rand indexes the category's
			// remaining pool. Each current item is replaced by one of its own category.
			int rand = UnityEngine.Random.Range(0,newEquipmentMap[inv.category].Count);

			PlayerEquipment toAdd = newEquipmentMap[inv.category][rand];
			// Remove this item from the map, so we don't get repeats.
			newEquipmentMap[inv.category].RemoveAt(rand);

			if(toAdd.name == "Equipment_Chainsaw")
			{
				// Get available chainsaw list
				List<PlayerEquipment> chainsawList = Game.current.allEquipment.FindAll(e=>e.name.Contains("Chainsaw"));
				// remove chainsaws that are locked and not unlocked in store
				chainsawList.RemoveAll(c=>c.locked && BravoVel.StatsAndAchievements.instance.GetIntStat("Unlock_"+c.name) < 1);

				// Get a random chainsaw from list
				toAdd = chainsawList[UnityEngine.Random.Range(0,chainsawList.Count)];
			}

			newEquipment.Add(toAdd);
		}
		// The re-rolled list replaces the player's list outright, so the picks made on this screen
		// are discarded.
		Player.current.currentEquipment = newEquipment;
	}
	
	public void OnTutorialSkip(BravoVel.Tutorial.Module currentModule)
	{
		// Skipping "Tutorial" restores both buttons hidden by the SetActive callback, whereas
		// completing it restores only createCharacterObject.
		switch(currentModule.Name)
		{
		case "Tutorial":
			if(createCharacterObject != null)
				createCharacterObject.SetActive(true);
			firstStatsButton.gameObject.SetActive(true);
			break;
		}
	}
	
	public void OnTutorialComplete(BravoVel.Tutorial.Module completedModule)
	{
		switch(completedModule.Name)
		{
		case "Tutorial":
			if(createCharacterObject != null)
				createCharacterObject.SetActive(true);
			break;
		// Each completed module starts the next: Character Creation, Wounds, Resistance, Combat
		// Stats, then Skills and Blessings, which shows the first stats button again.
		case "Character Creation":
			BravoVel.TutorialSystem.CheckModule(()=>{
				return true;
			}, "Wounds");
			break;
		case "Wounds":
			BravoVel.TutorialSystem.CheckModule(()=>{
				return true;
			}, "Resistance");
			break;
		case "Resistance":
			BravoVel.TutorialSystem.CheckModule(()=>{
				return true;
			}, "Combat Stats");
			break;
		case "Combat Stats":
			BravoVel.TutorialSystem.CheckModule(()=>{
				return true;
			}, "Skills and Blessings");
			break;
		case "Skills and Blessings":
			// Show inventory.
			firstStatsButton.gameObject.SetActive(true);
			break;
		case "Inventory":
			startButton.gameObject.SetActive(true);
			break;
		}
	}
	
	public void SetCharacter()
	{
		// Set Stats
		statsSubScreen.SetPlayerStats(Player.current);
		// Both labels start at the player's full equipmentValue, which also becomes the starting
		// pointsLeft.
		equipmentPointsTotal.text = Player.current.equipmentValue.ToString();
		equipmentPointsLeft.text = Player.current.equipmentValue.ToString();
		pointsLeft = Player.current.equipmentValue;
		Player.current.currentEquipment.Clear();
		
		// Add standard starting equipment (Laserlance and fists)
		PlayerEquipment pe = null;
		// Starting items go straight into the list without charging points. Only the LaserLance
		// and, outside Classic, the Chainsaw get slot entries.
		pe = Game.current.allEquipment.Find(e=>e.name=="Equipment_Fist");
		Player.current.currentEquipment.Add(pe);
		
		pe = Game.current.allEquipment.Find(e=>e.name=="Equipment_LaserLance");
		Player.current.currentEquipment.Add(pe);
		slotSubScreen.AddEquipment(pe, EEquipmentCategory.Special, null);

		if(Game.current.gameDifficulty != EDifficultyLevel.Classic) {
			// Add Chainsaw if not classic
			pe = Game.current.allEquipment.Find(e=>e.name=="Equipment_Chainsaw");
			Player.current.currentEquipment.Add(pe);
			// This sets the cost on the entry found in Game.current.allEquipment. At 0, removing
			// or swapping the starting chainsaw refunds nothing; in Classic the entry costs 1.
			pe.cost = 0;
			slotSubScreen.AddEquipment(pe, EEquipmentCategory.HtH, null);
		}
		else {
			// Set cost to 1
			pe = Game.current.allEquipment.Find(e=>e.name=="Equipment_Chainsaw");
			pe.cost = 1;
		}
		
		slotSubScreen.UpdateAddButtons(pointsLeft);
	}
}
