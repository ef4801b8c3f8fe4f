/*
 * Frost-type character whose skill applies AbsolutezeroEffectDebuff to the target it cached when
 * attacking and then damages that target. Its network serialization only calls the base class.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace MultiplayerMode
{
	public class AbsolutezeroCharacter : FrostTypeCharacter
	{

		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
            SetUpCharacterDataFromXml(5);
			_attackFXCount = 2;
		}
		
		public override void DealSkillDamageAndEffectToFirstTarget ()
		{
			// Skips the skill if the cached target is gone, is no longer the current first target,
			// or is retreating.
			if(_firstTargetCache == null || _firstTargetCache != _firstTarget || _firstTargetCache.myState == BaseCharacter.CharacterState.Retreat)		//Double Check
			{
				return;
			}
			_firstTargetCache.AbsolutezeroEffectDebuff();
			// Integer math multiplies before dividing: with _attackDamage 40 and _attackDamageBuff
			// 10 the hit is 40 * 10 / 10 = 40.
			_firstTargetCache.TakeDamage(_myGameObject, _type, (_attackDamage * _attackDamageBuff / 10));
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
