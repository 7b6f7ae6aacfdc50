/*
 * Describes an effect read from XML; it derives from BaseArgument. Attributes name a target, an
 * enemy position, a use, a hold time, a field, an operator and a value. Child elements can add a
 * message, cached, dice, random or field values, an animation, a sound, an achievement, a buff
 * name and cards to spawn. Three reflection slots for a field, property or method sit beside this
 * data.
 */
using System;
using System.Xml.Serialization;
using System.Reflection;

public class ParameterEffect : BaseArgument
{
    [XmlAttribute("Target")]
    public string target;
    /// <summary>
    /// Keeps All when the Position attribute is absent, because the serializer only overwrites what
    /// it finds.
    /// </summary>
    [XmlAttribute("Position")]
    public EEnemyPosition position = EEnemyPosition.All;
    [XmlAttribute("Useage")]
    public ETargetUseage useage;

    /// <summary>
    /// Read from the HoldTime attribute but stored under the name delay.
    /// </summary>
    [XmlAttribute("HoldTime")]
    public float delay; 



    // Assigned at run-time
    [NonSerialized]
    public FieldInfo fieldInfo;
    [NonSerialized]
    public PropertyInfo propInfo;
    [NonSerialized]
    public MethodInfo methodInfo;

    [XmlElement("Message")]
    public MessageAction actionMessage
    {
        get;set;
    }

    [XmlElement("CachedVal")]
    public CachedVal cached;

    [XmlElement("DiceVal")]
    public DiceVal dice;

    [XmlElement("RandomVal")]
    public RandomVal random;

    [XmlElement("FieldVal")]
    public FieldVal field;

    [XmlElement("Animation")]
    public AnimationEffect animation;

    [XmlElement("Sound")]
    public SoundEffect sound;

    [XmlElement("Achievement")]
    public GameAchievement achievement;

    /// <summary>
    /// Only the buff's name is read, as the element's text, not a Buff object.
    /// </summary>
    [XmlElement("Buff")]
    public string eventBuff;

    [XmlElement("SpawnCards")]
    public Deck eventSpawn;


    /// <summary>
    /// FieldVal's Op attribute uses this same set.
    /// </summary>
    public enum EOperator
    {
        SET,
        GET,
        PLUS,
        MINUS,
        TIMES,
        DIVIDED_BY,
        FUNCTION,
    }
    [XmlAttribute("Field")]
    public string fieldName
    {
        get;
        set;
    }
    [XmlAttribute("Op")]
    public ParameterEffect.EOperator op
    {
        get;
        set;
    }
    [XmlAttribute("Val")]
    public string val
    {
        get;
        set;
    }
}
