/*
 * Runs turn-based combat from static shared state. StartNewCombat prepares a fight, AddToCombat
 * queues enemies and the first one added triggers EnterCombat, and player choices arrive through
 * StartMelee, StartRanged, ChangePosition (which may call StartMove), StartEscape and
 * StartDesperateShot. Each action rolls dice through DiceData, writes the figures into
 * CacheManager and queues localised messages on BufferManager. Hits resolve through EnemyHit and
 * EnemyDefend, then KillEnemy or PlayerHit, and many outcomes end in NewCombatRound. A combat must
 * be started and an enemy entered before any action runs, since every action reads the current
 * game, player, enemy and position. Two small data holders for equipment filters and game action
 * flags follow the manager.
 */
using UnityEngine;
using System.Collections.Generic;

public static class CombatManager
{
    /// <summary>
    /// The enemy every action targets; it is null between StartNewCombat and the first AddToCombat,
    /// and EvaluatePosition does nothing while it is null.
    /// </summary>
    public static Enemy currentEnemy;
    /// <summary>
    /// Melee or range against the current enemy; Reset leaves it untouched, and within this class
    /// only EvaluatePosition writes it.
    /// </summary>
    public static EEnemyPosition currentPosition;
    public static Player currentPlayer;
    public static Game currentGame;
    /// <summary>
    /// Weapon of the latest attack or desperate shot; its active modifiers feed every roll,
    /// StartMove included, and EnemyHit checks it against the enemy's equipment lists.
    /// </summary>
    public static PlayerEquipment currentEquipment;
    /// <summary>
    /// Index 0 is the enemy EnterCombat picks, and SetCombatEnemy moves its choice to the front.
    /// </summary>
    public static List<Enemy> combatList = new List<Enemy>();
    public static int roundNum;
    public static bool combatStarted = false;
    public static bool isEnemyKilled = false;
    public static bool isGuardian = false;
    /// <summary>
    /// Limits RapidFire to one extra attack per round; NewCombatRound clears it.
    /// </summary>
    public static bool rapidFireUsed;

    /// <summary>
    /// Combat counts as active while any enemy is listed, whatever combatStarted says.
    /// </summary>
    public static bool IsCombat()
    {
        return combatList.Count > 0;
    }

    /// <summary>
    /// currentPosition is not reset here and keeps its last value until EvaluatePosition runs
    /// again.
    /// </summary>
    public static void Reset()
    {
        combatList.Clear();

        currentGame = null;
        currentPlayer = null;
        currentEnemy = null;

        currentEquipment = null;

        isGuardian = false;
        isEnemyKilled = false;

        rapidFireUsed = false;
        combatStarted = false;

        roundNum = 0;
    }

    /// <summary>
    /// Nulling currentEnemy makes the next AddToCombat call EnterCombat; Escape stays disabled
    /// until NewCombatRound re-enables it for a non-guardian fight, and combatStarted is set later
    /// by EnterCombat.
    /// </summary>
    public static void StartNewCombat(Game game, Player player, bool guardian)
    {
        combatList.Clear();

        currentGame = game;
        currentPlayer = player;
        currentEnemy = null;

        game.SetTimeSlice(ETimeSlice.Combat);

        isGuardian = guardian;
        isEnemyKilled = false;

        rapidFireUsed = false;
        roundNum = 0;

        currentGame.Action(EGameAction.Escape, false);
    }

    /// <summary>
    /// Only the first enemy added after StartNewCombat enters combat at once; later ones wait in
    /// the list for SetCombatEnemy or Spread.
    /// </summary>
    public static void AddToCombat(Enemy enemy)
    {
        combatList.Add(enemy);

        if (currentEnemy == null)
        {
            EnterCombat();
        }
    }

