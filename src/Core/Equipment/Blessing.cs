/*
 * XML root whose Blessing elements are read as Equipment; Equipment.LoadBlessings stores the list.
 */
using System.Xml.Serialization;
using System.Collections.Generic;

[XmlRoot("BlessingData")]
public class BlessingData
{
    [XmlElement("Blessing")]
    public List<Equipment> blessings;
}
