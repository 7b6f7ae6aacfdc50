/*
 * Shows rolls on the roller's dice. Player rolls start at the first die and enemy rolls at the
 * middle, wrapping past the end; e.g. with 6 dice, an enemy roll of two uses dice 3 and 4.
 */
using System.Collections.Generic;
using UnityEngine;

public class CDiceManager : MonoBehaviour
{
	public static CDiceManager instance;

	public DiceRoller diceRoller;

	void Awake()
	{
		instance = this;
	}

	public void ShowRoll(List<int> rolls, EDiceType type)
	{
		int first = type == EDiceType.Enemy ? diceRoller.dice.Length / 2 : 0;
		for (int i = 0; i < rolls.Count; i++)
		{
			diceRoller.RollDice(rolls[i], (first + i) % diceRoller.dice.Length);
		}
		Debug.Log("Dice " + type + ": " + string.Join(" ", rolls));
	}

	public void ResetDice()
	{
		foreach (Dice die in diceRoller.dice)
		{
			die.ResetRoll();
		}
	}

	public void Reset()
	{
		ResetDice();
	}
}
