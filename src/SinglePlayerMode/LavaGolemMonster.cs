/*
 * Flame monster that hits its cached target for a tenth of damage times buff and takes only a
 * quarter of incoming flame damage.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace SinglePlayerMode
{
	public class LavaGolemMonster:FlameTypeCharacter 
	{
		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
			
			SetUpCharacterDataFromXml(10);
			_attackFXCount = 2;
			_isMonster = true;
		}
		
		public override void DealSkillDamageAndEffectToFirstTarget()
		{
			if (_firstTargetCache == null || _firstTargetCache != _firstTarget || _firstTargetCache.myState == CharacterState.Retreat)
			{
				return;
			}

			_firstTargetCache.TakeDamage(_myGameObject, _type, (_attackDamage*_attackDamageBuff)/10, false);
		}

		/// <summary>
		/// Flame damage is divided by 4 before the base handling, so 40 becomes 10; other types
		/// pass through unchanged.
		/// </summary>
		public override void TakeDamage(GameObject damageSource, TypeName attackType, int damage, bool ignoreDefense = false)
		{
			if (attackType == TypeName.Flame)
			{
				base.TakeDamage(damageSource, attackType, damage/4, ignoreDefense);
			}
			else
			{
				base.TakeDamage(damageSource, attackType, damage, ignoreDefense);
			}
		}
	}
}
