/*
 * Places an effect directly at the target instead of moving it there. InitForCharacter mirrors the
 * effect by direction, sets its height from mySpritePosition and starts the Attack animation. The
 * DealDamage override in each subclass picks who is hit.
 */
using UnityEngine;

namespace MultiplayerMode
{
    /// <summary>
    /// If skill do not require traveling, then all it needs is the information Character reminded us to destory it.
    /// </summary>
    public abstract class NotMovingAttackFX : CharacterAttackFX
    {
        public SpritePosition mySpritePosition;
        private Vector3 _direction;

        public override void InitForCharacter(Vector3 initialPosition, Vector3 targetPosition, float startHeight, float endHeight, bool isAttackingACharacter)
        {
            base.InitForCharacter(initialPosition, targetPosition, startHeight, endHeight, isAttackingACharacter);
            _direction = targetPosition - initialPosition;
            // A target straight above or below, or at the same spot, gives zero and is mirrored.
            if (Vector3.Dot(_direction, Vector3.right) > 0f) {
                _myTransform.localScale = Vector3.one;
            } else {
                _myTransform.localScale = new Vector3(-1f, 1f, 1f);
            }
            // Any other value leaves the position unchanged, and every case uses the target's
            // ground y for z.
            switch (mySpritePosition) {
                case SpritePosition.Ground:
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
}
