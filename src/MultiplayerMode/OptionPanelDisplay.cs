/*
 * Runs the in-match options panel. Opening syncs the music and sound toggles with the stored audio
 * settings, enables surrender only when the player controller allows it, and sets the camera's
 * screen-space UI flag; closing clears that flag. The toggle handlers write the audio settings and
 * play a sound only while _didClickToggle is set. UpdateOptionTogglesAndButton clears that flag
 * while it assigns isOn, so syncing writes nothing back and stays silent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MultiplayerMode
{
    public class OptionPanelDisplay : MonoBehaviour
    {
        TBPanPinchZoom _cameraControl;

        public Animator myAnimator;
        public CanvasGroup myCanvasGroup;

        PanelController _myPanelController;


        public Button surrenderButton;

        /* SFX */
        UISFXManager _myUISFXManager;
        /* SFX End */

        /* BGM */
        GameAudioManager _myGameAudioManager;

        public Toggle musicToggle;
        public Toggle soundEffectsToggle;
        /* BGM End */
        [HideInInspector]
        public PlayerController myPlayerController;

        bool _didClickToggle = true;

        void Awake()
        {
            _cameraControl = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<TBPanPinchZoom>();
            _myPanelController = new PanelController(myAnimator, myCanvasGroup);
            _myUISFXManager = UISFXManager.singleton;
            _myGameAudioManager = GameAudioManager.singleton;
        }

        public void OpenOptionPanel()
        {
            // The camera flag and the refresh happen only when the panel controller reports that
            // it opened.
            if(_myPanelController.OpenPanel())
            {

                _cameraControl.isUsingScreenSpaceUI = true;
                UpdateOptionTogglesAndButton();
            }
        }

        public void CloseOptionPanel()
        {
            if(_myPanelController.ClosePanel())
            {
                _cameraControl.isUsingScreenSpaceUI = false;
            }
        }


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

        public void SurrenderButtonIsClicked()
        {
            // The surrender command and click sound go out only when ClosePanel returns true.
            if (_myPanelController.ClosePanel())
            {
                myPlayerController.CmdSurrender();
                _cameraControl.isUsingScreenSpaceUI = false;
                _myUISFXManager.AButtonIsClicked();
            }
            
        }

        void UpdateOptionTogglesAndButton()
        {
            _didClickToggle = false;
            musicToggle.isOn = _myGameAudioManager.myAudioSettingData.musicOn;
            soundEffectsToggle.isOn = _myGameAudioManager.myAudioSettingData.sfxOn;
            // Asked again on every open, so the button follows the controller's current answer.
            surrenderButton.interactable = myPlayerController.CheckValidityToSurrender();
            _didClickToggle = true;
        }
    }
}
