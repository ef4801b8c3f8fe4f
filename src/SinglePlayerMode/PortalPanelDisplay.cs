/*
 * Builds and shows the portal construction menu. On Awake it writes each portal's level-one cost
 * into its text, and each time the menu opens it enables only the buttons the player controller
 * says can be built. Clicking a button closes the panel and asks the controller to construct that
 * portal index.
 */
using SinglePlayerMode;
using UnityEngine;
using UnityEngine.UI;

namespace SinglePlayerMode
{
    public class PortalPanelDisplay : MonoBehaviour
    {
        private TBPanPinchZoom _cameraControl;

        public Animator myAnimator;
        public CanvasGroup myCanvasGroup;

        public Button[] _portalButtons;
        public Text[] _portalCostTexts;

        private PanelController _myPanelController;
        private UISFXManager _myUISFXManager;
        private UnitsDataManager _myUnitsDataManager;

        [HideInInspector]
        public PlayerController myPlayerController;

        void Awake()
        {
            _cameraControl = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<TBPanPinchZoom>();
            _myPanelController = new PanelController(myAnimator, myCanvasGroup);
            _myUISFXManager = UISFXManager.singleton;
            _myUnitsDataManager = UnitsDataManager.singleton;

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
        /// Returns whether the close took effect, so callers act only when it did.
        /// </summary>
        public bool ClosePortalPanel()
        {
            if (_myPanelController.ClosePanel())
            {
                _cameraControl.isUsingScreenSpaceUI = false;
                return true;
            }
            return false;
        }
        public void CloseButtonIsClicked()
        {
            ClosePortalPanel();
        }

        /// <summary>
        /// Closes without checking the panel controller's result, unlike ClosePortalPanel.
        /// </summary>
        public void ForceClosePortalPanel()
        {
            _myPanelController.ForceClosePanel();
            _cameraControl.isUsingScreenSpaceUI = false;
        }

        public void APortalButtonIsClicked(int portalIndex)
        {
            // Construction happens only if the close succeeded, so a click the panel controller
            // refuses builds nothing.
            if (ClosePortalPanel())
            {
                myPlayerController.ConstructPortal(portalIndex);

                _myUISFXManager.AButtonIsClicked();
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

        /// <summary>
        /// Shows or hides each button by the flag at the same index; the flag array must be at
        /// least as long as the button array.
        /// </summary>
        public void SetUpPortalButtons(bool[] portalSelectionArray)
        {
            for (int i = 0, maxLength = _portalButtons.Length; i < maxLength;i++)
            {
                _portalButtons[i].gameObject.SetActive(portalSelectionArray[i]);
            }
        }

        /// <summary>
        /// Text i gets the level-one cost of character i in the units data.
        /// </summary>
        private void SetUpPortalCostTexts()
        {
            for (int i = 0, maxLength = _portalCostTexts.Length;i < maxLength;i++)
            {
                _portalCostTexts[i].text = _myUnitsDataManager.characterDataArray[i].levelOneAttributes.cost.ToString();
            }
        }
    }
}
