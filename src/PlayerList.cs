/// <summary>
/// The owner of a controller, crystal tree, portal or unit. Player1..Player4 are the controller
/// slots 0..3 and index GameMaster.baseControllers; in single-player the human is Player (0)
/// and the AI is AI (1). Neutral owns nothing and is never an index.
/// </summary>
public enum PlayerList
{
	Player1 = 0,
	Player2 = 1,
	Player3 = 2,
	Player4 = 3,
	Neutral = 4,
	Player = 0,
	AI = 1
}
