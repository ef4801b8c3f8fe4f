/*
 * Flame-type character whose skill hits only its cached first target and deals less damage to
 * heroes than to other targets.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace MultiplayerMode
{
	public class AshCharacter : FlameTypeCharacter
	{

		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
            SetUpCharacterDataFromXml(2);
			_attackFXCount = 2;
		}

		public override void DealSkillDamageAndEffectToFirstTarget ()
		{
            // Bails out if the cached target no longer matches the current first target or is
            // retreating.
            if (_firstTargetCache == null || _firstTargetCache != _firstTarget || _firstTargetCache.myState == BaseCharacter.CharacterState.Retreat)        //Double Check
            {
                return;
            }
            // Heroes take 3/20 of attack times buff and other targets take 4/20. With 40 and 10
            // that is 60 against 80. Multiplying first means integer division truncates only once.
            if (_firstTargetCache.isHero)
            {
                _firstTargetCache.TakeDamage(_myGameObject, _type, _attackDamage * _attackDamageBuff * 3 / 20);
            }
            else
            {
                _firstTargetCache.TakeDamage(_myGameObject, _type, _attackDamage * _attackDamageBuff / 5);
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
