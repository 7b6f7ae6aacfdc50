/*
 * Card definitions that XmlSerializer reads from a CardData root. Each Card element becomes a
 * CardBase with a kill score, achievements, damage types, deck weightings, a category, air-drop
 * equipment and optional event hooks for moments in the card's life. DeckWeighting says which
 * decks a card can start in and how heavily it is weighted. Any attribute missing from the XML
 * leaves the field at its initializer or constructor default.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using BravoVel;
using UnityEngine;
using Newtonsoft.Json;

[XmlRoot("CardData")]
public class CardData
{
    [XmlElement("Card")]
    public List<CardBase> cards;
}

public class DamageType
{
    [XmlAttribute("Name")]
    public EDamageType name;
}

/// <summary>
/// CardBase marks none of its own fields with JsonProperty, so under opt-in JSON only the inherited
/// name is written.
/// </summary>
[JsonObject(MemberSerialization.OptIn)]
public class CardBase : Base
{
    [XmlAttribute("KillScore")]
	public int killScore;

	[XmlArray("Achievements"), XmlArrayItem("Achievement")]
	public List<GameAchievement> achievements;

    [XmlArray("DamageTypes"), XmlArrayItem("DamageType")]
    public List<DamageType> damageTypes;

    [XmlArray("DeckWeighting"), XmlArrayItem("Deck")]
	public List<DeckWeighting> deckWeighting;

    [XmlAttribute("Category")]
    public ECardCategory category;

    //deprecated use damage type
    [XmlAttribute("SubType")]
    public string subType;

    //how many uses globally before disappearing
    [XmlAttribute("GlobalMaxUses")]
    public int globalMaxUses = 999;

    /// <summary>
    /// The XML nests each air-drop item as an Equipment element inside AirDrop.
    /// </summary>
    [XmlArray("AirDrop"), XmlArrayItem("Equipment")]
    public Equipment[] airDrop;

    [XmlArray("Events"), XmlArrayItem("Event")]
    public List<GameEvent> events;

    //card events

    [XmlElement("EventPreFlip")]
    public GameEvent eventPreFlip;

    [XmlElement("EventFlip")]
    public GameEvent eventFlip;

    [XmlElement("EventRoundBegin")]
    public GameEvent eventRoundBegin;

    [XmlElement("EventRoundEnd")]
    public GameEvent eventRoundEnd;

    [XmlElement("EventPostCard")]
    public GameEvent eventPostCard;

    [XmlElement("EventEnterClear")]
    public GameEvent eventEnterClear;

    [XmlElement("EventEnterTemple")]
    public GameEvent eventEnterTemple;

    [XmlElement("EventEnterAirDrop")]
    public GameEvent eventEnterAirDrop;

    [XmlElement("EventPlayerKilled")]
    public GameEvent eventPlayerKilled;

    [XmlElement("EventDestroyed")]
    public GameEvent eventDestroyed;

    /// <summary>
    /// Sets the description target to Card; Equipment's constructor sets Equipment instead, so the
    /// default follows the object's type.
    /// </summary>
    public CardBase() {
        defaultTarget = EDescriptionTarget.Card;
    }

    /// <summary>
    /// True for both the guardian and temple categories and for no other category.
    /// </summary>
    public bool IsGuardian {
        get {
            return (category == ECardCategory.guardian || category == ECardCategory.temple);
        }
    }
}

//define the starting cards (categories) for a deck
public class DeckWeighting
{
	[XmlAttribute("Name")]
	public string name;

	/// <summary>
	/// Without a Weighting attribute each deck counts once, and without MaxUses the cap stays at
	/// 999.
	/// </summary>
	[XmlAttribute("Weighting")]
	public int weighting = 1;

	[XmlAttribute("MaxUses")]
	public int maxUses = 999;
}