    public static void ChangePosition()
    {
        // A StartMove roll is needed only when leaving melee against a non-ranged enemy or
        // charging a ranged one; the other two cases succeed without dice.
        if (currentPosition == EEnemyPosition.Melee)
        {
            if (!currentEnemy.types.Exists(n => n.name == EEnemyType.Ranged))
            {
                StartMove(currentEnemy);
            }
            else
            {
                BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Evade_Success")));

                EvaluatePosition(EEnemyPosition.Ranged);
                // An unopposed evade still costs a round, whereas the unopposed charge below does
                // not call NewCombatRound.
                NewCombatRound();

            }
        }
        else if (currentPosition == EEnemyPosition.Ranged)
        {
            if (currentEnemy.types.Exists(n => n.name == EEnemyType.Ranged))
            {
                StartMove(currentEnemy);
            }
            else
            {
                BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Charge_Success")));
                EvaluatePosition(EEnemyPosition.Melee);
            }
        }
    }

    public static void SetCombatEnemy(Enemy enemy)
    {
        // Remove then Insert(0) puts the enemy at the front without duplicating it; an enemy not
        // yet listed is simply added at the front.
        combatList.Remove(enemy);
        combatList.Insert(0, enemy);

        currentEnemy = enemy;
        CacheManager.Set("Enemy", LocalisationManager.Text(currentEnemy.name));
    }

    /// <summary>
    /// Requires a non-empty combatList and a set currentPlayer, since it reads combatList[0] and
    /// calls currentPlayer.EnterCombat.
    /// </summary>
    public static void EnterCombat()
    {
        Debug.Log("Enter Combat");
        combatStarted = true;

        currentEnemy = combatList[0];
        CacheManager.Set("Enemy", LocalisationManager.Text(currentEnemy.name));
        currentPlayer.EnterCombat();

        // Passive ambush items matching the enemy's subtype; one such item, or player stealth,
        // turns an ambush into a ranged opening.
        List<PlayerEquipment> selected = Game.current.SelectEquipment(EEquipmentState.passive, EEquipmentType.item, EEquipmentUseage.ambush, currentEnemy.subType, false);

        if (currentEnemy.types.Exists(t => t.name == EEnemyType.Ambush))
        {
            // An ambush succeeds only when the player has neither an ambush item nor stealth,
            // opening at melee; when both protect, stealth is the one reported.
            if (selected.Count == 0 && !Game.current.playerStealthed)
            {
                EvaluatePosition(EEnemyPosition.Melee);
            }
            else
            {
                Debug.Log("Ambush Avoided");

                if (Game.current.playerStealthed)
                {
                    Debug.Log("Ambush by Stealth");
                    BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Ambush_Avoided_Stealth")));
                }
                else
                {
                    Debug.Log("Ambush by Equipemnt: " + selected[0].name);
                    CacheManager.Set("Equipment", LocalisationManager.Text(selected[0].name));
                    Game.current.EvaluatePassiveEquipment(EEquipmentType.item, EEquipmentUseage.ambush, currentEnemy);
                }

                EvaluatePosition(EEnemyPosition.Ranged);
            }
        }
        else
        {
            // Enemies without the Ambush type always open at range.
            EvaluatePosition(EEnemyPosition.Ranged);
        }

        // The enter-combat event fires after the opening position and its event have been set.
        if (currentEnemy.eventEnterCombat != null)
        {
            GameEventManager.Evaluate(currentEnemy.eventEnterCombat);
        }
    }

    public static void EvaluatePosition(EEnemyPosition position)
    {
        // DesperateShot is switched off on every call, even with no current enemy, so a later
        // Action(DesperateShot, true) is needed to offer it again.
        currentGame.Action(EGameAction.DesperateShot, false);

        if (currentEnemy != null)
        {
            if (position == EEnemyPosition.Ranged)
            {
                currentPosition = EEnemyPosition.Ranged;
                GameEventManager.Evaluate(currentEnemy.eventEnterRanged);
            }
            else if (position == EEnemyPosition.Melee)
            {
                currentPosition = EEnemyPosition.Melee;
                GameEventManager.Evaluate(currentEnemy.eventEnterMelee);
            }
        }
    }

