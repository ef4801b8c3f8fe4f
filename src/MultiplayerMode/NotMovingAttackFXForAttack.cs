using UnityEngine;

namespace MultiplayerMode
{
    /// <summary>
    /// If skill / attack does not require traveling, then all it needs is the information Character reminded us to destory it.
    /// </summary>
    public class NotMovingAttackFXForAttack : NotMovingAttackFX
    {
        protected override void DealDamage()
        {
            // A character target gets damage on the first target; otherwise the second target is
            // hit.
            if (_isAttackingACharacter) {
                _myCharacter.DealDamageToFirstTarget();
            } else {
                _myCharacter.DealDamageToSecondTarget();
            }
        }
    }
}
