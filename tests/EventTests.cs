/*
 * Builds small event XML snippets with the helpers Add, If, L and Is, evaluates them through the
 * fixture's Event, and reads back Player or Game fields to see what ran. Most tests use hthMod as
 * a marker that the event raises by one when its conditions hold, so an expected 0 or 1 says
 * whether they passed. Mod reads any int field by reflection so a theory row can name the field it
 * checks. Tests that compare against an enemy start a fight with Fight before evaluating.
 */
using System.Linq;
using Xunit;

// GameEventManager: the conditions, branches, operators and targets that every card, item and buff event is written in.
public class EventTests : GameTest
{
	public EventTests()
	{
		NewGame();
		// Every test starts from the same skill whatever NewGame left in place; the Lore row of
		// the condition theory depends on it.
		Player.skill = EPlayerSkill.Lore;
	}

	/// <summary>
	/// Add builds an effect adding one to a Player field; the ALWAYS branch reuses it for Game by
	/// replacing every "Player" in the text, which works only because the field name "shades" holds
	/// no such word.
	/// </summary>
	static string Add(string field) { return "<Effects><Effect Target='Player' Field='" + field + "' Op='PLUS' Val='1'/></Effects>"; }
	/// <summary>
	/// If wraps one EQUALS comparison and its effects in an EventAction with the given LogicalOp,
	/// so IF, ELSEIF and ELSE chains can be strung together.
	/// </summary>
	static string If(string op, string field, int val, string then) { return "<EventAction LogicalOp='" + op + "'><Conditions><Cond Target='Player' Field='" + field + "' Comp='EQUALS' Val='" + val + "'/></Conditions>" + then + "</EventAction>"; }
	/// <summary>
	/// GetField finds only public fields, and the cast needs the field to be an int.
	/// </summary>
	static int Mod(string field) { return (int)typeof(Player).GetField(field).GetValue(Player); }

	[Theory]
	[InlineData(1, 1, "hthMod")]
	[InlineData(0, 1, "marksmanMod")]
	[InlineData(0, 0, "reflexMod")]
	public void OnlyTheFirstHoldingBranchRuns(int arp, int escape, string ran)
	{
		// Traced rows: 1,1 runs the IF even though the first ELSEIF would also hold; 0,1 runs the
		// first ELSEIF and skips the second, whose condition is identical, so desperateShotMod
		// stays 0 in every row; 0,0 falls to ELSE.
		Player.arpMod = arp;
		Player.escapeMod = escape;
		Event(If("IF", "arpMod", 1, Add("hthMod")) + If("ELSEIF", "escapeMod", 1, Add("marksmanMod")) + If("ELSEIF", "escapeMod", 1, Add("desperateShotMod"))
			+ "<EventAction LogicalOp='ELSE'>" + Add("reflexMod") + "</EventAction><EventAction LogicalOp='ALWAYS'>" + Add("shades").Replace("Player", "Game") + "</EventAction>");
		foreach (string f in new[] { "hthMod", "marksmanMod", "desperateShotMod", "reflexMod" })
			Assert.Equal(f == ran ? 1 : 0, Mod(f));
		// The ALWAYS action is expected to run in every row, after whichever branch was taken.
		Assert.Equal(1, Game.shades);
	}

	[Theory]
	[InlineData("Player", "wounds", "EQUALS", "5", true)]
	[InlineData("Player", "wounds", "NOT_EQUAL", "5", false)]
	[InlineData("Player", "wounds", "LESS_THAN", "6", true)]
	[InlineData("Player", "wounds", "LESS_THAN_OR_EQUAL", "4", false)]
	[InlineData("Player", "wounds", "GREATER_THAN", "5", false)]
	[InlineData("Player", "wounds", "GREATER_THAN_OR_EQUAL", "5", true)]
	[InlineData("Player", "skill", "EQUALS", "Lore", true)]
	[InlineData("Game", "gameTime", "LESS_THAN", "101", true)]
	[InlineData("Game", "CurrentSubType", "EQUALS", "beast", true)]
	public void EventConditionsCompareFieldsWithValues(string target, string field, string comp, string val, bool holds)
	{
		// Wounds 5 and time 100 make each row's result follow from its operator, for example
		// LESS_THAN_OR_EQUAL 4 fails because 5 is above 4.
		Player.wounds = 5;
		Game.gameTime = 100;
		// The fight makes a Foe with SubType beast the current card, which the CurrentSubType row
		// compares against.
		Fight(Foe(7));
		Event("<Conditions><Cond Target='" + target + "' Field='" + field + "' Comp='" + comp + "' Val='" + val + "'/></Conditions>" + Add("hthMod"));
		Assert.Equal(holds ? 1 : 0, Player.hthMod);
	}