    public static void NewCombatRound()
    {
        Debug.Log("New Combat Round");

        // Player upkeep, the one-unit time cost, the round counter and the RapidFire reset all
        // happen even when no enemy remains; only the Escape re-enable and the round-begin event
        // need currentEnemy.
        currentPlayer.NewRound();
        currentPlayer.CheckDamage(null);

        currentGame.ReduceGameTime(1);

        roundNum++;
        rapidFireUsed = false;

        if (currentEnemy == null)
        {
            return;
        }

        // Escape is offered again each round unless the enemy or the game's current card is a
        // guardian.
        if (currentEnemy.category != ECardCategory.guardian && Game.current.currentCard.category != ECardCategory.guardian)
        {
            currentGame.Action(EGameAction.Escape, true);
        }

        GameEventManager.Evaluate(currentEnemy.eventRoundBegin);
    }

    public static void StartMelee(PlayerEquipment pe)
    {
        Debug.Log("Start Melee");

        currentEquipment = pe;
        StartAttack(currentEnemy, EPlayerStat.HtH, EEnemyStat.Power, false);
    }

    public static void StartRanged(PlayerEquipment pe)
    {
        Debug.Log("Start Ranged");

        currentEquipment = pe;
        // Ranged enemies defend a shot with Power and others with Reflex; losing a Reflex contest
        // lets the enemy close to melee in StartAttack.
        StartAttack(currentEnemy, EPlayerStat.Marksmanship, currentEnemy.HasType(EEnemyType.Ranged) ? EEnemyStat.Power : EEnemyStat.Reflex, false);
    }

