/*
 * Walks the player through a queue of upgrades one at a time, offering each as buttons for the
 * carried, unbroken items it fits. Picking a button applies the front upgrade to that item and
 * advances, and the skip button advances without applying. When the queue empties, the overlay
 * hides itself and runs the finished callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class UpgradeObject
{
	public GameObject go;
	public UILabelAutoTranslate auto;

	public void SetUpgrade(string tag)
	{
		auto.SetTag(tag, true);
	}

	public void SetActive(bool b)
	{
		go.SetActive(b);
	}
}

public class UpgradeOverlay : GameScreen
{
	public UILabel upgradeLabel;
	public UITable table;
	public UIButton buttonSkip;

	private List<PlayerEquipment> upgrades = new List<PlayerEquipment>();
	private List<UIOptionButton> buttons = new List<UIOptionButton>();
	private List<PlayerEquipment> targets = new List<PlayerEquipment>();
	private Action finishedCallback;

	public void SetUpgrades(List<PlayerEquipment> list)
	{
		// Copying keeps the RemoveAt calls in NextUpgrade from changing the caller's list.
		upgrades = new List<PlayerEquipment>(list);
	}

	public void SetFinishedCallback(Action cb)
	{
		finishedCallback = cb;
	}

	public override void SetActive(bool b)
	{
		base.SetActive(b);
		if (b && upgrades.Count > 0)
			ShowUpgrade();
	}

	public override void AddEventDelegates()
	{
		EventDelegate.Add(buttonSkip.onClick, NextUpgrade);
	}

	public override void RemoveEventDelegates()
	{
		EventDelegate.Remove(buttonSkip.onClick, NextUpgrade);
	}

	// One button per carried equipment the current upgrade names as fitting
	private void ShowUpgrade()
	{
		PlayerEquipment upgrade = upgrades[0];
		upgradeLabel.text = LocalisationManager.Text(upgrade.name);
		targets = Player.current.currentEquipment.FindAll(pe => !pe.broken && upgrade.upgrade.Exists(e => e.name == pe.name));
		// Buttons are pooled. The loop runs to the larger of the two counts, creating a button
		// when i reaches the pool size and hiding any past the target count; for example, 3
		// targets with 5 pooled buttons shows buttons 0 to 2 and hides 3 and 4.
		for (int i = 0; i < Math.Max(targets.Count, buttons.Count); i++)
		{
			if (i == buttons.Count)
			{
				UIOptionButton created = PrefabManager.instance.InstantiatePrefab("ActionButton").GetComponent<UIOptionButton>();
				created.transform.parent = table.transform;
				created.transform.localPosition = Vector3.zero;
				created.transform.localScale = Vector3.one;
				// Copying i gives each button's lambda its own index instead of the loop
				// variable's final value.
				int index = i;
				EventDelegate.Set(created.button.onClick, () => ApplyUpgrade(index));
				buttons.Add(created);
			}
			UIOptionButton btn = buttons[i];
			btn.gameObject.SetActive(i < targets.Count);
			if (i >= targets.Count)
				continue;
			btn.name = i.ToString("00") + "_Upgrade";
			btn.label.text = LocalisationManager.Text(targets[i].name);
			btn.icon.spriteName = targets[i].equipmentData.image;
			btn.tooltip.LocalisationTag = "TT_" + targets[i].name;
			btn.button.isEnabled = true;
		}
		table.repositionNow = true;
	}

	private void ApplyUpgrade(int index)
	{
		// The index refers to targets from the latest ShowUpgrade, since pooled buttons are reused
		// for every upgrade.
		targets[index].ApplyUpgrade(upgrades[0]);
		NextUpgrade();
	}

	private void NextUpgrade()
	{
		if (upgrades.Count > 0)
			upgrades.RemoveAt(0);
		if (upgrades.Count > 0)
		{
			ShowUpgrade();
			return;
		}
		// If an upgrade fits no carried item, skip is the only way to reach this point.
		UIManager.instance.HideOverlay(this);
		if (finishedCallback != null)
			finishedCallback();
	}
}
