/*
 * Plays a roll on the die picked by index and remembers it, so StopDice must follow a RollDice
 * call to reset that same die.
 */
using UnityEngine;

public class DiceRoller : MonoBehaviour {

	public Dice[] dice;
	private Dice currentDie;

	public void RollDice(int diceOutcome, int animIndex)
	{
		currentDie = dice[animIndex];
		currentDie.StartRoll(diceOutcome);

	}

	public void StopDice()
	{
		currentDie.ResetRoll();
	}


}
