/*
 * Drives the in-game HUD: the clock, stat labels, buff icons, the rotating blessing icon, the
 * context action buttons and the equipment picker. Game code pushes state in through the public
 * Set and Show methods. Player input arrives both as NGUI button clicks and as ActionManager key
 * events, and both lead into the same handlers. The flags buttonState, equipmentState and
 * animating record which panel is showing and decide what a number key does. A hide followed by a
 * show is kept in order: a ShowButtons call made during the half second after HideButtons is
 * parked and replayed by EndAnimation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class HudScreen : GameScreen
{
	public UILabel timeLabel;
	public Animator sunAnim;
	public Animator moonAnim;
	public UILabel statWounds;
	public UILabel statRadiation;
	public UILabel statVenom;
	public UILabel statHtH;
	public UILabel statReflex;
	public UILabel statMarkman;
	public UILabel messageLabel;
	public GameObject messageObject;
	public UIButton buttonInventory;
	public UIButton buttonBackWeapon;
	public UITable buttonTable;
	public UIGrid statusGrid;
	public Animator stanceAnimator;
	public List<UIOptionButton> buttons;
	public List<PlayerStatusObject> statuses;
	public ItemsPanel itemPanel;
	public GameObject buttonsParent;
	public GameObject weaponsParent;
	public UIButton pauseButton;
	public UISprite spriteBlessingBase;
	public UISprite spriteBlessingIcon;
	public TooltipInfo blessingTooltip;
	public GameObject overrideTooltip;
	public List<StatIcon> stats;


	/// <summary>
	/// Built from the stats list in Initialise, where a later entry for the same stat replaces an
	/// earlier one; SetStatData and PlayStatHighlight ignore any stat missing from the list.
	/// </summary>
	protected Dictionary<EPlayerStat, StatIcon> statLabels;
	/// <summary>
	/// True from HideButtons until EndAnimation or SetActive clears it; while it is set,
	/// ShowButtons defers and number keys are ignored.
	/// </summary>
	protected bool animating;
	protected bool buttonState;
	protected bool equipmentState;
	/// <summary>
	/// Mirrors the stance animator's state so that SetStance fires a trigger only on an actual
	/// change.
	/// </summary>
	private bool stanceRanged = true;

	/// <summary>
	/// Button list waiting to be shown once the hide animation ends; null when nothing is pending.
	/// </summary>
	protected List<EGameAction> buttonsNeededStore;
	protected System.Action<PlayerEquipment> callbackEquipment;

	public EEquipmentState currentState {get; set;}
	public EEquipmentUseage currentUseage { get; set; }


	public override void Initialise()
	{
		base.Initialise();

		statLabels = new Dictionary<EPlayerStat, StatIcon>();
		foreach (StatIcon si in stats)
			statLabels[si.stat] = si;

		messageLabel.text = string.Empty;

		// Number keys 1 to 9 map to indices 0 to 8, and A_0 acts as the tenth slot, index 9.
		ActionManager.instance.AddListener("A_1", t => OnKeyNumber(t, 0), gameObject);
		ActionManager.instance.AddListener("A_2", t => OnKeyNumber(t, 1), gameObject);
		ActionManager.instance.AddListener("A_3", t => OnKeyNumber(t, 2), gameObject);
		ActionManager.instance.AddListener("A_4", t => OnKeyNumber(t, 3), gameObject);
		ActionManager.instance.AddListener("A_5", t => OnKeyNumber(t, 4), gameObject);
		ActionManager.instance.AddListener("A_6", t => OnKeyNumber(t, 5), gameObject);
		ActionManager.instance.AddListener("A_7", t => OnKeyNumber(t, 6), gameObject);
		ActionManager.instance.AddListener("A_8", t => OnKeyNumber(t, 7), gameObject);
		ActionManager.instance.AddListener("A_9", t => OnKeyNumber(t, 8), gameObject);
		ActionManager.instance.AddListener("A_0", t => OnKeyNumber(t, 9), gameObject);
		ActionManager.instance.AddListener("A_Cancel", OnKeyBack, gameObject);
		ActionManager.instance.AddListener("A_Inventory", OnKeyInventory, gameObject);
		ActionManager.instance.AddListener("A_Flip", OnKeyFlip, gameObject);

		// The equipment panel starts hidden; SetEquipment is what shows the weapons parent.
		HideWeapons();
	}

	public override void SetActive(bool b)
	{
		base.SetActive(b);

		// Reset on every activation change so a stale value left by HideButtons cannot block
		// ShowButtons or the number keys.
		animating = false;

		// Interface objects follow the HUD's visibility unless the main-game popup overlay is
		// currently active.
		if(!UIManager.instance.IsActiveOverlay("Sub_MainGame_Popup"))
			InterfaceManager.instance.SetInterfaceObjectState(b);

		if(b)
		{
			// -1 makes the next blessing pass redraw even with no blessings, because the coroutine
			// calls SetBlessing(null) in that case only when the count differs from oldBlessings.
			oldBlessings = -1;
			blessingIndex = 0;

			// Re-applies a melee stance on activation so the animator matches stanceRanged.
			if(!stanceRanged)
				stanceAnimator.SetTrigger("ForceMelee");

			itemPanel.RefreshEquipment();

			StartCoroutine("CoCycleBlessings");
		}
		else
		{
			// The string passed to StopCoroutine must match the one passed to StartCoroutine,
			// which is the method name.
			StopCoroutine("CoCycleBlessings");
		}
	}

	public override void AddEventDelegates()
	{
		base.AddEventDelegates();

		EventDelegate.Add(buttonInventory.onClick, OnClickInventory);
		EventDelegate.Add(buttonBackWeapon.onClick, OnClickBack);
		EventDelegate.Add(pauseButton.onClick, PauseGame);
	}

	public override void RemoveEventDelegates()
	{
		base.RemoveEventDelegates();

		EventDelegate.Remove(buttonInventory.onClick, OnClickInventory);
		EventDelegate.Remove(buttonBackWeapon.onClick, OnClickBack);
		EventDelegate.Remove(pauseButton.onClick, PauseGame);
	}

	public void ShowButtons(List<EGameAction> buttonsNeeded)
	{
		buttonState = true;
		// Stored before the animating check so that EndAnimation can replay this exact list if a
		// hide animation is running.
		buttonsNeededStore = buttonsNeeded;

		if(animating)
			return;

		// Cleared before building so that EndAnimation will not show the same list a second time.
		buttonsNeededStore = null;

		// Existing buttons are recycled, so the new list replaces the old one instead of adding to
		// it.
		ClearButtons();

		int i = 0;
		foreach (EGameAction action in buttonsNeeded) {
			UIOptionButton actButton = PrefabManager.instance.InstantiatePrefab("ActionButton", false).GetComponent<UIOptionButton>();
			// Zero-padded index, so for example 3 gives "03_Action" and the names sort in list
			// order.
			actButton.name = i.ToString("00") + "_Action";
			actButton.transform.parent = buttonTable.transform;
			actButton.transform.localPosition = Vector3.zero;
			actButton.transform.localScale = Vector3.one;
			buttons.Add(actButton);
			actButton.SetButton(InterfaceManager.instance.GetActionData(action), overrideTooltip);
			i++;
		}

		NGUITools.SetActive(buttonsParent, true);

		// Asks the table to lay out the new children on its next update.
		buttonTable.repositionNow = true;
	}

	public void HideButtons()
	{
		buttonState = false;
		// Blocks ShowButtons and number keys until EndAnimation runs half a second later.
		animating = true;

		NGUITools.SetActive(buttonsParent, false);

		// Only an active object drops the pending list and schedules EndAnimation; when the object
		// is inactive, animating stays true until the next SetActive resets it.
		if(gameObject.activeInHierarchy)
		{
			buttonsNeededStore = null;
			Invoke("EndAnimation", 0.5f);
		}

		// Buttons are disabled rather than recycled so that OnClickBack can re-enable the same
		// set.
		foreach (UIOptionButton btn in buttons)
			btn.Disable();
	}

	public void HideWeapons()
	{
		itemPanel.gameObject.SetActive (false);
	}

	void EndAnimation()
	{
		animating = false;

		// Replays a ShowButtons call that arrived during the hide animation.
		if(buttonsNeededStore != null)
			ShowButtons(buttonsNeededStore);
	}

	void ClearButtons()
	{
		foreach (UIOptionButton btn in buttons) {
			PrefabManager.instance.Recycle("ActionButton", btn.gameObject);
		}
		buttons.Clear();
	}

	public void ShowMessage(string message)
	{
		messageLabel.text = message;
	}

	public void HideMessage()
	{
		messageLabel.text = string.Empty;
	}

	public void SetStatData(EPlayerStat stat, int val)
	{
		if(statLabels.ContainsKey(stat))
		{
			// The colour comes from comparing val with the player's original value for this stat.
			statLabels[stat].label.color = LabelColor(stat, val);
			statLabels[stat].label.text = val.ToString();
		}
	}

	public void PlayStatHighlight(EPlayerStat stat)
	{
		if(statLabels.ContainsKey(stat))
		{
			statLabels[stat].highlight.SetActive(true);
			statLabels[stat].tweenColour.enabled = true;
		}
	}

	/// <summary>
	/// Returns red when val is below the stat's original value, green when it is above, and white
	/// when they are equal or the stat has no original. Wounds and WoundsMax share woundsOriginal,
	/// while Endurance, Radiation and Venom all compare against enduranceOriginal. For example,
	/// reflexOriginal 4 with val 3 gives red.
	/// </summary>
	Color LabelColor(EPlayerStat stat, int val)
	{
		int original = 0;
		switch(stat)
		{
		case EPlayerStat.Marksmanship:
			original = Player.current.marksmanOriginal;
			break;
		case EPlayerStat.Reflex:
			original = Player.current.reflexOriginal;
			break;
		case EPlayerStat.HtH:
			original = Player.current.hthOriginal;
			break;
		case EPlayerStat.WoundsMax:
		case EPlayerStat.Wounds:
			original = Player.current.woundsOriginal;
			break;
		case EPlayerStat.Endurance:
		case EPlayerStat.Radiation:
		case EPlayerStat.Venom:
			original = Player.current.enduranceOriginal;
			break;
		default:
			return Color.white;
		}


		if(original>val)
			return Color.red;
		else if(original<val)
			return Color.green;

		return Color.white;
	}

	public void SetCombatDisplay(bool isActive)
	{
		// Acts only when visibility changes; the toggle resets stanceRanged to true, so the next
		// SetStance(false) fires "Melee".
		if(stanceAnimator.gameObject.activeSelf != isActive)
		{
			stanceRanged = true;
			NGUITools.SetActive(stanceAnimator.gameObject, isActive);
		}
	}

	public void SetStance(bool isRanged)
	{
		if(stanceRanged != isRanged)
		{
			stanceRanged = isRanged;
			stanceAnimator.SetTrigger(stanceRanged ? "Ranged" : "Melee");
		}
	}

	/// <summary>
	/// Reconciles the status icons with the buff list. Buffs without display text are skipped,
	/// icons that match a buff by name get their remaining duration updated, new icons are spawned
	/// in the grid, and icons whose buff is gone are recycled.
	/// </summary>
	public void SetBuffs(List<PlayerBuff> buffs)
	{
		Dictionary<string, PlayerStatusObject> updated = new Dictionary<string, PlayerStatusObject>();
		foreach (PlayerBuff buff in buffs)
		{
			if(string.IsNullOrEmpty(buff.buff.buffDisplay))
				continue;

			// Matching is by buff name, so two buffs with the same name share one icon and the
			// later one's duration is applied.
			PlayerStatusObject status = statuses.Find((PlayerStatusObject s) => { return s.buffName == buff.buff.name; } );
			if(status == null)
			{
				status = PrefabManager.instance.InstantiatePrefab("PlayerStatus", false).GetComponent<PlayerStatusObject>();
				status.transform.parent = statusGrid.transform;
				status.transform.localScale = Vector3.one;
				status.transform.localPosition = Vector3.zero;
				status.SetStatus(buff, overrideTooltip);
				statuses.Add(status);
			}
			else
			{
				status.UpdateStatus(buff.durationRemaining);
			}

			updated[status.buffName] = status;

		}

		// The index steps back after RemoveAt so that the element shifted into slot i is not
		// skipped.
		for(int i=0; i<statuses.Count; i++)
		{
			PlayerStatusObject s = statuses[i];
			if(!updated.ContainsKey(s.buffName))
			{
				PrefabManager.instance.Recycle("PlayerStatus", s.gameObject);
				statuses.RemoveAt(i);
				i--;
			}
		}

		statusGrid.repositionNow = true;
	}

	/// <summary>
	/// Converts half-hour ticks into an HH:MM label: 27 ticks gives hours 13 by integer division
	/// and mins 30, shown as "13:30".
	/// </summary>
	public void SetTicks(int ticks)
	{
		int hours = Mathf.FloorToInt(ticks/2);
		int mins = (ticks%2)*30;

		// Past sunsetTime the sun animator replays, otherwise the moon animator does; either one
		// plays only when the label text is about to change, so repeating the same tick does not
		// restart it.
		if(ticks > Main.instance.sunsetTime)
		{
			if(timeLabel.text != hours.ToString("00") + ":" + mins.ToString("00"))
				sunAnim.Play(0);
		}
		else if (timeLabel.text != hours.ToString("00") + ":" + mins.ToString("00"))
		{
			moonAnim.Play(0);
		}

		timeLabel.text = hours.ToString("00") + ":" + mins.ToString("00");
	}

	/// <summary>
	/// true shows the moon object and hides the sun, and false does the reverse.
	/// </summary>
	public void SetTimerObject(bool state)
	{
		sunAnim.gameObject.SetActive(!state);
		moonAnim.gameObject.SetActive(state);
	}

	public void SetEquipment(List<PlayerEquipment> equipment, System.Action<PlayerEquipment> cb)
	{
		// The callback is held until ItemSelected uses it once.
		callbackEquipment = cb;
		itemPanel.SetEquipment(equipment, ItemSelected);
		equipmentState = true;
		NGUITools.SetActive(weaponsParent, equipmentState);
	}

	/// <summary>
	/// Blessing count from the previous cycle pass; -1 forces the no-blessing case to redraw.
	/// </summary>
	int oldBlessings = -1;
	int blessingIndex = 0;

	/// <summary>
	/// Every 2.5 seconds moves on through the player's blessings, with index -1 standing for the
	/// skill icon. With two blessings the display goes first, second, skill, first and so on. With
	/// none, it redraws the skill only when the count has just become zero.
	/// </summary>
	IEnumerator CoCycleBlessings()
	{
		blessingIndex = -1;

		while(true)
		{
			List<PlayerEquipment> currentBlessings = Player.current.currentEquipment.FindAll((PlayerEquipment e) => { return e.category == EEquipmentCategory.Blessing; } );
			if(currentBlessings.Count == 0)
			{
				if(oldBlessings != 0)
					SetBlessing(null);
			}
			else
			{
				blessingIndex++;
				if(blessingIndex>=currentBlessings.Count)
					blessingIndex=-1;

				if(blessingIndex == -1)
				{
					SetBlessing(null);
				}
				else
				{
					SetBlessing(currentBlessings[blessingIndex]);
				}
			}

			oldBlessings = currentBlessings.Count;
			yield return new WaitForSeconds (2.5f);
		}
	}

	public void SetBlessing(PlayerEquipment blessing)
	{
		// null shows the player's skill icon and tooltip and hides the blessing base sprite.
		if(blessing == null)
		{
			blessingTooltip.LocalisationTag = "TT_Skill_"+Player.current.skill;
			spriteBlessingIcon.spriteName = "Skill_Icon_"+Player.current.skill;
			spriteBlessingBase.gameObject.SetActive(false);
		}
		else
		{
			blessingTooltip.LocalisationTag = "TT_"+blessing.name;
			spriteBlessingIcon.spriteName = blessing.equipmentData.image;
			spriteBlessingBase.gameObject.SetActive(true);
			spriteBlessingBase.spriteName = blessing.equipmentData.image2;
		}
	}

	public void SetHudElements(bool b)
	{
		messageObject.SetActive(b);
	}

	void OnClickInventory()
	{
		// Ignored unless the HUD is the current screen and no overlay is open, so the key shortcut
		// cannot open the inventory over a popup or the pause panel.
		if(UIManager.instance.GetCurrentScreen() != this || UIManager.instance.GetNumAvtiveOverlays() != 0)
			return;

		InventoryScreen screen = (InventoryScreen)UIManager.instance.GetScreen("Inventory_PC_Panel");
		// The inventory is filled with the player's current equipment before the screen switches
		// to it.
		screen.SetEquipment(Player.current.currentEquipment);
		UIManager.instance.SetActiveScreen(screen, 0.0f, 0.0f, null, false);
	}

	/// <summary>
	/// Returns from the equipment picker to the action buttons and re-enables the buttons that
	/// HideButtons disabled.
	/// </summary>
	void OnClickBack()
	{
		equipmentState = false;
		NGUITools.SetActive(weaponsParent, equipmentState);
		buttonState = true;
		NGUITools.SetActive(buttonsParent, buttonState);
		foreach (UIOptionButton btn in buttons)
			btn.Enable();
	}

	/// <summary>
	/// Passes the chosen item to InterfaceManager and closes the picker. The callback is cleared
	/// afterwards on both paths, so a second selection without a new SetEquipment only logs.
	/// </summary>
	void ItemSelected(PlayerEquipment pe)
	{
		if(callbackEquipment != null)
		{
			InterfaceManager.instance.EquipmentSelected(pe);
			InterfaceManager.instance.EquipmentCallback(callbackEquipment, pe);
			equipmentState = false;
			NGUITools.SetActive(weaponsParent, equipmentState);
		}
		else
		{
			Debug.Log ("Callback failed on hud item");
		}
		callbackEquipment = null;
	}

	public void PauseGame()
	{
		// Time is frozen before the check; when the pause panel is already open the call acts as a
		// toggle, and ContinueGame restores timeScale to 1.
		Time.timeScale = 0;
		InterfaceManager.instance.SetInterfaceObjectState(false);

		if(UIManager.instance.IsActiveOverlay("Pause_Panel"))
		{
			ContinueGame();
		}
		else
		{
			// Any active tutorial is suspended while paused and resumed by ContinueGame.
			BravoVel.CWTutorialSystem.SuspendActiveTutorial();
			UIManager.instance.HideAllOverlays();
			UIManager.instance.ShowOverlay("Pause_Panel", -1.0f);
		}
	}

	public void ContinueGame()
	{
		UIManager.instance.HideAllOverlays();
		Time.timeScale = 1;
		InterfaceManager.instance.SetInterfaceObjectState(true);
		BravoVel.CWTutorialSystem.ResumeActiveTutorial();
	}
	void OnKeyFlip(ActionManager.ActionType type)
	{
		// Acts on key release only, and not while a tutorial module is shown.
		if(type == ActionManager.ActionType.KeyUp && !BravoVel.CWTutorialSystem.IsAnyModuleShown())
		{
			InterfaceManager.instance.FlipCard();
		}
	}

	void OnKeyInventory(ActionManager.ActionType type)
	{
		if(type == ActionManager.ActionType.KeyUp)
			OnClickInventory();
	}

	void OnKeyBack(ActionManager.ActionType type)
	{
		// Escape pauses only when neither a tutorial module nor the main-game popup is up.
		if(type == ActionManager.ActionType.KeyUp && !BravoVel.CWTutorialSystem.IsAnyModuleShown() && !UIManager.instance.IsActiveOverlay("Sub_MainGame_Popup"))
			PauseGame();
	}

	void OnKeyNumber(ActionManager.ActionType type, int i)
	{
		// Number keys are ignored during the hide animation, on anything but key release, and
		// while a tutorial module is shown.
		if(animating || type != ActionManager.ActionType.KeyUp || BravoVel.CWTutorialSystem.IsAnyModuleShown())
			return;

		if(equipmentState)
		{
			// In the equipment picker, key 1 (index 0) is Back and later keys select items shifted
			// by one: A_3 gives index 2 and picks itemPanel entry 1.
			if(i==0)
			{
				OnClickBack();
			}
			else
			{
				PlayerEquipment eq = itemPanel.GetEquipment(i-1);
				if(eq != null)
				{
					ItemSelected(eq);
					InterfaceManager.instance.PlayNextAnimation();
				}
			}
		}
		else if(buttonState)
		{
			// Indices past the current button count are ignored; key 5 with three buttons does
			// nothing.
			if(i<0 || i>=buttons.Count)
				return;
			
			InterfaceManager.instance.ButtonClicked(buttons[i].type);
		}
	}
}
