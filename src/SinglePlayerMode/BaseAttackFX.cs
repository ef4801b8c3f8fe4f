/*
 * Base for reusable attack effects: Awake caches components and deactivates the object, and
 * DisableMe resets the animator, parks the object far above the scene and deactivates it again.
 */
using UnityEngine;

namespace SinglePlayerMode
{
	/// <summary>
	/// Base attack FX.
	/// </summary>
	public abstract class BaseAttackFX : MonoBehaviour {

		// components
		protected Transform _myTransform;
		protected Animator _myAnimator;

		#region Unity callbacks
		protected virtual void Awake(){
			_myTransform = transform;
			_myAnimator = GetComponent<Animator> ();
			gameObject.SetActive (false);
		}

		#endregion

		/// <summary>
		/// Disables me.
		/// </summary>
		protected void DisableMe(){
			_myAnimator.speed = 1f;
			_myAnimator.SetBool ("Attack", false);
			_myTransform.position = new Vector3 (0f, 1000f, 0f);
			gameObject.SetActive (false);
		}
	}
}
