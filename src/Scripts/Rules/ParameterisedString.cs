/*
 * Builds display text from a template and a list of parameters read from XML. A parameter
 * contributes a value only when its literal is set. Evaluate fills %s markers in order from those
 * values, then passes the result to string.Format with the same values. Refresh and
 * OnlyIfNotNoticed are flags read alongside the text.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Xml.Serialization;

public class ParameterisedString
{

    [XmlTextAttribute]
    public string text;

    [XmlAttribute("Refresh")]
    public bool refresh;

    [XmlElement("Parameter")]
    public List<StringParameter> parameters;

    [XmlAttribute("OnlyIfNotNoticed")]
    public bool onlyIfNotNoticed;

    /// <summary>
    /// For the text "Hit %s for {1}" with literals orc and 5, the first pass gives "Hit orc for
    /// {1}". string.Format then gives "Hit orc for 5".
    /// </summary>
    public string Evaluate()
    {
        string s = text;

        // One slot per parameter keeps indexes aligned for both passes. Slots whose parameter has
        // a null or empty literal stay null.
        string[] sp = new string[parameters.Count];

        for (int i = 0; i < parameters.Count; i++)
        {
            StringParameter sParam = parameters[i];
            if (!string.IsNullOrEmpty(sParam.literal))
            {
                sp[i] = sParam.literal;
                continue;
            }
        }

        int d = s.IndexOf("%s");
        int count = 0;
        // Stops once no %s remains or every slot has been used, so any extra %s markers stay in
        // the text.
        while (d >= 0 && count < sp.Length)
        {
            s = s.Substring(0, d) + sp[count] + s.Substring(d + 2);
            count += 1;
            d = s.IndexOf("%s");
        }

        // Placeholders such as {0} and {1} index the same slots the %s pass used.
        return string.Format(s, sp);
    }
}

public class StringParameter
{
    public StringParameter()
    {

    }
    /// <summary>
    /// Sets only field and class; target and literal stay null.
    /// </summary>
    public StringParameter(string f, string fc)
    {
        field = f;
        fieldClass = fc;
    }

    [XmlAttribute("Target")]
    public string target;
    [XmlAttribute("Field")]
    public string field;
    [XmlAttribute("Class")]
    public string fieldClass;

    // Added to allow a non-object literal to be rendered (string, numeric etc.)
    public string literal;
}