	// Comparisons grouped: AND needs all of them, OR any, NOT fails only when all hold; no comparison at all holds.
	[Theory]
	[InlineData("AND", "wounds=4 arpMod=0", true)]
	[InlineData("AND", "wounds=5 arpMod=0", false)]
	[InlineData("OR", "wounds=5 arpMod=0", true)]
	[InlineData("NOT", "wounds=5", true)]
	[InlineData("NOT", "wounds=5 arpMod=0", true)]
	[InlineData("NOT", "wounds=4 arpMod=0", false)]
	[InlineData("", "", true)]
	public void ConditionGroupsCombineTheirComparisons(string op, string comparisons, bool holds)
	{
		// With wounds 4 and arpMod 0, the NOT rows trace as: wounds=5 fails, so NOT holds; one of
		// two failing still holds; both true gives false.
		Player.wounds = 4;
		// Turns "wounds=4 arpMod=0" into one Cond per name=value pair; RemoveEmptyEntries makes
		// the empty row produce no comparisons.
		string group = string.Concat(comparisons.Split(' ', System.StringSplitOptions.RemoveEmptyEntries).Select(c => c.Split('='))
			.Select(c => "<Cond Target='Player' Field='" + c[0] + "' Comp='EQUALS' Val='" + c[1] + "'/>"));
		// An empty op writes an empty Conditions element, which the last row expects to hold.
		Event("<Conditions>" + (op == "" ? "" : "<Cond CombineOp='" + op + "'>" + group + "</Cond>") + "</Conditions>" + Add("hthMod"));
		Assert.Equal(holds ? 1 : 0, Player.hthMod);
	}

	static string L(int v) { return "<Cond><LiteralVal Val='" + v + "'/></Cond>"; }

	[Theory]
	[InlineData("EQUALS", "PLUS", 2, 3, 5, true)]
	[InlineData("EQUALS", "MINUS", 9, 3, 6, true)]
	[InlineData("EQUALS", "MULTIPLY", 2, 3, 6, true)]
	[InlineData("EQUALS", "DIVIDE", 8, 2, 4, true)]
	[InlineData("NOT_EQUAL", "PLUS", 2, 3, 5, false)]
	[InlineData("GREATER_THAN", "PLUS", 2, 3, 4, true)]
	[InlineData("LESS_THAN", "PLUS", 2, 3, 5, false)]
	[InlineData("GREATER_THAN_OR_EQUAL", "PLUS", 2, 3, 5, true)]
	[InlineData("LESS_THAN_OR_EQUAL", "PLUS", 2, 3, 4, false)]
	public void CombinedConditionsCalculateAndCompare(string compare, string calc, int a, int b, int c, bool holds)
	{
		// The inner Cond calculates a op b and the outer compares that result with c; for example
		// 2 PLUS 3 gives 5, and GREATER_THAN 4 holds.
		Event("<Conditions><Cond CombineOp='" + compare + "'><Cond CombineOp='" + calc + "'>" + L(a) + L(b) + "</Cond>" + L(c) + "</Cond></Conditions>" + Add("hthMod"));
		Assert.Equal(holds ? 1 : 0, Player.hthMod);
	}

	[Theory]
	[InlineData("<RandomVal Min='4' Max='4'/>")]
	[InlineData("<DiceVal Roll='1d1+3'/>")]
	[InlineData("<FieldVal Target='Player' Field='wounds' Op='GET'/>")]
	[InlineData("<CachedVal Field='Kills' Op='GET'/>")]
	public void ConditionOperandsComeFromEverySource(string operand)
	{
		// Every operand row is arranged to yield 4: RandomVal with Min and Max both 4, the dice
		// 1d1+3 as 1+3, wounds set to 4, and the cached "4" read as a number.
		Player.wounds = 4;
		CacheManager.Set("Kills", "4");
		Event("<Conditions><Cond CombineOp='EQUALS'><Cond>" + operand + "</Cond>" + L(4) + "</Cond></Conditions>" + Add("hthMod"));
		Assert.Equal(1, Player.hthMod);
	}

	[Fact]
	public void FlagsCountAsNumbers()
	{
		Game.playerStealthed = true;
		// A true bool field is expected to read as 1 when compared with the literal.
		Event("<Conditions><Cond CombineOp='EQUALS'><Cond><FieldVal Target='Game' Field='playerStealthed' Op='GET'/></Cond>" + L(1) + "</Cond></Conditions>" + Add("hthMod"));
		Assert.Equal(1, Player.hthMod);
	}

	static string Is(int a, int b) { return "<Cond CombineOp='EQUALS'>" + L(a) + L(b) + "</Cond>"; }

	[Fact]
	public void OrCombinesNestedComparisons()
	{
		// Is(1, 2) fails and Is(1, 1) holds, so OR passes on the second alone.
		Event("<Conditions><Cond CombineOp='OR'>" + Is(1, 2) + Is(1, 1) + "</Cond></Conditions>" + Add("hthMod"));
		Assert.Equal(1, Player.hthMod);
	}

