/*
 * Flame hero whose skill, if the cached target is still current and not retreating, applies
 * FlameEffectDebuff and then a tenth of damage times buff.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace SinglePlayerMode
{
	public class FlameCharacter:FlameTypeCharacter 
	{
		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();

			SetUpCharacterDataFromXml(0);
			_attackFXCount = 2;
		}

		public override void  DealSkillDamageAndEffectToFirstTarget()
		{
			if (_firstTargetCache == null || _firstTargetCache != _firstTarget || _firstTargetCache.myState == CharacterState.Retreat)
			{
				return;
			}
			
			_firstTargetCache.FlameEffectDebuff();

			_firstTargetCache.TakeDamage(_myGameObject, _type, (_attackDamage*_attackDamageBuff)/10, false);
		}
	}
}
