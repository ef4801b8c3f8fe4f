/*
 * Plain serializable records for a summonable character and a hero, plus the three-value UnitType
 * they share. A character carries one full attribute set per level (one to three), while a hero
 * carries a level-one set and a second set of per-level growth. Each constructor fills in
 * defaults, so a fresh object has no null attribute sets.
 */
using System;

[Serializable]
public class CharacterData
{
	/// <summary>
	/// Defaults to -1, which is outside any array index.
	/// </summary>
	public int characterIndex;

	public string characterName;

	public CharacterAttributes levelOneAttributes;
	public CharacterAttributes levelTwoAttributes;
	public CharacterAttributes levelThreeAttributes;

	public UnitType unitType;

	public string skillDescriptionString;

	public float summonRate;	// the weigth of character when it is being summoned

	public int refundPercentage;	// for UI information display, it seems cost is 1, but the true gold it yield will be less than 1

	/// <summary>
	/// All three attribute objects are created here, so a record built without data still has
	/// usable level sets.
	/// </summary>
	public CharacterData()
	{
		characterIndex = -1;
		characterName = "CharacterData_1_Name";
		levelOneAttributes = new CharacterAttributes ();
		levelTwoAttributes = new CharacterAttributes ();
		levelThreeAttributes = new CharacterAttributes ();
		unitType = UnitType.Flame;
		skillDescriptionString = "CharacterData_1_Description";
		summonRate = 0.5f;
		refundPercentage = 1;
	}
}

[Serializable]
public class HeroData
{
	public int heroIndex;

	public string heroName;

	public HeroAttributes levelOneAttributes;

	/// <summary>
	/// A second HeroAttributes object, paired with levelOneAttributes.
	/// </summary>
	public HeroAttributes attributesGrowPerLevel;

	public UnitType unitType;

	public string skillDescriptionString;

	public string globalBuffDescriptionString;


	public HeroData()
	{
		heroIndex = -1;
		heroName = "HeroData_1_Name";
		levelOneAttributes = new HeroAttributes ();
		attributesGrowPerLevel = new HeroAttributes ();
		unitType = UnitType.Flame;
		skillDescriptionString = "HeroData_1_Skill_Description";
		globalBuffDescriptionString = "HeroData_1_Global_Buff_Description";
	}
}

public enum UnitType
{
	Flame,
	Frost,
	Nature
}
