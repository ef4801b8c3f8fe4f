/// <summary>
/// The element of a unit or attack; each element deals more or less damage to the others.
/// </summary>
public enum TypeName
{
	Normal,
	Flame,
	Frost,
	Nature,
	Psychic
}
