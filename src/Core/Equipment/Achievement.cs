/*
 * An XML entry attaching a named achievement, with amount and target values, to a card.
 */
using System.Xml.Serialization;
using BravoVel;

public class GameAchievement
{
	[XmlAttribute("Name")]
	public Achievements name;

	[XmlAttribute("Amount")]
	public int amount;

	[XmlAttribute("Target")]
	public int target;
}
