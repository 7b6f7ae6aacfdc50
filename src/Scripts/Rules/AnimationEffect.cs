/*
 * Describes an animation effect read from XML, with its type, duration and name taken from
 * attributes and a fieldInfo slot for a reflection handle.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;

public class AnimationEffect : BaseArgument
{
    [XmlAttribute("Type")]
    public EAnimationType type;
    [XmlAttribute("Duration")]
    public float duration;
    [NonSerialized]
    public FieldInfo fieldInfo;
    [XmlAttribute("Name")]
    public string name
    {
        get;
        set;
    }

    public AnimationEffect() { }
}