    /// <summary>
    /// Resolves one attack; isSpread marks a secondary hit from Spread, which hides the dice and
    /// some messages and skips RapidFire, further Spread and NewCombatRound, so it all stays inside
    /// the primary attack's round.
    /// </summary>
    public static void StartAttack(Enemy enemy, EPlayerStat statPlayer, EEnemyStat statEnemy, bool isSpread)
    {
        EEquipmentUseage useage = (statPlayer == EPlayerStat.HtH) ? (EEquipmentUseage.attackMelee) : (EEquipmentUseage.attackRanged);

        // Passive equipment is selected and evaluated before any stat below is read.
        List<PlayerEquipment> selected = currentGame.SelectEquipment(EEquipmentState.passive, EEquipmentType.all, EEquipmentUseage.melee, enemy.category, enemy == null ? null : enemy.subType, false);

        foreach (PlayerEquipment PE in selected)
        {
            currentGame.EvaluateEquipment(PE, EEquipmentState.passive, EEquipmentType.all, useage, enemy);
        }

        bool rangedEnemy = enemy.HasType(EEnemyType.Ranged);
        bool playerMelle = currentPosition == EEnemyPosition.Melee;

        // The player's figure is stat plus modifier plus the active modifier of currentEquipment;
        // the enemy's is its raw stat.
        int mod = currentPlayer.GetStatModifier(statPlayer) + currentGame.GetModValue(currentEquipment, statPlayer, EEquipmentState.active);
        int playerStat = currentGame.GetStatValue(currentPlayer, statPlayer) + mod;
        int enemyStat = currentGame.GetStatValue(enemy, statEnemy);

        // A ranged enemy caught in melee defends at -2.
        if (playerMelle && rangedEnemy)
        {
            enemyStat -= 2;
        }

        DiceData enemyRoll = new DiceData(2, 6, enemyStat);

        if (!isSpread)
        {
            BufferManager.Add(new DiceRollCached(enemyRoll.diceRolls, EDiceType.Enemy));
        }

        int totalEnemy = enemyRoll.diceResult;

        // rollEnemy takes enemyStat back out of the total; target is the player dice result needed
        // to beat totalEnemy, given the player's total is dice plus playerStat as rollPlayer
        // implies. Example: enemyStat 5 with total 14 against playerStat 4 gives target 11, so 11
        // or 12 on 2d6 wins.
        int rollEnemy = totalEnemy - enemyStat;
        int target = totalEnemy + 1 - playerStat;

        CacheManager.Set("statPlayer", statPlayer.ToString());
        CacheManager.Set("statEnemy", statEnemy.ToString());
        CacheManager.Set("valPlayer", playerStat.ToString());
        CacheManager.Set("valEnemy", enemyStat.ToString());
        CacheManager.Set("totalEnemy", totalEnemy.ToString());
        CacheManager.Set("rollEnemy", rollEnemy.ToString());
        CacheManager.Set("target", target.ToString());

        if (!isSpread)
        {
            BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Enemy")));
        }

        bool enemySurvived = false;

        // 2d6 tops out at 12, so above 13 not even a draw is possible and the enemy wins without a
        // player roll: a Reflex defender closes to melee, otherwise the player is hit.
        if (target > 13)
        {
            Debug.Log("Enemy Auto Win");

            if (statEnemy == EEnemyStat.Reflex)
            {
                BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Attack_AutoLose_Reflex")));
                EvaluatePosition(EEnemyPosition.Melee);
            }
            else
            {
                BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Attack_AutoLose")));
                PlayerHit();

                // A failed shot enables the desperate shot; the Reflex branch instead goes through
                // EvaluatePosition, which leaves it disabled.
                if (statPlayer == EPlayerStat.Marksmanship)
                {
                    currentGame.Action(EGameAction.DesperateShot, true);
                }
            }

            if (!isSpread)
            {
                NewCombatRound();
            }

            return;
        }
        else if (target < 3)
        {
            Debug.Log("Enemy Auto Lose");

            if (statEnemy == EEnemyStat.Reflex)
            {
                BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Attack_AutoWin_Reflex")));
            }
            else
            {
                BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Attack_AutoWin")));
            }

            enemySurvived = EnemyHit(enemy);
        }
        else
        {
            // A target of 13 means only a 12 can draw and no roll can win.
            if (target == 13)
            {
                if (!isSpread)
                    BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Attack_RollDraw")));
            }
            else
            {
                if (!isSpread)
                    BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Attack")));
            }

            DiceData playerRoll = new DiceData(2, 6, playerStat);

            if (!isSpread)
            {
                BufferManager.Add(new DiceRollCached(playerRoll.diceRolls, EDiceType.Player));
            }

            int totalPlayer = playerRoll.diceResult;

            int rollPlayer = totalPlayer - playerStat;

            Debug.Log("Enemy: " + totalEnemy + " Vs Player: " + totalPlayer);

            CacheManager.Set("totalPlayer", totalPlayer.ToString());
            CacheManager.Set("rollPlayer", rollPlayer.ToString());

            // Only a strictly higher total hits; equal totals are handled as a draw.
            if (totalPlayer > totalEnemy)
            {
                Debug.Log("Player Win");

                BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Attack_Win")));

                enemySurvived = EnemyHit(enemy);

            }
            else if (totalPlayer == totalEnemy)
            {
                Debug.Log("Draw");

                // A draw deals no damage either way: a Reflex defender still closes to melee,
                // while against Power a failed shot enables the desperate shot.
                if (statEnemy == EEnemyStat.Reflex)
                {
                    BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Attack_Reflex_Lose")));
                    EvaluatePosition(EEnemyPosition.Melee);
                }
                else
                {
                    BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Attack_Draw")));

                    if (statPlayer == EPlayerStat.Marksmanship)
                    {
                        currentGame.Action(EGameAction.DesperateShot, true);
                    }
                }

                // RapidFire is tried before ending the round; when it returns true it has already
                // run a new attack, which carries on from there.
                if (!isSpread && !RapidFire(statPlayer, statEnemy))
                {
                    NewCombatRound();
                }

                return;
            }
            else
            {
                Debug.Log("Player Lose");

                // On a lost Reflex contest the enemy's close to melee waits behind RapidFire, so a
                // successful rapid shot avoids it; a spread attack neither moves nor ends the
                // round.
                if (statEnemy == EEnemyStat.Reflex)
                {
                    BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Attack_Reflex_Lose")));

                    if (!isSpread && !RapidFire(statPlayer, statEnemy))
                    {
                        EvaluatePosition(EEnemyPosition.Melee);
                        NewCombatRound();
                    }
                }
                else
                {
                    BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Attack_Lose")));

                    if (statPlayer == EPlayerStat.Marksmanship)
                    {
                        currentGame.Action(EGameAction.DesperateShot, true);
                    }

                    // Likewise the player is only hit, and the round only ends, if no rapid shot
                    // follows; spread losses do neither.
                    if (!isSpread && !RapidFire(statPlayer, statEnemy))
                    {
                        PlayerHit();
                        NewCombatRound();
                    }
                }

                return;
            }
        }

        // The achievement check runs before KillEnemy, matching the equipment name, whenever a
        // darkness enemy did not survive.
        if (enemy.category == ECardCategory.darkness && !enemySurvived)
        {
            if (currentEquipment.name == "Equipment_Fist")
            {
                currentGame.SetAchievement(BravoVel.Achievements.A_Fisto, 0, 0);
            }
        }

        // enemySurvived is true when the weapon was disabled or the armour saved; a Reflex
        // defender that is not ranged then closes to melee.
        if (enemySurvived)
        {
            if (statEnemy == EEnemyStat.Reflex && !rangedEnemy)
            {
                EvaluatePosition(EEnemyPosition.Melee);
            }

            if (statPlayer == EPlayerStat.Marksmanship)
            {
                currentGame.Action(EGameAction.DesperateShot, true);
            }

            // Spread hits the other enemies before the round ends; those attacks pass isSpread, so
            // they cannot spread again.
            if (!isSpread && currentEquipment.spread)
            {
                Spread(statPlayer, statEnemy);
            }

            if (!isSpread)
            {
                NewCombatRound();
            }
        }
        else
        {
            // A kill fires the weapon's hit event before the enemy is destroyed; unlike the
            // survived branch, no NewCombatRound is called here.
            GameEventManager.Evaluate(currentEquipment.equipmentData.eventHit);
            KillEnemy(enemy);

            if (!isSpread && currentEquipment.spread)
            {
                Spread(statPlayer, statEnemy);
            }
        }
    }

