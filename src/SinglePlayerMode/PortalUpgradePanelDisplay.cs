/*
 * Runs the upgrade and sell buttons above one portal, reading costs, level and refund from the
 * parent BasePortal. Opening and closing fade a child panel through animator triggers, and the
 * panel's canvas alpha decides whether it counts as open, closed or in between. Upgrades go to the
 * player controller. Selling takes two clicks: Sell reveals a confirm button that shows the same
 * refund. After a click, a short protection greys out the buttons, then re-enables them and
 * refreshes costs and affordability.
 */
using UnityEngine;
using UnityEngine.UI;
using SinglePlayerMode;

namespace SinglePlayerMode
{
    public class PortalUpgradePanelDisplay : MonoBehaviour {

        private Transform _myTransform;

        private GameObject _myPortalUpgradeButtonPanel;
        private CanvasGroup _myPortalUpgradeButtonPanelCanvasGroup;
        private Animator _myPortalUpgradeButtonPanelAnimator;
        private GameObject _myUpgradeButtonGameObject;
        private Button _myUpgradeButton;
        private Text _myUpgradeButtonText;
        private GameObject _mySellButtonGameObject;
        private Text _mySellButtonText;
        private GameObject _mySellConfirmButtonGameObject;
        private Text _mySellConfirmButtonText;

        private BasePortal _myBasePortal;

        private PlayerController _myPlayerController;
        public PlayerController myPlayerController
        {
            set { _myPlayerController = value; }
        }

        /// <summary>
        /// Cost of the next upgrade, set in UpdateUpgradeButton and compared with the player's
        /// crystals.
        /// </summary>
        private int _upgradePortalCost;
        /// <summary>
        /// True during click protection, so affordability updates keep the grey text colour.
        /// </summary>
        private bool _isInUpgradeCoolDown;

        private UISFXManager _myUISFXManager;

        /// <summary>
        /// Children are found by fixed paths, so renaming any of them breaks these lookups. The
        /// confirm button starts hidden, so selling needs two clicks.
        /// </summary>
        void Awake () {
            _myTransform = transform;

            _myPortalUpgradeButtonPanel = _myTransform.Find("Portal Upgrade Button Panel").gameObject;
            _myPortalUpgradeButtonPanelCanvasGroup = _myPortalUpgradeButtonPanel.GetComponent<CanvasGroup>();
            _myPortalUpgradeButtonPanelAnimator = _myPortalUpgradeButtonPanel.GetComponent<Animator>();
            _myUpgradeButtonGameObject = _myTransform.Find("Portal Upgrade Button Panel/Upgrade Button").gameObject;
            _myUpgradeButton = _myUpgradeButtonGameObject.GetComponent<Button>();
            _myUpgradeButtonText = _myTransform.Find("Portal Upgrade Button Panel/Upgrade Button/Image/Text").GetComponent<Text>();
            _mySellButtonGameObject = _myTransform.Find("Portal Upgrade Button Panel/Sell Button").gameObject;
            _mySellButtonText = _myTransform.Find("Portal Upgrade Button Panel/Sell Button/Image/Text").GetComponent<Text>();
            _mySellConfirmButtonGameObject = _myTransform.Find("Portal Upgrade Button Panel/Sell Confirm Button").gameObject;
            _mySellConfirmButtonText = _myTransform.Find("Portal Upgrade Button Panel/Sell Confirm Button/Image/Text").GetComponent<Text>();
            _myBasePortal = GetComponentInParent<BasePortal>();
            _myUISFXManager = UISFXManager.singleton;

            _mySellConfirmButtonGameObject.SetActive(false);
        
        }

        /// <summary>
        /// Runs after the portal's Awake has loaded the costs from the character data, so the texts
        /// get real values.
        /// </summary>
        void Start()
        {
            _myUpgradeButtonText.text = _myBasePortal.portalUpgradeToLevelTwoCost.ToString();
            _myUpgradeButtonGameObject.SetActive(true);

            _mySellButtonText.text = _myBasePortal.refundMagicCrystal.ToString();
            _mySellConfirmButtonText.text = _myBasePortal.refundMagicCrystal.ToString();
        }

        public void OpenPortalUpgradePanel()
        {
            // Acts only when the panel has fully faded out. A panel in mid-fade is neither open
            // nor closed, so open and close requests do nothing then.
            if (PortalUpgradePanelIsClosed())
            {
                UpdatePortalUpgradeButtonPanel();
                _myPortalUpgradeButtonPanelAnimator.SetTrigger("FadeIn");
            }
        }

        public bool ClosePortalUpgradePanel()
        {
            if (PortalUpgradePanelIsOpen())
            {
                _myPortalUpgradeButtonPanelAnimator.SetTrigger("FadeOut");
                return true;
            }
            return false;
        }

        public void UpdatePortalUpgradeButtonPanel()
        {
            UpdateSellButtons();
            UpdateUpgradeButton();

        }

