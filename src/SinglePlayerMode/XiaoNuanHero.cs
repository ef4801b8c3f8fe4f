/*
 * A Flame hero whose skill, centred on itself, buffs every friendly, non-retreating character
 * within radius 20. Attack chooses between skill and normal attack from the attack counter, and
 * InitSkillFX resets that counter when the skill effect starts.
 */
using UnityEngine;

namespace SinglePlayerMode {
    public class XiaoNuanHero : FlameTypeHero {
        /// <summary>
        /// Reusable result buffer for the skill's circle query; its 100 slots cap how many
        /// colliders one cast sees.
        /// </summary>
        protected Collider2D[] _skillTargets;

        protected float _skillRadius;

        /// <summary>
        /// Only colliders on these layers are found by the skill query.
        /// </summary>
        public LayerMask skillCastLayer;

        protected override void SetUpHeroData() {
            base.SetUpHeroData();
            _heroData = _myUnitsDataManager.heroDataArray[1];
            _attackFXCount = 2;
            UpdateHeroAttributes();

            _skillTargets = new Collider2D[100];
            _skillRadius = 20;
        }

        /// <summary>
        /// When the next attack time is reached, a live first target gets the skill once
        /// _attackCounter reaches _skillColdDownBuffed, or else a normal attack at its cached
        /// position. The skill branch leaves the counter as it is; InitSkillFX resets it.
        /// </summary>
        protected override void Attack() {
            if (_nextAttack < _gm.realGameTime) {
                if (_firstTarget != null && _firstTarget.myState != CharacterState.Retreat) {
                    if (_attackCounter >= _skillColdDownBuffed) {
                        _animator.SetTrigger("ReadyToUseSkill");
                    }
                    else {
                        _firstTargetCache = _firstTarget;
                        _firstTargetPositionCache = _firstTarget.transform.position;
                        _isAttackingACharacter = true;
                        FindOutSpriteDirection(_firstTargetPositionCache);
                        _animator.speed = _attackSpeedBuff;
                        _animator.SetTrigger("ReadyToAttack");
                    }
                    // The next attack comes _attackSpeed / _attackSpeedBuff later in game time, so
                    // a higher buff shortens the wait.
                    _nextAttack = _gm.realGameTime + _attackSpeed / _attackSpeedBuff;
                }
                else if (_targets.Count > 0) {
                    Target();
                }
                else if (_secondTarget != null) {
                    //Check againt for second target because of lag problem
                    if (_secondTarget.IsEnemy(_owner)) {
                        _isAttackingACharacter = false;
                        FindOutSpriteDirection(_secondTarget.transform.position);
                        _animator.speed = _attackSpeedBuff;
                        _animator.SetTrigger("ReadyToAttack");
                        _nextAttack = _gm.realGameTime + _attackSpeed / _attackSpeedBuff;
                    }
                    else {
                        _secondTarget = null;
                    }
                }
                else {
                    GetIntoMoveState();
                }
            }
        }

        protected override void InitSkillFX() {
            _mySkillFXObject.InitForCharacter(_myTransform.position, _myTransform.position, _startHeight, _startHeight, true);
            PlaySkillSFX();
            _attackCounter = 0;
        }

        public override void DealSkillDamageAndEffectToFirstTarget() {
            // Centred on the hero's own position, unlike ZiYan's query around the target point.
            int targetCount = Physics2D.OverlapCircleNonAlloc(_myTransform.position, _skillRadius, _skillTargets, skillCastLayer.value);
            for (int i = 0, end = Mathf.Min(targetCount, 100); i < end; i++) {
                // Only the BoxCollider2D of a tagged character counts; colliders of any other type
                // are skipped.
                if (_skillTargets[i].CompareTag("MagicalGirl") && _skillTargets[i].GetType().Equals(typeof(BoxCollider2D))) {
                    BaseCharacter target = _skillTargets[i].GetComponent<BaseCharacter>();
                    // Only friendly characters that are not retreating get the buff.
                    if (!target.IsEnemy(_owner)) {
                        if (target.myState != CharacterState.Retreat) {
                            target.XiaoNuanEffectBuff();
                        }
                    }
                }
            }

        }
    }
}
