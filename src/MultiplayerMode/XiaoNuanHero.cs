/*
 * Flame-type hero whose skill buffs allies around itself rather than dealing damage. When the
 * skill fires, an overlap circle of radius 20 centred on the hero fills a reused buffer, and each
 * tagged, non-retreating ally found gets the XiaoNuan buff.
 */
namespace MultiplayerMode
{
    using UnityEngine;
    public class XiaoNuanHero : FlameTypeHero
    {
        /// <summary>
        /// Reused result buffer, so the overlap query allocates nothing; hits past its 100 slots
        /// are dropped.
        /// </summary>
        protected Collider2D[] _skillTargets;
        protected float _skillRadius;
        /// <summary>
        /// Only colliders on these layers are found by the skill query; this class never sets the
        /// value itself.
        /// </summary>
        public LayerMask skillCastLayer;

        public XiaoNuanHero()
        {
        }

        protected override void SetUpHeroData()
        {
            base.SetUpHeroData();
            _heroData = _myUnitsDataManager.heroDataArray[1];
            _attackFXCount = 2;
            UpdateHeroAttributes();
            _skillTargets = new Collider2D[100];
            _skillRadius = 20f;
        }

        //**********Attack**********
        protected override void Attack()
        {
            if (_nextAttack < _gm.realGameTime)
            {
                // if first target in range, attack it
                if (_firstTarget != null && _firstTarget.myState != CharacterState.Retreat)
                {
                    // At the buffed cooldown the skill animation starts instead of a normal
                    // attack.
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
                    _nextAttack = _gm.realGameTime + (_attackSpeed / _attackSpeedBuff);
                }
                else if (_targets.Count > 0)
                {
                    Target();
                }
                else if (_secondTarget != null)
                {
                    if (_secondTarget.IsEnemy(_owner))
                    {
                        _isAttackingACharacter = false;
                        FindOutSpriteDirection(_secondTarget.transform.position);
                        _animator.speed = _attackSpeedBuff;
                        _animator.SetTrigger("ReadyToAttack");
                        _nextAttack = _gm.realGameTime + (_attackSpeed / _attackSpeedBuff);
                    }
                    else _secondTarget = null;
                }
                else GetIntoMoveState();
            }
        }

        /// <summary>
        /// The skill effect starts and ends at the hero's own position, and the counter reset makes
        /// Attack wait a full cooldown before the next skill.
        /// </summary>
        protected override void InitSkillFX()
        {
            //*****Start Skill FX**********
            _mySkillFXObject.InitForCharacter(_myTransform.position, _myTransform.position, _startHeight, _startHeight, true);
            //*****Start Sound FX**********
            PlaySkillSFX();
            _attackCounter = 0;
        }

        //**********Buffing allies in range**********
        public override void DealSkillDamageAndEffectToFirstTarget()
        {
            // Returns how many colliders were written into _skillTargets, never more than the
            // buffer's length.
            int myTargetCount = Physics2D.OverlapCircleNonAlloc(_myTransform.position, _skillRadius, _skillTargets, skillCastLayer.value);
            // The cap of 100 mirrors the buffer size and must change with it.
            for (int i = 0, max = Mathf.Min(myTargetCount, 100); i < max; i++)
            {
                // Exact-type check: only colliders whose runtime type is BoxCollider2D count, so
                // other collider kinds on tagged objects are ignored.
                if (_skillTargets[i].CompareTag("MagicalGirl") && _skillTargets[i].GetType().Equals(typeof(BoxCollider2D)))
                {
                    BaseCharacter tempTarget = _skillTargets[i].GetComponent<BaseCharacter>();
                    // Allies of the owner get the buff; enemies and retreating characters are
                    // skipped.
                    if (!tempTarget.IsEnemy(_owner) && tempTarget.myState != CharacterState.Retreat)
                        tempTarget.XiaoNuanEffectBuff();
                }
            }
        }

    }
}
