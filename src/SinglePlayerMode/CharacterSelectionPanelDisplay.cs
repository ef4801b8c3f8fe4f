/*
 * Runs the character-selection panel: opening and closing it through a PanelController, showing
 * the countdown, and filling in hero icons, glow colour and title for the given player. Each
 * portal toggle writes one fixed slot of the player controller's portalSelectionToggleArray and
 * then rechecks the confirm button, which is enabled only when exactly the number of portals
 * passed to SetUpCharacterSelectionPanel is selected. Confirming locks the toggles, swaps the
 * button for the waiting text, and reports completion through the player controller.
 * myPlayerController must be set before the panel opens or a toggle fires, because both paths read
 * it.
 */
using UnityEngine;
using UnityEngine.UI;

// Singleplayer code
namespace SinglePlayerMode
{
    public class CharacterSelectionPanelDisplay : MonoBehaviour
    {
        /// <summary>
        /// Its isUsingScreenSpaceUI flag is set while this panel is open and cleared when it
        /// closes.
        /// </summary>
        private TBPanPinchZoom _cameraControl;

        public Animator myAnimator;
        public CanvasGroup myCanvasGroup;

        private PanelController _myPanelController;
        /// <summary>
        /// Exact number of portals that must be selected; it stays 0 until
        /// SetUpCharacterSelectionPanel runs.
        /// </summary>
        private int _specifiedPortalButtonCount;
        private UISFXManager _myUISFXManager;
        private LanguageManager _myLanguageManager;

        /// <summary>
        /// Player controller script on the same player as this PanelDisplay
        /// </summary>
        [HideInInspector]
        public PlayerController myPlayerController;

        public Text TimerText;
        public Image player1HeroIconImage;
        public Image player2HeroIconImage;
        public Image windowOuterGlowImage;
        public Text windowTitleText;
        public Toggle[] portalToggles;
        public Button confirmButton;
        public GameObject waitingForOthersTextGameObject;

        private void Awake()
        {
            // Get a reference to the TBPanPinchZoom
            _cameraControl = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<TBPanPinchZoom>();
            
            // Set up PanelController
            _myPanelController = new PanelController(myAnimator, myCanvasGroup);

            // Toggle buttons interactable settings
            for (int x = 0, y = portalToggles.Length; x < y; x++)
            {
                // Starting state is the reverse of what ConfirmButtonIsClicked sets: toggles
                // usable, confirm shown, waiting text hidden.
                portalToggles[x].interactable = true;
            }

            // Set up confirm button
            confirmButton.gameObject.SetActive(true);

            // Set up "Waiting for other player" text
            waitingForOthersTextGameObject.SetActive(false);

            // Get a reference to UISFXManager script
            _myUISFXManager = UISFXManager.singleton;

            // Get a reference to LanguageManager script
            _myLanguageManager = LanguageManager.singleton;

            // Set the character selection timer font
            TimerText.font = _myLanguageManager.currentFont;

            // Set the window title font
            windowTitleText.font = _myLanguageManager.currentFont;
        }

        /// <summary>
        /// Open character selection panel
        /// </summary>
        public void OpenCharacterSelectionPanel()
        {
            // The camera flag and confirm button are only touched when OpenPanel returns true, so
            // a refused open leaves them as they were.
            if(_myPanelController.OpenPanel())
            {
                _cameraControl.isUsingScreenSpaceUI = true;
                UpdateConfirmButton();
            }
        }

        /// <summary>
        /// Close character selection panel
        /// </summary>
        public void CloseCharacterSelectionPanel()
        {
            if (_myPanelController.ClosePanel())
            {
                // Cleared only on a close that ClosePanel reports as done, mirroring the open
                // path.
                _cameraControl.isUsingScreenSpaceUI = false;
            }
        }

        /// <summary>
        /// Update the timer text
        /// </summary>
        /// <param name="secondsLeft">Remaining seconds</param>
        public void UpdateCountDownTimerText(int secondsLeft)
        {
            // Minutes and seconds are padded to two digits: 125 seconds gives 125 / 60 = 2 and 125
            // % 60 = 5, shown as "02 : 05".
            TimerText.text = string.Format("{0:D2} : {1:D2}", secondsLeft / 60, secondsLeft % 60);
            // Above 10 seconds the colour is left untouched; from 10 down it alternates each
            // second, red on even values and white on odd ones.
            if (secondsLeft > 10)
            {
                return;
            }
            if (secondsLeft % 2 == 0)
            {
                TimerText.color = new Color32(229, 63, 63, 255);
            }
            else
            {
                TimerText.color = Color.white;
            }
        }

