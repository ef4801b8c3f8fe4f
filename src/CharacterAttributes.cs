using System;
using System.Xml.Serialization;

// unit attributes for XML set
[Serializable]
public class CharacterAttributes
{
	/// <summary>
	/// Level is read from an XML attribute, while the other fields are read from child elements
	/// named like the fields. Omitted fields keep the constructor defaults.
	/// </summary>
	[XmlAttribute("Level")]
	public int level;

	public int cost;

	public int maxHealth;
	public int healthRegeneration;

	public int armor;
	public int moveSpeed;
	public int attackDamage;
	public int attackRange;
	public float attackSpeed;

	public int skillCoolDown;

	// default constructor will be used to deserialize xml
	public CharacterAttributes()
	{
		level = 1;
		cost = 1;
		maxHealth = 1;
		healthRegeneration = 1;
		armor = 1;
		moveSpeed = 1;
		attackDamage = 1;
		attackRange = 1;
		attackSpeed = 0.5f;
		skillCoolDown = 1;
	}
}
