using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BravoVel;
using System.Linq;

public class CardObject : MonoBehaviour, ITutorial {
	public LayerMask cardLayerMask; // Set in inspector
	public Camera cardCamera;					// Inspector variable
	public GameObject startPosition;			// Inspector variable
	public GameObject targetPosition;			// Inspector variable

	public Animator cardAnimator;			// Inspector variable (set on ResetCard)
	public UITexture texture;
	public UISprite background;
	public UISprite powerSprite;
	public UILabelAutoTranslate frontTitle;
	public UILabelAutoTranslate frontDescription;
	public UILabel frontPower;
	public UILabel frontArmour;
	public UILabel frontReflex;
	public UILabel cardCurrentLabel;
	public UILabel deckCurrentLabel;
	public UILabel deckTotalLabel;
	public UILabelAutoTranslate backAuto;
	public UISprite backSprite;
	public Color backColor;
	public Color frontColor;
	
	public GameObject powerObject;
	public GameObject reflexObject;
	public GameObject armourObject;
	public GameObject enemyObject;
	public GameObject bossObject;
	
	public delegate void CardInitAction();
	public static event CardInitAction OnCardInit;

	public float tweenTime = 0.5f;
	bool stateChanged = true;
	string backText; // What is being printed to the back of the card - for debugging
	string frontText; // What is being printed to the front of the card - for debugging
	ECardState state = ECardState.Hidden; // what is the state of the card
	IEnumerator cardEnumerator;

	/// <summary>
	/// CancelInvoke drops any DrawCard still pending from DestroyCard or HideCard, so a stale call
	/// cannot bring in another card after setup.
	/// </summary>
	public void Setup(){
		BravoVel.TutorialSystem.RegisterInterface (this);
		
		cardAnimator.gameObject.SetActive (false);
		ResetTriggers ();
		CancelInvoke ();
		Invoke ("ForwardCard", 0.1f);
	}

	/// <summary>
	/// Draws the card.
	/// </summary>
	public void DrawCard () {
		ResetTriggers ();
		cardAnimator.SetTrigger("Spawn");

		InterfaceManager.instance.HideButtons ();
		InterfaceManager.instance.NextCard ();
		ForwardCard ();
	}

	/// <summary>
	/// The card stays Hidden, and cannot be flipped, until the tween time has passed and
	/// ChangeState sets it to Showing.
	/// </summary>
	void ForwardCard() {
		cardAnimator.gameObject.SetActive (true);
		transform.position = startPosition.transform.position;
		TweenPosition.Begin(gameObject,tweenTime, targetPosition.transform.localPosition).method = UITweener.Method.EaseOut;
		state = ECardState.Hidden;
		// Stops the previous state change so an older coroutine cannot overwrite the state set
		// here.
		if (cardEnumerator != null) {
			StopCoroutine (cardEnumerator);
		}
		cardEnumerator = ChangeState (ECardState.Showing, tweenTime);
		StartCoroutine (cardEnumerator);
	}

	/// <summary>
	/// Flips the card.
	/// </summary>
	public void FlipCard(bool force = false) {
		// Passing force skips this check. Update checks CanFlipCard itself before forcing.
		if (!CanFlipCard () && force == false) {
			return;
		}
		
		if (Game.current.currentCard.category == ECardCategory.temple) {
			Game.current.EvaluateTemple();
		}

		InterfaceManager.instance.HideButtons ();
		ResetTriggers ();
		InterfaceManager.instance.HideWeapons ();
		InterfaceManager.instance.ClearMessage ();

		state = ECardState.Showing; // very important this happens before the flip is called!
		cardAnimator.SetTrigger("Flip");
		if (cardEnumerator != null) {
			StopCoroutine (cardEnumerator);
		}
		cardEnumerator = ChangeState (ECardState.Flipped, 1f);
		StartCoroutine (cardEnumerator);

		InterfaceManager.instance.UpdateTimeSlice ();
		InterfaceManager.instance.PlayNextAnimation ();
		
		SoundManager.instance.PlaySFX("Card_Flip");
	}

