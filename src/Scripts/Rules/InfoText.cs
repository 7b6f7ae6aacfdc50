/*
 * Argument that carries a text string from XML, with a slot for a property reflection handle.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;

public class InfoText : BaseArgument
{
    [NonSerialized]
    public PropertyInfo propInfo;
    [XmlAttribute("Text")]
    public string text
    {
        get;
        set;
    }

    public InfoText() { }
}
