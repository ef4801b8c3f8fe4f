/*
 * Shows an attack effect that appears at the target instead of travelling to it. On init it
 * mirrors the sprite to face from the attacker toward the target, moves it onto the target at
 * ground, start or end height, and starts the "Attack" animation. The two subclasses differ only
 * in which damage call DealDamage makes on the owning character.
 */
using UnityEngine;

namespace SinglePlayerMode
{
    public abstract class NotMovingAttackFX : CharacterAttackFX
    {
        public SpritePosition mySpritePosition;

        private Vector3 _direction;

        public override void InitForCharacter(Vector3 initialPosition, Vector3 targetPosition, float startHeight, float endHeight, bool isAttackingACharacter)
        {
            base.InitForCharacter(initialPosition, targetPosition, startHeight, endHeight, isAttackingACharacter);

            _direction = targetPosition - initialPosition;
            // Only the sign of the x component counts: a dot product of exactly zero (target
            // straight above, below or at the same point) falls to the mirrored scale.
            if (Vector3.Dot(_direction, Vector3.right) > 0f)
                _myTransform.localScale = Vector3.one;
            else
                _myTransform.localScale = new Vector3(-1f, 1f, 1f);

            // Any other enum value leaves the position as the base init set it.
            switch (mySpritePosition)
            {
                case SpritePosition.Ground:
                    // Each case sets z from the target's ground y, not from its height-adjusted y.
                    _myTransform.position = new Vector3(targetPosition.x, targetPosition.y, targetPosition.y);
                    break;
                case SpritePosition.StartHeight:
                    _myTransform.position = new Vector3(targetPosition.x, targetPosition.y + startHeight, targetPosition.y);
                    break;
                case SpritePosition.EndHeight:
                    _myTransform.position = new Vector3(targetPosition.x, targetPosition.y + endHeight, targetPosition.y);
                    break;
            }
            
            _myAnimator.SetBool("Attack", true);
        }
    }

    public class NotMovingAttackFXForAttack : NotMovingAttackFX
    {
        protected override void DealDamage()
        {
            // The flag stored by the base init picks the first target when attacking a character
            // and the second target otherwise.
            if (_isAttackingACharacter)
                _myCharacter.DealDamageToFirstTarget();
            else
                _myCharacter.DealDamageToSecondTarget();
        }
    }

    public class NotMovingAttackFXForSkill : NotMovingAttackFX
    {
        protected override void DealDamage()
        {
            _myCharacter.DealSkillDamageAndEffectToFirstTarget();
        }
    }
}
