using System;

/// <summary>
/// Indicates a property should be serialised/deserialised when saving/loading a player
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct | AttributeTargets.Enum | AttributeTargets.Field | AttributeTargets.Property)]
public class SaveAttribute : Attribute 
{
	
}
