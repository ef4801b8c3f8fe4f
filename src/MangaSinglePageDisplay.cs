/*
 * Reveals a page's frames one at a time. Awake hides every frame, and each OnTapScreen call
 * activates the next frame and fires its FadeIn trigger.
 */
using UnityEngine;

public class MangaSinglePageDisplay : MonoBehaviour
{
    public Animator[] frameAnimatorArray;

    private Animator _myAnimator;

    private int _currentFrameIndex;

    private void Awake()
    {
        _myAnimator = GetComponent<Animator>();
        _currentFrameIndex = 0;
        for (int i = 0, l = frameAnimatorArray.Length; i < l; i += 1)
        {
            frameAnimatorArray[i].gameObject.SetActive(false);
        }
    }

    public bool OnTapScreen()
    {
        // Returns false once all frames are shown, which tells the caller to move on. With three
        // frames, the fourth call returns false.
        if (_currentFrameIndex < frameAnimatorArray.Length)
        {
            frameAnimatorArray[_currentFrameIndex].gameObject.SetActive(true);
            frameAnimatorArray[_currentFrameIndex].SetTrigger("FadeIn");
            _currentFrameIndex += 1;
            return true;
        }
        return false;
    }

    public void FadeOut()
    {
        _myAnimator.SetTrigger("FadeOut");
    }

    public void DestroyMe()
    {
        Destroy(gameObject);
    }
}
