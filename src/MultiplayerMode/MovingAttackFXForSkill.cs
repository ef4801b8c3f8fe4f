/*
 * When the moving effect arrives, it applies the character's skill damage and effect to the first
 * target.
 */
using UnityEngine;

namespace MultiplayerMode
{
    public class MovingAttackFXForSkill : MovingAttackFX
    {
        public MovingAttackFXForSkill()
        {

        }

        protected override void DealDamage()
        {
            _myCharacter.DealSkillDamageAndEffectToFirstTarget();
        }
    }
}
