/*
 * Holds a buff read from XML: its name, tooltip, display text, damage types, duration type and raw
 * duration, plus the game events for application, immediate effect, round end and buff end. The
 * duration is kept as text so that it can be either a number or a key into CacheManager. The
 * duration property turns that text into an int each time it is read.
 */
using System;
using System.Xml.Serialization;
using System.Collections.Generic;
using UnityEngine;

public class Buff
{
    public Buff()
    {
    }

    [XmlAttribute("name")]
    public string name;

    [XmlAttribute("tooltip")]
    public string tooltip;

    /// <summary>
    /// Each read of duration parses into this field, so it holds 0 after a failed parse.
    /// </summary>
    [XmlIgnore]
    public int _duration;

    [XmlIgnore]
    public int duration
    {
        get
        {
            // A numeric string such as "3" parses and yields 3. Any other text is treated as a
            // cache key, and its converted value is returned. When no cache entry exists, the
            // result is 0.
            if (!int.TryParse(durationStr, out _duration))
            {
                if (CacheManager.Exists(durationStr))
                {
                    Debug.Log("Cached Value " + durationStr);
                    return Convert.ToInt32(CacheManager.Get(durationStr));
                }
                Debug.Log("Cached Value not found");
                return 0;
            }

            return _duration;
        }
    }

    [XmlAttribute("durationType")]
    public EBuffDurationType durationType;

    [XmlArray("DamageTypes")]
    [XmlArrayItem("DamageType")]
    public List<DamageType> damageTypes;

    [XmlAttribute("duration")]
    public string durationStr;
    [XmlAttribute("buffDisplay")]
    public string buffDisplay;
    [XmlElement("EventApplication")]
    public GameEvent eventApplication;
    [XmlElement("EventImmediate")]
    public GameEvent eventImmediate;
    [XmlElement("EventRoundEnd")]
    public GameEvent eventRoundEnd;
    [XmlElement("EventBuffEnd")]
    public GameEvent eventBuffEnd;
}
