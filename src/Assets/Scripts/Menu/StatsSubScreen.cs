/*
 * Copies a player's wound, resistance and combat values into labels. It builds the skill's tooltip
 * tag, label tag and sprite name by adding fixed prefixes to the skill's name, for example
 * Skill_Icon_ followed by the skill.
 */
using UnityEngine;

public class StatsSubScreen : GameSubScreen
{
	public UILabel woundsLabel;
	public UILabel venomResistanceLabel;
	public UILabel radResistanceLabel;

	public UILabel meleeLabel;
	public UILabel rangedLabel;
	public UILabel reflexLabel;

	public UILabelAutoTranslate skillAuto;
	public TooltipInfo skillTooltip;
	public UISprite skillSprite;

	public void SetPlayerStats(Player p)
	{
		woundsLabel.text = p.woundsValue.ToString();
		venomResistanceLabel.text = p.venom.ToString();
		radResistanceLabel.text = p.radiation.ToString();

		meleeLabel.text = p.hthValue.ToString();
		rangedLabel.text = p.marksmanshipValue.ToString();
		reflexLabel.text = p.reflexValue.ToString();

		skillTooltip.LocalisationTag = "TT_Skill_" + p.skill.ToString();
		skillAuto.SetTag("Skill_" + p.skill.ToString(), true);
		skillSprite.spriteName = "Skill_Icon_" + p.skill.ToString();
	}
}
