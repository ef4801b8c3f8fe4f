using UnityEngine;

/// <summary>
/// This class handles basic operations on canvas group based UI panels
/// with only alpha 1 or 0, such as canvases, screens and panels.
/// </summary>
public class PanelController
{

	private Animator _myAnimator;
	private CanvasGroup _myCanvasGroup;

	public static float longClosePanelAnimationDuration = 0.2f;
	public static float shortClosePanelAnimationDuration = 0.15f;

	public PanelController (Animator animator, CanvasGroup canvasGroup)
	{
		_myAnimator = animator;
		_myCanvasGroup = canvasGroup;

		Init ();
	}

	/// <summary>
	/// Opens the panel using preset animation.
	/// Return whether it could effectualy open the panel.
	/// </summary>
	public bool OpenPanel ()
	{
		if (PanelIsClosed ()) {
			// A pending FadeOut trigger is cleared first so a queued close cannot run right after
			// this open.
			_myAnimator.ResetTrigger ("FadeOut");
			_myAnimator.SetTrigger ("FadeIn");
			return true;
		}
		return false;
	}

	/// <summary>
	/// Closes the panel using preset animation.
	/// Return whether it could effectualy close the panel.
	/// </summary>
	public bool ClosePanel ()
	{
		if (PanelIsOpen ()) {
			_myAnimator.SetTrigger ("FadeOut");
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Forces the close of a panel using preset animation which doesn't trigger the sound.
	/// Check for status to change UI Navigation.
	/// </summary>
	public void ForceClosePanel ()
	{
		// Unlike ClosePanel this fires even while the panel is fading or already closed, and
		// reports nothing back.
		_myAnimator.SetTrigger ("FadeOut");
	}

	/// <summary>
	/// Tells whether the panel is open.
	/// </summary>
	public bool PanelIsOpen ()
	{
		// The thresholds treat alpha within 0.0001 of 1 or 0 as settled, so a panel mid-fade
		// counts as neither open nor closed and both open and close requests are refused.
		return _myCanvasGroup.alpha > 0.9999f;
	}

	/// <summary>
	/// Tells whether the panel is close.
	/// </summary>
	public bool PanelIsClosed ()
	{
		return _myCanvasGroup.alpha < 0.0001f;
	}

	/// <summary>
	/// Init this panel to close.
	/// </summary>
	private void Init ()
	{
		// Starting fully transparent and non-interactive makes PanelIsClosed true, so the first
		// OpenPanel call succeeds.
		_myCanvasGroup.alpha = 0f;
		_myCanvasGroup.interactable = false;
		_myCanvasGroup.blocksRaycasts = false;
	}
}
