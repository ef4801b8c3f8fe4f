/*
 * Flame hero whose skill hits only the cached target, if that target is still current and not
 * retreating.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace SinglePlayerMode
{
	public class AshCharacter:FlameTypeCharacter 
	{
		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
			SetUpCharacterDataFromXml(2);
			_attackFXCount = 2;
		}

		public override void DealSkillDamageAndEffectToFirstTarget()
		{
			if (_firstTargetCache == null || _firstTargetCache != _firstTarget || _firstTargetCache.myState == CharacterState.Retreat)
			{
				return;
			}
			
			// Heroes take 3/20 of damage times buff and others take 1/5, so a product of 100 deals
			// 15 to a hero and 20 to anything else.
			if (_firstTargetCache.isHero)
			{
				_firstTargetCache.TakeDamage(_myGameObject, _type, (_attackDamage*_attackDamageBuff*3)/20, false);
			}
			else
			{
				_firstTargetCache.TakeDamage(_myGameObject, _type, (_attackDamage*_attackDamageBuff)/5, false);
			}
		}
	}
}
