/*
 * A Flame hero whose skill heals itself and raises its own regeneration for a while instead of
 * hitting its target.
 */
using UnityEngine;

namespace SinglePlayerMode {
    public class FeiHongZhiYiHero : FlameTypeHero {
        protected override void SetUpHeroData() {
            base.SetUpHeroData();
            // Slot 3 of the hero data table; attributes are computed right after the data is set.
            _heroData = _myUnitsDataManager.heroDataArray[3];
            UpdateHeroAttributes();
            _attackFXCount = 2;
            _isMonster = true;
        }

        /// <summary>
        /// Acts only once the next attack time has passed. With a live first target it either
        /// triggers the skill, when the attack counter has reached the skill cooldown, or caches
        /// that target and starts a normal attack; both set the next attack to _attackSpeed /
        /// _attackSpeedBuff from now, for example 2 / 2 = 1 second. Otherwise it retargets, attacks
        /// a still-hostile second target, or moves on.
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
                    _nextAttack = _gm.realGameTime + _attackSpeed / _attackSpeedBuff;
                }
                else if (_targets.Count > 0) {
                    Target();
                }
                else if (_secondTarget != null) {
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
            // The skill effect starts and ends on the hero itself; the attack counter resets here,
            // which restarts the skill cooldown.
            _mySkillFXObject.InitForCharacter(_myTransform.position, _myTransform.position, _startHeight, _startHeight, true);
            PlaySkillSFX();
            _attackCounter = 0;
        }

        public override void DealSkillDamageAndEffectToFirstTarget() {
            FeiHongZhiYiEffectBuff();
        }

        protected void FeiHongZhiYiEffectBuff() {
            // Heals 30% of max health in integer steps, for example 1000 gives 300 more; the
            // regeneration buff level drops back 10 seconds later.
            CurHealth += _maxHealth * 3 / 10;
            IncreaseHealthRegenerationBuffLevelByOne();
            Invoke("DecreaseHealthRegenerationBuffLevelByOne", 10);
        }
    }
}
