/// <summary>
/// Where a still attack effect is drawn: on the ground, or at the start or end height of its
/// attack.
/// </summary>
public enum SpritePosition
{
	Ground,
	StartHeight,
	EndHeight
}
