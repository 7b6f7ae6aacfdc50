/*
 * Shows one enemy card in a multi-card view: SetCard fills title, description, image, background
 * and the three stat labels from an Enemy and picks the boss or regular frame by category. Select,
 * Hover and Deselect fire animator triggers and keep the animating flag true until a timed Invoke
 * clears it.
 */
using UnityEngine;
using BravoVel;

public class CardMulti : MonoBehaviour {
	public Animator cardAnimator;			// Inspector variable (set on ResetCard)
	public UITexture texture;
	public UISprite background;
	public UILabelAutoTranslate frontTitle;
	public UILabelAutoTranslate frontDescription;
	public UILabel frontPower;
	public UILabel frontArmour;
	public UILabel frontReflex;
	public Color frontColor;
	public GameObject enemyObject;
	public GameObject bossObject;
	public GameObject deadObject;
	
	public Enemy card;
	
	/// <summary>
	/// True from a Select, Hover or Deselect call until its scheduled EndAnimation runs; each call
	/// schedules its own clear, so Hover then Select 0.2 s later clears the flag at 0.3 s.
	/// </summary>
	public bool animating = false;

	// Use this for initialization
	public void SetCard (Enemy c) {
		card = c;
		
		// Front of Card
		frontTitle.SetTag (card.name, true);
		// A missing description shows a placeholder tag instead of calling GetLocalisedText on
		// null.
		if (card.description == null) {
			frontDescription.SetTag ("XML No Description - slackers", true);
		} else {
			frontDescription.SetTag (card.description.GetLocalisedText (), true);
		}
		Texture t = Resources.Load ("Images/Enemies/" + card.image) as Texture;
		// Falls back to the MissingTexture resource when the image isn't found under
		// Images/Enemies.
		if (t != null) {
			texture.mainTexture = t;
		} else {
			texture.mainTexture = Resources.Load ("MissingTexture") as Texture;
		}
		
		// Guardian and darkness cards use the boss frame; any other category uses the regular
		// enemy frame.
		bool isBoss = card.category == ECardCategory.guardian || card.category == ECardCategory.darkness;
		enemyObject.SetActive (!isBoss);
		bossObject.SetActive (isBoss);
		// The dead marker is cleared for each new card.
		deadObject.SetActive (false);
		
		background.spriteName = card.background;
		
		frontPower.text = card.GetStatValue (EEnemyStat.Power).ToString();
		frontArmour.text = card.GetStatValue (EEnemyStat.Armour).ToString();
		frontReflex.text = card.GetStatValue (EEnemyStat.Reflex).ToString();
	}
	
	public void Select() {
		animating = true;
		SoundManager.instance.PlaySFX("UI_Hud_Inc");
		cardAnimator.SetTrigger("Select");
		Invoke ("EndAnimation", 0.5f);
	}
	public void Hover() {
		animating = true;
		cardAnimator.SetTrigger("Hover");
		Invoke ("EndAnimation", 0.3f);
	}
	public void Deselect(bool playSound) {
		animating = true;
		if (playSound) {
			SoundManager.instance.PlaySFX("UI_Hud_Dec");
		}
		cardAnimator.SetTrigger("Deselect");
		Invoke ("EndAnimation", 0.5f);
	}
	private void EndAnimation() {
		animating = false;
	}
}
