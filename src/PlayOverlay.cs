/*
 * Lets the player choose a difficulty and start a new game. On showing, it restores the last
 * choice from PlayerPrefs into the matching toggle. SelectDifficulty stores the choice locally and
 * persists it. Start creates the game with that value and opens the character creation screen.
 */
using UnityEngine;

public class PlayOverlay : GameScreen
{
    public UIButton startButton;

    public UIToggle toggleNormal;
    public UIToggle toggleHard;
    public UIToggle toggleClassic;

    private EDifficultyLevel selectedDifficulty;
	
	public override void SetActive(bool b)
	{
		base.SetActive(b);

		if (b)
		{
			// The stored string must match an EDifficultyLevel name for Enum.Parse. If nothing is
			// stored, the default "Normal" is parsed.
			EDifficultyLevel diff = (EDifficultyLevel)System.Enum.Parse(typeof(EDifficultyLevel), PlayerPrefs.GetString("CW_LastDifficulty", EDifficultyLevel.Normal.ToString()));
			
			switch (diff)
			{
			case EDifficultyLevel.Normal:
				toggleNormal.value = true;
				break;
			case EDifficultyLevel.Hard:
				toggleHard.value = true;
				break;
			case EDifficultyLevel.Classic:
				toggleClassic.value = true;
				break;
			default:
				break;
			}
		}
	}

    public override void AddEventDelegates()
    {
        EventDelegate.Add(this.startButton.onClick, StartClicked);
    }

    /// <summary>
    /// The local field, not PlayerPrefs, is what StartClicked uses. Saving here means the next
    /// showing of the panel pre-selects this choice.
    /// </summary>
    public void SelectDifficulty(EDifficultyLevel diff)
    {
        selectedDifficulty = diff; //always use the local var.
		
		PlayerPrefs.SetString("CW_LastDifficulty", diff.ToString());
    }

    private void StartClicked()
    {
        UIManager.instance.HideAllOverlays();
        // Classic difficulty turns the tutorial off before the game is created.
        if (selectedDifficulty == EDifficultyLevel.Classic)
        {
            BravoVel.TutorialSystem.DisableTutorial();
        }
		Main.instance.CreateNewGame(selectedDifficulty);
        // The cast requires the screen named here to be a CharacterCreatorScreen. Setup runs
        // before SetCharacter, and both run before the screen becomes active.
        CharacterCreatorScreen screen = (CharacterCreatorScreen)UIManager.instance.GetScreen("CharacterCreation_PC_Panel");
        screen.Setup();
        screen.SetCharacter();
        UIManager.instance.SetActiveScreen(screen);
    }
}
