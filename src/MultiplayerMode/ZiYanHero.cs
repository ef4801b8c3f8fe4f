/*
 * Flame-type hero whose skill is an area attack: each enemy within 8 units of the first target's
 * cached position takes the same damage.
 */
namespace MultiplayerMode
{
    using UnityEngine;
    public class ZiYanHero : FlameTypeHero
    {
        // these two are used for range damage
        protected Collider2D[] _skillTargets;
        protected float _skillRadius;
        public LayerMask skillCastLayer;

        public ZiYanHero()
        {

        }

        protected override void SetUpHeroData()
        {
            base.SetUpHeroData();
            _heroData = _myUnitsDataManager.heroDataArray[4];
            _attackFXCount = 5;
            UpdateHeroAttributes();
            // A fixed 100-slot buffer reused by every skill cast; hits beyond it are dropped.
            _skillTargets = new Collider2D[100];
            _skillRadius = 8f;
        }


        //**********Dealing damage to tragets**********
        public override void DealSkillDamageAndEffectToFirstTarget()
        {
            // Centred on the position cached for the first target, not on the hero, so the blast
            // lands where that target stood.
            int myTargetCount = Physics2D.OverlapCircleNonAlloc(_firstTargetPositionCache, _skillRadius, _skillTargets, skillCastLayer.value);
            for (int i = 0, max = Mathf.Min(myTargetCount, 100); i < max; i++)
            {
                // Only tagged objects with a collider of exact type BoxCollider2D are considered;
                // with attack 80 and buff 1 each enemy hit takes 8.
                if (_skillTargets[i].CompareTag("MagicalGirl") && _skillTargets[i].GetType().Equals(typeof(BoxCollider2D)))
                {
                    BaseCharacter tempTarget = _skillTargets[i].GetComponent<BaseCharacter>();
                    // Allies and retreating characters are skipped. Every enemy found in the area
                    // takes the same damage.
                    if (tempTarget.IsEnemy(_owner) && tempTarget.myState != CharacterState.Retreat)
                        tempTarget.TakeDamage(_myGameObject, _type, _attackDamage * _attackDamageBuff / 10, false);
                }
            }
        }
    }
}
