/*
 * Moves an attack effect from attacker to target on fixed steps and deals damage near the end.
 * InitForCharacter works out the timing from distance and direction. FixedUpdate then advances the
 * clock and lerps position and height, and once it reaches the damage time it calls DealDamage and
 * then DisableMe.
 */
using UnityEngine;

namespace MultiplayerMode
{
    /// <summary>
    /// AttackFX moving to another position to create effect.
    /// </summary>
    public abstract class MovingAttackFX : CharacterAttackFX
    {
        public bool _onGround;
        public int _moveSpeed = 35;

        protected Vector3 _initialPosition;
        protected Vector3 _targetPosition;
        protected Vector3 _moveDirection;
        protected float _startHeight;
        protected float _endHeight;
        protected float _totalTime;
        protected float _dealDamageTime;
        protected float _currentTime;
        protected float _speedModifier = 1f;
        

        protected void FixedUpdate()
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed step.
            _currentTime += Time.deltaTime;    // This is delta version
            if (_currentTime < _dealDamageTime) {
                _myTransform.position = Vector3.Lerp(_initialPosition, _targetPosition, _currentTime / _totalTime);
                // The z value is the lerped ground y, read before the height is added.
                _myTransform.position = new Vector3(_myTransform.position.x, _myTransform.position.y + Mathf.Lerp(_startHeight, _endHeight, _currentTime / _totalTime), _myTransform.position.y);
            } else {
                DealDamage();
                DisableMe();
            }
        }

        public override void InitForCharacter(Vector3 initialPosition, Vector3 targetPosition, float startHeight, float endHeight, bool isAttackingACharacter)
        {
            base.InitForCharacter(initialPosition, targetPosition, startHeight, endHeight, isAttackingACharacter);
            _myAnimator.SetBool("Attack", true);
            _initialPosition = initialPosition;
            _targetPosition = targetPosition;
            _moveDirection = targetPosition - initialPosition;
            float distance = _moveDirection.magnitude;
            if (!_onGround) {
                if (_moveDirection.x != 0f) {
                    _myTransform.rotation = Quaternion.Euler(0f, 0f, Mathf.Atan((_moveDirection.y + endHeight - startHeight) / _moveDirection.x) * Mathf.Rad2Deg);
                } else {
                    if (_moveDirection.y > 0f) {
                        _myTransform.rotation = Quaternion.Euler(0f, 0f, -90f);
                    } else {
                        _myTransform.rotation = Quaternion.Euler(0f, 0f, 90f);
                    }
                }
            }
            _moveDirection.z = 0f;
            _moveDirection.Normalize();
            float dot = Vector3.Dot(_moveDirection, Vector3.right);
            // Horizontal travel keeps full speed and vertical travel drops to half speed: a dot of
            // 1 gives 1, and a dot of 0 gives 0.5.
            _speedModifier = 0.5f * (1f + Mathf.Abs(dot));
            if (dot > 0f) {
                _myTransform.localScale = Vector3.one;
            } else {
                _myTransform.localScale = new Vector3(-1f, 1f, 1f);
            }
            // Ground effects ignore both heights, and they also skip the rotation above.
            if (!_onGround) {
                _startHeight = startHeight;
                _endHeight = endHeight;
            } else {
                _startHeight = 0f;
                _endHeight = 0f;
            }
            _totalTime = distance / (_moveSpeed * _speedModifier);
            // The clock starts 3 units into the path and damage comes 3 units short of the target.
            // With distance 35, speed 35 and horizontal travel, totalTime is 1, the clock starts
            // near 0.086 and damage fires near 0.914. At a distance of 6 or less, the start
            // already passes the damage time, so damage fires on the first step.
            _currentTime = _totalTime * 3f / distance;
            _dealDamageTime = (_totalTime - (_totalTime * 3f / distance));
        }

        
    }
}
