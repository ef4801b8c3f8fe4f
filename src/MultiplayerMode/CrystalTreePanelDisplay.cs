/*
 * Drives the button panel of one crystal tree. It fades the panel in and out through an Animator
 * and judges whether the panel is open or closed from the CanvasGroup alpha. It also sums the
 * upgrade cost and sell refund of the tree's portals into fields that the upgrade and sell buttons
 * then show. Opening recomputes those sums first. Button handlers act only when the panel was
 * fully open: they close it, forward to the PlayerController or CrystalTree, and start a timed
 * click lock that greys the buttons and later restores them with a fresh refresh. The player
 * controller arrives through a setter, and without it upgrade and sell clicks stop after closing
 * the panel.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MultiplayerMode
{
    public class CrystalTreePanelDisplay : MonoBehaviour
    {
        Transform _myTransform;

        /// <summary>
        /// Found in the parent hierarchy in Awake. Its targetCrystalTrees decide which direction
        /// buttons show, and its myPortals feed the cost and refund sums.
        /// </summary>
        CrystalTree _myCrystalTree;

        public GameObject myButtonPanel;
        public CanvasGroup myButtonPanelCanvasGroup;
        public Animator myButtonPanelAnimator;

        /// <summary>
        /// Indexed like directionButtons; SetDirectionAnimation activates only the entry at the
        /// chosen index and deactivates the rest.
        /// </summary>
        public GameObject[] myDisplayDirectionGameObjects;

        public Button[] directionButtons;

        public GameObject myPortalUpgradeButtonPanel;

        public GameObject myUpgradeButtonGameObject;

        public Button myUpgradeButton;

        public Text myUpgradeButtonText;

        public GameObject mySellButtonGameObject;

        public Text mySellButtonText;

        public GameObject mySellConfirmButtonGameObject;

        public Text mySellConfirmButtonText;

        PlayerController _myPlayerController;

        /// <summary>
        /// These three fields are written by CalculateCostAndRefund and read by the button updaters
        /// and click handlers, so they are stale until UpdatePortalUpgradeButtonPanel runs.
        /// </summary>
        bool _allPortalsAreMaxLevel;

        int _upgradeAllPortalCost;
        int _refundMagicCrystal;
        /// <summary>
        /// True between the two click-protection callbacks; while it is set, the affordability
        /// check leaves the grey lock colour on the upgrade text.
        /// </summary>
        bool _isInUpgradeCoolDown;

        /* SFX */
        UISFXManager _myUISFXManager;
        /* SFX End */

        public PlayerController myPlayerController
        {
            set
            {
                _myPlayerController = value;
            }
        }

        void Awake()
        {
            _myTransform = transform;
            
            _myCrystalTree = _myTransform.GetComponentInParent<CrystalTree>();

            // Hides the direction button of every null neighbour slot; the loop needs
            // targetCrystalTrees and directionButtons to each hold at least eight entries.
            for (int i = 0; i < 8; i++)
            {
                if (_myCrystalTree.targetCrystalTrees[i] == null)
                {
                    directionButtons[i].gameObject.SetActive(false);
                }
            }
            /* SFX */
            _myUISFXManager = UISFXManager.singleton;
            /* SFX End */
        }

        public void OpenCrystalTreePanel()
        {
            // Only a fully faded-out panel (alpha under 0.01) is reopened, so a call made mid-fade
            // does nothing.
            if (CrystalTreePanelIsClosed())
            {
                UpdatePortalUpgradeButtonPanel();
                // Clearing a pending FadeOut trigger stops a leftover one from closing the panel
                // again right after FadeIn.
                myButtonPanelAnimator.ResetTrigger("FadeOut");
                myButtonPanelAnimator.SetTrigger("FadeIn");
            }
        }

        /// <summary>
        /// Returns whether a close was started, and callers act only on true, so clicks during a
        /// fade are ignored.
        /// </summary>
        public bool CloseCrystalTreePanel()
        {
            if (CrystalTreePanelIsOpen())
            {
                myButtonPanelAnimator.SetTrigger("FadeOut");
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Sets FadeOut without the alpha check, so it also interrupts a panel that is still fading
        /// in.
        /// </summary>
        public void ForceCloseCrystalTreePanel()
        {
            myButtonPanelAnimator.SetTrigger("FadeOut");
        }

        public void UpdatePortalUpgradeButtonPanel()
        {
            // With no portals there is nothing to upgrade or sell, so the sub-panel is hidden and
            // the sums are not recomputed.
            if (_myCrystalTree.myPortals.Count == 0)
            {
                myPortalUpgradeButtonPanel.SetActive(false);
            }
            else
            {
                myPortalUpgradeButtonPanel.SetActive(true);
                // Has to run before the two updaters, which read the sums it writes.
                CalculateCostAndRefund();
                UpdateSellButtons();
                UpdateUpgradeButton();
            }
        }

        public void UpgradeButtonIsClicked()
        {
            if (CloseCrystalTreePanel())
            {
                if (_myPlayerController == null)
                {
                    return;
                }
                else
                {
                    // Passes the cost summed at the last refresh, not a fresh one.
                    _myPlayerController.UpgradeAllPortalsAroundTheSelectedCrystalTree(_upgradeAllPortalCost);
                    TriggerClickProtection();
                    // Each portal's own upgrade panel gets the same click lock.
                    for (int i = 0, l = _myCrystalTree.myPortals.Count; i < l; i++)
                    {
                        _myCrystalTree.myPortals[i].myPortalUpgradePanelDisplay.TriggerClickProtection();
                    }
                }

            }
        }

        public void SellButtonIsClicked()
        {
            // Selling takes two clicks: this first one only swaps in the confirm button, and the
            // panel stays open.
            mySellButtonGameObject.SetActive(false);
            mySellConfirmButtonGameObject.SetActive(true);
            /* SFX */
            _myUISFXManager.AButtonIsClicked();
            /* SFX End */
        }

        public void SellConfirmButtonIsClicked()
        {
            if (CloseCrystalTreePanel())
            {
                if (_myPlayerController == null)
                {
                    return;
                }
                else
                {

                    _myPlayerController.SellAllPortalsAroundTheSelectedCrystalTree(_refundMagicCrystal);
                    TriggerClickProtection();
                }

            }
        }

        public void CloseButtonIsClicked()
        {
            if (CloseCrystalTreePanel())
            {
                /* SFX */
                _myUISFXManager.AButtonIsClicked();
                /* SFX End */
            }
        }

        public void ATargetCrystalTreeButtonIsClicked(int targetCrystalTreeIndex)
        {
            if (CloseCrystalTreePanel())
            {
                _myCrystalTree.ATargetCrystalTreeButtonIsClicked(targetCrystalTreeIndex);
                SetDirectionAnimation(targetCrystalTreeIndex);
                TriggerClickProtection();
            }
        }

        public void TriggerClickProtection()
        {
            // Locks after 0.2 seconds and unlocks at 1.5 seconds, a lock of about 1.3 seconds;
            // each call schedules its own pair of callbacks.
            Invoke("SetbuttonsToNotInteractable", 0.2f);
            Invoke("SetbuttonsBackToInteractable", 1.5f);
        }

        public void SetDirectionAnimation(int index)
        {
            for (int i = 0, l = myDisplayDirectionGameObjects.Length; i < l; i++)
            {
                if (i == index)
                {
                    myDisplayDirectionGameObjects[i].SetActive(true);
                }
                else
                {
                    myDisplayDirectionGameObjects[i].SetActive(false);
                }
            }
        }

        /// <summary>
        /// Level 1 and 2 portals add their next-level cost and clear the all-max flag, level 3 adds
        /// nothing, and any other level logs an error. Every portal adds its refund whatever its
        /// level. Example: levels 1 and 3 with a level-two cost of 50 give a cost of 50, the flag
        /// false, and the two refunds summed.
        /// </summary>
        void CalculateCostAndRefund()
        {
            _allPortalsAreMaxLevel = true;
            _upgradeAllPortalCost = 0;
            _refundMagicCrystal = 0;
            for (int i = 0, l = _myCrystalTree.myPortals.Count; i < l; i++)
            {
                switch (_myCrystalTree.myPortals[i].myLevel)
                {
                    case 1:
                        _allPortalsAreMaxLevel = false;
                        _upgradeAllPortalCost += _myCrystalTree.myPortals[i].portalUpgradeToLevelTwoCost;
                        break;
                    case 2:
                        _allPortalsAreMaxLevel = false;
                        _upgradeAllPortalCost += _myCrystalTree.myPortals[i].portalUpgradeToLevelThreeCost;
                        break;
                    case 3:
                        break;
                    default:
                        Debug.LogError("Level is wrong!");
                        break;
                }
                _refundMagicCrystal += _myCrystalTree.myPortals[i].refundMagicCrystal;
            }
        }

        void UpdateSellButtons()
        {
            mySellButtonText.text = _refundMagicCrystal.ToString();
            mySellConfirmButtonText.text = _refundMagicCrystal.ToString();
            // Showing the plain sell button again drops any half-done sell confirmation on each
            // refresh.
            mySellButtonGameObject.SetActive(true);
            mySellConfirmButtonGameObject.SetActive(false);
        }

        void UpdateUpgradeButton()
        {


            // When every portal is level 3 there is nothing to buy, so the button is hidden rather
            // than disabled.
            if (_allPortalsAreMaxLevel)
            {

                myUpgradeButtonGameObject.SetActive(false);
            }
            else
            {
                myUpgradeButtonText.text = _upgradeAllPortalCost.ToString();
                myUpgradeButtonGameObject.SetActive(true);
                UpdateUpgradeButtonInteractable();
            }
        }

        /// <summary>
        /// Compares the player's magicalCrystal with the summed cost; for example, 40 against a
        /// cost of 50 disables the button and tints the text red. Without a player controller the
        /// button is left unchanged.
        /// </summary>
        void UpdateUpgradeButtonInteractable()
        {
            if (_myPlayerController == null)
            {
                return;
            }


            if (_myPlayerController.magicalCrystal < _upgradeAllPortalCost)
            {
                myUpgradeButton.interactable = false;
                // During the lock the grey text stays. SetbuttonsBackToInteractable clears the
                // flag before its refresh, so the colour is reapplied then.
                if (!_isInUpgradeCoolDown)
                {
                    myUpgradeButtonText.color = new Color32(250, 124, 113, 255);
                }

            }
            else
            {
                myUpgradeButton.interactable = true;
                if (!_isInUpgradeCoolDown)
                {
                    myUpgradeButtonText.color = new Color32(255, 252, 155, 255);
                }
            }
        }

        /// <summary>
        /// The 0.99 and 0.01 thresholds mean a panel partway through a fade counts as neither open
        /// nor closed.
        /// </summary>
        bool CrystalTreePanelIsOpen()
        {
            return myButtonPanelCanvasGroup.alpha > 0.99f;
        }

        bool CrystalTreePanelIsClosed()
        {
            return myButtonPanelCanvasGroup.alpha < 0.01f;
        }


        /// <summary>
        /// Disabling the CanvasGroup blocks every button in the panel at once.
        /// </summary>
        void SetbuttonsToNotInteractable()
        {
            myButtonPanelCanvasGroup.interactable = false;
            _isInUpgradeCoolDown = true;
            myUpgradeButtonText.color = new Color32(180, 180, 180, 255);
            mySellButtonText.color = new Color32(180, 180, 180, 255);
        }

        void SetbuttonsBackToInteractable()
        {
            myButtonPanelCanvasGroup.interactable = true;
            _isInUpgradeCoolDown = false;
            // The refresh recomputes the sums and, with the flag now cleared, sets the upgrade
            // text colour again.
            UpdatePortalUpgradeButtonPanel();
            mySellButtonText.color = new Color32(143, 235, 146, 255);
        }

    }
}
