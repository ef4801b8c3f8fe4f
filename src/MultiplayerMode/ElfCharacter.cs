/*
 * Nature-type character whose skill applies ElfEffectDebuff to its cached first target and then
 * damages that target.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace MultiplayerMode
{
	public class ElfCharacter : NatureTypeCharacter
	{

		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
            SetUpCharacterDataFromXml(6);
			_attackFXCount = 2;
		}
		
		public override void DealSkillDamageAndEffectToFirstTarget ()
		{
			// Returns early if the cached target is missing, has been replaced as first target, or
			// is retreating.
			if(_firstTargetCache == null || _firstTargetCache != _firstTarget || _firstTargetCache.myState == BaseCharacter.CharacterState.Retreat)		//Double Check
			{
				return;
			}
			_firstTargetCache.ElfEffectDebuff();
			// Damage is 1/10 of attack times buff, for example 40 * 10 / 10 = 40.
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
