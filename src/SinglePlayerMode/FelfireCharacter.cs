/*
 * Flame hero whose skill damages every enemy around the target's cached position.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace SinglePlayerMode
{
	public class FelfireCharacter:FlameTypeCharacter 
	{
		protected Collider2D[] _skillTargets;
		protected float _skillRadius;
		public LayerMask skillCastLayer;

		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
			
			SetUpCharacterDataFromXml(1);
			_attackFXCount = 2;

			_skillTargets = new Collider2D[100];
			_skillRadius = 8f;
		}
		
		/// <summary>
		/// Checks up to 100 colliders within radius 8 on skillCastLayer. Only exact BoxCollider2D
		/// hits tagged MagicalGirl count, so each character is hit once. Non-retreating enemies of
		/// _owner take a twentieth of damage times buff.
		/// </summary>
		public override void DealSkillDamageAndEffectToFirstTarget()
		{
			int returnObjects = Physics2D.OverlapCircleNonAlloc(_firstTargetPositionCache, _skillRadius, _skillTargets, skillCastLayer.value);		
			
			for (int i = 0, count = Mathf.Min(returnObjects, 100); i < count;i++) 
			{
				if (_skillTargets[i].CompareTag("MagicalGirl") && _skillTargets[i].GetType().Equals(typeof(BoxCollider2D)))
				{
					BaseCharacter character = _skillTargets[i].GetComponent<BaseCharacter>();
					if (character.IsEnemy(_owner) && character.myState != CharacterState.Retreat)
					{
						character.TakeDamage(_myGameObject, _type, (_attackDamage*_attackDamageBuff)/20, false);
					}
				}
				
			}
			
		}
	}
}
