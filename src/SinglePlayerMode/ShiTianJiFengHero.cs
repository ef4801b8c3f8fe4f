/*
 * A Nature hero whose skill speeds up its own attacks for ten seconds and strikes the target it
 * had locked on to.
 */
using UnityEngine;

namespace SinglePlayerMode {
    public class ShiTianJiFengHero : NatureTypeHero {
        protected override void SetUpHeroData() {
            base.SetUpHeroData();
            _heroData = _myUnitsDataManager.heroDataArray[2];
            _attackFXCount = 5;
            UpdateHeroAttributes();
        }

        public override void DealSkillDamageAndEffectToFirstTarget() {
            //firstTarget != firstTargetCache usually happens when target is a hero and tries to return attack back to the caster
            if (_firstTargetCache == null
                || _firstTargetCache != _firstTarget
                || _firstTargetCache.myState == CharacterState.Retreat) {
                return;
            }

            ShiTianJiFengEffectBuff();
            // Heroes take attack × buff / 5, other characters three tenths of attack × buff:
            // attack 40 with buff 10 gives 80 or 120.
            if (_firstTargetCache.isHero) {
                _firstTargetCache.TakeDamage(_myGameObject, _type, _attackDamage * _attackDamageBuff / 5);
            }
            else {
                _firstTargetCache.TakeDamage(_myGameObject, _type, _attackDamage * _attackDamageBuff * 3 / 10);
            }
        }

        /// <summary>
        /// Each cast raises the buff level once and schedules its own drop, so overlapping casts
        /// stack until each timer runs out.
        /// </summary>
        protected void ShiTianJiFengEffectBuff() {
            IncreaseAttackSpeedBuffLevelByOne();
            Invoke("DecreaseAttackSpeedBuffLevelByOne", 10);
        }
    }
}
