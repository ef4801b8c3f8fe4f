/*
 * When the moving effect arrives, it hits the first target if attacking a character and the second
 * target otherwise.
 */
using UnityEngine;

namespace MultiplayerMode
{
    public class MovingAttackFXForAttack : MovingAttackFX
    {
        protected override void DealDamage()
        {
            if (_isAttackingACharacter) {
                _myCharacter.DealDamageToFirstTarget();
            } else {
                _myCharacter.DealDamageToSecondTarget();
            }
        }
    }
}
