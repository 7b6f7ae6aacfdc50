/*
 * Reuses the save overlay's list so that accepting loads the chosen save instead.
 */
using UnityEngine;
using BravoVel;

public class LoadOverlay : SaveOverlay {

	protected override void OnClickedAccept()
	{
		// Does nothing unless a save slot is selected and SaveLoad accepts its name.
		if (this.saveButton == null || !SaveLoad.IsValid(this.saveButton.saveName))
		{
			return;
		}

		UIManager.instance.HideOverlay(this);

		// The overlay is hidden before loading, and interface objects are switched on once the
		// load call returns.
		Game.LoadGame(this.saveButton.saveName);
		
		InterfaceManager.instance.SetInterfaceObjectState(true);
	}
}