    /// <summary>
    /// A contested Reflex-against-Power roll that swaps the position on success; it ends the round
    /// whatever the result.
    /// </summary>
    public static void StartMove(Enemy enemy)
    {
        Debug.Log("Start Move");

        EEnemyStat enemyStat = EEnemyStat.Power;
        EPlayerStat playerStat = EPlayerStat.Reflex;

        bool rangedEnemy = enemy.HasType(EEnemyType.Ranged);

        int mod = currentPlayer.GetStatModifier(playerStat) + currentGame.GetModValue(currentEquipment, playerStat, EEquipmentState.active);
        int playerTotal = currentGame.GetStatValue(currentPlayer, playerStat) + mod;
        int enemyValue = currentGame.GetStatValue(enemy, enemyStat);

        // CombatAgility adds 2 to the move total, against +1 on escapes.
        if (currentPlayer.skill == EPlayerSkill.CombatAgility)
        {
            playerTotal = playerTotal + 2;
            BufferManager.Add(new MessageCached(LocalisationManager.Text("Player_Skill_CombatAbility_Move")));
        }

        DiceData enemyRoll = new DiceData(2, 6, enemyValue);
        BufferManager.Add(new DiceRollCached(enemyRoll.diceRolls, EDiceType.Enemy));

        int totalEnemy = enemyRoll.diceResult;

        int rollEnemy = totalEnemy - enemyValue;
        // Ties favour the player here, so target has no +1 and is the dice result needed to match
        // totalEnemy: an enemy total of 11 against a player total of 5 gives 6, so 6 or more on
        // 2d6 succeeds. Above 12 nothing can match it; below 3 every roll does.
        int target = totalEnemy - playerTotal;
        bool success = false;

        CacheManager.Set("statPlayer", EPlayerStat.Reflex.ToString());
        CacheManager.Set("statEnemy", enemyStat.ToString());
        CacheManager.Set("valPlayer", playerTotal.ToString());
        CacheManager.Set("valEnemy", enemyValue.ToString());
        CacheManager.Set("totalEnemy", totalEnemy.ToString());
        CacheManager.Set("rollEnemy", rollEnemy.ToString());
        CacheManager.Set("target", target.ToString());

        BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Enemy")));

        if (target > 12)
        {
            BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Reflex_AutoLose")));
            PlayerHit();
        }
        else if (target < 3)
        {
            BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Reflex_AutoWin")));
            success = true;
        }
        else
        {
            BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Reflex")));

            DiceData playerRoll = new DiceData(2, 6, playerTotal);
            BufferManager.Add(new DiceRollCached(playerRoll.diceRolls, EDiceType.Player));

            int totalPlayer = playerRoll.diceResult;

            int rollPlayer = totalPlayer - playerTotal;

            CacheManager.Set("totalPlayer", totalPlayer.ToString());
            CacheManager.Set("rollPlayer", rollPlayer.ToString());

            if (totalPlayer >= totalEnemy)
            {
                BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Reflex_Win")));
                success = true;

                // The success message reads the position before the swap below.
                if (currentPosition == EEnemyPosition.Melee)
                {
                    BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Evade_Success")));
                }
                else
                {
                    BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Charge_Success")));
                }
            }
            else
            {
                if (currentPosition == EEnemyPosition.Melee)
                {
                    BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Evade_Lose")));
                }
                else
                {
                    BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Roll_Charge_Lose")));
                }

                PlayerHit();
            }
        }

        // The auto-win branch swaps position too, but without an evade or charge message.
        if (success)
            EvaluatePosition(currentPosition == EEnemyPosition.Melee ? EEnemyPosition.Ranged : EEnemyPosition.Melee);

        NewCombatRound();
    }

