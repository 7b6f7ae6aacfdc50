/*
 * Connects the game state in Game.current to the on-screen card, deck, HUD, dice cameras and popup
 * overlays. Button presses come in through ButtonClicked, which starts combat, traps, temples or
 * an equipment list. Most branches then clear the message, hide the buttons and call
 * PlayNextAnimation. PlayNextAnimation plays one queued animation per call and is also subscribed
 * to Game.PlayAnimationEvent. Once the queue is empty it refreshes stats and handles game over,
 * time-slice changes, enemy selection and overlays, then resets the per-turn flags. Cards advance
 * through FirstCard, NextCard and EvaluateProgress, and a motion comic plays between decks before
 * NextDeck runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using BravoVel;

public class InterfaceManager : MonoBehaviour
{

	/// <summary>
	/// Awake sets this with no duplicate check, so the copy that woke last is the one returned.
	/// </summary>
	public static InterfaceManager instance = null;

	//Public
	//	Inputs
	public CardObject cardObject;
	/// <summary>
	/// Receives the remaining-card count, deck number and region name from SetDeckProgress.
	/// </summary>
	public DeckObject deckObject;

	/// <summary>
	/// SetInterfaceObjectState switches these three cameras on and off together.
	/// </summary>
	public Camera cameraCard;
	public Camera cameraDeck;
	public Camera cameraDice;

	public GameObject effectTargetObject;
	public GameObject effectScreenObject;

	/// <summary>
	/// comicPlaying and inputRestricted both feed IsInputRestricted, and isAnimating makes
	/// ButtonClicked ignore input; ResetChecks clears the last two once the animation queue is
	/// empty.
	/// </summary>
	public bool comicPlaying = false;
	public bool inputRestricted = false;
	public bool isAnimating = false;


	//Private
	EGameAction currentGameAction = EGameAction.None;

	/// <summary>
	/// Filled lazily by the hud property.
	/// </summary>
	HudScreen hudScreen = null;
	/// <summary>
	/// Filled in CoInitialise and keyed by each entry's type, so a later entry with the same type
	/// replaces an earlier one.
	/// </summary>
	private Dictionary<EGameAction, UIButtonData> actionLookup = new Dictionary<EGameAction, UIButtonData> ();
	// Data on all possible actions.

	private Dictionary<string, Texture2D> texMap = new Dictionary<string, Texture2D>();
	// Cached loaded textures.

	// Accessors \\

	public Transform EffectTarget { get { return effectTargetObject.transform; } }
	public Transform ScreenTarget { get { return effectScreenObject.transform; } }

	// Accessors -> Properties \\

	public HudScreen hud
	{
		get 
		{
			// The first read fetches the screen from UIManager and caches it; while the fetch
			// yields null, every read asks again.
			if (hudScreen == null) {
				hudScreen = (HudScreen)UIManager.instance.GetScreen ("HudScreen");			
			}
			return hudScreen;
		}
		set
		{
			// Setting null makes the next read fetch the screen again.
			hudScreen = value;
		}
	}

	//Unity
	void Awake()
	{
		instance = this;
		// Loading is deferred to a coroutine, so GetActionData returns null until at least one
		// frame has passed.
		StartCoroutine(CoInitialise());
	}

	IEnumerator CoInitialise()
	{
		// Waits one frame before reading the action data.
		yield return null;

		ActionData ad = XMLManager.LoadXMLData<ActionData> ("actions", "Data/");
		foreach (UIButtonData data in ad.actions) {
			actionLookup [data.type] = data;
		}

		// Each PlayAnimationEvent raised by Game moves the animation queue on by one step.
		Game.PlayAnimationEvent += PlayNextAnimation;
	}

	/// <summary>
	/// Only stops playback; the isAnimating and inputRestricted flags keep their values.
	/// </summary>
	public void Reset()
	{
		AnimationManager.instance.Stop ();
	}

	/// <summary>
	/// The order matters: stats and ticks first, then FirstCard picks and shows the current card,
	/// then SetupCardObject prepares the card object and deck progress for it.
	/// </summary>
	public void Initialise()
	{	
		UpdateHUD ();
		FirstCard();
		SetupCardObject ();
	}

	/// <summary>
	/// Copies three status values, three skill values and the buff list from Player.current into
	/// the HUD.
	/// </summary>
	public void SetPlayerStats()
	{
		Player player = Player.current;
		hud.SetStatData(EPlayerStat.Wounds, player.wounds);
		hud.SetStatData(EPlayerStat.Radiation, player.radiation);
		hud.SetStatData(EPlayerStat.Venom, player.venom);
		hud.SetStatData(EPlayerStat.Marksmanship, player.marksmanshipValue);
		hud.SetStatData(EPlayerStat.Reflex, player.reflexValue);
		hud.SetStatData(EPlayerStat.HtH, player.hthValue);

        hud.SetBuffs(player.playerBuffs);
	}

	public UIButtonData GetActionData(EGameAction action)
	{
		// Returns null for actions missing from the loaded data.
		if (actionLookup.ContainsKey (action))
			return actionLookup [action];
		return null;
	}

	public void UpdateScore(float score)
	{
	}

	/// <summary>
	/// Records the end type, awards achievements, opens the end screen and clears the combat state.
	/// </summary>
	public void GameOver(EGameOver type)
	{
		Debug.Log("Game Over: " + type.ToString());
		Game.current.AddGameEndStat(type);
		// A win awards an achievement chosen by difficulty, and difficulties not listed award
		// none. Any other end type counts as a loss.
		if (type == EGameOver.Darkness_Win)
		{
			switch (Game.current.gameDifficulty){
			case EDifficultyLevel.Normal:
				Game.current.SetAchievement(Achievements.A_Normal, 0, 0);
				break;
			case EDifficultyLevel.Classic:
				Game.current.SetAchievement(Achievements.A_Masochist, 0, 0);
				break;
			case EDifficultyLevel.Hard:
				Game.current.SetAchievement(Achievements.A_Hard, 0, 0);
				break;
			}
		}
		else
		{			
			// Any game you lose on the first deck counts, no matter your score.
			if (Game.current.deckIndex == 0)
			{
				Game.current.SetAchievement(Achievements.A_It_Gets_Worse_Here_Everyday, 0, 0);
			}

			Game.current.SetAchievement(Achievements.A_Welcome_To_Die, 0, 0);

			Game.current.SetAchievement(Achievements.A_Make_Your_Time, 1, 100);
		}

		UIManager.instance.SetActiveScreen("EndScreen_Panel_PC", 0.0f, 0.0f, null);

		Game.current.ClearAnimations();
		// Setting this back to None stops PlayNextAnimation, which checks it, from calling
		// GameOver again.
		Game.current.gameOverType = EGameOver.None;
		CombatManager.Reset ();
	}

	public void SetOverlayType(EOverlayType type)
	{
		Game.current.SetOverlayType(type);
	}

	/// <summary>
	/// Returns early, showing nothing and leaving the pending overlay type set, when there is no
	/// game, the needed data is null or the type is not handled.
	/// </summary>
	public void ShowOverlay(EOverlayType type)
	{	
		Game game = Game.current;
		if (game == null)
			return;
		
		GameEventOverlay overlay = (GameEventOverlay)UIManager.instance.GetOverlay("Sub_MainGame_Popup");

		switch (type)
		{
			case EOverlayType.Blessing:
			{
				if (game.currentBlessing == null)
				{
					Debug.Log("Logic Error: Blessing is null");
					return;
				}

				// The first blessing of a game bumps the BlessingMovie score from 0 and plays a
				// comic; later blessings only change the music.
				if (game.GetScore("BlessingMovie") == 0)
				{
					game.IncreamentScore("BlessingMovie", 1);
					MotionComicManager.instance.PlayComic(3, null);
				}
				else
				{
					Main.instance.ChangeMusic();
				}

				Equipment blessing = game.currentBlessing.equipmentData;

				overlay.SetOverlaySprite("UI_Overlay_Blessing_Title", blessing.description.localisedText[0].text, blessing.image + "_Large", "Blessing");
				overlay.ResetInterface = true;
				break;

			}
			case EOverlayType.Region:
			{			
				// The region name builds the resource keys, so deck 1 gives
				// "UI_Overlay_City_Title" and "Card_Image_City_Back".
				string region 		= GetDeckType();
				string overlayTitle = "UI_Overlay_" + region;
				overlay.SetOverlaySprite(overlayTitle + "_Title", overlayTitle, "Card_Image_" + region + "_Back", null);
			
				// The first deck sets up the interface, and later decks reset it.
				if (Game.current.deckIndex == 0)
				{
					overlay.SetupInterface = true;
				}
				else
				{
					overlay.ResetInterface = true;
				}
				break;
			}
			case EOverlayType.ItemGained:
			{
				if (game.unlockedEquipment == null)
				{
					return;
				}

				string name = game.unlockedEquipment.name;

				// One equipment name gets its own text key; every other name shares the generic
				// one.
				string text = (name == "Equipment_Jaguar") ? "Popup_Unlock_Text_Jaguar" : "Popup_Unlock_Text";

				overlay.SetOverlayTexture("Popup_Unlock_Title", text, "Images/Equipment/" + game.unlockedEquipment.image, null);
				overlay.AddTextParams("%equipment", name);
				overlay.ResetInterface = true;

				break;
			}
			case EOverlayType.ItemBroken:
			{
				if (game.currentBrokenWeapon == null)
				{
					return;
				}

				string name = game.currentBrokenWeapon.equipmentData.name;
				string text = (name == "Equipment_LaserLance") ? "Popup_Broken_Text_Laser" : "Popup_Broken_Text";

				overlay.SetOverlayTexture("Popup_Broken_Title", text, "Images/Equipment/" + game.currentBrokenWeapon.equipmentData.image, null);
				
				overlay.AddTextParams("%equipment", game.currentBrokenWeapon.equipmentData.name);
				overlay.ResetInterface = true;

				break;
			}
			default:
				return;
		}

		// Turns off the card, deck and dice cameras, hides HUD elements and sets inputRestricted
		// before the overlay opens.
		SetInterfaceObjectState(false);
		UIManager.instance.ShowOverlay(overlay);

		// Clearing the type after showing keeps the same overlay from opening again on the next
		// pass.
		Game.current.SetOverlayType(EOverlayType.None);
		Game.current.ResetOverlayStats();
	}

	//Input
	public void HideButtons()
	{
		hud.HideButtons ();
	}

	public void HideWeapons()
	{
		hud.HideWeapons ();
	}

	/// <summary>
	/// The dice are reset and the weapon list hidden before the buttons valid for the current state
	/// are shown.
	/// </summary>
	public void ShowButtons()
	{
		CDiceManager.instance.ResetDice ();
		List<EGameAction> actions = Game.current.EvaluateActions ();
		hud.HideWeapons ();
		hud.ShowButtons (actions);
	}

	/// <summary>
	/// Cases that break fall through to the shared tail (clear message, hide buttons, play next
	/// animation). Cases that return either do that work themselves or leave the HUD waiting on an
	/// equipment choice.
	/// </summary>
	public void ButtonClicked(EGameAction type)
	{
		// Presses are dropped while an animation is running.
		if (isAnimating)
			return;
		switch (type)
		{
			case EGameAction.Wait:
			{
				Game.current.Wait();
				break;
			}
			case EGameAction.MoveMelee:
				case EGameAction.MoveRanged:
			{
				ClearMessage ();
				CombatManager.ChangePosition ();
				HideButtons ();
				PlayNextAnimation();
				return;
			}
			case EGameAction.Fight:
			{
				// The time slice is advanced before combat starts, and the current card is cast to
				// Enemy, so it must be one here.
				NextTime();
				CombatManager.StartNewCombat (Game.current, Player.current, Game.current.currentCard.IsGuardian);
				CombatManager.AddToCombat ((Enemy)Game.current.currentCard);
				break;	
			}
			case EGameAction.EnterTrap:
			{
				TrapManager.StartTrap (Game.current, Player.current, (Trap)Game.current.currentCard); 
				break;
			}
			case EGameAction.EnterTemple:
			{
				NextTime();
				Game.current.StartTemple();
				break;
			}
			case EGameAction.Hide:
			case EGameAction.SkipTemple:
			case EGameAction.SkipTrap:
			{
				// Hiding and both skips share Skip, which ends the slice and hides the card
				// without checking deck progress.
				Skip();
				break;
			}
			case EGameAction.Continue:
			{
				EndTime();
				break;
			}
			case EGameAction.AirDrop:
			{
                PlayerEquipment eq = Player.current.currentEquipment.Find(e=> e.name == "Equipment_LaserLance");
                bool replenish = false;
				// A missing or broken laser lance is swapped for a fresh copy, and one with zero
				// uses is refilled to usesMax. Either way, replenish is passed to the dump screen.
				if (eq == null || eq.broken)
				{
                    Player.RemoveEquipment(eq);

                    Equipment eqData = Equipment.equipment.Find(e => e.name == "Equipment_LaserLance");
                    Player.AddEquipment(new PlayerEquipment(eqData));
                    replenish = true;
				}
				else if(eq.uses == 0)
				{
					eq.uses = eq.equipmentData.usesMax;
                    replenish = true;
                }

                DumpScreen dump = (DumpScreen)UIManager.instance.GetScreen("Dump_PC_Panel");
                dump.SetEquipment(Player.current.currentEquipment, Game.current.GetDumpEquipment(), replenish);
                // This case breaks rather than returning, so the shared tail also runs after the
                // dump screen opens.
                UIManager.instance.SetActiveScreen(dump, 0, 0, null, false);
				break;
			}

			case EGameAction.Melee:
			{
				ClearMessage ();
				EquipmentOpen (EGameAction.Melee, EEquipmentState.active, EEquipmentType.weapon, EEquipmentUseage.melee);
				HideButtons ();
				return;
			}

			case EGameAction.Ranged:
			{
				ClearMessage ();
				EquipmentOpen (EGameAction.Ranged, EEquipmentState.active, EEquipmentType.weapon, EEquipmentUseage.ranged);
				HideButtons ();
				return;
			}

			case EGameAction.DesperateShot:
			{
				ClearMessage ();
				EquipmentOpen (EGameAction.DesperateShot, EEquipmentState.active, EEquipmentType.weapon, EEquipmentUseage.ranged);
				HideButtons ();
				return;
			}
			case EGameAction.Reload:
			{
				EquipmentOpen (EGameAction.Reload, EEquipmentState.active, EEquipmentType.weapon, EEquipmentUseage.ranged, true);
				HideButtons ();
				return;
			}

			// ITEM // PHASE - COMBAT, TRAP, PRE
			case EGameAction.Item:
			{
				ClearMessage ();
				// The filter comes from the time slice: in combat it follows the enemy position,
				// for example Ranged gives ranged. Slices with no branch keep all.
				EEquipmentUseage useage = EEquipmentUseage.all;
				if (Game.current.currentTimeSlice == ETimeSlice.Combat)
				{
					if (CombatManager.currentPosition == EEnemyPosition.Melee)
						useage = EEquipmentUseage.melee;
					else if (CombatManager.currentPosition == EEnemyPosition.Ranged)
						useage = EEquipmentUseage.ranged;
				}
				else if (Game.current.currentTimeSlice == ETimeSlice.Trap)
				{
					useage = EEquipmentUseage.trap;
				}
				else if (Game.current.currentTimeSlice == ETimeSlice.PostCard)
				{
					useage = EEquipmentUseage.postCard;
				}
				else if (Game.current.currentTimeSlice == ETimeSlice.PreFlip)
				{
					useage = EEquipmentUseage.preFlip;
				}
				else if (Game.current.currentTimeSlice == ETimeSlice.PreCombat)
				{
					useage = EEquipmentUseage.preCombat;
				}
                else if (Game.current.currentTimeSlice == ETimeSlice.Clear)
                {
                    useage = EEquipmentUseage.clear;
                }
				EquipmentOpen (EGameAction.Item, EEquipmentState.active, EEquipmentType.item, useage);
				HideButtons ();
				return;
			}

			// BLESSING // PHASE - COMBAT, TRAP, PRE
			case EGameAction.Blessing:
			{
				ClearMessage ();
				// Same mapping as Item, except PreCombat has no branch here, so it keeps all.
				EEquipmentUseage useage = EEquipmentUseage.all;
				if (Game.current.currentTimeSlice == ETimeSlice.Combat)
				{
					if (CombatManager.currentPosition == EEnemyPosition.Melee)
						useage = EEquipmentUseage.melee;
					else if (CombatManager.currentPosition == EEnemyPosition.Ranged)
						useage = EEquipmentUseage.ranged;
				}
				else if (Game.current.currentTimeSlice == ETimeSlice.Trap)
				{
					useage = EEquipmentUseage.trap;
				}
				else if (Game.current.currentTimeSlice == ETimeSlice.PostCard)
				{
					useage = EEquipmentUseage.postCard;
				}
				else if (Game.current.currentTimeSlice == ETimeSlice.PreFlip)
				{
					useage = EEquipmentUseage.preFlip;
				}
				else if (Game.current.currentTimeSlice == ETimeSlice.Clear)
				{
					useage = EEquipmentUseage.clear;
				}
				EquipmentOpen(EGameAction.Blessing, EEquipmentState.active, EEquipmentType.blessing, useage, false);

				HideButtons ();
				return;
			}

			// FLEE // PHASE - COMBAT
			case EGameAction.Escape:
			{
				CombatManager.StartEscape();
				break;
			}

		}
		
		// Shared tail for every case that breaks.
		ClearMessage ();
		HideButtons ();
		PlayNextAnimation();
	}

	//- Message
	public void ShowMessage()
	{
		hud.ShowMessage (Game.current.GetMessage());
	}

	public void HideMessage()
	{
		hud.HideMessage ();
	}

	/// <summary>
	/// Clears the message in the game state and hides it on the HUD.
	/// </summary>
	public void ClearMessage()
	{
		Game.current.ClearMessage ();
		HideMessage ();
	}

	// Card / Decks
	public void NextDeck()
	{
		// Runs as the comic's completion callback from CoComicShow, after Game.NextDeck has moved
		// on.
		BravoVel.TutorialSystem.CheckModule(() =>
		{
			return true;
		}, "New Zone");

		FirstCard ();
		SetDeckProgress ();
		// Queues the Region overlay. PlayNextAnimation leaves Region out when it opens overlays.
		SetOverlayType (EOverlayType.Region);
		SetupCardObject ();
		// If the new deck starts in PostCard, it moves on at once.
		if (Game.current.currentTimeSlice == ETimeSlice.PostCard)
			NextTime ();
	}

	public void EvaluateProgress()
	{
		// The deck is over when flagged or when the current card is the last one, for example
		// cardIndex 19 of 20 cards gives 20 >= 20.
		if (Game.current.hasDeckEnded || ((Game.current.cardIndex + 1) >= Game.current.cards.Count))
		{
			// Only decks 0 and 1 lead to a comic and a new deck; on deck 2 or later nothing
			// happens here when the deck ends.
			if (Game.current.deckIndex < 2)
			{
				StartCoroutine(CoComicShow());
				cardObject.DestroyBoss();
			}
		}
		else
		{
			cardObject.DestroyCard ();
		}
	}

	IEnumerator CoComicShow()
	{
		// Waits two seconds, advances the deck, then picks the comic by the deckIndex that
		// Game.NextDeck leaves.
		yield return new WaitForSeconds(2.0f);
		Game.current.NextDeck();

		MotionComicManager.instance.PlayComic(Game.current.deckIndex, NextDeck);
	}

	//Card
	public void SetDeckProgress()
	{
		Game game = Game.current;
		int current = game.GetCardRemaining();
	
		// The deck number shown starts at 1. With 5 cards remaining on deck id 0, the deck gets
		// (5, 1, max) and the card gets (6, 1, max).
		int index = game.GetDeckID() + 1;
		int max = game.GetDeckMax();
		deckObject.SetProgress(current, index, max, GetDeckType());
		deckObject.SetEnabled (true);
		cardObject.SetProgress(current + 1, index, max);

		Debug.Log("remaining: " + current + " deck:" + index);
	}

	public void SetupCardObject()
    {
        cardObject.Setup();
        SetDeckProgress();
    }

	public void FirstCard()
	{
		ClearMessage ();
		HideButtons ();

		Game.current.SetCurrentCard ();
		CardBase card = Game.current.GetGameCard ();

		string deckType = GetDeckType ();
		if (card is Enemy) 
		{
			// Guardian and darkness enemies are also stored as currentGuardian.
			if (card.category == ECardCategory.guardian || card.category == ECardCategory.darkness)
				Game.current.currentGuardian = (Enemy)card;
			cardObject.SetEnemyCard((Enemy)card, deckType);
		}
		else if (card is Trap) 
		{
			cardObject.SetCard((Trap)card, deckType);
		}
		else
		{
			cardObject.SetCard(card, deckType);
		}
		cardObject.gameObject.SetActive (true);

		// Pre-flip items and blessings are evaluated against the card only after it is shown.
		Game.current.EvaluatePassiveEquipment (EEquipmentType.item, EEquipmentUseage.preFlip, card);
		Game.current.EvaluatePassiveEquipment (EEquipmentType.blessing, EEquipmentUseage.preFlip, card);
	}

	public void NextCard()
	{
		// A guardian card is not replaced; only the time slice moves on.
		if (Game.current.currentCard.category == ECardCategory.guardian)
		{
			NextTime();
			return;
		}
		
		Game.current.NextCard ();
		NextTime ();

		// When NextCard or NextTime queued animations, input is held until the queue finishes;
		// otherwise the buttons are shown at once.
		if (Game.current.HasAnimations)
		{
			inputRestricted = true;
			PlayNextAnimation();
		}
		else
		{
			HideButtons ();
			ShowButtons ();
		}

		// The card display and progress are set after the buttons or animations are started.
		CardBase card = Game.current.currentCard;
		string deckType = GetDeckType ();
		if (card is Enemy) 
		{
			if (card.category == ECardCategory.guardian || card.category == ECardCategory.darkness)
				Game.current.currentGuardian = (Enemy)card;
			cardObject.SetEnemyCard((Enemy)card, deckType);
		}
		else if (card is Trap) 
		{
			cardObject.SetCard((Trap)card, deckType);
		}
		else
		{
			cardObject.SetCard(card, deckType);
		}

		SetDeckProgress();
	}
		
	public void NextCombatEnemy()
	{
		// Clearing the flag first stops PlayNextAnimation from calling this again on its next
		// pass.
		Game.current.nextCombatEnemy = false;

		CardBase card = CombatManager.currentEnemy;
		
		// buffer the animations
		MessageCached nextEnd = new MessageCached(LocalisationManager.Text("Game_Action_Next_Combat_Enemy"), true, true);
		cardObject.SetCardToFront ();
		if (card is Enemy) 
		{
			if (card.category == ECardCategory.guardian || card.category == ECardCategory.darkness)
				Game.current.currentGuardian = (Enemy)card;

			// The card face change is buffered by method name so it runs in order with queued
			// work, while the stats below are updated straight away.
			BufferManager.Add(new MethodCached(cardObject, "SetEnemyCard", (Enemy)card, GetDeckType()));

			// force the stats to update
			cardObject.UpdateStats((Enemy)card);
		}
		else if (card is Trap) 
		{
			BufferManager.Add(new MethodCached(cardObject, "SetCard", (Trap)card));
		}
		else
		{
			BufferManager.Add(new MethodCached(cardObject, "SetCard", card));
		}

		hud.SetCombatDisplay (true);
	}

	/// <summary>
	/// Called by name through Invoke in PlayNextAnimation, so a rename must also change those
	/// strings.
	/// </summary>
	public void SelectCombatEnemy()
	{
		CDiceManager.instance.ResetDice ();
		ClearMessage ();

		Game.current.instantRefresh = true;
		Game.current.currentTimeSlice = ETimeSlice.Combat;
		EnemyScreen screen = (EnemyScreen)UIManager.instance.GetScreen("EnemySelectScreen");
		screen.SetEnemies(Game.current.GetCombatEnemies);
		// The enemy the player picks is passed to Game.UpdateCombatOrder.
		screen.onEnemySelected = Game.current.UpdateCombatOrder;
		UIManager.instance.SetActiveScreen(screen, 0, 0, null, false);
	}

	public void UpdateCurrentCard()
	{
		if (CombatManager.currentEnemy != null)
			cardObject.UpdateStats (CombatManager.currentEnemy);
	}

	public void UpdateCardToID(int id)
	{
		// Ids outside the combat list are ignored.
		if (id >= 0 && id < CombatManager.combatList.Count)
			cardObject.UpdateStats (CombatManager.combatList [id]);
	}

	public void UpdateTimeSlice()
	{
		Game.current.updateTimeSlice = true;
	}

	public void NextTime()
	{
        // After advancing, reaching PostCard runs EvaluateProgress, and the combat display shows
        // only while the slice is Combat.
        Game.current.NextTimeSlice();
        SetPlayerStats();

        if (Game.current.currentTimeSlice == ETimeSlice.PostCard)
        {
            EvaluateProgress();
        }

        hud.SetCombatDisplay(Game.current.currentTimeSlice == ETimeSlice.Combat);
	}

	public void EndTime()
	{
		Game.current.EndTimeSlice ();
		ShowButtons ();
		SetPlayerStats ();
		// Unlike Skip, this checks deck progress, which may destroy the card or start the next
		// deck.
		EvaluateProgress();
	}

	public void Skip()
	{
		Game.current.EndTimeSlice ();
		ShowButtons ();
		SetPlayerStats ();
		cardObject.HideCard ();
	}

	public void SetTimeSlice(ETimeSlice timeSlice)
	{
		Game.current.SetTimeSlice (timeSlice);
		SetPlayerStats ();
	}

	/// <summary>
	/// Clears the per-turn flags and cached buttons; PlayNextAnimation calls this once the queue is
	/// empty.
	/// </summary>
	public void ResetChecks()
	{
		inputRestricted = false;
		isAnimating = false;
		Game.current.buttonsCached.Clear ();
		Game.current.updateTimeSlice = false;
		Game.current.selectEnemies = false;
		Game.current.instantRefresh = false;
	}

	public void FlipCard()
	{
		cardObject.FlipCard();
	}

	public void EquipmentSelected(PlayerEquipment eq)
	{
		Game.current.EquipmentSelected (eq);
	}

	public void EquipmentCallback(Action<PlayerEquipment> callbackEquipment, PlayerEquipment eq)
	{

		// Buffered by method name so the callback runs in order with queued animations.
		BufferManager.Add(new MethodCached( Game.current, "EquipmentCallback", callbackEquipment, eq ) );
	}

	public void EquipmentOpen(EGameAction action, EEquipmentState state, EEquipmentType type, EEquipmentUseage useage, bool allowEmpty = false)
	{
		currentGameAction = action;
        CardBase card = Game.current.GetGameCard();
        // Equipment is filtered by the current card's subType, or by null when there is no card.
        string subType = (card == null) ? null : card.subType;
        List<PlayerEquipment> equipment = Game.current.SelectEquipment(state, type, useage, subType, allowEmpty);
		// The filter is stored in stateData as well.
		Game.current.stateData.state = state;
		Game.current.stateData.type = type;
		Game.current.stateData.useage = useage;

		switch (currentGameAction)
		{
			case EGameAction.Melee:
			{
				hud.SetEquipment(equipment, CombatManager.StartMelee);
				
				break;
			}
			case EGameAction.Ranged:
			{
				hud.SetEquipment(equipment, CombatManager.StartRanged);
				break;
			}
			case EGameAction.DesperateShot:
			{
                hud.SetEquipment(equipment, CombatManager.StartDesperateShot);
				break;
			}
			case EGameAction.Reload:
			{
                // Only weapons that can be reloaded stay: uses 2 of max 6 with one clip stays,
                // while 6 of 6, a max of 0 or zero clips is removed.
                equipment.RemoveAll(e => e.equipmentData.usesMax <= 0 || e.uses >= e.equipmentData.usesMax || e.clips == 0);
                // Actions with no case here record the state but bind no list to the HUD.
                hud.SetEquipment (equipment, Game.current.ReloadWeapon);
				break;
			}
			case EGameAction.Blessing:
			{
                hud.SetEquipment(equipment, Game.current.UseBlessing);
				break;
			}
			case EGameAction.Item:
			{
				hud.SetEquipment(equipment, Game.current.UseItem);
				break;
			}
			case EGameAction.Disable:
			{
				hud.SetEquipment(equipment, Game.current.UserDisabled);
				break;
			}
		}
	}

	public bool InstantRefresh
	{ get { return Game.current.instantRefresh; } }

	//CACHE
	public void PlayNextAnimation()
	{
		// A non-null entry is played and the method returns; the next step comes from
		// PlayAnimationEvent.
		Cache state = Game.current.GetNextAnimation();
		if (state != null)
		{
			hud.SetTicks(Game.current.gameTime);	
			isAnimating = true;
			AnimationManager.instance.Play(state);
		}
		else
		{
			// The queue is empty, so stats are refreshed and the turn's outcome resolved.
			hud.SetTicks(Game.current.gameTime);
			hud.SetStance(CombatManager.currentPosition == EEnemyPosition.Ranged);
			Player.current.CheckDamage();
			Player.current.CheckStats();
			SetPlayerStats ();
			UpdateCurrentCard();

			if (Game.current.gameOverType != EGameOver.None)
			{
				// Returns before the later steps, so ResetChecks does not run on this path.
				GameOver(Game.current.gameOverType);
				return;
			}
			else if (Game.current.currentTimeSlice == ETimeSlice.Hide)
			{
				Skip();
			}
			else if (Game.current.currentTimeSlice == ETimeSlice.Destroy)
			{		
				// A kill with enemies left flags enemy selection; otherwise the slice ends.
				if (CombatManager.combatStarted && CombatManager.combatList.Count > 0)
				{
					Game.current.selectEnemies = true;
					CombatManager.isEnemyKilled = true;
				}
				else
				{
					EndTime();
				}
			}
			else if (((Game.current.currentTimeSlice == ETimeSlice.Combat && CombatManager.combatStarted && CombatManager.combatList.Count == 0) ||
			          (Game.current.currentTimeSlice == ETimeSlice.Trap && TrapManager.trapStarted && TrapManager.currentTrap == null)) && !Game.current.HasAnimations ||
			          Game.current.updateTimeSlice)
			{
				NextTime();
			}

			if (Game.current.nextCombatEnemy)
			{
				NextCombatEnemy();
			}

			if (Game.current.updateScore)
			{
				UpdateScore(Game.current.GetScore("PlayerScore"));
				Game.current.updateScore = false;
			}
				
			// Steps above may queue new animations, which start here before the buttons return.
			if (Game.current.HasAnimations)
			{
				PlayNextAnimation();
			}
			else
			{
				if (Game.current.selectEnemies)
				{
                    if (CombatManager.isEnemyKilled)
                    {
                        // After a kill, selection opens after 0.3 seconds and game time drops by
                        // one; otherwise it waits one second.
                        Invoke("SelectCombatEnemy", 0.3f);
                        Game.current.ReduceGameTime(1);
                    }
                    else
                    {
                        Invoke("SelectCombatEnemy", 1f);
                    }
                }
				else
				{
					if (Game.current.IsOverlayNeeded && Game.current.overlayType != EOverlayType.Region)
					{
						ShowOverlay(Game.current.overlayType);
					}
					ShowButtons();
				}
				// Runs after both the selection path and the buttons path.
				ResetChecks();
			}
		}
	}

	public bool IsInputRestricted
	{
		// Also blocks input while either of two tutorial modules is active.
		get { return comicPlaying || inputRestricted || BravoVel.TutorialSystem.IsModuleActive("Card One") || BravoVel.TutorialSystem.IsModuleActive("Enemy!"); }
	}

	public void SetComicShowing(bool state)
	{
		comicPlaying = state;
		// The interface is turned off while a comic plays and back on when it stops.
		SetInterfaceObjectState(!state);
	}

	public void SetInterfaceObjectState(bool state)
	{
		// Input is restricted whenever the interface objects are hidden.
		inputRestricted = !state;
		cameraCard.gameObject.SetActive(state);
		cameraDeck.gameObject.SetActive(state);
		cameraDice.gameObject.SetActive(state);

		hud.SetHudElements(state);
	}

	public Texture2D LocalLoadPNG(string filename, string path, string errorText = "")
	{
		// The cache is keyed by filename only, so the same name under another path returns the
		// first texture loaded.
		if (texMap.ContainsKey(filename))
		{
			return texMap[filename]; // Cached image already loaded into GPU.
		}
		string localFilePath = path + "/" + filename;
		try 
		{
			// ".png" is added only when the given path is missing and does not already end with
			// it.
			if (!System.IO.File.Exists (localFilePath) && !localFilePath.EndsWith (".png"))
				localFilePath += ".png";

			if (System.IO.File.Exists (localFilePath)) 
			{
				byte[] pngBytes = System.IO.File.ReadAllBytes (localFilePath);
				// LoadImage resizes this placeholder to the image's real size.
				Texture2D image = new Texture2D (1, 1);
				image.LoadImage (pngBytes);
				texMap [filename] = image;
				return image;
			} 
		} 
		catch 
		{
		}
		
		// Returns null for missing files or any exception, and nothing is cached, so a later call
		// tries the disk again.
		return null;
	}

	public void UpdateHUD()
	{
		SetPlayerStats ();
		hud.SetTicks (Game.current.gameTime);
	}

	public void LoadGameState()
	{
		Main.instance.GameSetActive (true);

		UIManager.instance.SetActiveScreen(hud, 0, 0, null, false);
        TutorialSystem.DisableTutorial();
		Initialise();
		ShowButtons();
	}

	// Helpers
	public static string GetDeckType()
	{
		// Maps deck index 0, 1 and 2 to region names used in resource keys; any other index, or no
		// game, gives "ERROR".
		if (Game.current == null) 
		{
			return "ERROR";
		}

		int index = Game.current.deckIndex;
		if (index == 0)
		{	
			return "Jungle";
		} 
		else if (index == 1)
		{
			return "City";
		}
		else if (index == 2)
		{
			return "Pyramid";
		} 
		else 
		{
			return "ERROR";
		}
	}

	public static string GetIcon(EPlayerStat stat)
	{
		// Only three stats have icons; the rest get an empty string.
		switch (stat)
		{
		case EPlayerStat.HtH:			return "Stat_Icon_HandToHand";
		case EPlayerStat.Marksmanship:	return "Stat_Icon_Marksman";
		case EPlayerStat.Arp:			return "Icon_AP";
		}
		return string.Empty;
	}

	public static string GetTooltip(EPlayerStat stat)
	{
		// Only three stats have tooltip keys; the rest get an empty string.
		switch (stat)
		{
			case EPlayerStat.HtH:			return "TT_HtH";
			case EPlayerStat.Marksmanship:	return "TT_Marksman";
			case EPlayerStat.Arp:			return "TT_AP";
		}
		return string.Empty;
	}

    public static List<string> GetUnlockEquipment(EDifficultyLevel diff)
    {
        List<string> unlocks = new List<string>();

        if (diff == EDifficultyLevel.Normal)
        {
            unlocks.AddRange(new List<string>() { "Equipment_ChainsawStonecutter", "Equipment_ChainsawEngine", "Equipment_Shotgun", "Equipment_ApRounds", "Equipment_Jetpack"});
        }
        else if (diff == EDifficultyLevel.Hard)
        {
            unlocks.AddRange(new List<string>() { "Equipment_Chainsaw2handed", "Equipment_SniperRifle", "Equipment_GuidedRockets", "Equipment_Smash" });
        }
        else
        {
            // Classic, and any difficulty not named above, uses this list.
            unlocks.AddRange(new List<string>() { "Equipment_Reaper", "Equipment_ChainsawBalanced", "Equipment_ChainsawImplanted" });
        }

        // Names whose "Unlock_" stat is 1 are removed, so only locked items remain.
        unlocks.RemoveAll(s => StatsAndAchievements.instance.GetIntStat("Unlock_" + s) == 1);

        return unlocks;
    }
}
