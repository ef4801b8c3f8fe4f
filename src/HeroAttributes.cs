/*
 * Serializable hero stat block. Type is written as an XML attribute, not an element, and
 * moveSpeed, attackRange and skillCoolDown are floats here, unlike the int fields of
 * CharacterAttributes.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class HeroAttributes
{
	[XmlAttribute("Type")]
	public HeroAttributesType type;

	public float reviveTime;

	public int maxHealth;
	public int healthRegeneration;

	public int armor;
	public float moveSpeed;
	public int attackDamage;
	public float attackRange;
	public float attackSpeed;

	public float skillCoolDown;

	public HeroAttributes()
	{
		type = HeroAttributesType.LevelOne;
		reviveTime = 0.5f;
		maxHealth = 1;
		healthRegeneration = 1;
		armor = 1;
		moveSpeed = 1f;
		attackDamage = 1;
		attackRange = 1;
		attackSpeed = 0.5f;
		skillCoolDown = 1f;
	}
}

public enum HeroAttributesType
{
	LevelOne
}
