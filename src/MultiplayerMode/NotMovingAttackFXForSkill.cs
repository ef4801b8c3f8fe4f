/*
 * Applies the character's skill damage and effect to the first target.
 */
using UnityEngine;

namespace MultiplayerMode
{
    public class NotMovingAttackFXForSkill : NotMovingAttackFX
    {
        protected override void DealDamage()
        {
            _myCharacter.DealSkillDamageAndEffectToFirstTarget();
        }
    }
}
