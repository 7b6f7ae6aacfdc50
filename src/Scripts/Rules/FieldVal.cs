/*
 * Argument that names a target and a field on it, and holds an operator and a value. Its fieldInfo
 * and propInfo slots hold reflection handles for that member.
 */
using System;
using System.Reflection;
using System.Xml.Serialization;

public class FieldVal : BaseArgument
{
    [XmlAttribute("Val")]
    public string val;
    [NonSerialized]
    public FieldInfo fieldInfo;
    [NonSerialized]
    public PropertyInfo propInfo;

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
    /// <summary>
    /// Uses the same operator set as ParameterEffect.
    /// </summary>
    [XmlAttribute("Op")]
    public ParameterEffect.EOperator op
    {
        get;
        set;
    }

    public FieldVal() { }
}
