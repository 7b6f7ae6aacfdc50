/*
 * Describes a condition read from XML. It names a target and field, a comparison, a value to
 * compare against and an operator for combining with other conditions. It can also hold nested
 * Cond children and typed argument elements. The random and field properties each return the first
 * argument of their kind. The last four fields hold reflection handles and a comparable target
 * object alongside the serialized data.
 */
using System;
using UnityEngine;
using System.Reflection;
using System.Xml.Serialization;
using System.Linq;

public class ParameterCondition
{
    /// <summary>
    /// Besides logical operators, this set includes arithmetic and comparison members.
    /// </summary>
    public enum ECombinationOp
    {
        NONE,
        AND,
        OR,
        NOT,
        PLUS,
        MINUS,
        MULTIPLY,
        DIVIDE,
        LESS_THAN,
        GREATER_THAN,
        LESS_THAN_OR_EQUAL,
        GREATER_THAN_OR_EQUAL,
        NOT_EQUAL,
        EQUALS
    }

    public enum EComparison
    {
        EQUALS,
        LESS_THAN,
        GREATER_THAN,
        LESS_THAN_OR_EQUAL,
        GREATER_THAN_OR_EQUAL,
        NOT_EQUAL,
    }

    [XmlAttribute("Target")]
    public string target
    {
        get;
        set;
    }
    [XmlAttribute("Field")]
    public string fieldName
    {
        get;
        set;
    }
    [XmlAttribute("Comp")]
    public ParameterCondition.EComparison comparison
    {
        get;
        set;
    }

    [XmlAttribute("CombineOp")]
    public ParameterCondition.ECombinationOp combinationOperation
    {
        get;
        set;
    }

    [XmlAttribute("Val")]
    public string val
    {
        get;
        set;
    }

    /// <summary>
    /// Nested Cond elements sit directly inside this condition without a wrapper, so conditions can
    /// nest to any depth.
    /// </summary>
    [XmlElement("Cond", typeof(ParameterCondition))]
    public ParameterCondition[] parameterConditions
    {
        get;
        set;
    }


    /// <summary>
    /// Each XmlElement maps an element named after its class, such as RandomVal or FieldVal, to
    /// that subtype. Mixed argument elements therefore land in this one array in document order.
    /// </summary>
    [XmlElement(typeof(RandomVal))]
    [XmlElement(typeof(DiceVal))]
    [XmlElement(typeof(LiteralVal))]
    [XmlElement(typeof(BaseArgument))]
    [XmlElement(typeof(FieldVal))]
    [XmlElement(typeof(CachedVal))]
    
    public BaseArgument[] arguments;

    [XmlIgnore]
    public RandomVal random
    {
        // Returns the first RandomVal in arguments. Returns null when arguments is null or holds
        // no RandomVal.
        get
        {
            if (arguments == null)
            {
                return null;
            }
            var ob = arguments.Where(a => a is RandomVal).FirstOrDefault();
            if (ob != null)
            {
                return ob as RandomVal;
            }
            return null;
        }
    }

    [XmlIgnore]
    public FieldVal field
    {
        // Same lookup as random, but for the first FieldVal.
        get
        {
            if (arguments == null)
            { 
                return null; 
            }
            var ob = arguments.Where(a => a is FieldVal).FirstOrDefault();
            if (ob != null)
            {
                return ob as FieldVal;
            }
            return null;
        }
    }

    [XmlIgnore]
    public FieldInfo fieldInfo;

    [XmlIgnore]
    public PropertyInfo propInfo;

    [XmlIgnore]
    public MethodInfo methodInfo;

    /// <summary>
    /// Typed as IComparable so the object can be compared with CompareTo.
    /// </summary>
    [XmlIgnore]
    public IComparable targetOb;
}
