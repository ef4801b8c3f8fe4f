/*
 * Flame-type monster that hits its cached first target with its skill and takes only a quarter of
 * incoming flame damage.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace MultiplayerMode
{
	public class LavaGolemMonster : FlameTypeCharacter
	{		
		
		
		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
			SetUpCharacterDataFromXml (10);
			_attackFXCount = 2;
			_isMonster = true;
		}
		
		public override void DealSkillDamageAndEffectToFirstTarget ()
		{
			// Returns early if the cached target is missing, is no longer the first target, or is
			// retreating.
			if(_firstTargetCache == null || _firstTargetCache != _firstTarget || _firstTargetCache.myState == BaseCharacter.CharacterState.Retreat)		//Double Check
			{
				return;
			}
			_firstTargetCache.TakeDamage(_myGameObject, _type, _attackDamage * _attackDamageBuff / 10);
		}

		/// <summary>
		/// Flame damage is divided by 4 before it reaches the base class, and integer division
		/// rounds down, so 10 becomes 2 and 3 becomes 0. Damage of other types passes through
		/// unchanged, and ignoreDefense is forwarded in both cases.
		/// </summary>
		public override void TakeDamage (GameObject damageSource, TypeName attackType, int damage, bool ignoreDefense = false)
		{
			if(attackType == TypeName.Flame)
			{
				base.TakeDamage(damageSource, attackType, damage / 4, ignoreDefense);
			}else{
				base.TakeDamage(damageSource, attackType, damage, ignoreDefense);
			}
		}

		
		private void UNetVersion()
		{
		}
		
		public override bool OnSerialize(NetworkWriter writer, bool forceAll)
		{
			return base.OnSerialize(writer, forceAll);
		}
		
		public override void OnDeserialize(NetworkReader reader, bool initialState)
		{
			base.OnDeserialize(reader, initialState);
		}
	}
}
