using System;
using Xunit;

// CombatManager: 2d6 + stat against 2d6 + stat, automatic results, armour, spread, rapid fire, desperate shots.
public class CombatTests : GameTest
{
	readonly PlayerEquipment fist, gun;
	readonly int wounds;

	public CombatTests()
	{
		NewGame();
		Player.skill = EPlayerSkill.Lore;
		// With equal skills of 7, each result depends only on the dice chosen through Dice or
		// Seed.
		Player.hthValue = Player.marksmanshipValue = Player.reflexValue = 7;
		wounds = Player.wounds;
		fist = Give("Equipment_Fist");
		gun = Weapon("");
	}

	/// <summary>
	/// Builds a six-use ranged pistol. The attributes are spliced into the Equipment tag, for
	/// example "APVal='2'" or "Spread='true'".
	/// </summary>
	static PlayerEquipment Weapon(string attributes)
	{
		PlayerEquipment pe = new PlayerEquipment(Xml<Equipment>("<Equipment Name='Equipment_Pistol' Category='Gun' UsesMax='6' UsesInit='6' " + attributes
			+ "><EventUses><Event State='active' Type='weapon' Useage='ranged'/></EventUses></Equipment>"));
		Player.AddEquipment(pe);
		return pe;
	}

	void Melee() { Use(EGameAction.Melee, fist, CombatManager.StartMelee); }
	void Shoot(PlayerEquipment pe) { Use(EGameAction.Ranged, pe, CombatManager.StartRanged); }

	// The enemy's dice are rolled first, then the player's: sign of (player - enemy) is -1, 0 or 1; 9 leaves them free.
	static void Dice(int sign)
	{
		// For example, an enemy roll of 3+4 against a player roll of 5+5 gives sign 1, a player
		// win.
		if (sign != 9)
			Seed(() => { int e = D6() + D6(); return Math.Sign(D6() + D6() - e) == sign; });
	}

	[Theory]
	[InlineData("melee", "", 30, 7, 9, false, 2, "Melee")]       // enemy beyond reach of any roll: automatic hit on the player
	[InlineData("melee", "", 7, 30, 9, true, 0, "Melee")]        // player beyond reach: automatic kill, no player roll
	[InlineData("melee", "", 7, 7, 0, false, 0, "Melee")]        // draw: nobody is hurt
	[InlineData("melee", "", 7, 7, 1, true, 0, "Melee")]
	[InlineData("melee", "", 7, 7, -1, false, 2, "Melee")]
	[InlineData("ranged", "", 7, 7, 0, false, 0, "Melee")]       // a shot at a melee enemy is dodged on its Reflex: it closes in
	[InlineData("ranged", "", 7, 7, -1, false, 0, "Melee")]
	[InlineData("ranged", "", 30, 7, 9, false, 0, "Melee")]      // Reflex beyond reach: it closes in, no hit
	[InlineData("ranged", "<Type Name='Ranged'/>", 7, 7, -1, false, 2, "Ranged")] // a ranged enemy shoots back
	public void AttackOutcomes(string attack, string types, int enemy, int player, int sign, bool killed, int lost, string position)
	{
		Fight(Foe(enemy, reflex: enemy, types: types));
		if (attack == "melee")
		{
			Click(EGameAction.MoveMelee);
			Player.hthValue = player;
		}
		else
			Player.marksmanshipValue = player;
		// A surviving enemy means exactly one game-time unit and one round have passed. A
		// desperate shot is offered only after a ranged attack that cost wounds.
		int time = Game.gameTime;
		Dice(sign);
		if (attack == "melee") Melee(); else Shoot(gun);
		Assert.Equal(killed, CombatManager.combatList.Count == 0);
		Assert.Equal(wounds - lost, Player.wounds);
		if (!killed)
		{
			Assert.Equal(position, CombatManager.currentPosition.ToString());
			Assert.Equal(time - 1, Game.gameTime);
			Assert.Equal(1, CombatManager.roundNum);
			Assert.Equal(lost > 0 && attack == "ranged", Game.IsActionEnabled(EGameAction.DesperateShot));
		}
		else
			Assert.Equal(1, Game.GetScore("EnemyKills"));
	}

	// Falling back from melee takes a Reflex roll: the loser is hit where he stands.
	[Theory]
	[InlineData(30, 7, 2, EEnemyPosition.Melee)]
	[InlineData(7, 30, 0, EEnemyPosition.Ranged)]
	public void FallingBackNeedsTheReflexRoll(int power, int reflex, int lost, EEnemyPosition position)
	{
		Fight(Foe(power));
		Click(EGameAction.MoveMelee);
		Player.reflexValue = reflex;
		Click(EGameAction.MoveRanged);
		Assert.Equal(wounds - lost, Player.wounds);
		Assert.Equal(position, CombatManager.currentPosition);
	}

