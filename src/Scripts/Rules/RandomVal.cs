/*
 * Argument giving a random range as float Min and Max attributes.
 */
using System.Xml.Serialization;

public class RandomVal : BaseArgument
{
    public RandomVal() { }

    [XmlAttribute("Min")]
    public float min { get; set; }

    [XmlAttribute("Max")]
    public float max { get; set; }
}