        public void UpgradeButtonIsClicked()
        {
            // Acts only if the panel was fully open and now starts fading out; the tree's panel
            // also gets click protection.
            if (ClosePortalUpgradePanel())
            {   
                _myPlayerController.UpgradePortal();
                TriggerClickProtection();
                _myBasePortal.myCrystalTree.myCrystalTreePanelDisplay.TriggerClickProtection();
            }
        }
        public void SellButtonIsClicked()
        {
            _mySellButtonGameObject.SetActive(false);
            _mySellConfirmButtonGameObject.SetActive(true);
            _myUISFXManager.AButtonIsClicked();

        }

        /// <summary>
        /// The refund passed is computed from the portal's level at the moment of confirming.
        /// </summary>
        public void SellConfirmButtonIsClicked()
        {
            if (ClosePortalUpgradePanel())
            {
                _myPlayerController.SellPortal(_myBasePortal.refundMagicCrystal);
                _myBasePortal.myCrystalTree.myCrystalTreePanelDisplay.TriggerClickProtection();
            }
        }

        public void CloseButtonIsClicked()
        {
            if (ClosePortalUpgradePanel())
            {
                _myUISFXManager.AButtonIsClicked();
            }
        }

        /// <summary>
        /// 0.2 seconds after the call the buttons are greyed and blocked, and 1.5 seconds after it
        /// they are restored.
        /// </summary>
        public void TriggerClickProtection()
        {
            Invoke("SetbuttonsToNotInteractable",0.2f);
            Invoke("SetbuttonsBackToInteractable", 1.5f);
        }

        private void UpdateSellButtons()
        {
            _mySellButtonText.text = _myBasePortal.refundMagicCrystal.ToString();
            _mySellConfirmButtonText.text = _myBasePortal.refundMagicCrystal.ToString();

            _mySellButtonGameObject.SetActive(true);
            _mySellConfirmButtonGameObject.SetActive(false);
        }

        private void UpdateUpgradeButton()
        {
            // Level 1 shows the level-two cost and level 2 the level-three cost. Level 3 hides the
            // button because no further upgrade exists.
            switch (_myBasePortal.myLevel)
            {
                case 1:
                    _upgradePortalCost = _myBasePortal.portalUpgradeToLevelTwoCost;
                    _myUpgradeButtonText.text = _upgradePortalCost.ToString();

                    _myUpgradeButtonGameObject.SetActive(true);
                    UpdateUpgradeButtonInteractable();
                    break;
                case 2:
                    _upgradePortalCost = _myBasePortal.portalUpgradeToLevelThreeCost;
                    _myUpgradeButtonText.text = _upgradePortalCost.ToString();

                    _myUpgradeButtonGameObject.SetActive(true);
                    UpdateUpgradeButtonInteractable();
                    break;
                case 3:
                    _myUpgradeButtonGameObject.SetActive(false);
                    break;
                default:
                    Debug.LogError("Level is wrong!");
                    break;
            }
        }

        private void UpdateUpgradeButtonInteractable()
        {
            // Equal crystals and cost count as affordable. Outside click protection, the text
            // colour also shows which case applies.
            if (_myPlayerController.magicalCrystal < _upgradePortalCost)
            {            
                _myUpgradeButton.interactable = false;
                if (!_isInUpgradeCoolDown)
                {
                    _myUpgradeButtonText.color = new Color32(250, 124, 113, 255);
                }
            }
            else
            {           
                _myUpgradeButton.interactable = true;
                if (!_isInUpgradeCoolDown)
                {
                    _myUpgradeButtonText.color = new Color32(255, 252, 155, 255);
                }
            }
        }

        /// <summary>
        /// Thresholds are used instead of exact 1 and 0, so alpha values near either end still
        /// count.
        /// </summary>
        private bool PortalUpgradePanelIsOpen()
        {
            return _myPortalUpgradeButtonPanelCanvasGroup.alpha > 0.99f;
        }

        private bool PortalUpgradePanelIsClosed()
        {
            return _myPortalUpgradeButtonPanelCanvasGroup.alpha < 0.01f;
        }

        private void SetbuttonsToNotInteractable()
        {
            _myPortalUpgradeButtonPanelCanvasGroup.interactable = false;
            _isInUpgradeCoolDown = true;
            _myUpgradeButtonText.color = new Color32(180, 180, 180, 255);
            _mySellButtonText.color = new Color32(180, 180, 180, 255);
        }

        /// <summary>
        /// Clears the cooldown flag before refreshing, so UpdateUpgradeButtonInteractable may set
        /// the upgrade text colour again. The sell text colour is restored separately.
        /// </summary>
        private void SetbuttonsBackToInteractable()
        {
            _myPortalUpgradeButtonPanelCanvasGroup.interactable = true;
            _isInUpgradeCoolDown = false;
            UpdatePortalUpgradeButtonPanel();
            _mySellButtonText.color = new Color32(143, 235, 146, 255);
        }
    }
}
