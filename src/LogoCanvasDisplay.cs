/*
 * Waits for the screen to show the background image's color, then starts the logo animation and
 * later moves to the main menu scene. Every 0.1 s a coroutine runs after rendering ends. It copies
 * a 5×5 screen block at (200,200) into a 1×1 texture and samples one pixel. On an exact match it
 * fires the animator's Start trigger and stops polling. The fade-in method fades in the shared
 * loading canvas, then loads Menu_Main once that fade's duration has passed.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class LogoCanvasDisplay : MonoBehaviour {
	public Image backgroundImage;

	private Texture2D _myTexture;
	private Color32 _myColor;
	private Color32 _backgroundColor;

	private Animator _myAnimator;
	private SceneLoadingCanvasDisplay _mySceneLoadingCanvasDisplay;

	private void Awake()
	{
		_myTexture = new Texture2D(1,1);
		_myColor = Color.black;
		_backgroundColor = backgroundImage.color;

		_myAnimator = GetComponent<Animator> ();

		InvokeRepeating ("GetScreenColorCoroutine", 0f, 0.1f);
	}

	private void GetScreenColorCoroutine()
	{
		StartCoroutine (GetScreenColor ());
	}

	private IEnumerator GetScreenColor() {
		// ReadPixels must run after the frame is rendered, or it reads an incomplete buffer.
		yield return new WaitForEndOfFrame ();
		_myTexture.ReadPixels(new Rect(200,200,5,5), 0, 0, false);
		_myTexture.Apply ();
		_myColor = _myTexture.GetPixel (2, 2);

		if (_myColor.Equals (_backgroundColor)) {
			_myAnimator.SetTrigger ("Start");
			// Cancels every Invoke on this behaviour, which ends the repeating poll.
			CancelInvoke ();
		}
	}

	private void FadeInSceneLoadingScreen()
	{
		_mySceneLoadingCanvasDisplay = SceneLoadingCanvasDisplay.singleton;
		_mySceneLoadingCanvasDisplay.FadeIn ();

		Invoke ("LaunchMainMenuScene", _mySceneLoadingCanvasDisplay.fadeInDuration);
	}

	private void LaunchMainMenuScene()
	{
		SceneManager.LoadScene ("Menu_Main");
	}
}
