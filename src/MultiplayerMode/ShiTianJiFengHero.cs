/*
 * Nature-type hero whose skill speeds up its own attacks for ten seconds and hits its first target
 * harder when that target is not a hero.
 */
namespace MultiplayerMode
{
    public class ShiTianJiFengHero : NatureTypeHero
    {
        public ShiTianJiFengHero()
        {

        }

        protected override void SetUpHeroData()
        {
            base.SetUpHeroData();
            _heroData = _myUnitsDataManager.heroDataArray[2];
            _attackFXCount = 5;
            UpdateHeroAttributes();
        }

        //**********Dealing damage to tragets**********
        public override void DealSkillDamageAndEffectToFirstTarget()
        {
            // Only the still-current, non-retreating target cached at attack start is affected;
            // with attack 100 and buff 1 a hero takes 20 and anything else takes 30.
            if (_firstTargetCache == null || _firstTargetCache != _firstTarget || _firstTargetCache.myState == CharacterState.Retreat) return;
            ShiTianJiFengEffectBuff();
            if (_firstTargetCache.isHero)
                _firstTargetCache.TakeDamage(_myGameObject, _type, _attackDamage * _attackDamageBuff / 5, false);
            else _firstTargetCache.TakeDamage(_myGameObject, _type, _attackDamage * _attackDamageBuff * 3 / 10, false);
        }

        protected void ShiTianJiFengEffectBuff()
        {
            IncreaseAttackSpeedBuffLevelByOne();
            Invoke("DecreaseAttackSpeedBuffLevelByOne", 10f);
        }
    }
}
