using UnityEngine;
using BravoVel;

public class DeckObject : MonoBehaviour {
	public LayerMask deckLayerMask; // Set in inspector
	public Camera deckCamera;					// Inspector variable
	public UILabel cardCurrentLabel;
	public UILabel deckCurrentLabel;
	public UILabel deckTotalLabel;
	public UILabelAutoTranslate backAuto;
	public UISprite backSprite;

	/// <summary>
	/// Sets the number of cards and the deck background
	/// </summary>
	/// <param name="cardsLeft">Number of cards left</param>
	/// <param name="deckCurrent">Current deck</param>
	/// <param name="deckMax">Maximum number of decks</param>
	/// <param name="cardBack">Card back.</param>
	public void SetProgress (int cardsLeft, int deckCurrent, int deckMax, string cardBack) {
		cardCurrentLabel.text = cardsLeft.ToString ();
		deckCurrentLabel.text = deckCurrent.ToString ();
		deckTotalLabel.text = deckMax.ToString ();

		backAuto.SetTag ("UI_" + cardBack.ToString (), true);
		backSprite.spriteName = "Card_Image_" + cardBack.ToString () + "_Back";
	}
	
	/// <summary>
	/// Toggles only this component, which stops its Update. The GameObject stays active.
	/// </summary>
	public void SetEnabled (bool b) {
		enabled = b;
	}

	// Update is called once per frame
	void Update () {
		
	}
}
