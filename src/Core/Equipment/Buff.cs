/*
 * XML root whose Buff elements form the list that Equipment.LoadBuffs stores.
 */
using System.Collections.Generic;
using System.Xml.Serialization;

[XmlRoot("BuffData")]
public class BuffData
{
    [XmlElement("Buff")]
    public List<Buff> buffs;
}