	[Theory]
	[InlineData("SET", 4, 4)]
	[InlineData("PLUS", 3, 8)]
	[InlineData("MINUS", 3, 2)]
	[InlineData("TIMES", 3, 15)]
	[InlineData("DIVIDED_BY", 2, 2)]
	public void EffectOperatorsChangeTheField(string op, int val, int result)
	{
		// From 5: PLUS 3 gives 8, MINUS 3 gives 2, TIMES 3 gives 15, and DIVIDED_BY 2 gives 2, so
		// division truncates; these names differ from the condition calculations MULTIPLY and
		// DIVIDE.
		Player.hthMod = 5;
		Event("<Effects><Effect Target='Player' Field='hthMod' Op='" + op + "' Val='" + val + "'/></Effects>");
		Assert.Equal(result, Player.hthMod);
	}

	[Theory]
	[InlineData("<RandomVal Min='3' Max='3'/>")]
	[InlineData("<DiceVal Roll='1d1+2'/>")]
	[InlineData("<FieldVal Target='Player' Field='wounds' Op='GET'/>")]
	[InlineData("<CachedVal Field='Kills' Op='GET'/>")]
	public void EffectValuesComeFromEverySource(string source)
	{
		Player.wounds = 3;
		CacheManager.Set("Kills", "3");
		Event("<Effects><Effect Target='Player' Field='hthMod' Op='PLUS'>" + source + "</Effect></Effects>");
		Assert.Equal(3, Player.hthMod);
	}

	[Fact]
	public void CachedValuesAreSetAndAddedTo()
	{
		// Effects run in order: the first sets Kills to 2 from its RandomVal child, the second
		// adds 3, and the cache holds the result as the string "5".
		Event("<Effects><Effect><CachedVal Field='Kills' Op='SET'><RandomVal Min='2' Max='2'/></CachedVal></Effect>"
			+ "<Effect><CachedVal Field='Kills' Op='PLUS' Val='3'/></Effect></Effects>");
		Assert.Equal("5", CacheManager.Get("Kills"));
	}

	[Fact]
	public void FunctionEffectsCallTheGameWithTheirParameters()
	{
		// Only the lance is Electric, so only it should be disabled; the fist must stay usable.
		PlayerEquipment lance = new PlayerEquipment(Xml<Equipment>("<Equipment Name='Equipment_LaserLance' Electric='true'/>")), fist = Give("Equipment_Fist");
		Player.AddEquipment(lance);
		int time = Game.gameTime;
		Event("<Effects><Effect Target='Game' Field='DisableEquipment[electrical]' Op='FUNCTION' Val='3'/>"
			+ "<Effect Target='Game' Field='ReduceGameTime' Op='FUNCTION' Val='2'/><Effect Target='Game' Field='Teleport' Op='FUNCTION'/></Effects>");
		// The lance is disabled for 3, and the test expects the later ReduceGameTime of 2 to count
		// that down as well, leaving 1.
		Assert.Equal(3 - 2, lance.disabled);
		Assert.True(fist.disabled <= 0);
		Assert.Equal(time - 2, Game.gameTime);
		Assert.Equal(ETimeSlice.Hide, Game.currentTimeSlice);
	}

	[Theory]
	[InlineData("level_1", "all", "All", "4 5 4")]
	[InlineData("level_1", "first", "All", "4 5 5")]
	[InlineData("level_1", "last", "All", "5 5 4")]
	[InlineData("Enemy_Lunatic", "all", "All", "5 4 5")]
	[InlineData("1", "all", "All", "5 4 4")]
	[InlineData("1", "first", "All", "5 4 5")]
	[InlineData("level_1", "all", "Melee", "5 5 5")]
	[InlineData("level_1", "all", "Ranged", "4 5 4")]
	public void EnemyTargetsPickFromTheCombat(string target, string useage, string position, string powers)
	{
		// Three power-5 foes: the middle one differs in both category (level_2) and name, so each
		// target form picks a different subset.
		Enemy lunatic = Foe(5, category: "level_2");
		lunatic.name = "Enemy_Lunatic";
		Fight(Foe(5), lunatic, Foe(5));
		Event("<Effects><Effect Target='Enemy[" + target + "]' Useage='" + useage + "' Position='" + position + "' Field='Power' Op='MINUS' Val='1'/></Effects>");
		// Powers are listed in combat order; for example level_1 with last lowers only the third
		// enemy, giving "5 5 4", and the Melee position changes none.
		Assert.Equal(powers, string.Join(" ", CombatManager.combatList.Select(e => e.Power)));
		// With Useage first, the chosen enemy's localised name is cached under Target; Foe names
		// every enemy Enemy_Jaguar except the renamed middle one.
		if (useage == "first")
			Assert.Equal(LocalisationManager.Text(target == "1" ? "Enemy_Lunatic" : "Enemy_Jaguar"), CacheManager.Get("Target"));
	}
}