        public void SetUpCharacterSelectionPanel(Sprite player1HeroIconSprite, Sprite player2HeroIconSprite, PlayerList player, int specifiedPortalButtonCount)
        {
            player1HeroIconImage.sprite = player1HeroIconSprite;
            player1HeroIconImage.preserveAspect = true;
            player1HeroIconImage.color = Color.white;
            player1HeroIconImage.type = Image.Type.Simple;
            player2HeroIconImage.sprite = player2HeroIconSprite;
            player2HeroIconImage.preserveAspect = true;
            player2HeroIconImage.color = Color.white;
            player2HeroIconImage.type = Image.Type.Simple;

            // Only the four player values set a colour; any other value, such as Neutral, keeps
            // the glow image's existing colour.
            switch (player)
            {
                case PlayerList.Player1:
                   windowOuterGlowImage.color = new Color32(255, 106, 138, 255);
                    break;
                case PlayerList.Player2:
                    windowOuterGlowImage.color = new Color32(76, 188, 255, 255); 
                    break;
                case PlayerList.Player3:
                    windowOuterGlowImage.color = new Color32(255, 167, 71, 255);
                    break;
                case PlayerList.Player4:
                    windowOuterGlowImage.color = new Color32(56, 246, 217, 255);
                    break;
            }
            
            _specifiedPortalButtonCount = specifiedPortalButtonCount;
            // The localized string is used as a format pattern with the required portal count as
            // its argument.
            windowTitleText.text = string.Format(_myLanguageManager.GetString("CharacterSelectionPanel_001"), _specifiedPortalButtonCount);

            // Must run after the count is stored; it only decides which toggles are visible from
            // the profile's unlocked list.
            SetUpPortalToggles();
        }

        public void FlamePortalToggleIsClicked(bool newBool)
        {
            // Each handler below writes its own fixed index, 0 for this one through 10 for
            // LavaGolem, so portalSelectionToggleArray needs at least 11 entries.
            myPlayerController.portalSelectionToggleArray[0] = newBool;
            UpdateConfirmButton();
            _myUISFXManager.AToggleIsClicked();
        }

        public void FelfirePortalToggleIsClicked(bool newBool)
        {
            myPlayerController.portalSelectionToggleArray[1] = newBool;
            UpdateConfirmButton();
            _myUISFXManager.AToggleIsClicked();
        }

        public void AshPortalToggleIsClicked(bool newBool)
        {
            myPlayerController.portalSelectionToggleArray[2] = newBool;
            UpdateConfirmButton();
            _myUISFXManager.AToggleIsClicked();
        }

        public void FrozenPortalToggleIsClicked(bool newBool)
        {
            myPlayerController.portalSelectionToggleArray[3] = newBool;
            UpdateConfirmButton();
            _myUISFXManager.AToggleIsClicked();
        }

        public void BlizzardPortalToggleIsClicked(bool newBool)
        {
            myPlayerController.portalSelectionToggleArray[4] = newBool;
            UpdateConfirmButton();
            _myUISFXManager.AToggleIsClicked();
        }

        public void AbsolutezeroPortalToggleIsClicked(bool newBool)
        {
            myPlayerController.portalSelectionToggleArray[5] = newBool;
            UpdateConfirmButton();
            _myUISFXManager.AToggleIsClicked();
        }

        public void ElfPortalToggleIsClicked(bool newBool)
        {
            myPlayerController.portalSelectionToggleArray[6] = newBool;
            UpdateConfirmButton();
            _myUISFXManager.AToggleIsClicked();
        }

        public void HurricanePortalToggleIsClicked(bool newBool)
        {
            myPlayerController.portalSelectionToggleArray[7] = newBool;
            UpdateConfirmButton();
            _myUISFXManager.AToggleIsClicked();
        }

        public void PeacePortalToggleIsClicked(bool newBool)
        {
            myPlayerController.portalSelectionToggleArray[8] = newBool;
            UpdateConfirmButton();
            _myUISFXManager.AToggleIsClicked();
        }

        public void FireMinionPortalToggleIsClicked(bool newBool)
        {
            myPlayerController.portalSelectionToggleArray[9] = newBool;
            UpdateConfirmButton();
            _myUISFXManager.AToggleIsClicked();
        }

        public void LavaGolemPortalToggleIsClicked(bool newBool)
        {
            myPlayerController.portalSelectionToggleArray[10] = newBool;
            UpdateConfirmButton();
            _myUISFXManager.AToggleIsClicked();
        }

        /// <summary>
        /// Update the interactable setting of confirm button
        /// </summary>
        private void UpdateConfirmButton()
        {
            // Needs an exact match: with a required count of 3, selecting 2 or 4 portals both
            // leave the button disabled.
            if (myPlayerController.CheckSelectedPortalsNumber(_specifiedPortalButtonCount))
            {
                confirmButton.interactable = true;
            }
            else
            {
                confirmButton.interactable = false;
            }
        }

        public void ConfirmButtonIsClicked()
        {
            // Toggle buttons interactable settings
            for (int x = 0 , y = portalToggles.Length; x < y; x++)
            {
                // Locks every toggle so the selection cannot change while waiting for the others.
                portalToggles[x].interactable = false;
            }

            // Set up confirm button
            confirmButton.gameObject.SetActive(false);

            // Set up "Waiting for other player" text
            waitingForOthersTextGameObject.SetActive(true);
            
            // On the player controller this calls the game master's FinishCharacterSelection.
            myPlayerController.CmdCharacterSelectionDone();
            _myUISFXManager.AButtonIsClicked();
        }
        
        /// <summary>
        /// Set up portal toggles
        /// </summary>
        private void SetUpPortalToggles()
        {
            // charactersUnlocked is indexed by toggle position and must be at least as long as
            // portalToggles.
            bool[] tempCharacterUnlocked = GameDataManager.singleton.currentPlayerProfile.charactersUnlocked;
            for (int x = 0; x < portalToggles.Length; x++)
            {
                if(tempCharacterUnlocked[x] == true)
                {
                    portalToggles[x].gameObject.SetActive(true);
                }
                else
                {
                    // Hiding a toggle does not clear its entry in portalSelectionToggleArray.
                    portalToggles[x].gameObject.SetActive(false);
                }
            }
        }
    }
}