    public static void StartDesperateShot(PlayerEquipment eq)
    {
        currentEquipment = eq;
        // The desperate shot is used up before the roll, whatever the outcome.
        currentGame.Action(EGameAction.DesperateShot, false);

        int mod = currentPlayer.desperateShotValue + currentPlayer.desperateShotMod;
        DiceData diceroll = new DiceData(1, 6, mod);

        BufferManager.Add(new DiceRollCached(diceroll.diceRolls, EDiceType.Player));

        // Clamping folds every modified roll onto one of six outcomes, so a total bonus of +5 or
        // more always gives the top result and large penalties always give the bottom one.
        int result = Mathf.Clamp(diceroll.diceResult, 1, 6);

        CacheManager.Set("Equipment", LocalisationManager.Text(currentEquipment.name));
        CacheManager.Set("playerTotal", result.ToString());

        // A second d6 is rolled and cached on every shot, though only outcome 2 uses it, as the
        // amount taken from woundsDelta.
        DiceData random = new DiceData(1, 6, 0);

        CacheManager.Set("Random", random.diceResult.ToString());

        if (result <= 1)
        {
            BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_DesperateShot_Result(=1)")));
            // The weapon is marked broken before its removal event fires, and woundsDelta also
            // drops by 1.
            currentEquipment.broken = true;
            GameEventManager.Evaluate(currentEquipment.equipmentData.eventRemoved);
            currentPlayer.woundsDelta -= 1;
        }
        else if (result == 2)
        {
            BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_DesperateShot_Result(=2)")));
            currentPlayer.woundsDelta -= random.diceResult;
        }
        else if (result == 3)
        {
            BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_DesperateShot_Result(=3)")));
            currentPlayer.woundsDelta -= 1;
        }
        else if (result == 4)
        {
            BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_DesperateShot_Result(=4)")));
        }
        else if (result == 5)
        {
            BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_DesperateShot_Result(=5)")));
            // Outcome 5 becomes an ordinary Marksmanship-against-Reflex attack, which may itself
            // end the round.
            StartAttack(currentEnemy, EPlayerStat.Marksmanship, EEnemyStat.Reflex, false);
        }
        else if (result >= 6)
        {
            // With ignoreArmour, EnemyHit returns true only when the weapon is disabled against
            // this enemy; it has then already queued that message and the shot does nothing more.
            if (!EnemyHit(currentEnemy, true))
            {
                BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_DesperateShot_Result(=6)")));

                GameEventManager.Evaluate(currentEquipment.equipmentData.eventHit);
                KillEnemy(currentEnemy);
            }
        }
    }

