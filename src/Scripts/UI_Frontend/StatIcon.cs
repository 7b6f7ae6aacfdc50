/*
 * Serialisable set pairing a player stat with its label, highlight and colour tween.
 */
using UnityEngine;

[System.Serializable]
public class StatIcon
{
    public EPlayerStat stat;
    public UILabel label;
    public GameObject highlight;
    public TweenColor tweenColour;
}
