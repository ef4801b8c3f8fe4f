/*
 * Flame-type hero marked as a monster whose skill heals itself instead of hitting a target. Attack
 * picks, in order: the skill or a normal attack on a live first target, retargeting, a normal
 * attack on a second target that is still an enemy, or moving on.
 */
using UnityEngine;

namespace MultiplayerMode
{
    public class FeiHongZhiYiHero : FlameTypeHero
    {
        public FeiHongZhiYiHero()
        {

        }

        protected override void SetUpHeroData()
        {
            base.SetUpHeroData();
            _heroData = _myUnitsDataManager.heroDataArray[3];
            UpdateHeroAttributes();
            _attackFXCount = 2;
            _isMonster = true;
        }

        protected override void Attack()
        {
            if (_nextAttack < _gm.realGameTime)
            {
                if (_firstTarget != null && _firstTarget.myState != CharacterState.Retreat)
                {
                    // At the buffed cooldown the skill is triggered instead, with no target cached
                    // because the skill acts only on this hero.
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
                    // The wait until the next action shrinks with the speed buff; attack speed 2
                    // with buff 1.25 allows the next one 1.6 seconds later.
                    _nextAttack = _gm.realGameTime + (_attackSpeed / _attackSpeedBuff);
                }
                else if (_targets.Count > 0)
                {
                    Target();
                }
                else if (_secondTarget != null)
                {
                    // A second target that is no longer an enemy of the owner is dropped, so a
                    // later call falls through to moving.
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

        protected override void InitSkillFX()
        {
            //*****Start Skill FX**********
            _mySkillFXObject.InitForCharacter(_myTransform.position, _myTransform.position, _startHeight, _startHeight, true);
            //*****Start Sound FX**********
            PlaySkillSFX();
            // Resetting the counter keeps Attack on normal attacks until the counter climbs back
            // to the buffed cooldown.
            _attackCounter = 0;
        }

        public override void DealSkillDamageAndEffectToFirstTarget()
        {
            FeiHongZhiYiEffectBuff();
        }


        // the monster buff herself
        protected void FeiHongZhiYiEffectBuff()
        {
            // Heals 30% of max health, e.g. 60 for a max of 200.
            CurHealth += _maxHealth * 3 / 10;
            IncreaseHealthRegenerationBuffLevelByOne();
            // Invoke finds the method by its name string, so renaming that method silently stops
            // the expiry; each cast adds one regeneration level and removes it ten seconds later,
            // so overlapping casts stack.
            Invoke("DecreaseHealthRegenerationBuffLevelByOne", 10f);
        }

    }
}