    /// <summary>
    /// Escape succeeds when 1d6 plus escapeMod, plus 1 with CombatAgility, reaches 6; target is the
    /// die face that needs, e.g. escapeMod 1 with CombatAgility gives skillMod 2 and target 4.
    /// </summary>
    public static void StartEscape()
    {
        int skillMod = currentPlayer.escapeMod;

        if (currentPlayer.skill == EPlayerSkill.CombatAgility)
        {
            skillMod = skillMod + 1;
            BufferManager.Add(new MessageCached(LocalisationManager.Text("Player_Skill_CombatAbility_Escape")));
        }

        DiceData diceroll = new DiceData(1, 6, skillMod);

        int result = diceroll.diceResult;
        int target = 6 - skillMod;

        CacheManager.Set("target", target.ToString());

        BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Escape")));
        BufferManager.Add(new DiceRollCached(diceroll.diceRolls, EDiceType.Player));

        if (result >= 6)
        {
            // Only a failed escape calls NewCombatRound.
            Game.current.Escape(false);

            BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Escape_Success")));
        }
        else
        {
            // A failed escape from range lets a non-ranged enemy close to melee without damage;
            // otherwise the enemy hits the player.
            if (currentPosition == EEnemyPosition.Ranged && !currentEnemy.HasType(EEnemyType.Ranged))
            {
                BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Escape_Fail_Move")));
                EvaluatePosition(EEnemyPosition.Melee);
            }
            else
            {
                BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Escape_Fail_Hit")));
                PlayerHit();
            }

            NewCombatRound();
        }
    }

    /// <summary>
    /// Gives Marksmanship attacks one chance per round at an immediate second shot; the chance is
    /// spent even when the player lacks the RapidFire skill, and true tells the caller the new
    /// attack replaces its loss handling.
    /// </summary>
    public static bool RapidFire(EPlayerStat statPlayer, EEnemyStat statEnemy)
    {
        if (!rapidFireUsed && statPlayer == EPlayerStat.Marksmanship)
        {
            rapidFireUsed = true;

            if (currentPlayer.skill == EPlayerSkill.RapidFire)
            {
                BufferManager.Add(new MessageCached(LocalisationManager.Text("Player_Skill_RapidFire")));

                // The int overload excludes its maximum, so this draws 1, 2 or 3 and succeeds one
                // time in three.
                if (Random.RandomRange(1, 4) == 3)
                {
                    Debug.Log("Rapid Fire");
                    BufferManager.Add(new MessageCached(LocalisationManager.Text("Player_Skill_RapidFire_Success")));
                    // marksmanMod drops by 2 before the repeat attack, and since rapidFireUsed is
                    // already set that attack cannot chain another one.
                    currentPlayer.marksmanMod = currentPlayer.marksmanMod - 2;

                    StartAttack(currentEnemy, EPlayerStat.Marksmanship, statEnemy, false);
                    return true;
                }
                else
                {
                    BufferManager.Add(new MessageCached(LocalisationManager.Text("Player_Skill_RapidFire_Fail")));
                }
            }
        }

        return false;
    }

    public static void Spread(EPlayerStat statPlayer, EEnemyStat statEnemy)
    {
        Debug.Log("Spread Enabled");

        // Iterating over a copy lets combatList change during the secondary attacks without
        // breaking this loop; the current enemy is skipped because it took the primary attack.
        var clone = new List<Enemy>(combatList);

        foreach (Enemy c in clone)
        {
            if (c != currentEnemy)
            {
                StartAttack(c, statPlayer, statEnemy, true);
            }
        }
    }

    /// <summary>
    /// Hits every enemy but the current one while ignoring armour and kills each one the weapon is
    /// not disabled against; unlike the outcome-6 desperate shot, it fires no weapon hit event.
    /// </summary>
    public static void DesperateSpread()
    {
        List<Enemy> clone = new List<Enemy>(combatList);

        foreach (Enemy c in clone)
        {
            if (c == currentEnemy)
            {
                continue;
            }

            if (!EnemyHit(c, true))
            {
                KillEnemy(c);
            }
        }
    }

    /// <summary>
    /// Returns true when the enemy is unharmed: the weapon is on its invalid list, or a non-empty
    /// valid list lacks it, matched by name case-insensitively; otherwise ignoreArmour gives false
    /// and a normal hit goes to EnemyDefend.
    /// </summary>
    public static bool EnemyHit(Enemy enemy, bool ignoreArmour = false)
    {
        if (enemy.invalidEquipment.Exists(eq => eq.name.ToLower() == currentEquipment.name.ToLower()) || (enemy.validEquipment.Count > 0 && !enemy.validEquipment.Exists(eq => eq.name.ToLower() == currentEquipment.name.ToLower())))
        {
            CacheManager.Set("Equipment", LocalisationManager.Text(currentEquipment.name));
            BufferManager.Add(new MessageCached(LocalisationManager.Text("Equipment_Disabled")));
            return true;
        }

        if (ignoreArmour)
        {
            return false;
        }

        return EnemyDefend(enemy);
    }

