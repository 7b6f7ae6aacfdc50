/*
 * Describes mission data in XML. A DeckData root lists Mission elements, and each mission has a
 * difficulty, a navigation deck and further decks. Each deck's categories say how many cards of
 * each card category it takes.
 */
using BravoVel;
using Newtonsoft.Json;
using System.Xml.Serialization;
using System.Collections.Generic;

[XmlRoot("DeckData")]
public class MissionData {
    [XmlElement("Mission")]
    public List<Mission> missions;
}

public class Mission {
    [XmlAttribute("Difficulty")]
    public EDifficultyLevel difficulty;

    [XmlElement("Navigation")]
    public Deck navigation;

    [XmlElement("Deck")]
    public List<Deck> decks;
}

public class Deck
{
    [XmlAttribute("Name")] 
	public string name;

	[XmlAttribute("Cards")] 
	public int cards;

	[XmlArray("Categories")]
	[XmlArrayItem("Category")]
	public List<DeckCategory> categories;
}

public class DeckCategory {
    [XmlAttribute("Name")]
    public ECardCategory categoryName;

    /// <summary>
    /// Missing attributes leave cards at 1, rangeFrom at 1 and rangeTo at -1.
    /// </summary>
    [XmlAttribute("Cards")]
    public int cards = 1;

    [XmlAttribute("RangeFrom")]
    public int rangeFrom = 1;

    [XmlAttribute("RangeTo")]
    public int rangeTo = -1;

}
