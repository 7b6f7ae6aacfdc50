/*
 * Holds the saved player: the stats rolled at the start, current wounds, venom and radiation,
 * owned equipment and active buffs. Only the fields marked JsonProperty are written to JSON, so
 * combat modifiers and pending damage deltas are not saved. Initialise makes the instance
 * Player.current, which the static equipment helpers and PlayerBuff.Tick read. Damage is resolved
 * in stages: callers set the delta fields and call CheckDamage, which heals at once and lets
 * resistance and damage-taken equipment adjust the losses. It then queues ApplyDamage on
 * BufferManager, so the losses land only when the buffer runs it. Buffs are ticked each round and
 * removed by the Combat* methods according to their duration type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;

/// <summary>
/// A buff that is active on the player. Only its name and remaining duration are serialised, so
/// after loading, LoadBuff must reattach the Buff definition before DurationType, Reset, Tick or
/// End are used, since they all read buff.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class PlayerBuff : SaveDataBase
{
	[JsonProperty]
	public string name;
	[JsonProperty]
	public int durationRemaining;

	public Buff buff;

	/// <summary>
	/// Fires no events and leaves buff null until LoadBuff sets it.
	/// </summary>
	public PlayerBuff() {}

	/// <summary>
	/// For a freshly applied buff durationRemaining starts at 0, so Reset raises it to the buff's
	/// duration. The immediate and application events each fire once, after the buff is set.
	/// </summary>
	public PlayerBuff(Buff b)
	{
		name = b.name;
		buff = b;
		Reset();

		GameEventManager.Evaluate(buff.eventImmediate);
		GameEventManager.Evaluate(buff.eventApplication);
	}

	/// <summary>
	/// Restores a buff with a known duration without calling Reset or firing any event.
	/// </summary>
	public PlayerBuff(Buff b, int duration)
	{
		name = b.name;
		buff = b;
		durationRemaining = duration;
	}

	public EBuffDurationType DurationType
	{
		get{ return buff.durationType; }
	}

	public void LoadBuff(Buff buff)
	{
		this.buff = buff;
	}

	/// <summary>
	/// For round-based buffs the remaining count is only raised, never shortened: with 2 rounds
	/// left and a duration of 3 it becomes 3, but with 5 left it stays 5. Any other duration type
	/// gets -1, which Tick moves further from 0, so such buffs never expire through Tick and are
	/// left to other code such as the Combat* methods.
	/// </summary>
	public void Reset()
	{
		if (buff.durationType == EBuffDurationType.Rounds)
		{
			int d = buff.duration;
			if (d > durationRemaining) durationRemaining = d;
		}
		else
		{
			durationRemaining = -1;
		}
	}

	/// <summary>
	/// Fires the round-end event unless equipment owned by Player.current ignores this buff, then
	/// counts down. Returns true only on the tick that reaches exactly 0, which tells Player.Tick
	/// to end and remove the buff. Requires Player.current to be set.
	/// </summary>
	public bool Tick()
	{
		if (Player.IgnoreBuff(buff) == null)
		{
			Debug.Log("Buff: " + buff.name);
			GameEventManager.Evaluate(buff.eventRoundEnd);
		}

		durationRemaining--;
		if (durationRemaining == 0) return true;
		return false;
	}

	public void End()
	{
		GameEventManager.Evaluate(buff.eventBuffEnd);
	}
}

[JsonObject(MemberSerialization.OptIn)]
public class Player : SaveDataBase 
{
	/// <summary>
	/// Set by Initialise; the static equipment helpers below work on this instance, not on the one
	/// they are called through.
	/// </summary>
	public static Player current;

	// Additive stats
	[JsonProperty]
	public EPlayerSkill skill = EPlayerSkill.Stealth;

	// Static Stats
	[JsonProperty]
	public int hthValue;
	[JsonProperty]
	public int marksmanshipValue;
	[JsonProperty]
	public int reflexValue;
	[JsonProperty]
	public int woundsValue;
	[JsonProperty]
	public int enduranceValue;
	[JsonProperty]
	public int equipmentValue;
	[JsonProperty]
	public int desperateShotValue;
	[JsonProperty]
	public int arpValue;
	[JsonProperty]
	public int escapeValue;

	// Remember starting values for this player
	[JsonProperty]
	public int hthOriginal;
	[JsonProperty]
	public int enduranceOriginal;
	[JsonProperty]
	public int marksmanOriginal;
	[JsonProperty]
	public int reflexOriginal;
	[JsonProperty]
	public int woundsOriginal;

	// Dynamic
	[JsonProperty]
	public int wounds;
	[JsonProperty]
	public int radiation;
	[JsonProperty]
	public int venom;
	
	/// <summary>
	/// Active buffs in application order; Tick and the Combat* methods remove entries mid-loop by
	/// stepping the index back.
	/// </summary>
	[JsonProperty]
	public List<PlayerBuff> playerBuffs = new List<PlayerBuff>();
	
	/// <summary>
	/// Not created at declaration; Initialise replaces it with a new empty list.
	/// </summary>
	[JsonProperty]
	public List<PlayerEquipment> currentEquipment;

	// in combat modifications
	public int hthMod;
	public int marksmanMod;
	public int reflexMod;
	public int desperateShotMod;
	public int arpMod;
	public int escapeMod;

	/// <summary>
	/// Pending changes for CheckDamage, where negative values are losses and positive ones healing.
	/// They accumulate until OnDamageTaken strips the healing and ApplyDamage zeroes the rest.
	/// </summary>
	public int woundsDelta;
	public int venomDelta;
	public int radiationDelta;
	public bool venomStarted;

	public bool gameOver;

	/// <summary>
	/// True from OnDamageTaken until the queued ApplyDamage runs, so CheckDamage calls in between
	/// do not start a second resolution. Deltas added meanwhile are still applied, because
	/// ApplyDamage reads the fields rather than copies.
	/// </summary>
	private bool checkingDamage;

	public delegate void EndDamageAction(object result);
	public static event EndDamageAction OnEndDamage;

	/// <summary>
	/// The buff passed to the latest CheckDamage call, or null; IsGameOver reads it to decide where
	/// to look for fire damage.
	/// </summary>
	private PlayerBuff buffDamage;

	public Player() {}

	/// <summary>
	/// Adds to Player.current and then fires the equipment's received event.
	/// </summary>
	public static void AddEquipment(PlayerEquipment pe)
	{
	    Player.current.currentEquipment.Add(pe);
	    GameEventManager.Evaluate(pe.equipmentData.eventReceived);
	}

	public static void RemoveEquipment(PlayerEquipment pe)
	{
	    Player.current.currentEquipment.Remove(pe);
	    GameEventManager.Evaluate(pe.equipmentData.eventRemoved);
	}

	public static bool HasEquipment(string equipmentName)
	{
		return Player.current.currentEquipment.Find(e => e.name == equipmentName) != null;
	}

	public static List<PlayerEquipment> GetUpgrades()
	{
	    return Player.current.currentEquipment.FindAll(e => e.upgrade != null && e.upgrade.Count > 0 && !e.broken);
	}

	/// <summary>
	/// Returns the first owned equipment whose ignore list names this buff, matched by name, or
	/// null. ApplyBuff and PlayerBuff.Tick both treat a non-null result as a reason to skip the
	/// buff's effect.
	/// </summary>
	public static PlayerEquipment IgnoreBuff(Buff buff)
	{
		foreach (PlayerEquipment equip in Player.current.currentEquipment) 
		{
			for (int i = 0; i < equip.equipmentData.ignoreBuffs.Count; ++i) 
			{
				if (equip.equipmentData.ignoreBuffs[i].name == buff.name) return equip;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Sets this player as Player.current, empties equipment and buffs, picks a random skill and
	/// rolls base stats by difficulty. Normal and Hard spread fixed bonus lists over fixed starting
	/// values through GenerateStats, while any other level rolls dice. Current wounds, venom and
	/// radiation start full, and the rolled values are copied into the Original fields.
	/// </summary>
	public void Initialise(EDifficultyLevel level, bool showDiceRoll)
	{
		Player.current = this;
		currentEquipment = new List<PlayerEquipment>();
		playerBuffs = new List<PlayerBuff>();

		Dictionary<EPlayerStat, int> finalStats;
		Dictionary<EPlayerStat, int> initial = new Dictionary<EPlayerStat, int>();
		Dictionary<EPlayerStat, int> max = new Dictionary<EPlayerStat, int>();

		max[EPlayerStat.Endurance] = 18;
		max[EPlayerStat.WoundsMax] = 18;
		max[EPlayerStat.HtH] = 12;
		max[EPlayerStat.Marksmanship] = 12;
		max[EPlayerStat.Reflex] = 12;
		max[EPlayerStat.Equipment] = 8;

		EPlayerSkill[] skills = Enum.GetValues(typeof(EPlayerSkill)) as EPlayerSkill[];
		// Random.Range with ints excludes the upper bound, so any index from 0 to Length-1 can be
		// picked.
		skill = skills[UnityEngine.Random.Range(0, skills.Length)];

		if (level == EDifficultyLevel.Normal)
		{
			// Easy mode (Guaranteed with injections)
			List<int> assignment = new List<int>{5, 4, 4, 3, 1, 0, 1, 1, 1, 1, 1};
			// The six stats here are distinct, so each one gets exactly one of the first six
			// bonuses, and the five remaining 1s go to random stats below their cap. Starting
			// values of 50 plus bonuses of 22 always give 72 points, because overflow is handed
			// back and 72 is below the cap total of 80.
			List<EPlayerStat> weighting = new List<EPlayerStat>
			{
				EPlayerStat.Endurance, 
				EPlayerStat.WoundsMax, 
				EPlayerStat.HtH, 
				EPlayerStat.Marksmanship, 
				EPlayerStat.Reflex,
				EPlayerStat.Equipment
			};

			initial[EPlayerStat.Endurance] = 13;
			initial[EPlayerStat.WoundsMax] = 13;
			initial[EPlayerStat.HtH] = 7;
			initial[EPlayerStat.Marksmanship] = 7;
			initial[EPlayerStat.Reflex] = 7;
			initial[EPlayerStat.Equipment] = 3;
			
			finalStats = GenerateStats(initial, max, assignment, weighting);
		}
		else if (level == EDifficultyLevel.Hard)
		{
			// Hard mode (default)
			List<int> assignment = new List<int>{5, 5, 3, 4, 2, 1, 2, 1, 2, 1, 1, 1};
			// Endurance and WoundsMax appear twice, which doubles their chance of being picked
			// while still open, so they tend to take the larger early bonuses. Starting values of
			// 40 plus bonuses of 28 give 68 points.
			List<EPlayerStat> weighting = new List<EPlayerStat>
			{
				EPlayerStat.Endurance, 
				EPlayerStat.WoundsMax, 
				EPlayerStat.Endurance, 
				EPlayerStat.WoundsMax, 
				EPlayerStat.HtH, 
				EPlayerStat.Marksmanship, 
				EPlayerStat.Reflex,
				EPlayerStat.Equipment
			};

			initial[EPlayerStat.Endurance] = 8;
			initial[EPlayerStat.WoundsMax] = 8;
			initial[EPlayerStat.HtH] = 7;
			initial[EPlayerStat.Marksmanship] = 7;
			initial[EPlayerStat.Reflex] = 7;
			initial[EPlayerStat.Equipment] = 3;
			
			finalStats = GenerateStats(initial, max, assignment, weighting);
		}
		else
		{
			// Fallout 3 style random generation
			finalStats = new Dictionary<EPlayerStat, int>();
			// Endurance is the sum of four rolls of 1 to 6, giving 4 to 24, and is not held to the
			// max table. WoundsMax is two rolls plus 6 (8 to 18), each combat stat one roll plus 6
			// (7 to 12) and Equipment one roll plus 2 (3 to 8).
			finalStats[EPlayerStat.Endurance] = RandomRangeTotal(1, 7, 4);
			finalStats[EPlayerStat.WoundsMax] = RandomRangeTotal(1, 7, 2) + 6;
			finalStats[EPlayerStat.HtH] = RandomRangeMax(1, 7, 1) + 6;
			finalStats[EPlayerStat.Marksmanship] = RandomRangeMax(1, 7, 1) + 6;
			finalStats[EPlayerStat.Reflex] = RandomRangeMax(1, 7, 1) + 6;
			finalStats[EPlayerStat.Equipment] = RandomRangeMax(1, 7, 1) + 2;
		}

		enduranceValue = finalStats[EPlayerStat.Endurance];
		woundsValue = finalStats[EPlayerStat.WoundsMax];
		hthValue = finalStats[EPlayerStat.HtH];
		marksmanshipValue = finalStats[EPlayerStat.Marksmanship];
		reflexValue = finalStats[EPlayerStat.Reflex];
		equipmentValue = finalStats[EPlayerStat.Equipment];
		desperateShotValue = 0;

		// These are current levels that start at their maximum and fall with damage; DeltaVenom
		// and DeltaRadiation cap venom and radiation at enduranceValue.
		wounds = woundsValue;
		radiation = enduranceValue;
		venom = enduranceValue;

		hthOriginal = hthValue;
		marksmanOriginal = marksmanshipValue;
		reflexOriginal = reflexValue;
		woundsOriginal = woundsValue;
		enduranceOriginal = enduranceValue;
	}

	// Randomly add stat modifications to a the stat values
	private Dictionary<EPlayerStat, int> GenerateStats(Dictionary<EPlayerStat, int> initial, Dictionary<EPlayerStat, int> max, List<int> assignment, List<EPlayerStat> weighting)
	{
		// Works on a copy of initial but consumes the assignment list it is given, so each call
		// needs a fresh list.
		Dictionary<EPlayerStat, int> final = new Dictionary<EPlayerStat, int>();
		
		foreach (var item in initial)
		{
			final[item.Key] = item.Value;
		}

		List<EPlayerStat> remaining = new List<EPlayerStat>(weighting);

		// First pass: six picks, each removing every copy of the chosen stat from the pool, so
		// each stat receives one of the first six bonuses in list order. The weighting must hold
		// at least six distinct stats. This pass does not clamp; with the shown tables the largest
		// bonus of 5 lands at most exactly on the cap, for example Equipment 3 + 5 = 8.
		for (int i = 0; i < 6; ++i)
		{
			int selectIndex = UnityEngine.Random.Range(0	, remaining.Count);
			EPlayerStat selected = remaining[selectIndex];
			final[selected] += assignment[0];
			assignment.RemoveAt(0);
			remaining.RemoveAll(s => s == selected);
		}
		
		// Second pass: hands out the remaining bonuses at random. Any overflow above a cap is
		// queued at the end of the list and the capped stat leaves the pool. Example: Equipment at
		// 8 gets +1 and becomes 9, so it is clamped back to 8 and a new 1 is queued for another
		// stat. The loop stops when the bonuses run out or every stat is capped.
		remaining = new List<EPlayerStat>(weighting);
		while (remaining.Count > 0 && assignment.Count > 0)
		{
			int selectIndex = UnityEngine.Random.Range(0, remaining.Count);
			EPlayerStat selected = remaining[selectIndex];
			final[selected] += assignment[0];
			assignment.RemoveAt(0);
			
			if (final[selected] > max[selected])
			{
				assignment.Add(final[selected] - max[selected]);
				final[selected] = max[selected];
			}

			if (final[selected] == max[selected])
			{
				remaining.RemoveAll(s => s == selected);
			}
		}
		
		return final;
	}

	/// <summary>
	/// Only the six in-combat modifiers are tracked; any other stat returns 0.
	/// </summary>
	public int GetStatModifier(EPlayerStat playerStat)
	{
		  if (playerStat == EPlayerStat.HtH) return hthMod;
		  else if (playerStat == EPlayerStat.Reflex) return reflexMod;
		  else if (playerStat == EPlayerStat.Marksmanship) return marksmanMod;
		  else if (playerStat == EPlayerStat.Desperate) return desperateShotMod;
		  else if (playerStat == EPlayerStat.Arp) return arpMod;
		  else if (playerStat == EPlayerStat.Escape) return escapeMod;

		return 0;
	}

	/// <summary>
	/// Adds to the current modifiers rather than setting them, so ResetMods must run first, as it
	/// does in EnterCombat and NewRound. Broken or disabled equipment contributes nothing.
	/// </summary>
	private void ApplyPassiveModifiers()
	{
		  foreach (PlayerEquipment equip in currentEquipment)
		  {
			   if (equip.broken || equip.disabled > 0)
			   {
					continue;
			   }

			  hthMod += Game.current.GetModValue(equip, EPlayerStat.HtH, EEquipmentState.passive);
			  reflexMod += Game.current.GetModValue(equip, EPlayerStat.Reflex, EEquipmentState.passive);
			  marksmanMod += Game.current.GetModValue(equip, EPlayerStat.Marksmanship, EEquipmentState.passive);
			  arpMod += Game.current.GetModValue(equip, EPlayerStat.Arp, EEquipmentState.passive);
			  desperateShotMod += Game.current.GetModValue(equip, EPlayerStat.Desperate, EEquipmentState.passive);
			  escapeMod += Game.current.GetModValue(equip, EPlayerStat.Escape, EEquipmentState.passive);
		  }
	}

	/// <summary>
	/// Returns the best of amount rolls, each from min to max-1, so (1, 7, 1) gives 1 to 6; returns
	/// 0 when amount is 0.
	/// </summary>
	private int RandomRangeMax(int min, int max, int amount)
	{
		int result = 0;
		for (int i = 0; i < amount; ++i)
		{
			int r = UnityEngine.Random.Range(min, max);
			if (r > result) result = r;
		}
		return result;
	}

	/// <summary>
	/// Returns the sum of amount rolls, each from min to max-1, so (1, 7, 4) gives 4 to 24.
	/// </summary>
	private int RandomRangeTotal(int min, int max, int amount)
	{
		int result = 0;
		for (int i = 0; i < amount; ++i)
		{
			result = result + UnityEngine.Random.Range(min, max);
		}
		return result;
	}
	
	/// <summary>
	/// Walks the randomised blessing list from its end and takes each blessing whose name is not in
	/// the list SelectEquipment returns, stopping once amount are taken. It returns fewer when not
	/// enough remain.
	/// </summary>
	public List<PlayerEquipment> GetBlessings(int amount)
	{
		List<PlayerEquipment> blessings = new List<PlayerEquipment>();
		List<PlayerEquipment> owned = Game.current.SelectEquipment(EEquipmentState.all, EEquipmentType.blessing, EEquipmentUseage.all, Game.current.CurrentSubType);
		List<PlayerEquipment> source = Game.current.allBlessings.Randomise();

		int count = 0;
		for (int i = source.Count - 1; i >= 0; --i)
		{
			var bl = source[i];
			if (!owned.Exists(b => b.name == bl.name))
			{
				blessings.Add(bl);
				source.RemoveAt(i);
				count++;
			}
			if (count == amount) break;
		}

		return blessings;
	}

	public void CheckStats()
	{
		if (hthValue <= 5 || marksmanshipValue <= 5 || reflexValue <= 5)
		{
			Game.current.SetAchievement(BravoVel.Achievements.A_I_Forgot, 0, 0);
		}
	}
	
	// Check for changes to player venom, rad or wounds
	public void CheckDamage(PlayerBuff buff = null)
	{
		// The buff is recorded even while a resolution is pending, so the last caller decides
		// which source IsGameOver checks for fire.
		buffDamage = buff;
		if (!checkingDamage)
		{
			OnDamageTaken();
		}
	}

	// Respond after any damage taken - exists to incorporate a damage resist check
	private void OnDamageTaken()
	{
		checkingDamage = true;

		// This snapshot keeps the deltas as they were before resistance and equipment change the
		// fields, so ApplyDamage can tell whether anything reduced them.
		int incomingVenom = venomDelta;
		int incomingRadiation = radiationDelta;
		int incomingWounds = woundsDelta;

		// Resistance applies after everything else has taken place
		if (venomDelta < 0 || radiationDelta < 0)
		{
			// Resistance succeeds one time in three, since Range(0, 3) gives 0, 1 or 2. On success
			// it zeroes both the venom and radiation deltas, including a positive one; wounds are
			// never resisted.
			if (skill == EPlayerSkill.Resistance)
			{
				BufferManager.Add(new MessageCached(LocalisationManager.Text("Player_Skill_Resistance")));
				if (UnityEngine.Random.Range(0, 3) == 0)
				{
					venomDelta = 0;
					radiationDelta = 0;
					BufferManager.Add(new MessageCached(LocalisationManager.Text("Player_Skill_Resistance_Success")));
				}
				else
				{
					BufferManager.Add(new MessageCached(LocalisationManager.Text("Player_Skill_Resistance_Fail")));
				}
			}
		}

		// Healing is applied immediately and then removed from both the fields and the snapshot,
		// so only losses go further. Example: woundsDelta -3 with venomDelta 2 restores 2 venom
		// here and leaves only the wound loss, which later becomes ApplyDamage(0, -3, 0).
		if (venomDelta > 0 || radiationDelta > 0 || woundsDelta > 0)
		{
			if (woundsDelta > 0) DeltaWounds(woundsDelta);
			if (venomDelta > 0) DeltaVenom(venomDelta);
			if (radiationDelta > 0) DeltaRadiation(radiationDelta);
			venomDelta = Mathf.Min(venomDelta, 0); radiationDelta = Mathf.Min(radiationDelta, 0); woundsDelta = Mathf.Min(woundsDelta, 0);
			incomingVenom = Mathf.Min(incomingVenom, 0); incomingRadiation = Mathf.Min(incomingRadiation, 0); incomingWounds = Mathf.Min(incomingWounds, 0);
		}

		if (venomDelta < 0 || radiationDelta < 0 || woundsDelta < 0)
		{
			var enemy = Game.current.GetGameCard();

			// Damage-taken passives are evaluated against the current game card, which may be
			// null; what they change is decided by EvaluateEquipment.
			var passives = Game.current.SelectEquipment(EEquipmentState.passive, EEquipmentType.all, EEquipmentUseage.damageTaken, enemy == null ? null : enemy.subType);
			foreach (var passive in passives)
			{
				Game.current.EvaluateEquipment(passive, EEquipmentState.passive, EEquipmentType.all, EEquipmentUseage.damageTaken, enemy);
			}
		}

		if (venomDelta < 0 || radiationDelta < 0 || woundsDelta < 0)
		{
			// Losses are deferred through the buffer, so checkingDamage stays true until
			// ApplyDamage runs. The arguments are in the order venom, wounds, radiation, matching
			// ApplyDamage's parameters.
			BufferManager.Add(new MethodCached(this, "ApplyDamage", new object[]{incomingVenom, incomingWounds, incomingRadiation}));
		}
		else
		{
			// There is nothing to apply, so the guard is released here and IsGameOver is not
			// called.
			checkingDamage = false;
		}
	}

	// Perform the actual change to venom, rad and wounds
	public void ApplyDamage(int _venomDelta, int _woundsDelta, int _radiationDelta)
	{		
		// The parameters are the amounts before resistance and equipment, and the fields hold what
		// is left. When they differ the defence animation is queued, and only the field values are
		// applied.
		if (_venomDelta != venomDelta)
		{
			BufferManager.Add(new AnimationCached("FX_Screen_Armour", EAnimationType.Defence));
		}

		if (venomDelta < 0)
		{
			Debug.Log("Venom Dealt: " + venomDelta + "  Venom Taken: " + _venomDelta);
			DeltaVenom(venomDelta);
			BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Damage_Venom")));
			BufferManager.Add(new StatCached(EPlayerStat.Venom));
            Game.current.SetAchievement(BravoVel.Achievements.A_Turnin, Mathf.Abs(venomDelta), 200);

            if (BravoVel.TutorialSystem.IsModuleComplete("Enemy!"))
            {
                BravoVel.TutorialSystem.CheckModule(() => true, "Venom!");
            }
		}

		if (_radiationDelta != radiationDelta)
		{
			BufferManager.Add(new AnimationCached("FX_Screen_Armour", EAnimationType.Defence));
		}

		if (radiationDelta < 0)
		{
			Debug.Log("Rad Dealt: " + radiationDelta + "  Rad Taken: " + _radiationDelta);
			DeltaRadiation(radiationDelta);
			BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Damage_Radiation")));
            Game.current.SetAchievement(BravoVel.Achievements.A_Glowin, Mathf.Abs(radiationDelta), 200);
			BufferManager.Add(new StatCached(EPlayerStat.Radiation));

            if (BravoVel.TutorialSystem.IsModuleComplete("Card One") && BravoVel.TutorialSystem.IsModuleComplete("Enemy!") && BravoVel.TutorialSystem.IsModuleComplete("Combat!"))
            {
                BravoVel.TutorialSystem.CheckModule(() => true, "Radiation!");
            }
		}

		if (_woundsDelta != woundsDelta)
		{
			BufferManager.Add(new AnimationCached("FX_Screen_Armour", EAnimationType.Defence));
		}

		if (woundsDelta < 0)
		{
			Debug.Log("Wounds Delta: " + woundsDelta + "  Wounds Taken: " + _woundsDelta);
			DeltaWounds(woundsDelta);
			BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Damage_Wounds")));
            Game.current.SetAchievement(BravoVel.Achievements.A_Bleedin, Mathf.Abs(woundsDelta), 200);
			BufferManager.Add(new StatCached(EPlayerStat.Wounds));
		}

		// Game over is checked once all three losses have landed; then the deltas and the guard
		// are cleared so the next CheckDamage starts fresh.
		IsGameOver();
		venomDelta = radiationDelta = woundsDelta = 0;
		checkingDamage = false;
	}

    // Adjust in combat player wounds
	public void DeltaWounds(int val)
	{
		// Clamped to the range 0 to woundsValue, so 4 wounds with a delta of -6 gives 0, and
		// healing cannot exceed the maximum.
		wounds = Mathf.Clamp(wounds + val, 0, woundsValue);
		Debug.Log("Wounds current: " + wounds + " delta: " + val + " max: " + woundsValue);
	}

    // Adjust in combat player venom
	public void DeltaVenom(int val)
	{
		// Venom and radiation both cap at enduranceValue.
		venom = Mathf.Clamp(venom + val, 0, enduranceValue);
		Debug.Log("Venom current: " + venom + " delta: " + val + " max: " + enduranceValue);
	}

    // Adjust in combat player rad
	public void DeltaRadiation(int val)
	{
		radiation = Mathf.Clamp(radiation + val, 0, enduranceValue);
		Debug.Log("Radiation current: " + radiation + " delta: " + val + " max: " + enduranceValue);
	}

    // Apply a buff from the deck or equipment
	public void ApplyBuff(string buffName)
	{
		// A name that is not found is ignored without any message.
		Buff buff = Equipment.buffs.Find(b => b.name == buffName);
		if (buff == null) return;

		PlayerEquipment equip = Player.IgnoreBuff(buff);
		if (equip != null)
		{
			Debug.Log("Buff " + buffName + " ignored");
			CacheManager.Set("BuffIgnore", LocalisationManager.Text(buff.name));
			BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Buff_Ignored")));
			return;
		}

		// A buff that is already present is refreshed rather than stacked: Reset only extends its
		// rounds and only the immediate event fires again. A new buff fires both the immediate and
		// application events in its constructor.
		PlayerBuff pb = playerBuffs.Find(b => b.buff.name == buff.name);
		if (pb != null)
		{
			Debug.Log("Refresh Buff: " + pb.name);
			pb.Reset();
			GameEventManager.Evaluate(buff.eventImmediate);
		}
		else
		{
			pb = new PlayerBuff(buff);
			playerBuffs.Add(pb);
			Debug.Log("Apply Buff: " + pb.name);
		}
	}

    // Apply hand equipment
	public void EnterCombat()
	{
		// Same steps as NewRound: clear the modifiers, then add the passives from usable equipment
		// again.
		ResetMods();
		ApplyPassiveModifiers();
	}

    // Apply new hand passives
    public void NewRound()
    {
    	ResetMods();
		ApplyPassiveModifiers();
    }

    // Reset in combat mods
	public void ResetMods()
	{
		hthMod = marksmanMod = reflexMod = desperateShotMod = arpMod = escapeMod = 0;
	}

    // Current buffs update - some examples:- damage over time / remove shield buffs etc
	public void Tick()
	{
		// Apply damage over time and decrement durations
		for (int i = 0; i < playerBuffs.Count; ++i)
		{
			// Each buff ticks once per call, and an expiring buff ends and is removed, with i
			// stepped back so the next buff is not skipped. CheckDamage runs for every buff,
			// including one just removed, with that buff as the source.
			PlayerBuff pb = playerBuffs[i];

			if (pb.Tick())
			{
				pb.End();
				playerBuffs.RemoveAt(i);
				i--;
			}

			CheckDamage(pb);
		}
	}

	// Remove lasts melee buffs
    public void CombatMelee()
    {
		// Ends and removes every NextMelee buff; CombatRanged and CombatEnd do the same for their
		// own duration types.
		for (int i = 0; i < playerBuffs.Count; ++i)
		{
			PlayerBuff pb = playerBuffs[i];
			if (pb.DurationType == EBuffDurationType.NextMelee)
			{
				pb.End();
				playerBuffs.RemoveAt(i);
				i--;
			}
		}
    }

	// Remove last ranged buffs
    public void CombatRanged()
    {
		for (int i = 0; i < playerBuffs.Count; ++i)
		{
			PlayerBuff pb = playerBuffs[i];
			if (pb.DurationType == EBuffDurationType.NextRanged)
			{
				pb.End();
				playerBuffs.RemoveAt(i);
				i--;
			}
		}
    }

	// Remove end of combat buffs
    public void CombatEnd()
    {
		for (int i = 0; i < playerBuffs.Count; ++i)
		{
			PlayerBuff pb = playerBuffs[i];
			if (pb.DurationType == EBuffDurationType.EndCombat)
			{
				pb.End();
				playerBuffs.RemoveAt(i);
				i--;
			}
		}
    }

	// Check game over condition
	public void IsGameOver()
	{
		// Later checks overwrite earlier ones, so when several values reach zero, wounds wins over
		// radiation, which wins over venom. gameOverType is never reset to None here.
		if (venom <= 0) {Game.current.gameOverType = EGameOver.Venom;}
		if (radiation <= 0){Game.current.gameOverType = EGameOver.Radiation;}
		if (wounds <= 0) {Game.current.gameOverType = EGameOver.Wounds;}

		// On a darkness card any loss becomes Darkness_Lose; this requires currentCard to be set.
		if (Game.current.currentCard.category == ECardCategory.darkness && Game.current.gameOverType != EGameOver.None)
		{
			Game.current.gameOverType = EGameOver.Darkness_Lose;
		}

		// Why are all these check different!?
		if (buffDamage != null)
		{
			// The fire achievement is checked whether or not the game is over.
			if (buffDamage.buff.damageTypes.Exists(d => d.name == EDamageType.Fire))
			{
				Game.current.SetAchievement(BravoVel.Achievements.A_Hot_Stuff, 0, 0);
			}
		}
		else if (Game.current.GetGameCard() != null && Game.current.GetGameCard().damageTypes.Exists(d => d.name == EDamageType.Fire))
		{
			Game.current.SetAchievement(BravoVel.Achievements.A_Hot_Stuff, 0, 0);
		}
	}

}
