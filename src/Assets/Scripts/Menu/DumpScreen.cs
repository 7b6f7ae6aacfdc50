/*
 * Runs an air-drop exchange in which the player spends a small point budget to move drop items
 * into their inventory. SetEquipment copies both lists and sets the budget. One shared list panel
 * toggles between the drop, whose items are clickable and priced, and the inventory, whose items
 * can only be viewed. ClickEquipment picks a drop item, and the info panel's button then calls
 * TakeEquipment. That either takes the item outright or, when a working gun or heavy weapon of the
 * same category is equipped, asks through a trade overlay before DropEquipment swaps them. On
 * exit, unspent points are confirmed and pending upgrades run before the screen returns to the
 * HUD.
 */
using System.Collections.Generic;
using UnityEngine;

public class DumpScreen : GameScreen
{
	protected List<PlayerEquipment> dumpEquipment;
	protected List<PlayerEquipment> invEquipment;

	protected Dictionary<EEquipmentCategory, EquipmentHeader> headerMap = new Dictionary<EEquipmentCategory, EquipmentHeader>();
	protected Dictionary<EEquipmentCategory, EquipmentHeader> dumpMap = new Dictionary<EEquipmentCategory, EquipmentHeader>();

	[SerializeField] protected UILabel pointsText;
	[SerializeField] protected UIButton buttonExit;
	[SerializeField] protected InventorySlotSubScreen invSubScreen;
	[SerializeField] protected InventorySlotSubScreen dumpInvSubScreen;
	[SerializeField] protected InfoSubScreen infoSubScreen;
	[SerializeField] protected InfoSubScreen dumpInfoSubScreen;
	[SerializeField] protected UIButton buttonToggleMobile;

	[SerializeField] protected StatsSubScreen statsSubScreen;

	/// <summary>
	/// True while the shared panel lists the drop and false while it lists the inventory; only
	/// SetInventoryState changes it.
	/// </summary>
	private bool isDump = true;
	private int pointsLeft;

	/// <summary>
	/// selectedEquipment is the drop item last clicked, and replaceEquipment is the equipped item
	/// it would displace, null when nothing is traded.
	/// </summary>
	private PlayerEquipment selectedEquipment;
	private PlayerEquipment replaceEquipment;

	public override void AddEventDelegates()
	{
		base.AddEventDelegates();

		EventDelegate.Add(buttonExit.onClick, OnClickExit);


		dumpInvSubScreen.SetEquipmentCallback(ClickEquipment);
		dumpInfoSubScreen.SetEquipmentCallback(TakeEquipment);

		EventDelegate.Add(buttonToggleMobile.onClick, OnClickToggle);
	}

	public override void RemoveEventDelegates()
	{
		base.RemoveEventDelegates();

		EventDelegate.Remove(buttonExit.onClick, OnClickExit);

		dumpInvSubScreen.RemoveCallbacks();
		dumpInfoSubScreen.RemoveCallbacks();
		EventDelegate.Remove(buttonToggleMobile.onClick, OnClickToggle);
	}

	public void SetEquipment(List<PlayerEquipment> inventory, List<PlayerEquipment> dump, bool requiresLaserLance)
	{
		// The lists are copied, so taking items edits these lists and not the caller's.
		dumpEquipment = new List<PlayerEquipment>(dump);
		invEquipment = new List<PlayerEquipment>(inventory);

		selectedEquipment = null;

		isDump = true;

		// The budget is 2 when requiresLaserLance is set and 3 otherwise.
		pointsLeft = requiresLaserLance ? 2 : 3;
		pointsText.text = pointsLeft.ToString();

		dumpInvSubScreen.SetEquipment(dumpEquipment, true, pointsLeft);

		SetInventoryState(isDump);

		statsSubScreen.SetPlayerStats(Player.current);
	}

	public void Clear()
	{
		dumpInvSubScreen.ClearEquipment();
	}

	public void ClickEquipment(PlayerEquipment equipment)
	{
		selectedEquipment = equipment;
		replaceEquipment = null;

		EEquipmentCategory cat = equipment.category;

		if (cat == EEquipmentCategory.Gun || cat == EEquipmentCategory.Heavy)
		{
			// Only guns and heavy weapons are swapped one for one. The first equipped item of the
			// same category is the one to replace, unless it is broken, in which case the new item
			// is simply added.
			replaceEquipment = Player.current.currentEquipment.Find(delegate (PlayerEquipment e) { return e.category == cat; });

			if (replaceEquipment != null && replaceEquipment.broken)
				replaceEquipment = null;
		}

		if (replaceEquipment != null)
		{
			dumpInfoSubScreen.SetButtonText("Menu_Air_Drop_Trade_Button");
		}
		else
		{
			dumpInfoSubScreen.SetButtonText("Menu_Air_Drop_Take_Button");
		}

		dumpInfoSubScreen.SetButtonActive(true);
	}

	public void ViewEquipment(PlayerEquipment equipment)
	{
		dumpInfoSubScreen.SetButtonText("Menu_Air_Drop_Trade_Button");
		dumpInfoSubScreen.SetButtonActive(false);
	}

