/*
 * Offers a list of equipment as a row of immediate-mode buttons. On confirm, it returns to the HUD
 * and hands the chosen item to whichever one-shot callbacks are set. Callers set the list with
 * SetEquipment, and for onItemSelected they also set the currentState and currentUseage values
 * that are passed along with the item.
 */
using UnityEngine;
using System.Collections.Generic;

public class EquipmentScreen : GameScreen
{
        public UIButton buttonSelect;
        public OnEquipmentSelected onEquipmentSelected;
        public OnItemSelected onItemSelected;

        private List<PlayerEquipment> equipmentList;
        private PlayerEquipment currentEquipment;

        public EEquipmentState currentState { get; set; }

        public EEquipmentUseage currentUseage { get; set; }

        public override void Initialise()
        {
                base.Initialise();

                onEquipmentSelected = null;

                // The confirm handler is attached once here, not in AddEventDelegates, so it stays
                // attached across activations.
                EventDelegate.Add(buttonSelect.onClick, OnConfirmClick);
        }

        public override void Setup()
        {
                base.Setup();
        }

        public override void Refresh()
        {
                base.Refresh();
        }

        public override void SetActive(bool b)
        {
                base.SetActive(b);

                if (b)
                {
                        currentEquipment = null;
                        // Confirm stays disabled until an OnGUI button picks an item.
                        buttonSelect.isEnabled = false;
                }
        }

        public void SetEquipment(List<PlayerEquipment> e)
        {
                equipmentList = e;
        }

        public delegate void OnEquipmentSelected(PlayerEquipment equipment);

        public delegate void OnItemSelected(PlayerEquipment equipment, EEquipmentState state, EEquipmentUseage useage);

        void OnConfirmClick()
        {
                UIManager.instance.SetActiveScreen("HudScreen");

                // If both callbacks are set, both fire with the same item, and each is cleared
                // after use.
                if (onEquipmentSelected != null)
                {
                        onEquipmentSelected(currentEquipment);
                        onEquipmentSelected = null;
                }

                if (onItemSelected != null)
                {
                        onItemSelected(currentEquipment, currentState, currentUseage);
                        onItemSelected = null;
                }

                InterfaceManager.instance.PlayNextAnimation();
        }

        void OnGUI()
        {
                // Buttons are 100 by 30 pixels, 100 pixels above the bottom edge and stepped 110
                // pixels apart, so the third item starts at x = 320.
                Rect r = new Rect(100, Screen.height - 100, 100, 30);

                if (equipmentList != null)
                {
                        foreach (PlayerEquipment e in equipmentList)
                        {
                                if (GUI.Button(r, e.name))
                                {
                                        currentEquipment = e;
                                        buttonSelect.isEnabled = true;
                                }

                                r.x += 110;
                        }
                }
        }
}
