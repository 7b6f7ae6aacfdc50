/*
 * Effect that names a cached value through its Get attribute, and also carries every
 * ParameterEffect field.
 */
using System.Xml.Serialization;

public class CachedVal : ParameterEffect
{
    public CachedVal() { }

    [XmlAttribute("Get")]
    public string get
    {
        get;
        set;
    }


}
