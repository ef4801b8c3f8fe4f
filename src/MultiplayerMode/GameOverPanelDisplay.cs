/*
 * Shows the end-of-match panel. It writes both players' crystal tree counts, then picks a
 * localized result text and an ending clip from the sign of gameResult. The clip plays once on the
 * scene's background music source. It then opens the panel and sets isUsingScreenSpaceUI on the
 * camera's TBPanPinchZoom. Fonts come from the language manager once in Awake.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MultiplayerMode
{
    public class GameOverPanelDisplay : MonoBehaviour
    {
        TBPanPinchZoom _cameraControl;

        LanguageManager _myLanguageManager;

        public Animator myAnimator;
        public CanvasGroup myCanvasGroup;

        PanelController _myPanelController;

        public Text gameResultText;

        public Text player1CrystalTreeCountText;
        public Text player2CrystalTreeCountText;

        [HideInInspector]
        public PlayerController myPlayerController;

        public AudioClip battleEndingWinClip;
        public AudioClip battleEndingLoseClip;

        void Awake()
        {
            _myPanelController = new PanelController(myAnimator, myCanvasGroup);
            _cameraControl = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<TBPanPinchZoom>();
            _myLanguageManager = LanguageManager.singleton;

            gameResultText.font = _myLanguageManager.currentFont;
            player1CrystalTreeCountText.font = _myLanguageManager.currentFont;
            player2CrystalTreeCountText.font = _myLanguageManager.currentFont;
        }

        public void ShowGameResult(int player1CrystalTreeCount, int player2CrystalTreeCount, int gameResult)
        {
            // Looked up by tag on every call, so the scene needs an object tagged BackgroundMusic
            // with an AudioSource.
            AudioSource backgroundAudioSource = GameObject.FindGameObjectWithTag("BackgroundMusic").GetComponent<AudioSource>();
            player1CrystalTreeCountText.text = player1CrystalTreeCount.ToString();
            player2CrystalTreeCountText.text = player2CrystalTreeCount.ToString();

            // The music is stopped before the clip is swapped, and looping is turned off so the
            // ending clip plays only once.
            backgroundAudioSource.Stop();

            backgroundAudioSource.loop = false;

            backgroundAudioSource.volume = 1.0f;
            // Positive is a win, negative a loss and zero a draw; a draw gets its own text but
            // reuses the win clip.
            if (gameResult > 0)
            {
                gameResultText.text = _myLanguageManager.GetString("GameOverPanel_001");
                backgroundAudioSource.clip = battleEndingWinClip;

            }
            else if (gameResult < 0)
            {
                gameResultText.text = _myLanguageManager.GetString("GameOverPanel_002");
                backgroundAudioSource.clip = battleEndingLoseClip;
            }
            else
            {
                gameResultText.text = _myLanguageManager.GetString("GameOverPanel_003");
                backgroundAudioSource.clip = battleEndingWinClip;
            }

            // Plays after a 0.2 second delay.
            backgroundAudioSource.PlayDelayed(0.2f);

            _myPanelController.OpenPanel();
            _cameraControl.isUsingScreenSpaceUI = true;
        }
    }
}