	public bool CanFlipCard() {
		return state == ECardState.Showing && Game.current.currentTimeSlice == ETimeSlice.PreFlip && InterfaceManager.instance.IsInputRestricted == false;
	}

	/// <summary>
	/// Enemy card has been defeated and the card is now dead.
	/// </summary>
	public void DestroyCard() {
		ResetTriggers ();
		// Picks the trigger by whether layer 0 is currently idling face-down.
		if (cardAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Idle_Back")) {
			cardAnimator.SetTrigger ("Destroy_Back");
		} else {
			cardAnimator.SetTrigger ("Destroy_Front");
		}
		// Setup's CancelInvoke cancels this delayed draw if it runs first.
		Invoke ("DrawCard", 1.5f);
	}

	/// <summary>
	/// Animation only, separated as it is called by animation trigger in the end of the boss card animation
	/// </summary>
	public void DestroyBoss() {
		// Called by animation
		ResetTriggers ();
		cardAnimator.SetTrigger ("Destroy_Front");
	}

	/// <summary>
	/// Hides the card.
	/// </summary>
	public void HideCard() {
		ResetTriggers ();
		if (cardAnimator.GetCurrentAnimatorStateInfo (0).IsName ("Idle_Back")) {
			cardAnimator.SetTrigger ("Hide_Back");
		} else {
			cardAnimator.SetTrigger ("Hide_Front");
		}
		Invoke ("DrawCard", 1.1f);
	}
	
	/// <summary>
	/// Called by animation, on unflip animation end, so that the next card appears
	/// </summary>
	public void DestroyEnd () {
		DrawCard ();
	}

	// Reset Animator Triggers
	void ResetTriggers() {
		cardAnimator.ResetTrigger ("Spawn");
		cardAnimator.ResetTrigger ("Flip");
		cardAnimator.ResetTrigger ("Destroy_Front");
		cardAnimator.ResetTrigger ("Destroy_Back");
		cardAnimator.ResetTrigger ("Hide_Front");
		cardAnimator.ResetTrigger ("Hide_Back");
		cardAnimator.ResetTrigger ("ForceForward");
	}

	// Update is called once per frame
	void Update () {
		//Checking for input to flip the card
		if (Input.GetMouseButtonDown (0)||Input.touchCount >0) {
			if(CanFlipCard() == true){
				RaycastHit hit;
				Ray ray = cardCamera.ScreenPointToRay(Input.mousePosition);
				// When touching, the first touch replaces the mouse position for the ray.
				if(Input.touchCount>0){
					ray = cardCamera.ScreenPointToRay(Input.GetTouch(0).position);
				}
				if(Physics.Raycast(ray, out hit, Mathf.Infinity, cardLayerMask)){
					//Flip the card
					FlipCard(true);
				}
			}
		}
	}

	public void SetCard(CardBase card, string cardBack) {
		// Front of Card
		frontTitle.SetTag (card.name, true);
		if (card.description == null) {
			frontDescription.SetTag ("XML No Description - slackers", true);
		} else {
			frontDescription.SetTag (card.description.GetLocalisedText (), true);
		}
		
		// Front of card
		Texture t;
		if (card is Enemy) {
			t = Resources.Load ("Images/Enemies/" + card.image) as Texture;
		} else {
			t = Resources.Load ("Images/Enemies/" + card.image) as Texture;
		}
		
		// Set Missing Texture
		if (t == null) {
			if (card is Trap) {
				t = Resources.Load ("Images/Others/Trap_Default") as Texture;
			} else {
				t = Resources.Load ("MissingTexture") as Texture;
			}
		}
		texture.mainTexture = t;
		
		bool isEnemy = card is Enemy;
		powerObject.SetActive (isEnemy);
		reflexObject.SetActive (isEnemy);
		armourObject.SetActive (isEnemy);
		
		// Guardian and darkness cards use the boss frame instead of the enemy frame.
		bool isBoss = card.category == ECardCategory.guardian || card.category == ECardCategory.darkness;
		enemyObject.SetActive (!isBoss);
		bossObject.SetActive (isBoss);
		
		//Back of Card
		backAuto.SetTag ("UI_" + cardBack.ToString (), true);
		// For example, a card back of "Forest" gives sprite "Card_Image_Forest_Back" and tag
		// "UI_Forest".
		backSprite.spriteName = "Card_Image_" + cardBack.ToString () + "_Back";
		
		background.spriteName = card.background;
		
	}

