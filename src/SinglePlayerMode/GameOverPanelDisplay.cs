/*
 * Shows the end-of-match result panel. It fills in both players' crystal tree counts, picks a
 * localised result line, and swaps the background music for a one-shot ending clip. The panel is
 * then opened and the camera is told that screen-space UI is in use. Awake is virtual so that
 * subclasses can add their own text setup after this base setup.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SinglePlayerMode{
	public class GameOverPanelDisplay : MonoBehaviour
	{
		private TBPanPinchZoom _cameraControl;
		/// <summary>
		/// Protected so subclasses can set fonts on their extra texts; it is only valid after base
		/// Awake has run.
		/// </summary>
		protected LanguageManager _myLanguageManager;

		public Animator myAnimator;
		public CanvasGroup myCanvasGroup;
		private PanelController _myPanelController;

		public Text gameResultText;
		public Text player1CrystalTreeCountText;
		public Text player2CrystalTreeCountText;
		[HideInInspector]
		public PlayerController myPlayerController;

		public AudioClip battleEndingWinClip;
		public AudioClip battleEndingLoseClip;

		protected virtual void Awake()
		{
			_myPanelController = new PanelController(myAnimator, myCanvasGroup);

			_cameraControl = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<TBPanPinchZoom>();

			_myLanguageManager = LanguageManager.singleton;
			// The count texts are optional here, which lets a subclass panel leave them out.
			gameResultText.font = _myLanguageManager.currentFont;

			if (player1CrystalTreeCountText != null)
			{
				player1CrystalTreeCountText.font = _myLanguageManager.currentFont;
			}
			if (player2CrystalTreeCountText != null)
			{
				player2CrystalTreeCountText.font = _myLanguageManager.currentFont;
			}
		}

		/// <summary>
		/// The sign of gameResult chooses the outcome: positive is a win, negative is a loss and
		/// zero is a tie. For example, -1 shows the GameOverPanel_002 text with the lose clip.
		/// </summary>
		public void ShowGameResult(int player1CrystalTreeCount, int player2CrystalTreeCount, int gameResult)
		{
			// Looked up by tag on every call, so an object tagged BackgroundMusic with an
			// AudioSource must exist when the game ends.
			AudioSource gameSceneBackgroundMusicAudioSource = GameObject.FindGameObjectWithTag("BackgroundMusic").GetComponent<AudioSource>();

			if (player1CrystalTreeCountText != null)
			{
				player1CrystalTreeCountText.text = player1CrystalTreeCount.ToString();
			}
			if (player2CrystalTreeCountText != null)
			{
				player2CrystalTreeCountText.text = player2CrystalTreeCount.ToString();
			}

			// stop background music and play battle ending music
			gameSceneBackgroundMusicAudioSource.Stop();
			// Set before the clip swap so the ending clip plays once instead of looping like the
			// level music.
			gameSceneBackgroundMusicAudioSource.loop = false;

			gameSceneBackgroundMusicAudioSource.volume = 1;

			if (gameResult > 0)
			{
				gameResultText.text = _myLanguageManager.GetString("GameOverPanel_001");
				gameSceneBackgroundMusicAudioSource.clip = battleEndingWinClip;	// win
			} else if (gameResult < 0) {
				gameResultText.text = _myLanguageManager.GetString("GameOverPanel_002");
				gameSceneBackgroundMusicAudioSource.clip = battleEndingLoseClip;	// lose
			} else {
				gameResultText.text = _myLanguageManager.GetString("GameOverPanel_003");
				// A tie reuses the win clip.
				gameSceneBackgroundMusicAudioSource.clip = battleEndingWinClip;	// tie
			}
			gameSceneBackgroundMusicAudioSource.PlayDelayed(0.2f);

			_myPanelController.OpenPanel();

			_cameraControl.isUsingScreenSpaceUI = true;
		}

		public void ConfirmButtonIsClicked()
		{
			// Finds GameMaster by tag at click time instead of caching it.
			GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>().GameOverConfirmed();
		}
	}

}