	public void TakeEquipment(PlayerEquipment equipment)
	{
		EEquipmentCategory cat = equipment.category;

		if (cat == EEquipmentCategory.Gun || cat == EEquipmentCategory.Heavy)
		{
			replaceEquipment = Player.current.currentEquipment.Find(delegate (PlayerEquipment e) { return e.category == cat; });

			if (replaceEquipment != null && replaceEquipment.broken)
				replaceEquipment = null;
		}

		// A trade needs both an item to replace and a pending selection. Accepting the overlay
		// runs DropEquipment and cancelling runs CancelTakeEquipment; in any other case the item
		// is taken at once.
		if (replaceEquipment != null && selectedEquipment != null)
		{
			ConfirmOverlayTrade overlay = (ConfirmOverlayTrade)UIManager.instance.GetOverlay("Confirm_Overlay_Trade");
			overlay.SetCallbacks(DropEquipment, CancelTakeEquipment);
			overlay.SetInfo(replaceEquipment, selectedEquipment);
			UIManager.instance.ShowOverlay(overlay);
		}
		else
		{
			replaceEquipment = null;
			selectedEquipment = null;

			Player.AddEquipment(equipment);
			dumpEquipment.Remove(equipment);
			invEquipment.Add(equipment);

			if (isDump) dumpInvSubScreen.RemoveEquipment(equipment, true);			
			else dumpInvSubScreen.AddEquipment(equipment, true);

			dumpInfoSubScreen.HideSubScreen();

			// The cost is charged when the item is taken. For example, a budget of 3 and a cost-2
			// item leave 1, so every remaining drop item costing more than 1 has its button turned
			// off.
			pointsLeft -= equipment.equipmentData.cost;
			pointsText.text = pointsLeft.ToString();
			SetUnusedDumpActive(pointsLeft);
		}
	}

	public void DropEquipment()
	{
		Player.RemoveEquipment(replaceEquipment);
		invEquipment.Remove(replaceEquipment);

		// In inventory view the given-up item must also leave the visible list; the drop view does
		// not show the inventory.
		if (!isDump)
		{
			dumpInvSubScreen.RemoveEquipment(replaceEquipment, false);
		}

		TakeEquipment(selectedEquipment);
	}

	public void CancelTakeEquipment()
	{
		replaceEquipment = null;
	}

	private void SetUnusedDumpActive(int points)
	{
		List<EquipmentObjectLarge> dumpObjects = dumpInvSubScreen.GetEquipmentObjects();
		foreach (EquipmentObjectLarge e in dumpObjects)
		{
			// An item stays clickable only while the points left cover its cost.
			e.SetButtonState(points >= e.equipment.cost);
		}
	}


	private void OnClickExit()
	{
		// Leftover points trigger a confirm dialog: Yes continues to SetUpgrades, and No just
		// closes the dialog and stays on this screen.
		if (pointsLeft > 0)
		{
			ConfirmOverlay overlay = (ConfirmOverlay)UIManager.instance.GetOverlay("Confirm_Overlay");
			overlay.SetCallbacks(SetUpgrades, null);
			overlay.ShowLocalised("Menu_ConfirmTitle", "Menu_Character_Confirm", "UI_Action_No", "UI_Action_Yes");
		}
		else
		{
			SetUpgrades();
		}
	}

	private void SetUpgrades()
	{
		List<PlayerEquipment> awaitingUpgrades = Player.GetUpgrades();
		// Pending upgrades are shown first, and ExitScreen runs as their finished callback; with
		// no pending upgrades the screen exits at once.
		if (awaitingUpgrades != null && awaitingUpgrades.Count > 0)
		{
			UpgradeOverlay overlay = (UpgradeOverlay)UIManager.instance.GetOverlay("Sub_Upgrade");
			overlay.SetUpgrades(awaitingUpgrades);
			overlay.SetFinishedCallback(ExitScreen);
			UIManager.instance.ShowOverlay(overlay);
		}
		else
		{
			ExitScreen();
		}
	}

	private void ExitScreen()
	{
		Clear();
		UIManager.instance.SetActiveScreen("HudScreen");
		InterfaceManager.instance.EndTime();
	}

	private void OnClickToggle()
	{
		SetInventoryState(!isDump);
	}

	public void SetInventoryState(bool b)
	{
		isDump = b;
		
		// Drop view sends list clicks to ClickEquipment and the info button to TakeEquipment, and
		// shows point values. Inventory view clears the info callbacks, so its items can only be
		// looked at.
		if (isDump)
		{
			dumpInfoSubScreen.SetButtonActive(true);
			dumpInfoSubScreen.SetEquipmentCallback(TakeEquipment);
			dumpInfoSubScreen.HideSubScreen();

			dumpInvSubScreen.SetEquipmentCallback(ClickEquipment);
			dumpInvSubScreen.SetEquipment(dumpEquipment, true, pointsLeft);
			dumpInvSubScreen.SetTitle("UI_Action_AirDrop");
		}
		else
		{
			dumpInfoSubScreen.SetButtonActive(false);
			dumpInfoSubScreen.RemoveCallbacks();
			dumpInfoSubScreen.HideSubScreen();

			dumpInvSubScreen.SetEquipmentCallback(ViewEquipment);
			dumpInvSubScreen.SetEquipment(invEquipment, false);
			dumpInvSubScreen.SetTitle("Menu_Character_Inventory_Title");
		}
	}
}
