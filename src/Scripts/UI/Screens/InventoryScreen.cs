/*
 * Shows the player's equipment, blessing icons and a stats panel, and returns to the HUD or to
 * combat enemy selection on exit. The HUD fills it through SetEquipment before switching to it.
 * The slot sub-screen reports selections back through SelectEquipment, which records the item and
 * hides the stats panel.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class InventoryScreen : GameScreen
{
	[SerializeField]
	protected InventorySlotSubScreen invSubScreen;

	[SerializeField]
	protected InfoSubScreen infoSubScreen;

	[SerializeField]
	protected StatsSubScreen statsSubScreen;

	[SerializeField]
	protected UITable tableHeader;

	[SerializeField]
	protected UITable tableBlessings;

	[SerializeField]
	protected UIButton buttonExit;

	[SerializeField]
	protected UIButton buttonStats;

	[SerializeField]
	protected BlessingValue[] blessingIcons;
	
	protected Dictionary<EEquipmentCategory, EquipmentHeader> headerMap = new Dictionary<EEquipmentCategory, EquipmentHeader>();
	protected PlayerEquipment selectedEquipment;
	public Action<PlayerEquipment> onEquipmentSelected;
	public Action<PlayerEquipment> onItemSelected;

	public EEquipmentState currentState {get; set;}
	public EEquipmentUseage currentUseage { get; set; }

	/// <summary>
	/// One-shot flag set by SetShowPopup; OnClickExit uses it to show the region overlay after
	/// returning to the HUD, then clears it.
	/// </summary>
	private bool showPopupOnExit = false;

	public override void Initialise()
	{
		base.Initialise();
	}

	public override void SetActive(bool b)
	{
		base.SetActive(b);

		if(b)
		{
			statsSubScreen.SetPlayerStats(Player.current);
		}
	}

	public override void AddEventDelegates()
	{
		base.AddEventDelegates();

		EventDelegate.Add(buttonExit.onClick, OnClickExit);
		// The stats button is optional, so adding and removing its delegate are both guarded.
		if(buttonStats!=null)
			EventDelegate.Add(buttonStats.onClick, OnClickShowStats);

		ActionManager.instance.AddListener("A_Cancel", OnKeyCancel, gameObject);

		// Registered here and removed in RemoveEventDelegates, so selections reach this screen
		// only while its delegates are registered.
		invSubScreen.SetEquipmentCallback(SelectEquipment);
	}

	public override void RemoveEventDelegates()
	{
		base.RemoveEventDelegates();

		EventDelegate.Remove(buttonExit.onClick, OnClickExit);
		if(buttonStats!=null)
			EventDelegate.Remove(buttonStats.onClick, OnClickShowStats);

		ActionManager.instance.RemoveListener("A_Cancel", OnKeyCancel, gameObject);

		invSubScreen.RemoveCallbacks();
	}

	public void SetEquipment(List<PlayerEquipment> equipment)
	{
		invSubScreen.SetEquipment(equipment, false, 100);

		if(tableBlessings!=null)
		{
			List<PlayerEquipment> blessings = equipment.FindAll((PlayerEquipment e) => { return e.category == EEquipmentCategory.Blessing; } );

			// One icon per blessing up to the number of icon slots; spare icons are hidden and
			// blessings beyond the slot count are not shown.
			for(int i=0; i<blessingIcons.Length; i++)
			{
				if(i<blessings.Count)
				{
					blessingIcons[i].gameObject.SetActive(true);
					blessingIcons[i].SetBlessing(blessings[i].equipmentData);
				}
				else
					blessingIcons[i].gameObject.SetActive(false);
			}

			// Layout is rebuilt because icons were switched on or off.
			tableBlessings.Reposition();
		}
	}

	public void SelectEquipment(PlayerEquipment equipment)
	{
		selectedEquipment = equipment;
		
		statsSubScreen.HideSubScreen();
	}

	public void SetShowPopup(bool b)
	{
		showPopupOnExit = b;
	}

	private void OnClickExit()
	{
		// During enemy selection, exit hands control back to combat targeting instead of switching
		// to the HUD.
		if(Game.current.selectEnemies)
		{
			InterfaceManager.instance.SelectCombatEnemy();
		}
		else
		{
			UIManager.instance.SetActiveScreen("HudScreen", 0.0f, 0.0f, null);
			if(showPopupOnExit)
			{
				InterfaceManager.instance.SetOverlayType(EOverlayType.Region);
				InterfaceManager.instance.ShowOverlay(EOverlayType.Region);
				showPopupOnExit = false;
			}
		}
		// Callbacks and the selection are cleared on both exit paths so that nothing carries over
		// to the next opening.
		onEquipmentSelected = null;
		onItemSelected = null;
		selectedEquipment = null;
	}

	void OnKeyCancel(ActionManager.ActionType type)
	{
		if(type == ActionManager.ActionType.KeyUp)
			OnClickExit();
	}

	private void OnClickShowStats()
	{
		infoSubScreen.HideSubScreen();
		statsSubScreen.ShowSubScreen();
	}
}
