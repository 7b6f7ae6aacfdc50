/*
 * An XML list of game actions for UI buttons, where each entry gives the action type, icon, name
 * and tooltip text from its attributes.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Xml.Serialization;
using BravoVel;

[XmlRoot("ActionData")]
public class ActionData {
    [XmlElement("Action")]
    public List<UIButtonData> actions;
}

public class UIButtonData {
    [XmlAttribute("type")]
    public EGameAction type;

    [XmlAttribute("icon")]
    public string icon;

    [XmlAttribute("name")]
    public string name;

    [XmlAttribute("tooltip")]
    public string tooltip;
}
