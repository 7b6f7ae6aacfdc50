/*
 * Describes trap cards in XML: a TrapData root of Trap elements, each a card plus the entry event
 * that TrapManager evaluates.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using BravoVel;

[XmlRoot("TrapData")]
public class TrapData
{
    [XmlElement("Trap")]
	public List<Trap> traps;
}

public class Trap : CardBase {
    [XmlElement("EventEnterTrap")]
    public TrapEvent eventEnterTrap;
}
