/*
 * Nature hero that heals rather than damages. Its skill restores a level-based percentage to every
 * non-retreating friendly character within radius 8 of itself. While idle, it also triggers the
 * skill animation every four seconds of game time. Its attack cycle caches a target only for
 * normal attacks, since the heal is centred on the caster.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace SinglePlayerMode
{
	public class PeaceCharacter:NatureTypeCharacter
	{
		protected Collider2D[] _skillTargets;
		protected float _skillRadius;
		protected int _healPercentage;
		protected float _idleHealSpeed = 4f;
		protected float _nextIdleHeal;
		public LayerMask skillCastLayer;
		
		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
			
			SetUpCharacterDataFromXml(8);

			// Levels 1 to 3 heal 10, 15 or 20 percent; any other level is logged and leaves the
			// percentage at its default of 0.
			switch(_myLevel)
			{
			case 1:
				_healPercentage = 10;
				break;
			case 2:
				_healPercentage =15;
				break;
			case 3:
				_healPercentage =20;
				break;
			default:
				Debug.LogError("Level is wrong!");
				break;
			}
			_attackFXCount = 2;
			
			_skillTargets = new Collider2D[100];
			_skillRadius = 8f;
		}

		protected override void Idle()
		{
			base.Idle();
			// Timed with _gm.realGameTime, so the idle heal runs on the same clock as attacks.
			if (_nextIdleHeal < _gm.realGameTime)
			{
				_animator.SetTrigger("ReadyToUseSkillWhenIdle");
				PlaySkillSFX();
				_nextIdleHeal = _gm.realGameTime + _idleHealSpeed;
			}
		}

		protected override void Attack() 
		{
			if(_nextAttack < _gm.realGameTime)
			{
				if(_firstTarget != null && _firstTarget.myState != CharacterState.Retreat)
				{
					// Once enough attacks have built up, the skill fires instead, and no target is
					// cached because the heal is centred on this character.
					if (_attackCounter >= _skillColdDownBuffed)
					{
						_animator.SetTrigger("ReadyToUseSkill");
					}
					else
					{
						_firstTargetCache = _firstTarget;
						_firstTargetPositionCache = _firstTarget.transform.position;
						
						_isAttackingACharacter = true;
						
						FindOutSpriteDirection(_firstTargetPositionCache);
						
						_animator.speed = _attackSpeedBuff;
						_animator.SetTrigger("ReadyToAttack");
					}
					// The delay is _attackSpeed / _attackSpeedBuff, so an interval of 2 with a
					// buff of 2 allows the next attack 1 second later.
					_nextAttack = _gm.realGameTime+_attackSpeed/_attackSpeedBuff;
				}
				else if(_targets.Count > 0)
				{
					Target();
				}
				else if(_secondTarget != null)
				{
					// A second target that is no longer an enemy is dropped, and the next cycle
					// falls through to moving.
					if (_secondTarget.IsEnemy(_owner))
					{
						_isAttackingACharacter = false;
						FindOutSpriteDirection(_secondTarget.transform.position);
						_animator.speed = _attackSpeedBuff;
						_animator.SetTrigger("ReadyToAttack");
						_nextAttack = _gm.realGameTime+_attackSpeed/_attackSpeedBuff;
					}
					else
					{
						_secondTarget = null;
					}
				}
				else
				{
					GetIntoMoveState();
				}
			}
		}
		
		protected override void InitSkillFX()
		{
			// Start and end are both this character's position, and resetting _attackCounter
			// restarts the count toward the next skill.
			_mySkillFXObject.InitForCharacter(_myTransform.position, _myTransform.position, _startHeight, _startHeight, true);
			PlaySkillSFX();
			_attackCounter = 0;
		}

		public override void DealSkillDamageAndEffectToFirstTarget()
		{
			int returnObjects = Physics2D.OverlapCircleNonAlloc(_myTransform.position, _skillRadius, _skillTargets, skillCastLayer.value);		
			
			for (int i = 0, count = Mathf.Min(returnObjects, 100); i < count;i++) 
			{
				if (_skillTargets[i].CompareTag("MagicalGirl") && _skillTargets[i].GetType().Equals(typeof(BoxCollider2D)))
				{
					BaseCharacter character = _skillTargets[i].GetComponent<BaseCharacter>();

					// Heals the caster's side: this test negates the enemy check that the damage
					// skills use.
					if (!character.IsEnemy(_owner) && character.myState != CharacterState.Retreat)
					{
						character.PeaceHeal(_healPercentage);
					}
				}
				
			}
			
		}
	}
}
