/*
 * An Enemy is a card with combat event hooks, type tags, min–max stat ranges and lists of valid
 * and invalid equipment. Stats are rolled lazily: the first call to GetStatValue, DeltaStatValue
 * or SetStatValue runs CreateStats, which rolls each stat once within its range. Later calls read
 * and change those rolled values. Power, Reflex and Armour are property wrappers over the same
 * dictionary, so reading or writing them also triggers the first roll.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using UnityEngine;
using System;

//define class for enemy file
[XmlRoot("EnemyData")]
public class EnemyData
{
    [XmlElement("Enemy")]
    public List<Enemy> enemies;

    /// <summary>
    /// Returns the deserialized list itself, so changes to it affect EnemyData.enemies.
    /// </summary>
    public List<Enemy> InitialiseEnemies() {
        return enemies;
    }
}

/// <summary>
/// Holds a valid flag together with an array of Equipment elements read from XML.
/// </summary>
[XmlType("ValidEquipment")]
public class ValidEquipment {
    [XmlAttribute("valid")]
    public bool valid { get; set; }

    [XmlElement("Equipment")]
    public Equipment[] equipment { get; set; }
}

public class Enemy : CardBase
{
    [XmlElement("EventEnterCombat")]
    public GameEvent eventEnterCombat;

    [XmlElement("EventEnterMelee")]
    public GameEvent eventEnterMelee;

    [XmlElement("EventEnterRanged")]
    public GameEvent eventEnterRanged;

    [XmlElement("EventEndMelee")]
    public GameEvent eventEndMelee;

    [XmlElement("EventEndRanged")]
    public GameEvent eventEndRanged;

    [XmlElement("EventEnterEscape")]
    public GameEvent eventEnterEscape;

    //event player hit - equipped with card
    [XmlElement("EventPlayerHit")]
    public GameEvent playerHit;

    //event enemy hit - equipped with card
    [XmlElement("EventEnemyHit")]
    public GameEvent enemyHit;

    //event player hit melee - equipped with card
    [XmlElement("EventPlayerHitMelee")]
    public GameEvent eventPlayerHitMelee;

    //event player hit ranged - equipped with card
    [XmlElement("EventPlayerHitRanged")]
    public GameEvent eventPlayerHitRanged;

    //event enemy hit melee - equipped with card
    [XmlElement("EventEnemyHitMelee")]
    public GameEvent eventEnemyHitMelee;

    //event enemy hit ranged - equipped with card
    [XmlElement("EventEnemyHitRanged")]
    public GameEvent eventEnemyHitRanged;

    [XmlElement("EventEnemyKilled")]
    public GameEvent eventEnemyKilled;

    [XmlArray("Types"), XmlArrayItem("Type")]
    public List<EnemyType> types;

    [XmlArray("Stats"), XmlArrayItem("Stat")]
	public List<EnemyStat> stats;

    [XmlArray("ValidEquipment"), XmlArrayItem("Equipment")]
    public List<Equipment> validEquipment;

    [XmlArray("InvalidEquipment"), XmlArrayItem("Equipment")]
    public List<Equipment> invalidEquipment;

	/// <summary>
	/// Null means the stats have not been rolled yet; each accessor checks this to decide whether
	/// to call CreateStats first.
	/// </summary>
	Dictionary<EEnemyStat, int> statValues = null;
	/// <summary>
	/// Maps each stat name to its XML definition; CreateStats fills it.
	/// </summary>
	Dictionary<EEnemyStat, EnemyStat> statLookup;

	/// <summary>
	/// Replaces both dictionaries, so calling it again re-rolls every stat and drops earlier
	/// changes. stats must be non-null. If two entries share a name, the later one wins in both
	/// dictionaries.
	/// </summary>
	public void CreateStats () {
		statLookup = new Dictionary<EEnemyStat, EnemyStat>();

		statValues = new Dictionary<EEnemyStat, int>();

		foreach(EnemyStat s in stats) {
			statLookup[s.name] = s;
			statValues[s.name] = s.GenerateStat ();
		}
	}

	/// <summary>
	/// Returns -1 for a stat this enemy does not define; a defined stat changed through the setters
	/// never goes below 0.
	/// </summary>
	public int GetStatValue (EEnemyStat statName) {
		if(statValues==null) {
			CreateStats ();
		}

		if(statValues.ContainsKey(statName)) {
			return statValues[statName];
		}
		return -1;
	}

	/// <summary>
	/// Ignores stats the enemy does not define and clamps the result at 0. For example, Armour 2
	/// with change -5 ends at 0.
	/// </summary>
	public void DeltaStatValue (EEnemyStat statName, int change) {
		if(statValues==null) {
			CreateStats ();
		}

		if(statValues.ContainsKey(statName)) {
			statValues [statName]+=change;
			if(statValues [statName]<0) {
				statValues [statName] = 0;
			}
		}
	}

	/// <summary>
	/// Like DeltaStatValue, an unknown stat is ignored, so setting Power on an enemy with no Power
	/// stat leaves GetStatValue returning -1. Negative values are stored as 0.
	/// </summary>
	public void SetStatValue (EEnemyStat statName, int val) {
		if(statValues==null) {
			CreateStats ();
		}
		if(statValues.ContainsKey(statName)) {
			statValues [statName]=val;
			if(statValues [statName]<0) {
				statValues [statName] = 0;
			}
		}
	}

	/// <summary>
	/// Returns false when no Types list was read; otherwise it does a linear search for a matching
	/// type name.
	/// </summary>
	public bool HasType (EEnemyType type) {
		if(types==null) {
			return false;
		}

		return types.Find (t => t.name == type) != null;
	}

    public int Power {
        get {
            return GetStatValue(EEnemyStat.Power);
        }

        set {
            SetStatValue(EEnemyStat.Power, value);
        }
    }


    public int Reflex {
        get {
            return GetStatValue(EEnemyStat.Reflex);
        }

        set {
            SetStatValue(EEnemyStat.Reflex, value);
        }
    }

    public int Armour {
        get {
            return GetStatValue(EEnemyStat.Armour);
        }

        set {
            SetStatValue(EEnemyStat.Armour, value);
        }
    }
}

public class EnemyStat
{
    [XmlAttribute("Name")]
    public EEnemyStat name { get; set; }

    [XmlAttribute("Min")]
    public int min { get; set; }

    [XmlAttribute("Max")]
    public int max { get; set; }

    /// <summary>
    /// Unity's integer Random.Range excludes its upper bound, so max + 1 makes max reachable. For
    /// example, Min 2 and Max 4 give 2, 3 or 4.
    /// </summary>
    public int GenerateStat() {
        return UnityEngine.Random.Range(min, max + 1);
    }
}

public class EnemyType
{
    [XmlAttribute("Name")]
    public EEnemyType name { get; set; }
}
