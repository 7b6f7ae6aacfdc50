/// <summary>
/// SaveData pairs the game and the player that make up a save, while SaveMeta turns that same pair
/// into plain strings that summarise the save alongside its name and date.
/// </summary>
public class SaveData
{
	public Game game;
	public Player player;

	public SaveData() {}

	public SaveData(Game game, Player player)
	{
		this.game = game;
		this.player = player;
	}
}

public class SaveMeta
{
	public string saveName;
	public string cardsRemaining;
	public string deckIndex;
	public string currentWounds;
	public string saveDate;
	public string timeRemaining;

	public SaveMeta() {}

	public SaveMeta(string saveName, string date, Game game, Player player)
	{
		this.saveName = saveName;
		saveDate = date;
		cardsRemaining = game.GetCardRemaining().ToString();
		deckIndex = (game.deckIndex + 1).ToString();
		currentWounds = player.wounds + "/" + player.woundsValue;
		// With an integer gameTime of 5, 5 / 2 gives "02" and 5 % 2 * 30 gives "30", so the string
		// is "02:30".
		timeRemaining = (game.gameTime / 2).ToString("00") + ":" + (game.gameTime % 2 * 30).ToString("00");
	}
}
