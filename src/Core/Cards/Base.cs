/*
 * Holds the shared name, image, background, description and default description target that cards
 * and equipment read from XML; with opt-in JSON, only name is written.
 */
using BravoVel;
using Newtonsoft.Json;
using System.Xml.Serialization;

[JsonObject(MemberSerialization.OptIn)]
public class Base : SaveDataBase
{
    [JsonProperty]
    [XmlAttribute("Name")]
    public string name;

    [XmlAttribute("Image")]
    public string image;

    [XmlAttribute("Background")]
    public string background;

    [XmlElement("Description")]
    public MessageAction description;

    public EDescriptionTarget defaultTarget;
}
