/*
 * Moves an effect from the attacker toward the target on each physics step, then deals damage and
 * disables itself. InitForCharacter sets the path, rotation, facing and timing, and FixedUpdate
 * interpolates position plus a height offset until the damage time is reached. Subclasses decide
 * whom DealDamage hits.
 */
using UnityEngine;
namespace SinglePlayerMode
{
	/// <summary>
	/// Moving attack FX.
	/// </summary>
	public abstract class MovingAttackFX : CharacterAttackFX {
		// public fields
		public bool _onGround;	// whether to rotate
		public int _moveSpeed = 35;
		// move parameters
		protected Vector3 _initialPosition;
		protected Vector3 _targetPosition;
		protected Vector3 _moveDirection;
		protected float _startHeight;
		protected float _endHeight;
		protected float _totalTime;
		protected float _dealDamageTime;

		protected float _currentTime;
		protected float _speedModifier = 1f;

		#region Unity callbacks
		protected void FixedUpdate(){
			_currentTime += Time.deltaTime;
			if (_currentTime < _dealDamageTime) {
				// update position
				_myTransform.position = Vector3.Lerp (_initialPosition, _targetPosition, _currentTime / _totalTime);
				_myTransform.position = new Vector3(_myTransform.position.x, _myTransform.position.y + Mathf.Lerp(_startHeight, _endHeight, _currentTime / _totalTime), _myTransform.position.y);
			} else {
				DealDamage ();
				DisableMe ();
			}
		}
		#endregion

		#region Override function
		/// <summary>
		/// Inits for character.
		/// </summary>
		/// <param name="initialPosition">Initial position.</param>
		/// <param name="targetPosition">Target position.</param>
		/// <param name="startHeight">Start height.</param>
		/// <param name="endHeight">End height.</param>
		/// <param name="isAttackingACharacter">If set to <c>true</c> is attacking a character.</param>
		public override void InitForCharacter(Vector3 initialPosition, Vector3 targetPosition, float startHeight, float endHeight, bool isAttackingACharacter){
			base.InitForCharacter (initialPosition, targetPosition, startHeight, endHeight, isAttackingACharacter);

			// start animation
			_myAnimator.SetBool ("Attack", true);

			// update move parameters
			_initialPosition = initialPosition;
			_targetPosition = targetPosition;
			_moveDirection = targetPosition - initialPosition;

			float length = _moveDirection.magnitude;

			// Ground effects keep their current rotation, and further down they also drop the
			// height offsets.
			if (!_onGround) {
				// set rotation
				if (_moveDirection.x != 0f) {
					_myTransform.rotation = Quaternion.Euler (0f, 0f, 
						Mathf.Atan ((_moveDirection.y + endHeight - startHeight) / _moveDirection.x) * Mathf.Rad2Deg);
				} else if (_moveDirection.y > 0) {
					_myTransform.rotation = Quaternion.Euler (0f, 0f, -90f);
				} else {
					_myTransform.rotation = Quaternion.Euler (0f, 0f, 90f);
				}
			}

			_moveDirection.z = 0;
			_moveDirection.Normalize ();
			float moveDirectionHorizontalComponent = Vector3.Dot (_moveDirection, Vector3.right);


			// calculate speed modifier
			_speedModifier = 0.5f * (1 + Mathf.Abs (moveDirectionHorizontalComponent));
			// set scale
			if (moveDirectionHorizontalComponent > 0f) {
				_myTransform.localScale = Vector3.one;
			} else {
				_myTransform.localScale = new Vector3 (-1f, 1f, 1f);
			}

			// move parameters
			if (!_onGround) {
				_startHeight = startHeight;
				_endHeight = endHeight;
			} else {
				_startHeight = 0f;
				_endHeight = 0f;
			}
			// Example: length 70, speed 35 and factor 1 give a totalTime of 2.
			_totalTime = length / (_moveSpeed * _speedModifier);
			
			// Timing trims 3 units of distance at each end: the clock starts as if 3 units were
			// already covered, and damage lands 3 units short of the target. With the example
			// above, currentTime starts at about 0.086 and damage fires at about 1.914. Paths of 6
			// units or less reach the damage time on the first step.
			_currentTime = _totalTime * 3.0f / length;
			_dealDamageTime = _totalTime - _totalTime * 3.0f / length;
		}
		#endregion
	}
}
