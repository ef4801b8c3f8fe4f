/*
 * Flame-type monster whose skill raises its own attack buff level for 10 seconds and then hits its
 * cached first target.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace MultiplayerMode
{
	public class FireMinionMonster : FlameTypeCharacter
	{		
		
		
		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
			SetUpCharacterDataFromXml (9);
			_attackFXCount = 2;
			_isMonster = true;
		}
		
		public override void DealSkillDamageAndEffectToFirstTarget ()
		{
			// Skips everything, including the self-buff, when the cached target is invalid, has
			// been replaced, or is retreating.
			if(_firstTargetCache == null || _firstTargetCache != _firstTarget || _firstTargetCache.myState == BaseCharacter.CharacterState.Retreat)		//Double Check
			{
				return;
			}
			// The buff is applied first, so this hit already uses the raised level.
			FireMinionEffectBuff();
			_firstTargetCache.TakeDamage(_myGameObject, _type, _attackDamage * _attackDamageBuff / 10);
		}
		
		protected void FireMinionEffectBuff()
		{
			IncreaseAttackDamageBuffLevelByOne();
			// Each cast schedules its own decrement, so stacked casts wear off one at a time, 10
			// seconds after each cast.
			Invoke("DecreaseAttackDamageBuffLevelByOne", 10f);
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
