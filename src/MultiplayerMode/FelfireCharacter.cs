/*
 * Flame-type character whose skill damages every enemy inside an 8-unit circle centred on the
 * first target's cached position. It uses a preallocated 100-slot collider buffer, so the query
 * does not allocate.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace MultiplayerMode
{
	public class FelfireCharacter : FlameTypeCharacter
	{		
		protected Collider2D[] _skillTargets;
		protected float _skillRadius;
		public LayerMask skillCastLayer;

		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
            SetUpCharacterDataFromXml(1);
            _attackFXCount = 2;
			// Sized to match the 100 cap applied to the overlap count below.
			_skillTargets = new Collider2D[100];
			_skillRadius = 8f;
		}

	

		public override void DealSkillDamageAndEffectToFirstTarget ()
		{	
			// The query uses the position cached when the attack began, not the target's current
			// position.
			int satisfiedNum = Physics2D.OverlapCircleNonAlloc (_firstTargetPositionCache, _skillRadius, _skillTargets, skillCastLayer.value);
			
			for(int i = 0, maxCount = Mathf.Min(satisfiedNum, 100); i < maxCount; ++i)
			{
				// Only colliders tagged MagicalGirl whose exact type is BoxCollider2D count, so
				// other collider kinds on the same objects are ignored.
				if(_skillTargets[i].CompareTag("MagicalGirl") && _skillTargets[i].GetType().Equals(typeof(BoxCollider2D)))
				{
					BaseCharacter target = _skillTargets[i].GetComponent<BaseCharacter>();
					if(target.IsEnemy(_owner) && target.myState != BaseCharacter.CharacterState.Retreat)
					{
						// Each enemy that is not retreating takes 1/20 of attack times buff, for
						// example 40 * 10 / 20 = 20.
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
