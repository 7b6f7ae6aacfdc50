/*
 * Records the difficulty chosen with three toggles and, when start is pressed, creates a new game
 * at that difficulty and moves to the character creation screen.
 */
using UnityEngine;

public class MainSubScreen : GameSubScreen
{
	public UIButton startButton;

	public UIButton playTutorialButton;

	public UIToggle easyMode;
	public UIToggle hardMode;
	public UIToggle classicMode;

	private EDifficultyLevel selectedDifficulty;

	private void Start()
	{
		
		EventDelegate.Add(startButton.onClick, StartNewGame);
		EventDelegate.Add(playTutorialButton.onClick, PlayTutorial);
		EventDelegate.Add(easyMode.onChange, SetDifficulty);
		EventDelegate.Add(hardMode.onChange, SetDifficulty);
		EventDelegate.Add(classicMode.onChange, SetDifficulty);
	}

	private void StartNewGame()
	{
		Debug.Log("START NEW GAME CLICKED");
		Main.instance.CreateNewGame(selectedDifficulty);
		UIManager.instance.SetActiveScreen("CharacterCreation_PC_Panel", 0.0f, 0.0f, null);
		// The screen is fetched after it has been made active so that its character can be set up.
		GameScreen screen = UIManager.instance.GetScreen("CharacterCreation_PC_Panel");
		screen.GetComponent<CharacterCreatorScreen>().SetCharacter();
	}

	private void SetDifficulty()
	{
		// Switches to the off state are ignored, so only the toggle being switched on sets the
		// difficulty.
		if(!UIToggle.current.value)
			return;

		// Matched by the toggle's GameObject name, with "Button_Easy" selecting Normal; an
		// unmatched name keeps the previous choice.
		switch(UIToggle.current.name)
		{
			case "Button_Easy":
				selectedDifficulty = EDifficultyLevel.Normal;
				break;
			case "Button_Hard":
				selectedDifficulty = EDifficultyLevel.Hard;
				break;
			case "Button_Classic":
				selectedDifficulty = EDifficultyLevel.Classic;
				break;
		}
	}

	private void PlayTutorial()
	{
		Debug.Log("PLAY TUTORIAL CLICKED");
	}
}
