/*
 * Nature-type healer whose skill heals allied characters within 8 units of itself by a level-based
 * percentage. Idle fires the skill animation every 4 seconds of game time. Attack switches to the
 * skill animation once _attackCounter reaches _skillColdDownBuffed, and InitSkillFX resets that
 * counter. Otherwise Attack hits a character target, retargets, hits a non-character second
 * target, or moves on.
 */
using UnityEngine;
using UnityEngine.Networking;

namespace MultiplayerMode
{
	public class PeaceCharacter : NatureTypeCharacter
	{
		protected Collider2D[] _skillTargets;
		protected float _skillRadius;
		protected int _healPercentage;
		protected float _nextIdleHeal;
		protected float _idleHealSpeed = 4f;
		public LayerMask skillCastLayer;
		
		protected override void SetUpCharacterData()
		{
			base.SetUpCharacterData ();
			SetUpCharacterDataFromXml (8);
			// Levels 1 to 3 give 10, 15 and 20 percent. Any other level logs an error and leaves
			// _healPercentage unchanged.
			switch (_myLevel) 
			{
			case 1:
				_healPercentage = 10;
				break;
			case 2:
				_healPercentage = 15;
				break;
			case 3:
				_healPercentage = 20;
				break;
			default:
				Debug.LogError("Level is wrong!");
				break;
			} 
			_attackFXCount = 2;
			_skillTargets = new Collider2D[100];
			_skillRadius = 8f;
		}
		
		protected override void Idle ()
		{
			base.Idle ();
			// _nextIdleHeal starts at 0, so the first idle frame after game time passes zero
			// triggers the skill. After that it fires every _idleHealSpeed seconds.
			if(_nextIdleHeal < _gm.realGameTime)
			{
				_animator.SetTrigger("ReadyToUseSkillWhenIdle");
				PlaySkillSFX();
				_nextIdleHeal = _gm.realGameTime + _idleHealSpeed;
			}
		}
		
		protected override void Attack ()
		{
			if(_nextAttack < _gm.realGameTime)
			{
				if(_firstTarget != null && _firstTarget.myState != BaseCharacter.CharacterState.Retreat)
				{	
					// The skill branch does not refresh the target cache because the heal is
					// centred on this character.
					if(_attackCounter >= _skillColdDownBuffed)
					{							
						_animator.SetTrigger("ReadyToUseSkill");
					}else{
						_firstTargetCache = _firstTarget;
						_firstTargetPositionCache = _firstTarget.transform.position;
						_isAttackingACharacter = true;
						FindOutSpriteDirection(_firstTargetPositionCache);							
						_animator.speed = _attackSpeedBuff;
						_animator.SetTrigger("ReadyToAttack");							
					}
					
					
					// The buff shortens the interval, for example speed 2 with buff 2 gives 1.
					_nextAttack = _gm.realGameTime + _attackSpeed / _attackSpeedBuff;	
				}
				else if(_targets.Count > 0)
				{
					Target ();
				}
				else if(_secondTarget != null)
				{
					if(_secondTarget.IsEnemy(_owner)){
						_isAttackingACharacter = false;
						FindOutSpriteDirection (_secondTarget.transform.position);							
						_animator.speed = _attackSpeedBuff;
						_animator.SetTrigger ("ReadyToAttack");							
						_nextAttack = _gm.realGameTime + _attackSpeed / _attackSpeedBuff;	
					}else{
						// A second target that is no longer an enemy is dropped, so the next call
						// falls through to the later branches.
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
			
			// Start and end are both this character's position, matching the heal centred on
			// itself.
			_mySkillFXObject.InitForCharacter(_myTransform.position, _myTransform.position, _startHeight, _startHeight, true);		
			PlaySkillSFX();
			_attackCounter = 0;		
		}
		
		
		
		
		public override void DealSkillDamageAndEffectToFirstTarget ()
		{		
			
			
			int satisfiedNum = Physics2D.OverlapCircleNonAlloc (_myTransform.position, _skillRadius, _skillTargets, skillCastLayer.value);
			for(int i = 0, maxCount = Mathf.Min(satisfiedNum, 100); i < maxCount; ++i)
			{
				if(_skillTargets[i].CompareTag("MagicalGirl") && _skillTargets[i].GetType().Equals(typeof(BoxCollider2D)))
				{					
					BaseCharacter target = _skillTargets[i].GetComponent<BaseCharacter>();						
					

					// Only characters that are not enemies and are not retreating are healed. This
					// includes this character if its own collider matches.
					if(target.IsEnemy(_owner) == false && target.myState != BaseCharacter.CharacterState.Retreat)
					{							
						target.PeaceHeal(_healPercentage);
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
