using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems ;

/// <summary>
/// Handles the scene loading screen animation and its sounds.
/// </summary>
public class SceneLoadingCanvasDisplay : MonoBehaviour
{
	public static SceneLoadingCanvasDisplay singleton;

	public GameObject logoChineseGameObject1;
	public GameObject logoChineseGameObject2;
	public GameObject logoEnglishGameObject1;
	public GameObject logoEnglishGameObject2;

	[HideInInspector] public float
	fadeInDuration = 0.8f;

	private Animator _myAnimator;

	private AudioSource _myAudioSource;
	private GameAudioManager _myGameAudioManager;
	public AudioClip fadeOutAudioClip;
	public AudioClip fadeInAudioClip;

	void Awake ()
	{
		// Set up singleton.
		if (singleton == null) {	
			singleton = this;
			Init ();
			// Only the first instance survives scene loads; later copies in reloaded scenes
			// destroy themselves.
			DontDestroyOnLoad (gameObject);
		} else if (singleton != this) {
			Destroy (gameObject);
		}
	}

	/// <summary>
	/// Init this instance.
	/// </summary>
	private void Init ()
	{
		_myAnimator = GetComponentInChildren<Animator> ();
		_myAudioSource = GetComponent<AudioSource> ();
	}

	void Start ()
	{
		// Init variables.
		_myGameAudioManager = GameAudioManager.singleton;	

		// Any language other than Chinese shows the English logos.
		if (LanguageManager.singleton.currentLanguage == Language.Chinese) {
			logoChineseGameObject1.SetActive (true);
			logoChineseGameObject2.SetActive (true);
			logoEnglishGameObject1.SetActive (false);
			logoEnglishGameObject2.SetActive (false);
		} else {
			logoChineseGameObject1.SetActive (false);
			logoChineseGameObject2.SetActive (false);
			logoEnglishGameObject1.SetActive (true);
			logoEnglishGameObject2.SetActive (true);
		}
	}

	/// <summary>
	/// Delayeds the fade out.
	/// </summary>
	public void DelayedFadeOut ()
	{
		// Waits fadeInDuration, letting the fade-in finish before the fade-out starts.
		Invoke ("FadeOut", fadeInDuration);
	}
	
	/// Shows the loading screen at the beginning of a scene change.
	public void FadeIn ()
	{
		// The Visible flag guards against a second FadeIn replaying the sound and restarting the
		// music fade.
		if (!_myAnimator.GetBool ("Visible")) {
			_myAnimator.SetBool ("Visible", true);
	
			// Slowly lower background music
			_myAudioSource.PlayOneShot (fadeInAudioClip);
			_myGameAudioManager.TurnOffMusic (fadeInDuration);
		}
	}
	
	/// Hides the loading screen at the end of a scene change.
	public void FadeOut ()
	{
		if (_myAnimator.GetBool ("Visible")) {
			_myAnimator.SetBool ("Visible", false);
			
			// Restore background music volume
			_myAudioSource.PlayOneShot (fadeOutAudioClip);
			_myGameAudioManager.OnSceneLoadingCanvasFadeOut ();
		} 
	}
}
