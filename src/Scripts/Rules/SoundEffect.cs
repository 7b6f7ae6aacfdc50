/*
 * Describes a sound by name, with volume defaulting to 1 and looping off, plus a slot for a
 * reflection handle.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;

public class SoundEffect : BaseArgument
{
    [XmlAttribute("Volume")]
    public float volume = 1.0f;
    [XmlAttribute("Loop")]
    public bool loop = false;
    [NonSerialized]
    public FieldInfo fieldInfo;
    [XmlAttribute("Name")]
    public string name
    {
        get;
        set;
    }

    public SoundEffect() { }
}