	// public method to set card, for now has a card Back in here but this should probably be more generically associated
	public void SetEnemyCard(Enemy card, string cardBack){
		SetCard (card, cardBack);
		UpdateStats (card);
	}
	/// <summary>
	/// Forces the card to front to be on top upon return from menu, hopefully this works with the below animation
	/// </summary>
	public void SetCardToFront() {
		cardAnimator.SetTrigger ("ForceForward");
	}
	/// <summary>
	/// Update the stat display of a card, using a reference card
	/// </summary>
	/// <param name="card">Card.</param>
	public void UpdateStats(Enemy card) {
		bool ranged = card.types.Find (t => t.name == EEnemyType.Ranged) != null;
		bool close = CombatManager.combatStarted && CombatManager.currentPosition == EEnemyPosition.Melee;
		
		int power = card.GetStatValue (EEnemyStat.Power);
		
		// A ranged enemy in melee position during combat shows 2 less power, for example 5 becomes
		// 3. The value is not clamped, so 1 shows as -1.
		if (ranged && close) {
			power -= 2;
		}


		
		// The range icon shows only for a ranged enemy that is not in melee position.
		powerSprite.spriteName = (ranged && !close ? "Card_Stat_Range" : "Card_Stat_Strenght");
		
		frontPower.text = power.ToString ();
		frontArmour.text = card.GetStatValue (EEnemyStat.Armour).ToString ();
		frontReflex.text = card.GetStatValue (EEnemyStat.Reflex).ToString ();
	}
	
	public void SetProgress (int cardsLeft, int deckCurrent, int deckMax) {
		cardCurrentLabel.text = cardsLeft.ToString ();
		deckCurrentLabel.text = deckCurrent.ToString ();
		deckTotalLabel.text = deckMax.ToString ();
	}

	private IEnumerator ChangeState ( ECardState newState, float time) {
		yield return new WaitForSeconds(time);
		state = newState;
		// Cleared so later callers do not try to stop a coroutine that has already finished.
		cardEnumerator = null;
		if (state == ECardState.Showing) {
			// show card animation has finised, animator waiting for flip command
			InterfaceManager.instance.PlayNextAnimation ();
			TutorialSystem.CheckModule (() => {
				return true;
			}, "Card One");
		} else if (state == ECardState.Flipped) {
			CardBase card = Game.current.GetGameCard ();
			if (card is Enemy) {
				// The Guardian module is checked only once "Enemy!" is complete.
				if (TutorialSystem.IsModuleComplete ("Enemy!") == false) {
					TutorialSystem.CheckModule (() => {
						return true;
					}, "Enemy!");
				} else if (card.category == ECardCategory.guardian) {
					TutorialSystem.CheckModule (() => {
						return true;
					}, "Guardian");
				}
			} else if (card is Trap) {
				TutorialSystem.CheckModule (() => {
					return true;
				}, "Trap!");
			} else if (card.category == ECardCategory.temple) {
				TutorialSystem.CheckModule (() => {
					return true;
				}, "Temple");
			}
			
			// Counts consecutive trap cards, and any other card resets the count. The achievement
			// is set on the third trap in a row and again on each further trap while the streak
			// lasts.
			if (card.category == ECardCategory.trap) {
				Game.current.IncreamentScore ("trapCount", 1);	
			} else {
				Game.current.ResetScore ("trapCount");
			}
			
			if (Game.current.GetScore ("trapCount") >= 3) {
				Game.current.SetAchievement (Achievements.A_Clumsy, 0, 0);
			}
		}
	}

	public void OnTutorialSkip (BravoVel.Tutorial.Module currentModule) {

	}

	public void OnTutorialComplete (BravoVel.Tutorial.Module completedModule) {
		switch (completedModule.Name) {
		case "Enemy!":
			break;
		default:
			break;
		}
	}
}
