/*
 * Maps a message to and from XML: each Text element becomes a Description, and GetLocalisedText
 * returns the first one's text, or an empty string when there is none.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

public class MessageAction
{
	[XmlElement("Text")]
	public List<Description> localisedText;

	[XmlAttribute("Refresh")]
	public bool refresh;

	public string GetLocalisedText()
	{
		return localisedText == null || localisedText.Count == 0 ? string.Empty : localisedText[0].text;
	}
}
