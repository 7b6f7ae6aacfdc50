/*
 * Empty abstract base shared by the argument classes, so values of several kinds can sit in one
 * BaseArgument array.
 */
using System.Xml.Serialization;

public abstract class BaseArgument
{
}
