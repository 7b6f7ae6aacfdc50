/*
 * Equipment definitions read from XML. EquipmentData wraps the list, and the static LoadEquipment,
 * LoadBlessings and LoadBuffs methods store deserialized lists in static fields shared by the
 * whole process. Each Equipment carries stat modifiers, deck availability, upgrade options, usage
 * limits and event hooks. ConvertToPlayerEquipment turns these definitions into per-player
 * PlayerEquipment objects that copy the changeable values and keep a reference back to their
 * definition.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using BravoVel;
using Newtonsoft.Json;

[XmlRoot("EquipmentData")]
public class EquipmentData
{
    [XmlElement("Equipment")]
    public List<Equipment> equipment;
}

//define the starting equipment for the game
public class Equipment : Base
{
    /// <summary>
    /// These static catalogs stay null until the matching Load method runs, and each load replaces
    /// the whole list.
    /// </summary>
    public static List<Equipment> equipment;
    public static List<Equipment> blessings;
    public static List<Buff> buffs;

    [XmlAttribute("Image2")]
    public string image2;

    [XmlArray("StatModifiers")]
    [XmlArrayItem("Modifier")]
    public List<StatModifier> statModifiers;

    [XmlArray("DeckAvailablity")]
    [XmlArrayItem("Deck")]
    public List<Deck> deckAvailablity;

    [XmlArray("Upgrade")]
    [XmlArrayItem("Equipment")]
    public List<Equipment> upgrade;

    //bullet, armour, relic, 
    [XmlAttribute("Category")]
    public EEquipmentCategory category;

    //hits all people in location
    [XmlAttribute("Electric")]
	public bool electric;

    [XmlAttribute("APVal")]
    public int apVal;

    [XmlAttribute("Spread")]
    public bool spread;

    [XmlAttribute("Reload")]
    public bool reload;

    [XmlAttribute("APModifier")]
    public bool apMod;

    /// <summary>
    /// Keeps 99 when the Cost attribute is absent.
    /// </summary>
    [XmlAttribute("Cost")]
    public int cost = 99;

    //ammo only
    [XmlAttribute("Locked")]
    public bool locked;

    [XmlAttribute("Protected")]
    public bool protect;

    [XmlAttribute("UsesMax")]
    public int usesMax = -1; //max uses, if -1 limit hit

    //account for extra clip
    [XmlAttribute("UsesInit")]
    public int usesInit = -1; //the starting amount of uses, if -1 starts at max

    //game (and player) only
    [XmlAttribute("Amount")]
    public int amount; //once completely used, how many (number of usesInit) a player gets

    [XmlAttribute("Hidden")]
    public bool hidden;

    [XmlArray("EventUses"), XmlArrayItem("Event")]
    public List<GameEvent> eventUses;

    [XmlArray("IgnoreBuffs"), XmlArrayItem("Buff")]
    public List<Buff> ignoreBuffs;

    [XmlElement("EventReceived")]
    public GameEvent eventReceived;

    [XmlElement("EventRemoved")]
    public GameEvent eventRemoved;

    [XmlElement("EventHit")]
    public GameEvent eventHit;

    /// <summary>
    /// Sets the description target to Equipment in place of the base default.
    /// </summary>
    public Equipment() {
        defaultTarget = EDescriptionTarget.Equipment;
    }

    /// <summary>
    /// Stores the list reference taken from the deserialized data; it is not a copy.
    /// </summary>
    public static void LoadEquipment(EquipmentData data) {
        equipment = data.equipment;
    }

    public static void LoadBlessings(BlessingData data) {
        blessings = data.blessings;
    }

    public static void LoadBuffs(BuffData data) {
        buffs = data.buffs;
    }

    /// <summary>
    /// Creates one PlayerEquipment per definition, in order. Every definition needs a non-null
    /// statModifiers list, because the PlayerEquipment constructor iterates it.
    /// </summary>
    public static List<PlayerEquipment> ConvertToPlayerEquipment(List<Equipment> eq) {
        List<PlayerEquipment> playerEquipment = new List<PlayerEquipment>();
        foreach (Equipment e in eq) {
            playerEquipment.Add(new PlayerEquipment(e));
        }
        return playerEquipment;
    }
}
