using UnityEngine;

namespace SinglePlayerMode
{
	/// <summary>
	/// Character attack FX.
	/// </summary>
	public abstract class CharacterAttackFX : BaseAttackFX {
		// references
		protected BaseCharacter _myCharacter;

		protected bool _isAttackingACharacter;

		public BaseCharacter myCharacter{
			set{ _myCharacter = value; }
		}

		/// <summary>
		/// Inits for character.
		/// </summary>
		/// <param name="initialPosition">Initial position.</param>
		/// <param name="targetPosition">Target position.</param>
		/// <param name="startHeight">Start height.</param>
		/// <param name="endHeight">End height.</param>
		/// <param name="isAttackingACharacter">If set to <c>true</c> is attacking a character.</param>
		public virtual void InitForCharacter(Vector3 initialPosition, Vector3 targetPosition, float startHeight, float endHeight, bool isAttackingACharacter){
			// Activates first; subclasses call this base before using the animator.
			gameObject.SetActive (true);
			_isAttackingACharacter = isAttackingACharacter;
		}

		/// <summary>
		/// Deal damage for animation event.
		/// </summary>
		protected void DealDamageForAnimationEvent(){
			DealDamage ();
		}

		protected abstract void DealDamage();
	}
}
