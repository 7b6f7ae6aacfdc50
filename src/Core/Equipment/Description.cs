/*
 * A description read from XML: its target comes from an attribute and its wording from the
 * element's inner text.
 */
using BravoVel;
using Newtonsoft.Json;
using System.Xml.Serialization;

public class Description
{
    [XmlAttribute("Target")]
    public EDescriptionTarget target;

    [XmlText()]
    public string text;
}
