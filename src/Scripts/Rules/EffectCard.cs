/*
 * Four XML containers, for a card, the player, the game and equipment. Each reads Effect elements
 * inside an Effects wrapper into a ParameterEffect array, and the four differ only in type.
 */
using System.Xml.Serialization;

public class EffectCard
{
    [XmlArray("Effects")]
    [XmlArrayItem("Effect")]
    public ParameterEffect[] parameterEffects { get; set; }

    public EffectCard() { }
}

public class EffectPlayer
{
    [XmlArray("Effects")]
    [XmlArrayItem("Effect")]
    public ParameterEffect[] parameterEffects { get; set; }

    public EffectPlayer()
    {

    }
}

public class EffectGame
{
    [XmlArray("Effects")]
    [XmlArrayItem("Effect")]
    public ParameterEffect[] parameterEffects { get; set; }

    public EffectGame()
    {

    }
}

public class EffectEquipment 
{
    [XmlArray("Effects")]
    [XmlArrayItem("Effect")]
    public ParameterEffect[] parameterEffects { get; set; }

    public EffectEquipment()
    {

    }
}
