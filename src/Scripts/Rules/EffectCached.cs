/*
 * ConditionResult pairs a boolean condition outcome with a numeric result. EffectCached extends
 * Cache with reflection handles for a ParameterEffect. It holds a method with its call arguments,
 * or a property or field together with the object it belongs to, plus a target type, a value and
 * the value's type.
 */
using System;
using System.Reflection;

public class ConditionResult
{
    public bool condition;
    public double result;
    public ConditionResult(bool _condition, double _result)
    {
        condition = _condition;
        result = _result;
    }
}

public class EffectCached : Cache
{
    public ParameterEffect effect;
    public MethodInfo method;
    public object[] methodParams;

    public PropertyInfo prop;
    public FieldInfo field;
    public object ob;
    public Type targetType;
    public object val;
    public Type type;
    public float delay;

    /// <summary>
    /// Stores every argument as given; delay is not among them and stays 0 until it is assigned.
    /// </summary>
    public EffectCached(
        ParameterEffect effect,
        MethodInfo method, object[] methodParams,
        PropertyInfo prop, FieldInfo field, object ob, Type targetType, object val, Type type)
    {
        this.effect = effect;
        this.method = method;
        this.methodParams = methodParams;
        this.prop = prop;
        this.field = field;
        this.ob = ob;
        this.targetType = targetType;
        this.val = val;
        this.type = type;
    }
}
