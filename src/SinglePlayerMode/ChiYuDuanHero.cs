using UnityEngine;

namespace SinglePlayerMode {
    public class ChiYuDuanHero : FlameTypeHero {
        protected override void SetUpHeroData() {
            base.SetUpHeroData();
            _heroData = _myUnitsDataManager.heroDataArray[0];
            _attackFXCount = 3;
            UpdateHeroAttributes();
        }

        /// <summary>
        /// The skill lands only if the cached target is still the current target and is not
        /// retreating. The damage ignores defense.
        /// </summary>
        public override void DealSkillDamageAndEffectToFirstTarget() {
            //firstTarget != firstTargetCache usually happens when target is a hero and tries to return attack back to the caster
            if (_firstTargetCache == null
                || _firstTargetCache != _firstTarget
                || _firstTargetCache.myState == CharacterState.Retreat) {
                return;
            }

            _firstTargetCache.ChiYuDuanEffectDebuff();
            _firstTargetCache.TakeDamage(_myGameObject, _type, _attackDamage * _attackDamageBuff / 10, true);
        }
    }
}
