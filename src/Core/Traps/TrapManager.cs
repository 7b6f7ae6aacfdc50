/*
 * Resolves a trap card the player has entered, using shared static state. StartTrap records the
 * game, player and trap, lets passive trap equipment react, then either makes a reflex check at
 * once or queues RunTrap through BufferManager. RunTrap evaluates the trap's entry event and
 * clears currentTrap. Because of that, RunTrap does nothing if the trap was avoided or has already
 * run.
 */
using System.Collections.Generic;
using UnityEngine;

public static class TrapManager
{
    public static Trap currentTrap;

    public static Player currentPlayer = null;

    public static Game currentGame;

    public static PlayerEquipment selectedEquipmentItem;

    public static bool trapStarted;

    public static void StartTrap(Game game, Player player, Trap trap) {
        Debug.Log("Start Trap");
        trapStarted = true;
        currentPlayer = player;
        currentTrap = trap;
        currentGame = game;

        // Passive equipment usable against traps and matching the game's current sub type is
        // evaluated before any reflex check.
        List<PlayerEquipment> equipment = currentGame.SelectEquipment(EEquipmentState.passive, EEquipmentType.all, EEquipmentUseage.trap, currentGame.CurrentSubType);

        foreach (PlayerEquipment p in equipment) {
            currentGame.EvaluateEquipment(p, EEquipmentState.passive, EEquipmentType.all, EEquipmentUseage.trap, currentTrap);
        }

        //trap has ref
        if (currentTrap.eventEnterTrap.reflex) {
            //calc stat differences
            int refStat = Game.current.GetStatValue(currentPlayer, EPlayerStat.Reflex);
            // The target is the player's Reflex plus the trap's modifier; for example, Reflex 7
            // with modifier -2 gives 5.
            int difficulty = refStat + currentTrap.eventEnterTrap.modifier;

            // The target and roll are cached as strings under the keys "target" and "roll".
            CacheManager.Set("target", difficulty.ToString());

            BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Reflex")));

            //check roll
            DiceData dice = new DiceData(2, 6, 0);

            BufferManager.Add(new DiceRollCached(dice.diceRolls, EDiceType.Player, null));

            CacheManager.Set("roll", dice.diceResult.ToString());
            //if successful avoid trap
            if (dice.diceResult < difficulty) {
                // Clearing the trap here makes any later RunTrap call return at once.
                currentTrap = null;
                BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Reflex_Success")));
                return;
            }
            else {
                BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Reflex_Fail")));
                // On failure RunTrap runs immediately, after the fail message has been queued.
                RunTrap();
            }
        }
        else {
            // Without a reflex check RunTrap is queued by its name as a string, so renaming the
            // method breaks this call.
            BufferManager.Add(new MethodCached(typeof(TrapManager),"RunTrap"));
        }
    }

    //runs the trap and updates the user
    public static void RunTrap() {
        // Guards against a trap that was avoided or already run.
        if (currentTrap == null) {
            return;
        }

        BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Enter_Trap")));

        GameEventManager.Evaluate(currentTrap.eventEnterTrap);

        currentTrap = null;
    }
}
