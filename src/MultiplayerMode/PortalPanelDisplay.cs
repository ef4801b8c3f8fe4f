/*
 * Runs the portal construction menu. Awake fills the cost labels from level-one data in
 * UnitsDataManager, and SetUpPortalButtons hides the portal kinds not selected. Opening refreshes
 * each button's interactable state from the player controller and sets the camera's screen-space
 * UI flag. A portal click closes the panel and then asks the controller to build that portal.
 * Buttons, cost texts and characterDataArray are matched by index.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MultiplayerMode
{
    public class PortalPanelDisplay : MonoBehaviour
    {
        /// <summary>
        /// Position i is the portal index passed to CanConstructPortal and ConstructPortal.
        /// </summary>
        public Button[] _portalButtons;
        public Text[] _portalCostTexts;

        TBPanPinchZoom _cameraControl;

        public Animator myAnimator;
        public CanvasGroup myCanvasGroup;

        PanelController _myPanelController;

        /* SFX */
        UISFXManager _myUISFXManager;
        /* SFX End */

        UnitsDataManager _myUnitsDataManager;

        [HideInInspector]
        public PlayerController myPlayerController;

        void Awake()
        {
            _cameraControl = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<TBPanPinchZoom>();
            _myPanelController = new PanelController(myAnimator, myCanvasGroup);
            _myUISFXManager = UISFXManager.singleton;
            _myUnitsDataManager = UnitsDataManager.singleton;
            // Costs are written only once, here in Awake.
            SetUpPortalCostTexts();
        }

        public void OpenPortalPanel()
        {
            if (_myPanelController.OpenPanel())
            {
                _cameraControl.isUsingScreenSpaceUI = true;
                UpdatePortalButtons();
            }
        }

        /// <summary>
        /// Returns whether the close happened, so click handlers can act only on true.
        /// </summary>
        public bool ClosePortalPanel()
        {
            if (_myPanelController.ClosePanel())
            {
                _cameraControl.isUsingScreenSpaceUI = false;
                return true;
            }
            else
            {
                return false;
            }
        }

        public void CloseButtonIsClicked()
        {
            ClosePortalPanel();
        }

        /// <summary>
        /// Skips the result check that ClosePortalPanel makes and always clears the camera flag.
        /// </summary>
        public void ForceClosePortalPanel()
        {
            _myPanelController.ForceClosePanel();
            _cameraControl.isUsingScreenSpaceUI = false;
        }

        public void APortalButtonIsClicked(int portalIndex)
        {
            // The build request and sound happen only when ClosePortalPanel returns true.
            if (ClosePortalPanel())
            {
                myPlayerController.ConstructPortal(portalIndex);
                /* SFX */
                _myUISFXManager.AButtonIsClicked();
                /* SFX End */
            }

        }

        public void UpdatePortalButtons()
        {
            for (int i = 0; i < _portalButtons.Length; i++)
            {
                if (myPlayerController.CanConstructPortal(i))
                {
                    _portalButtons[i].interactable = true;
                }
                else
                {
                    _portalButtons[i].interactable = false;
                }
            }
        }

        public void SetUpPortalButtons(bool[] portalSelectionArray)
        {
            // portalSelectionArray must be at least as long as _portalButtons; entry i shows or
            // hides button i.
            for (int i = 0, l = _portalButtons.Length; i < l; i++)
            {
                _portalButtons[i].gameObject.SetActive(portalSelectionArray[i]);
            }
        }

        void SetUpPortalCostTexts()
        {
            for (int i = 0, l = _portalCostTexts.Length; i < l; i++)
            {
                // Label i shows the level-one cost of characterDataArray[i].
                _portalCostTexts[i].text = _myUnitsDataManager.characterDataArray[i].levelOneAttributes.cost.ToString();
            }
        }
    }
}
