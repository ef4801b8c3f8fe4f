/*
 * Drives the in-game options panel. Opening it pauses the game by setting the time scale to 0 and
 * tells the camera controller that screen-space UI is in use, and closing it or surrendering
 * undoes both. The music and sound toggles write to the shared audio settings, and the toggles and
 * surrender button are refreshed each time the panel opens.
 */
using SinglePlayerMode;
using UnityEngine;
using UnityEngine.UI;

namespace SinglePlayerMode
{
    public class OptionPanelDisplay : MonoBehaviour
    {
        private TBPanPinchZoom _cameraControl;

        public Animator myAnimator;
        public CanvasGroup myCanvasGroup;

        public Button surrenderButton;
        public Toggle musicToggle;
        public Toggle soundEffectsToggle;

        private PanelController _myPanelController;
        private UISFXManager _myUISFXManager;
        private GameAudioManager _myGameAudioManager;

        [HideInInspector]
        public PlayerController myPlayerController;

        /// <summary>
        /// False only while UpdateOptionTogglesAndButton sets the toggles from the saved settings.
        /// This keeps the change events that assignment fires from writing the settings back or
        /// playing a click sound.
        /// </summary>
        private bool _didClickToggle = true;

        void Awake()
        {
            _cameraControl = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<TBPanPinchZoom>();
            _myPanelController = new PanelController(myAnimator, myCanvasGroup);
            _myUISFXManager = UISFXManager.singleton;
            _myGameAudioManager = GameAudioManager.singleton;
        }

        #region Panel Control
        public void OpenOptionPanel()
        {
            // The panel controller's return value tells whether the open actually happened, and
            // the game pauses only then.
            if (_myPanelController.OpenPanel())
            {
                _cameraControl.isUsingScreenSpaceUI = true;
                UpdateOptionTogglesAndButton();
                Time.timeScale = 0;
            }
        }

        public void CloseOptionPanel()
        {
            if (_myPanelController.ClosePanel())
            {
                _cameraControl.isUsingScreenSpaceUI = false;
                Time.timeScale = 1;
            }
        }
        #endregion
        #region Options Control

        public void MusicToggleIsClicked(bool newbool)
        {
            if (_didClickToggle)
            {
                _myGameAudioManager.myAudioSettingData.ToggleMusic(newbool);
                _myUISFXManager.AToggleIsClicked();
            }
        }

        public void SoundEffectsToggleIsClicked(bool newbool)
        {
            if (_didClickToggle)
            {
                _myGameAudioManager.myAudioSettingData.ToggleSFX(newbool);
                _myUISFXManager.AToggleIsClicked();
            }
        }

        /// <summary>
        /// Surrender is sent only if the panel actually closes, and time returns to normal speed
        /// because opening had paused it.
        /// </summary>
        public void SurrenderButtonIsClicked()
        {
            if (_myPanelController.ClosePanel())
            {
                myPlayerController.CmdSurrender();

                _cameraControl.isUsingScreenSpaceUI = false;

                _myUISFXManager.AButtonIsClicked();

                Time.timeScale = 1;
            }
        }

        private void UpdateOptionTogglesAndButton()
        {
            _didClickToggle = false;

            musicToggle.isOn = _myGameAudioManager.myAudioSettingData.musicOn;
            soundEffectsToggle.isOn = _myGameAudioManager.myAudioSettingData.sfxOn;

            surrenderButton.interactable = myPlayerController.CheckValidityToSurrender(); ;

            _didClickToggle = true;
        }

        #endregion
    }
}
