/*
 * A Flame hero whose skill damages an area around its target rather than a single unit.
 */
using UnityEngine;

namespace SinglePlayerMode {
    /// <summary>
    /// The skill hits every non-retreating enemy character within radius 8 around the cached
    /// target position.
    /// </summary>
    public class ZiYanHero : FlameTypeHero {
        protected Collider2D[] _skillTargets;

        protected float _skillRadius;

        public LayerMask skillCastLayer;

        protected override void SetUpHeroData() {
            base.SetUpHeroData();
            _heroData = _myUnitsDataManager.heroDataArray[4];
            _attackFXCount = 5;
            UpdateHeroAttributes();

            // Result buffer reused by every cast; at most 100 colliders are read per cast.
            _skillTargets = new Collider2D[100];
            _skillRadius = 8;
        }

        public override void DealSkillDamageAndEffectToFirstTarget() {
            // The circle is centred on _firstTargetPositionCache, the point cached for the
            // attacked target, not on the hero.
            int targetCount = Physics2D.OverlapCircleNonAlloc(_firstTargetPositionCache, _skillRadius, _skillTargets, skillCastLayer.value);
            for (int i = 0, end = Mathf.Min(targetCount, 100); i < end; i++) {
                if (_skillTargets[i].CompareTag("MagicalGirl") && _skillTargets[i].GetType().Equals(typeof(BoxCollider2D))) {
                    BaseCharacter target = _skillTargets[i].GetComponent<BaseCharacter>();
                    if (target.IsEnemy(_owner) && target.myState != CharacterState.Retreat) {
                        // Each hit deals attack × buff / 10 with defence applied, for example 40 ×
                        // 10 / 10 = 40.
                        target.TakeDamage(_myGameObject, _type, _attackDamage * _attackDamageBuff / 10, false);
                    }
                }
            }
        }
    }
}
