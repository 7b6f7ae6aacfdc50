/*
 * Three XML containers, for an enemy card, the player and the game. Each reads Cond elements
 * inside a Conditions wrapper into ParameterCondition objects; GameEvent reads the card container
 * from a ConditionEnemy element.
 */
using System.Xml.Serialization;

public class ConditionCard
{
    public ConditionCard() { }

    [XmlArray("Conditions")]
    [XmlArrayItem("Cond")]
    public ParameterCondition[] parameterConditions;
}

public class ConditionPlayer
{
    public ConditionPlayer()
    {

    }

    [XmlArray("Conditions")]
    [XmlArrayItem("Cond")]
    public ParameterCondition[] parameterConditions;
}

public class ConditionGame
{
    [XmlArray("Conditions")]
    [XmlArrayItem("Cond")]
    public ParameterCondition[] parameterConditions;

    public ConditionGame()
    {

    }

}
