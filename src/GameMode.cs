/// <summary>
/// Which single-player battle a scene holds: a story stage or a challenge map. The scene sets it
/// on its GameMaster.
/// </summary>
public enum GameMode
{
	story,
	challenge
}
