/*
 * Argument holding a literal value as text, together with the name of its data type.
 */
using System.Xml.Serialization;


public class LiteralVal : BaseArgument
{
    public LiteralVal() { }

    [XmlAttribute("DataType")]
    public string dataType { get; set; }

    [XmlAttribute("Val")]
    public string val { get; set; }
}
