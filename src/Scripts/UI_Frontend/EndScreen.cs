/*
 * Fills the end-of-game summary from Game.current and Player.current when the screen is shown,
 * then picks the ending image, texts, music and a possible equipment unlock from the game-over
 * type. SetActive(true) drives this: it resets the dice, records a new high score, writes the stat
 * labels and calls SetGameOverType. The four buttons are wired through the
 * AddEventDelegates/RemoveEventDelegates pair that GameScreen calls around activation. Restart
 * builds a new game at the same difficulty and opens character creation, while the close button
 * returns to the frontend panel.
 */
using UnityEngine;

public class EndScreen : GameScreen
{
		public UILabel scoreLabel;
		public UILabel deckReachedLabel;
		public UILabel timeLeftLabel;
		public UILabel monstersKilledLabel;
		public UILabel templesExploredLabel;
		public UILabel woundsTakenLabel;

		public UILabelAutoTranslate titleTextAuto;
		public UILabelAutoTranslate deathTextAuto;
		public UITexture endGamePicture;

		public UIButton twitterButton;
		public UIButton facebookButton;
		public UIButton restartButton;
		public UIButton closeButton;

		public override void AddEventDelegates()
		{
				EventDelegate.Add(twitterButton.onClick, PostToTwitter);
				EventDelegate.Add(facebookButton.onClick, PostToFacebook);
				EventDelegate.Add(restartButton.onClick, RestartGame);
				EventDelegate.Add(closeButton.onClick, QuitGame);
		}

		public override void RemoveEventDelegates()
		{
				EventDelegate.Remove(twitterButton.onClick, PostToTwitter);
				EventDelegate.Remove(facebookButton.onClick, PostToFacebook);
				EventDelegate.Remove(restartButton.onClick, RestartGame);
				EventDelegate.Remove(closeButton.onClick, QuitGame);
		}

		/// <summary>
		/// The base call runs first, so the screen is shown even when no game exists; with
		/// Game.current null, no labels are filled in.
		/// </summary>
		public override void SetActive(bool b)
		{
				base.SetActive(b);

				if (Game.current == null)
				{
						return;
				}
		
				if (b)
				{
						CDiceManager.instance.ResetDice();

						int score = Game.current.GetScore("PlayerScore");
						// The stored best is only overwritten when this run's score is strictly
						// higher, and the default of 0 means any positive first score is saved.
						if (score > PlayerPrefs.GetInt("HighScore", 0))
						{
								PlayerPrefs.SetInt("HighScore", score);						
						}
		
						scoreLabel.text = score.ToString();
						// deckIndex is zero-based, so it is shown plus one, followed by the
						// localised deck-type name.
						deckReachedLabel.text = (Game.current.deckIndex + 1).ToString() + " : " + LocalisationManager.Text("UI_" + InterfaceManager.GetDeckType());
						// gameTime counts half-minute steps: for example 7 gives 7 / 2 = 3 minutes
						// and 7 % 2 = 1, so 30 seconds, shown as 03:30.
						int minutesLeft = Mathf.FloorToInt(Game.current.gameTime / 2);
						int secondsLeft = (Game.current.gameTime % 2) * 30;
						timeLeftLabel.text = minutesLeft.ToString("00") + ":" + secondsLeft.ToString("00");
						monstersKilledLabel.text = Game.current.GetScore("EnemyKills").ToString();
						templesExploredLabel.text = Game.current.GetScore("Temples").ToString();
						// Shown as the player's woundsValue minus the current wounds.
						woundsTakenLabel.text = (Player.current.woundsValue - Player.current.wounds).ToString();

						SetGameOverType(Game.current.gameOverType);
				}
		}

		void PostToTwitter()
		{
				Debug.Log("Posting To Twitter");
		}
		
		void PostToFacebook()
		{
				Debug.Log("Posting to Facebook");
		}

