/*
 * Frost-type character whose skill damages every enemy within an 8-unit circle around the first
 * target's cached position. It collects hits in a preallocated 100-slot collider buffer.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace MultiplayerMode
{
	public class BlizzardCharacter : FrostTypeCharacter
	{
		protected Collider2D[] _skillTargets;
		protected float _skillRadius;
		public LayerMask skillCastLayer;

		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
			SetUpCharacterDataFromXml (4);
			_attackFXCount = 2;
			// Sized to match the 100 cap applied when reading the OverlapCircleNonAlloc results.
			_skillTargets = new Collider2D[100];
			_skillRadius = 8f;
		}
		
		public override void DealSkillDamageAndEffectToFirstTarget ()
		{
			// Centred on the position cached at attack time, so the area stays where the attack
			// was aimed even if the target has moved.
			int satisfiedNum = Physics2D.OverlapCircleNonAlloc (_firstTargetPositionCache, _skillRadius, _skillTargets, skillCastLayer.value);
			for(int i = 0, maxCount = Mathf.Min(satisfiedNum, 100); i < maxCount; ++i)
			{
				// The exact-type BoxCollider2D check skips other collider kinds on tagged objects,
				// including subclasses of BoxCollider2D.
				if(_skillTargets[i].CompareTag("MagicalGirl") && _skillTargets[i].GetType().Equals(typeof(BoxCollider2D)))
				{
					BaseCharacter target = _skillTargets[i].GetComponent<BaseCharacter>();
					if(target.IsEnemy(_owner) && target.myState != BaseCharacter.CharacterState.Retreat)
					{
						// Each enemy takes 1/20 of attack times buff, for example 40 * 10 / 20 =
						// 20.
						target.TakeDamage(_myGameObject, _type, (_attackDamage * _attackDamageBuff / 20));
						
					}
				}	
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
