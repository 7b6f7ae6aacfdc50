/*
 * The XML shape of a language file: symbol and name attributes plus the list of Tag elements it
 * contains.
 */
using BravoVel;
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("LanguageData")]
public class LanguageData
{
    [XmlAttribute("symbol")]
    public string symbol;

    [XmlAttribute("name")]
    public string name;

    [XmlElement("Tag")]
	public List<Tag> tags;
}