		/// <summary>
		/// Each ending maps to an image under Resources/Images/EndScreen, a death-text tag and a
		/// title tag. Only Darkness_Win and ImplosionVest_Draw get the win title, their own music
		/// and the unlock roll.
		/// </summary>
		void SetGameOverType(EGameOver endType)
		{
				Debug.Log("endType = " + endType);
		
				string image = null;
				string death = null;
				string title = null;
				switch (endType)
				{
						case EGameOver.Wounds:
						{
								image = "Endgame_06_Wound";
								death = "EndGame_Wounds";
								title = "EndGame_Title_Lose";
						}break;

						case EGameOver.Venom:
						{
								image = "Endgame_03_Venom";
								death = "EndGame_Venom";
								title = "EndGame_Title_Lose";
						}break;

						case EGameOver.Radiation:
						{
								image = "Endgame_01_Radiation";
								death = "EndGame_Radiation";
								title = "EndGame_Title_Lose";
						}break;

						case EGameOver.Slime:
						{
								image = "Endgame_08_Slice";
								death = "EndGame_Slime";
								title = "EndGame_Title_Lose";
						}break;

						case EGameOver.OutOfTime:
						{
								image = "Endgame_05_Time";
								death = "EndGame_Time";
								title = "EndGame_Title_Lose";
						}break;

						case EGameOver.ImplosionVest_Premature:
						{
								image = "Endgame_04_Implosion";
								death = "EndGame_Implosion";
								title = "EndGame_Title_Lose";
						}break;

						case EGameOver.ImplosionVest_Draw:
						{
								image = "Endgame_04_Implosion";
								death = "EndGame_Draw";
								title = "EndGame_Title_Win";
						}break;

						case EGameOver.Darkness_Lose:
						{
								image = "Endgame_07_No_Weapon";
								death = "EndGame_Lose";
								title = "EndGame_Title_Lose";
						}break;

						case EGameOver.Darkness_Win:
						{
								image = "Endgame_02_Win";
								death = "EndGame_Win";
								title = "EndGame_Title_Win";
						}break;

						default:
						{
								image = "Endgame_01_Radiation";
								death = "FALL THROUGH? ER, If you're seeing this something has gone wrong " + endType.ToString();							
						}break;

				}

				titleTextAuto.SetTag(title, true);
				deathTextAuto.SetTag(death, true);
				// Resources.Load returns null for a name it cannot find, and the as cast then
				// leaves the texture null rather than throwing.
				endGamePicture.mainTexture = Resources.Load("Images/EndScreen/" + image) as Texture;

				// All music is stopped before one of three ending tracks starts: win, draw, or the
				// lose track for every other type.
				SoundManager.instance.StopMusicAll();

				switch (endType)
				{
						case EGameOver.Darkness_Win:
						{
								SoundManager.instance.PlayMusic("CW2_Win_Game", true);
						}break;
						
						case EGameOver.ImplosionVest_Draw:
						{
								SoundManager.instance.PlayMusic("CW2_Draw_Game", true);
						}break;

						default:
						{
								SoundManager.instance.PlayMusic("CW2_Lose_Game", true);
						}break;
				}

				if (endType == EGameOver.Darkness_Win || endType == EGameOver.ImplosionVest_Draw)
				{
						// When the current difficulty has nothing left to unlock, other tiers fill
						// the pool: Classic adds Hard then Normal, Hard adds Normal, and any other
						// difficulty keeps the empty list.
						System.Collections.Generic.List<string> unlocks = InterfaceManager.GetUnlockEquipment(Game.current.gameDifficulty);
						if (unlocks.Count == 0)
						{
								if (Game.current.gameDifficulty == EDifficultyLevel.Classic)
								{
										unlocks.AddRange(InterfaceManager.GetUnlockEquipment(EDifficultyLevel.Hard));
										unlocks.AddRange(InterfaceManager.GetUnlockEquipment(EDifficultyLevel.Normal));
								}
								else if (Game.current.gameDifficulty == EDifficultyLevel.Hard)
								{
										unlocks.AddRange(InterfaceManager.GetUnlockEquipment(EDifficultyLevel.Normal));
								}
						}

						if (unlocks.Count > 0)
						{
								// The int overload of Random.Range excludes its maximum, so the
								// index lies in 0..Count-1. The chosen item is saved in
								// PlayerPrefs and also recorded as a stat named Unlock_ plus the
								// item.
								string unlock = unlocks[Random.Range(0, unlocks.Count)];
								PlayerPrefs.SetString("CHainsawWarrior2_Unlock", unlock);
								BravoVel.StatsAndAchievements.instance.SetIntStat(
										"Unlock_" + unlock,
										1);
						}
				}
		}

		/// <summary>
		/// Hides every overlay and switches straight to the frontend panel.
		/// </summary>
		void QuitGame()
		{
				UIManager.instance.HideAllOverlays();
				UIManager.instance.SetActiveScreen(
						"Frontend_PC_Panel",
						0.0f,
						0.0f);
		}

		/// <summary>
		/// Creates the new game first, reusing the finished game's difficulty, then prepares the
		/// character creator and makes it the active screen.
		/// </summary>
		void RestartGame()
		{
				Main.instance.CreateNewGame(Game.current.gameDifficulty);

        CharacterCreatorScreen creator = UIManager.instance.GetScreen("CharacterCreation_PC_Panel") as CharacterCreatorScreen;
				creator.Setup();
				creator.SetCharacter();
				UIManager.instance.SetActiveScreen(creator);
		}
}
