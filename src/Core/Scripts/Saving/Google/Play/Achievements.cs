/*
 * XML mapping from achievement names to Google Play achievement ids, read as a list of Achievement
 * elements under a GooglePlayAchievementData root.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("GooglePlayAchievementData")]
public class GooglePlayAchievementData
{
    [XmlElement("Achievement")]
    public List<GooglePlayAchievement> achievements;
}

[XmlRoot("GooglePlayAchievement")]
public class GooglePlayAchievement
{
    [XmlAttribute("name")]
    public string name;

    [XmlAttribute("id")]
    public string id;
}
