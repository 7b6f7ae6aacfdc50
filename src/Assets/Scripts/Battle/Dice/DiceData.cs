/*
 * Rolls dice and totals them: diceRolls holds each die and diceResult their sum plus the modifier.
 * Text such as "2d6+1" or "d20" is parsed, and a plain number becomes a fixed result with no dice.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

public class DiceData
{
	public List<int> diceRolls = new List<int>();
	public int diceResult;

	public DiceData(int count, int sides, int modifier)
	{
		Roll(count, sides, modifier);
	}

	public DiceData(string roll)
	{
		Match m = Regex.Match(roll.Replace(" ", ""), @"^(\d*)d(\d+)([+-]\d+)?$", RegexOptions.IgnoreCase);
		if (m.Success)
		{
			Roll(m.Groups[1].Value == "" ? 1 : int.Parse(m.Groups[1].Value), int.Parse(m.Groups[2].Value), m.Groups[3].Value == "" ? 0 : int.Parse(m.Groups[3].Value));
		}
		else
		{
			Roll(0, 0, int.Parse(roll));
		}
	}

	void Roll(int count, int sides, int modifier)
	{
		for (int i = 0; i < count; i++)
		{
			// The integer Range excludes its upper bound, so each die lands from 1 to sides.
			diceRolls.Add(UnityEngine.Random.Range(1, sides + 1));
		}
		diceResult = diceRolls.Sum() + modifier;
	}
}
