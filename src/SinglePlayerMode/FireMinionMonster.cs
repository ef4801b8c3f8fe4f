/*
 * Flame monster whose skill hits the cached target for a tenth of damage times buff and raises its
 * own attack damage buff level.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace SinglePlayerMode
{
	public class FireMinionMonster:FlameTypeCharacter 
	{
		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
			
			SetUpCharacterDataFromXml(9);
			_attackFXCount = 2;
			_isMonster = true;
		}

		public override void DealSkillDamageAndEffectToFirstTarget()
		{
			if (_firstTargetCache == null || _firstTargetCache != _firstTarget || _firstTargetCache.myState == CharacterState.Retreat)
			{
				return;
			}

			FireMinionEffectBuff();

			_firstTargetCache.TakeDamage(_myGameObject, _type, (_attackDamage*_attackDamageBuff)/10, false);
		}

		/// <summary>
		/// Each skill use stacks another level, and each Invoke removes one level 10 seconds later.
		/// </summary>
		protected void FireMinionEffectBuff()
		{
			IncreaseAttackDamageBuffLevelByOne();
			Invoke("DecreaseAttackDamageBuffLevelByOne", 10f);
		}
	}
}
