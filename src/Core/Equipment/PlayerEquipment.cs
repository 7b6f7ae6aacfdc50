/*
 * A per-player instance of an Equipment definition. Json.NET saves its changeable state: name,
 * uses, clips, cost, AP value, modifiers and applied upgrades. The definition in equipmentData is
 * not serialized and must be reattached with LoadEquipment after loading; until then every
 * forwarding property throws a NullReferenceException. ApplyUpgrade folds an upgrade item's
 * modifiers into this item's own list and marks the upgrade item as broken.
 */
using BravoVel;
using Newtonsoft.Json;
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
[JsonObject(MemberSerialization.OptIn)]
public class PlayerEquipment : SaveDataBase
{
    /// <summary>
    /// Has no JsonProperty, so opt-in serialization skips it.
    /// </summary>
    public Equipment equipmentData;

    [JsonProperty]
    public string name;

    [JsonProperty]
    public int disabled;

    [JsonProperty]
    public bool broken;

    [JsonProperty]
    public int clips;

    [JsonProperty]
    public int uses;

    [JsonProperty]
    public int apVal;

    [JsonProperty]
    public int cost;

    [JsonProperty]
    public List<StatModifier> statModifiers;


    [JsonProperty]
    public List<string> appliedUpgrades;

    /// <summary>
    /// Leaves every field at its default, so both lists stay null until filled by deserialization
    /// or assignment.
    /// </summary>
    public PlayerEquipment() { 
        
    }

    /// <summary>
    /// Copies each modifier into a new StatModifier, so upgrades change this item's list and not
    /// the shared definition's. uses starts at usesInit, which may be -1, and clips starts at 0.
    /// </summary>
    public PlayerEquipment(Equipment eq) {
        equipmentData = eq;
        statModifiers = new List<StatModifier>();

        foreach(StatModifier m in eq.statModifiers) {
            statModifiers.Add(new StatModifier(m.name,m.state,m.value));
        }

        appliedUpgrades = new List<string>();

        name = eq.name;
        cost = eq.cost;
        uses = eq.usesInit;
        apVal = eq.apVal;
        clips = 0;
    }

    /// <summary>
    /// Copies the modifiers and upgrade names into new lists, but both items share the same
    /// equipmentData definition.
    /// </summary>
    public PlayerEquipment(PlayerEquipment pe) {

        equipmentData = pe.equipmentData;
        statModifiers = new List<StatModifier>();

        foreach (StatModifier m in pe.statModifiers) {
            statModifiers.Add(new StatModifier(m.name, m.state, m.value));
        }

        appliedUpgrades = new List<string>();

        foreach (string s in pe.appliedUpgrades) {
            appliedUpgrades.Add(s);
        }

        name = pe.name;
        cost = pe.cost;
        uses = pe.uses;
        apVal = pe.apVal;
        clips = pe.clips;
	}

    public List<Equipment> upgrade {
        get {
            return equipmentData.upgrade;
        }
    }

    /// <summary>
    /// Reads the definition's usesMax, so it is not saved with this item.
    /// </summary>
    public int max {
        get {
            return equipmentData.usesMax;
        }
    }


    public bool spread {
        get {
            return equipmentData.spread;
        }
    }

    public bool electric {
        get {
            return equipmentData.electric;
        }
    }

    public bool reload {
        get {
            return equipmentData.reload;
        }
    }

    public bool locked {
        get {
            return equipmentData.locked;
        }
    }

    public bool protect {
        get {
            return equipmentData.protect;
        }
    }

    public EEquipmentCategory category {
        get {
            return equipmentData.category;
        }
    }

    /// <summary>
    /// Reattaches the definition, which JSON does not restore.
    /// </summary>
    public void LoadEquipment(Equipment eq) {
        equipmentData = eq;
    }

	/// <summary>
	/// Also caches the new value as a string under the stat's name. It updates the first modifier
	/// with the same stat and state, or adds one if none exists.
	/// </summary>
	private void SetModifier(EPlayerStat stat, EEquipmentState state, int value) {
        Debug.Log("Set Mod " + stat.ToString() + " " + value);

        CacheManager.Set(stat.ToString(), value.ToString());

        if (statModifiers.Exists(m => m.name == stat && m.state == state)) {
            statModifiers.Find(m => m.name == stat && m.state == state).value = value;
        } else {
            statModifiers.Add(new StatModifier(stat,state,value));
        }
    }

    /// <summary>
    /// Returns 0 when there is no modifier for that stat and state, so adding to a missing modifier
    /// starts from zero.
    /// </summary>
    private int GetModifier(EPlayerStat stat, EEquipmentState state) {
        return statModifiers.Exists(m => m.name == stat && m.state == state) ? statModifiers.Find(m => m.name == stat && m.state == state).value : 0;
    }

    /// <summary>
    /// The item named Equipment_ExtraClip only raises clips and is not recorded. Other upgrades are
    /// recorded by name, and each of their modifiers is added to this item's existing value. For
    /// example, an active Power modifier of 2 plus an upgrade of 3 becomes 5. An Arp modifier is
    /// added to apVal instead, but only while apVal is above 0; otherwise it goes into the modifier
    /// list.
    /// </summary>
    public void ApplyUpgrade(PlayerEquipment upgradeItem) {
        if (upgradeItem.name == "Equipment_ExtraClip") {
            clips++;
        } else {
            appliedUpgrades.Add(upgradeItem.name);

            foreach (StatModifier mod in upgradeItem.statModifiers) {
                //special case for passive perception
                if (mod.name == EPlayerStat.Arp && apVal>0) {
                    apVal += mod.value;
                } else {
                    int modVal = GetModifier(mod.name, mod.state);
                    SetModifier(mod.name, mod.state, modVal + mod.value);
                }
            }
        }

        // Runs on both paths, so every applied upgrade item is marked broken.
        upgradeItem.broken = true;
    }
}
