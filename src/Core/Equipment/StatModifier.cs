/*
 * One stat adjustment: which player stat it changes, by how much, and in which equipment state it
 * applies (active by default). It is read from XML attributes, and with opt-out JSON every public
 * field is written.
 */
using Newtonsoft.Json;
using System.Xml.Serialization;

[JsonObject(MemberSerialization.OptOut)]
public class StatModifier
{
	[XmlAttribute("Name")]
	public EPlayerStat name;

	[XmlAttribute("Value")]
	public int value;

	[XmlAttribute("State")]
	public EEquipmentState state = EEquipmentState.active;

    public StatModifier() { }

    public StatModifier(EPlayerStat n, EEquipmentState s, int v) {
        name = n;
        state = s;
        value = v;
    }
}
