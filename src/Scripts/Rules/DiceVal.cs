/*
 * Argument giving a dice roll and its type as strings, with a flag saying whether the roll is
 * shown.
 */
using System.Xml.Serialization;

public class DiceVal : BaseArgument
{
    public DiceVal() { }

    [XmlAttribute("Roll")]
    public string roll { get; set; }

    [XmlAttribute("Type")]
    public string type { get; set; }

    [XmlAttribute("Show")]
    public bool show;
}