	[Theory]
	[InlineData(2, "APVal='2'", 0, true)]   // armour pierced: no save is rolled
	[InlineData(2, "", 5, false)]           // a 5 or 6 on any armour die saves, and wears the armour down
	[InlineData(2, "", 4, true)]
	public void ArmourSaves(int armour, string ap, int bestSave, bool killed)
	{
		PlayerEquipment weapon = Weapon(ap);
		Fight(Foe(7, armour: armour));
		Player.marksmanshipValue = 30;
		// The first two dice are the enemy's roll, which Marksmanship 30 beats whatever they show.
		// The better of the two armour dice then decides the save.
		Seed(() => { D6(); D6(); return Math.Max(D6(), D6()) >= 5 == bestSave >= 5; });
		Shoot(weapon);
		Assert.Equal(killed, CombatManager.combatList.Count == 0);
		if (!killed)
		{
			Assert.Equal(armour - 1, CombatManager.currentEnemy.Armour);
			// the shot it survives brings it to melee, where the HUD offers a desperate shot
			Assert.Equal(EEnemyPosition.Melee, CombatManager.currentPosition);
			Assert.Contains(EGameAction.DesperateShot, Game.EvaluateActions());
		}
	}

	[Theory]
	[InlineData("Spread='true'", 0)]
	[InlineData("", 2)]
	public void SpreadWeaponsHitEveryEnemy(string spread, int left)
	{
		PlayerEquipment weapon = Weapon(spread);
		// Three foes of 7 against Marksmanship 30: a spread shot kills all three, and a normal
		// shot kills one.
		Fight(Foe(7), Foe(7), Foe(7));
		Player.marksmanshipValue = 30;
		Shoot(weapon);
		Assert.Equal(left, CombatManager.combatList.Count);
		Assert.Equal(3 - left, Game.GetScore("EnemyKills"));
	}

	[Theory]
	[InlineData(true)]
	[InlineData(false)]
	public void RapidFireShootsAgainAfterAMiss(bool again)
	{
		Player.skill = EPlayerSkill.RapidFire;
		Fight(Foe(7, types: "<Type Name='Ranged'/>"));
		Seed(() =>
		{
			int e = D6() + D6();
			// The first shot must miss, with the player's total not above the enemy's. A 1-in-3
			// roll then decides whether a second shot follows. That shot needs an enemy roll of at
			// most 10 and a player total, less 2, above it. For example, against an enemy 9 the
			// player needs 12, since 12 - 2 = 10.
			if (D6() + D6() >= e || (UnityEngine.Random.Range(1, 4) == 3) != again) return false;
			e = D6() + D6();
			return !again || (e <= 10 && D6() + D6() - 2 > e);
		});
		Shoot(gun);
		Assert.Equal(again, CombatManager.combatList.Count == 0);
		// A miss with no second shot lets the ranged enemy shoot back for 2 wounds.
		Assert.Equal(again ? wounds : wounds - 2, Player.wounds);
	}

	[Theory]
	[InlineData(1, true, 1, false)]
	[InlineData(4, false, 0, false)]
	[InlineData(6, false, 0, true)]  // a perfect shot kills through any armour
	public void DesperateShotResults(int roll, bool broken, int lost, bool killed)
	{
		Fight(Foe(7, armour: 3, types: "<Type Name='Ranged'/>"));
		// One die decides the outcome: 1 breaks the gun and costs a wound, 4 does nothing, and 6
		// kills through armour 3.
		Seed(() => D6() == roll);
		Use(EGameAction.DesperateShot, gun, CombatManager.StartDesperateShot);
		Assert.Equal(broken, gun.broken);
		Assert.Equal(wounds - lost, Player.wounds);
		Assert.Equal(killed, CombatManager.combatList.Count == 0);
	}

	[Theory]
	[InlineData("<InvalidEquipment><Equipment Name='Equipment_Fist'/></InvalidEquipment>", false)]
	[InlineData("<ValidEquipment><Equipment Name='Equipment_LaserLance'/></ValidEquipment>", false)]
	[InlineData("<ValidEquipment><Equipment Name='Equipment_Fist'/></ValidEquipment>", true)]
	public void OnlyValidEquipmentHurtsAnEnemy(string rule, bool killed)
	{
		// The extra rule names which equipment can hurt the foe. Only a fist listed as valid lets
		// the melee attack kill.
		Fight(Foe(7, extra: rule));
		Click(EGameAction.MoveMelee);
		Player.hthValue = 30;
		Melee();
		Assert.Equal(killed, CombatManager.combatList.Count == 0);
	}
}
