/*
 * Serves as the base for attack effects. Awake caches the transform and animator and hides the
 * object. DisableMe resets the animator speed and Attack flag, parks the object far above the
 * scene and hides it again.
 */
using UnityEngine;

namespace MultiplayerMode
{
    public abstract class BaseAttackFX : MonoBehaviour
    {
        protected Transform _myTransform;
        protected Animator _myAnimator;

        protected virtual void Awake()
        {
            _myTransform = transform;
            _myAnimator = GetComponent<Animator>();
            gameObject.SetActive(false);
        }

        protected void DisableMe()
        {
            _myAnimator.speed = 1f;
            _myAnimator.SetBool("Attack", false);
            _myTransform.position = new Vector3(0f, 1000f, 0f);
            gameObject.SetActive(false);
        }

    }
}
