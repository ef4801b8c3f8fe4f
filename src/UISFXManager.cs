/*
 * Persistent singleton that plays UI click sounds. Before each play it sets a random volume,
 * 0.2–0.3 for buttons and 0.18–0.25 for toggles, so repeated clicks vary slightly in loudness.
 */
using UnityEngine;

public class UISFXManager : MonoBehaviour {
	public static UISFXManager singleton;

	public AudioSource buttonAudioSource;
	public AudioSource toggleAudioSource;

	//Preparation at creation
	private void Awake()
	{
		if (singleton == null) {
			singleton = this;
			DontDestroyOnLoad (gameObject);
		} else if (singleton != this) {
			Destroy (gameObject);
		}
	}

	public void AButtonIsClicked()
	{
		buttonAudioSource.volume = Random.Range (0.2f, 0.3f);
		buttonAudioSource.Play ();
	}

	public void AToggleIsClicked()
	{
		toggleAudioSource.volume = Random.Range (0.18f, 0.25f);
		toggleAudioSource.Play ();
	}
}