    /// <summary>
    /// Rolls one d6 per armour point left after armour piercing and saves on any 5 or 6; armour 3
    /// against piercing 1 leaves 2 dice, a save chance of 1 - (4/6)^2, about 56%. Armour at or
    /// below the piercing means no roll and no save, and the cached Armour value is left as it was.
    /// </summary>
    public static bool EnemyDefend(Enemy enemy)
    {
        int armour = currentGame.GetStatValue(enemy, EEnemyStat.Armour);
        int armourPierce = currentPlayer.GetStatModifier(EPlayerStat.Arp) + currentGame.GetModValue(currentEquipment, EPlayerStat.Arp, EEquipmentState.active);
        int final = armour - armourPierce;

        if (final <= 0)
        {
            return false;
        }

        CacheManager.Set("Armour", final.ToString());
        Debug.Log("Enemy Armour after AP: " + final);

        bool save = false;

        for (int i = 0; i < final; ++i)
        {
            // The int overload excludes 7, so each die is 1 to 6.
            if (Random.Range(1, 7) >= 5)
            {
                Debug.Log("Armour Save Success");
                save = true;
                break;
            }
        }

        if (save)
        {
            BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Armour_Success")));
            BufferManager.Add(new AnimationCached("FX_Defence", EAnimationType.Neutral));

            // A saving non-ranged enemy that is fought at range closes to melee.
            if (!enemy.types.Exists(t => t.name.Equals(EEnemyType.Ranged)) && currentPosition == EEnemyPosition.Ranged)
            {
                EvaluatePosition(EEnemyPosition.Melee);
            }

            // Each successful save wears the enemy's armour down by one.
            enemy.DeltaStatValue(EEnemyStat.Armour, -1);
        }
        else
        {
            BufferManager.Add(new MessageCached(LocalisationManager.Text("Game_Action_Armour_Fail")));
        }

        return save;
    }

    /// <summary>
    /// Fires the general player-hit event, then the one for the current position.
    /// </summary>
    public static void PlayerHit()
    {
        GameEventManager.Evaluate(currentEnemy.playerHit);

        if (currentPosition == EEnemyPosition.Melee)
        {
            GameEventManager.Evaluate(currentEnemy.eventPlayerHitMelee);
        }
        else if (currentPosition == EEnemyPosition.Ranged)
        {
            GameEventManager.Evaluate(currentEnemy.eventPlayerHitRanged);
        }
    }
    public static void KillCurrentEnemy()
    {
        KillEnemy(currentEnemy);
    }

    /// <summary>
    /// The enemy's hit events for the current position run before DoDestroyEnemy is called.
    /// </summary>
    public static void KillEnemy(Enemy enemy)
    {
        GameEventManager.Evaluate(enemy.enemyHit);

        if (currentPosition == EEnemyPosition.Melee)
        {
            GameEventManager.Evaluate(enemy.eventEnemyHitMelee);
        }
        else if (currentPosition == EEnemyPosition.Ranged)
        {
            GameEventManager.Evaluate(enemy.eventEnemyHitRanged);
        }

        Game.current.DoDestroyEnemy(enemy);
    }
}

/// <summary>
/// Holds one combination of equipment state, type and usage.
/// </summary>
public class EquipmentStateData
{
    public EEquipmentState state;
    public EEquipmentType type;
    public EEquipmentUseage useage;
}

/// <summary>
/// roundsDisabled is not set by the constructor and starts at 0.
/// </summary>
public class GameActionData
{
    public EGameAction name;
    public bool enabled;
    public int roundsDisabled;

    public GameActionData(EGameAction name, bool enabled)
    {
        this.name = name;
        this.enabled = enabled;
    }
}
