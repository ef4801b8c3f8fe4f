/*
 * Abstract base for attack effects fired by a character. InitForCharacter activates the object and
 * records whether a character is being attacked, and subclasses supply DealDamage.
 */
using UnityEngine;

namespace MultiplayerMode
{
	public abstract class CharacterAttackFX : BaseAttackFX
	{
		protected BaseCharacter _myCharacter;			
		protected bool _isAttackingACharacter;			
		
		public BaseCharacter myCharacter
		{
			set{ _myCharacter = value;}
		}

        /// <summary>
        /// Positions and heights are not used here and are left for overrides.
        /// </summary>
        public virtual void InitForCharacter(Vector3 initialPosition, Vector3 targetPosition, float startHeight, float endHeight, bool isAttackingACharacter)
        {
            gameObject.SetActive(true);
            _isAttackingACharacter = isAttackingACharacter;
        }

        protected void DealDamageForAnimationEvent()
        {
            DealDamage();
        }

		protected abstract void DealDamage();
	}
}
