/*
 * Flame-type hero whose skill debuffs its first target and then deals a tenth of its buffed attack
 * damage to it.
 */
namespace MultiplayerMode
{
    public class ChiYuDuanHero : FlameTypeHero
    {
        public ChiYuDuanHero()
        {

        }

        protected override void SetUpHeroData()
        {
            base.SetUpHeroData();
            _heroData = _myUnitsDataManager.heroDataArray[0];
            _attackFXCount = 3;
            UpdateHeroAttributes();
        }

        //**********Dealing damage to tragets**********
        public override void DealSkillDamageAndEffectToFirstTarget()
        {
            // Does nothing unless the target cached at attack start is still the current,
            // non-retreating target; with attack 50 and buff 1 the hit deals 50 × 1 / 10 = 5.
            if (_firstTargetCache == null || _firstTargetCache != _firstTarget || _firstTargetCache.myState == CharacterState.Retreat) return;
            _firstTargetCache.ChiYuDuanEffectDebuff();
            _firstTargetCache.TakeDamage(_myGameObject, _type, _attackDamage * _attackDamageBuff / 10, true);
        }
    }
}
