/*
 * One step of an event read from XML, holding a logical operator that relates it to other steps,
 * plus the effects and conditions it carries.
 */
using System.Xml.Serialization;
public class EventAction
{
    public enum ELogicalOp
    {
        NONE,
        ELSE,
        ALWAYS,
        IF,
        ELSEIF,
        LISTENER,
    }

    [XmlAttribute("LogicalOp")]
    public ELogicalOp logicalOp
    {
        get;
        set;
    }

    [XmlArray("Effects")]
    [XmlArrayItem("Effect")]
    public ParameterEffect[] parameterEffects { get; set; }

    [XmlArray("Conditions")]
    [XmlArrayItem("Cond")]
    public ParameterCondition[] parameterConditions;
}
