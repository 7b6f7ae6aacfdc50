/*
 * Maps an XML element to a pair: its name attribute and its inner text.
 */
using System.Xml.Serialization;

public class Tag
{
	[XmlAttribute("name")]
	public string name;

	[XmlText]
	public string text;
}
