/*
 * GameEvent describes an event read from XML. Attributes record equipment state, type and use, a
 * target card category, an enemy type and a free-text subtype. Child elements give its effects,
 * conditions, separate enemy, player and game condition groups, and a list of EventAction steps.
 * TrapEvent adds a reflex flag and an integer modifier on top of all of these.
 */
using System;
using System.Xml.Serialization;

public class TrapEvent : GameEvent
{
    public TrapEvent()
    {

    }

    [XmlAttribute("Reflex")]
    public bool reflex;

    [XmlAttribute("Modifier")]
    public int modifier;
}

public class GameEvent
{
    [XmlAttribute("State")]
    public EEquipmentState state;
    [XmlAttribute("Type")]
    public EEquipmentType type;
    [XmlAttribute("Useage")]
    public EEquipmentUseage useage;
    [XmlAttribute("Target")]
    public ECardCategory target;
    [XmlAttribute("EnemyType")]
    public EEnemyType enemyType;
    [XmlAttribute("SubType")]
    public string subType;

    [XmlArray("Effects")]
    [XmlArrayItem("Effect")]
    public ParameterEffect[] parameterEffects { get; set; }

    [XmlArray("Conditions")]
    [XmlArrayItem("Cond")]
    public ParameterCondition[] parameterConditions; 

    /// <summary>
    /// The XML element is named ConditionEnemy, but its content is read into a ConditionCard.
    /// </summary>
    [XmlElement("ConditionEnemy")]
    public ConditionCard conditionCard;

    [XmlElement("ConditionPlayer")]
    public ConditionPlayer conditionPlayer;

    [XmlElement("ConditionGame")]
    public ConditionGame conditionGame;

    /// <summary>
    /// With XmlElement on an array, each EventAction element directly under the event becomes one
    /// entry, and no wrapper element is used.
    /// </summary>
    [XmlElement("EventAction")]
    public EventAction[] eventActions;
}
