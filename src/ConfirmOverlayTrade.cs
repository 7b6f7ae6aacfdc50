/*
 * Shows two sets of equipment side by side, passing each to its own info sub-screen.
 */
using UnityEngine;

public class ConfirmOverlayTrade : ConfirmOverlay
{
	public InfoSubScreen infoInventory;
	public InfoSubScreen infoCache;

	public void SetInfo(PlayerEquipment inventory, PlayerEquipment cache)
	{
		infoInventory.SetEquipment(inventory);
		infoCache.SetEquipment(cache);
	}
}
