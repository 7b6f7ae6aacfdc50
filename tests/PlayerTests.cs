/*
 * Tests how the player's pending changes are settled: values written to the Delta fields take
 * effect only once Settle plays the animation queue, with healing capped at the maximum, game over
 * at zero, a Resistance chance, and passive armour. Buff tests register a buff whose four events
 * each mark a different field (hthMod, reflexMod, woundsDelta, arpMod), so a test can tell
 * application, the immediate effect, round end and buff end apart. Tick cuts one unit of game time
 * and settles, which drives round countdowns and the clock.
 */
using System.Linq;
using Xunit;

// Player: damage through the animation queue, resistance, passive protection, buffs and their durations, the clock.
public class PlayerTests : GameTest
{
	public PlayerTests()
	{
		NewGame();
		Player.skill = EPlayerSkill.Lore;
	}

	// Deltas are settled when the queue runs dry, as after every action.
	static void Settle()
	{
		InterfaceManager.instance.PlayNextAnimation();
		Play();
	}

	[Theory]
	[InlineData("wounds", 5, -2, 3, EGameOver.None)]
	[InlineData("wounds", 5, 40, -1, EGameOver.None)]   // healing stops at the maximum
	[InlineData("wounds", 2, -3, 0, EGameOver.Wounds)]
	[InlineData("venom", 2, -2, 0, EGameOver.Venom)]
	[InlineData("radiation", 2, -5, 0, EGameOver.Radiation)]
	public void DamageIsAppliedAndEndsTheGameAtZero(string stat, int start, int delta, int left, EGameOver over)
	{
		// Reflection lets one theory cover all three stats through a field and its matching Delta
		// field.
		typeof(Player).GetField(stat).SetValue(Player, start);
		typeof(Player).GetField(stat + "Delta").SetValue(Player, delta);
		Settle();
		// A left of -1 means capped at the maximum: woundsValue for wounds and enduranceValue
		// otherwise; for example 5 plus 40 stops at woundsValue.
		Assert.Equal(left < 0 ? (stat == "wounds" ? Player.woundsValue : Player.enduranceValue) : left, (int)typeof(Player).GetField(stat).GetValue(Player));
		Ended(over);
	}

	[Fact]
	public void HealingAndDamageAtOnceAreBothApplied()
	{
		Player.wounds = 3;
		int venom = Player.venom;
		Player.woundsDelta = 1;
		Player.venomDelta = -2;
		Settle();
		// Wounds go from 3 up to 4 while venom drops by 2 in the same settle.
		Assert.Equal(4, Player.wounds);
		Assert.Equal(venom - 2, Player.venom);
	}

	// A game over shows the end screen and records the ending.
	static void Ended(EGameOver over)
	{
		Assert.Equal(over == EGameOver.None ? "HudScreen" : "EndScreen_Panel_PC", UIManager.instance.GetCurrentScreen().name);
		if (over != EGameOver.None)
			Assert.Equal(1, BravoVel.StatsAndAchievements.instance.GetIntStat("Ending_" + over));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void ResistanceMayShrugOffVenomAndRadiationButNotWounds(bool resisted)
	{
		Player.skill = EPlayerSkill.Resistance;
		int venom = Player.venom, radiation = Player.radiation, wounds = Player.wounds;
		Player.venomDelta = -2;
		Player.radiationDelta = -1;
		Player.woundsDelta = -1;
		// The seeded first Range(0, 3) draw is 0 when resisted, a one-in-three chance; venom and
		// radiation are expected to be spared or hit together, while wounds always drop.
		Seed(() => (UnityEngine.Random.Range(0, 3) == 0) == resisted);
		Settle();
		Assert.Equal(resisted ? venom : venom - 2, Player.venom);
		Assert.Equal(resisted ? radiation : radiation - 1, Player.radiation);
		Assert.Equal(wounds - 1, Player.wounds);
	}

	[Fact]
	public void PassiveProtectionReducesDamageUnlessBroken()
	{
		PlayerEquipment armour = new PlayerEquipment(Xml<Equipment>("<Equipment Name='Equipment_BodyArmour' Category='Clothing'><EventUses>"
			+ "<Event State='passive' Type='item' Useage='damageTaken'><Effects><Effect Target='Player' Field='woundsDelta' Op='PLUS' Val='1'/></Effects></Event>"
			+ "</EventUses></Equipment>"));
		Player.AddEquipment(armour);
		int wounds = Player.wounds;
		Player.woundsDelta = -3;
		Settle();
		// The armour's damageTaken effect adds 1 to the -3 delta, so only 2 wounds are lost; once
		// it is broken, the full 3 are lost, 5 in all.
		Assert.Equal(wounds - 2, Player.wounds);
		armour.broken = true;
		Player.woundsDelta = -3;
		Settle();
		Assert.Equal(wounds - 5, Player.wounds);
	}

	static Buff AddBuff(string type, string duration)
	{
		// The duration may be a number or a cache key, as the refresh test uses BleedRounds;
		// adding the buff to Equipment.buffs lets ApplyBuff find it by name.
		Buff b = Xml<Buff>("<Buff name='Test_Bleed' durationType='" + type + "' duration='" + duration + "'>"
			+ "<EventApplication><Effects><Effect Target='Player' Field='hthMod' Op='PLUS' Val='1'/></Effects></EventApplication>"
			+ "<EventImmediate><Effects><Effect Target='Player' Field='reflexMod' Op='PLUS' Val='1'/></Effects></EventImmediate>"
			+ "<EventRoundEnd><Effects><Effect Target='Player' Field='woundsDelta' Op='MINUS' Val='1'/></Effects></EventRoundEnd>"
			+ "<EventBuffEnd><Effects><Effect Target='Player' Field='arpMod' Op='PLUS' Val='1'/></Effects></EventBuffEnd></Buff>");
		Equipment.buffs.Add(b);
		return b;
	}

	static void Tick()
	{
		Game.ReduceGameTime(1);
		Settle();
	}

	[Fact]
	public void RoundBuffHurtsEachTickThenEnds()
	{
		// With 2 rounds: applying raises hthMod and reflexMod, each tick costs a wound, the second
		// tick removes the buff and runs its end event, and a third tick costs nothing.
		AddBuff("Rounds", "2");
		int wounds = Player.wounds;
		Player.ApplyBuff("Test_Bleed");
		Assert.Equal(1, Player.hthMod);
		Assert.Equal(1, Player.reflexMod);
		Tick();
		Assert.Equal(wounds - 1, Player.wounds);
		Assert.Single(Player.playerBuffs);
		Tick();
		Assert.Equal(wounds - 2, Player.wounds);
		Assert.Empty(Player.playerBuffs);
		Assert.Equal(1, Player.arpMod);
		Tick();
		Assert.Equal(wounds - 2, Player.wounds);
	}

	[Fact]
	public void ReapplyingABuffRefreshesItsDuration()
	{
		CacheManager.Set("BleedRounds", "3");
		// The duration is read from the cache, 3 here, and after one tick 2 remain.
		AddBuff("Rounds", "BleedRounds");
		Player.ApplyBuff("Test_Bleed");
		Tick();
		Assert.Equal(2, Player.playerBuffs[0].durationRemaining);
		Player.ApplyBuff("Test_Bleed");
		// Reapplying resets the duration to 3 with one entry; hthMod staying 1 shows the
		// application event does not rerun, while reflexMod reaching 2 shows the immediate one
		// does.
		Assert.Equal(3, Player.playerBuffs.Single().durationRemaining);
		Assert.Equal(1, Player.hthMod);
		Assert.Equal(2, Player.reflexMod);
	}

	[Fact]
	public void CombatBuffLastsUntilTheEnemyIsDestroyed()
	{
		// An EndCombat buff ignores ticks and must survive both of them.
		AddBuff("EndCombat", "0");
		PlayerEquipment fist = Give("Equipment_Fist");
		Fight(Foe(7));
		Player.ApplyBuff("Test_Bleed");
		Tick();
		Tick();
		Assert.Single(Player.playerBuffs);
		// A high hthValue is set so that one melee attack empties the combat list, which must end
		// the buff and run its end event.
		Player.hthValue = 30;
		Use(EGameAction.Melee, fist, CombatManager.StartMelee);
		Assert.Empty(CombatManager.combatList);
		Assert.Empty(Player.playerBuffs);
		Assert.Equal(1, Player.arpMod);
	}

	[Fact]
	public void EquipmentThatIgnoresABuffKeepsItOff()
	{
		AddBuff("Rounds", "5");
		Player.ApplyBuff("Test_Bleed");
		// The mask arrives after the buff is applied, yet the tick costs nothing, and once the
		// list is cleared a new application is refused.
		Player.AddEquipment(new PlayerEquipment(Xml<Equipment>("<Equipment Name='Equipment_GasMask' Category='Clothing'><IgnoreBuffs><Buff name='Test_Bleed'/></IgnoreBuffs></Equipment>")));
		int wounds = Player.wounds;
		Tick();
		Assert.Equal(wounds, Player.wounds);
		Player.playerBuffs.Clear();
		Player.ApplyBuff("Test_Bleed");
		Assert.Empty(Player.playerBuffs);
	}

	[Fact]
	public void ClockBringsSunsetThenRunsOut()
	{
		// Starting 2 above sunsetTime, the first tick leaves no Sunset buff and the second, at
		// sunsetTime, adds it.
		Game.gameTime = Main.instance.sunsetTime + 2;
		Tick();
		Assert.DoesNotContain(Player.playerBuffs, b => b.name == "Sunset");
		Tick();
		Assert.Single(Player.playerBuffs, b => b.name == "Sunset");
		Assert.Equal("30:00", CacheManager.Get("GameTime"));
		// From time 1, one tick reaches zero, which must end the game as OutOfTime.
		Game.gameTime = 1;
		Tick();
		Ended(EGameOver.OutOfTime);
	}
}
