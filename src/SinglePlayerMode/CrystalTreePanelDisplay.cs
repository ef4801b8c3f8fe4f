/*
 * Drives the action panel that belongs to the enclosing CrystalTree. It fades the panel in and
 * out, sends direction clicks to that tree, and, when GameMaster turns on quick upgrade/sell,
 * shows one button to upgrade all the tree's portals and a two-step button to sell them all.
 * Whether the panel is open or closed is read from the canvas group's alpha, not stored. The
 * action handlers close the panel before acting, so they only take effect while it is fully shown.
 * A timed click-protection window follows each action and refreshes costs and button states when
 * it ends.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SinglePlayerMode{
	public class CrystalTreePanelDisplay : MonoBehaviour
	{

		private Transform _myTransform;
		/// <summary>
		/// Found in Awake by searching parents, so this component must sit under a CrystalTree in
		/// the hierarchy.
		/// </summary>
		private CrystalTree _myCrystalTree;

		public GameObject myButtonPanel;
		public CanvasGroup myButtonPanelCanvasGroup;
		public Animator myButtonPanelAnimator;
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

		private PlayerController _myPlayerController;
		public PlayerController myPlayerController {
			set { _myPlayerController = value; }
		}

		/// <summary>
		/// These three are written together by CalculateCostAndRefund and read by the button
		/// handlers, so a click uses the totals from the last refresh.
		/// </summary>
		private bool _allPortalsAreMaxLevel;
		private int _upgradeAllPortalCost;
		private int _refundMagicCrystal;

		/// <summary>
		/// True between the two click-protection callbacks; it stops
		/// UpdateUpgradeButtonInteractable from overwriting the cooldown text colour.
		/// </summary>
		private bool _isInUpgradeCoolDown;

		private UISFXManager _myUISFXManager;

		/// <summary>
		/// Assigned in Start, so UpdatePortalUpgradeButtonPanel must not run before Start.
		/// </summary>
		private GameMaster _gm;


		void Awake()
		{
			_myTransform = transform;
			_myCrystalTree = _myTransform.GetComponentInParent<CrystalTree>();

			// *************************
			// hide unlinkd buttons
			for (int i = 0;i < 8;i++)
			{
				// Assumes targetCrystalTrees and directionButtons each have at least 8 entries,
				// matched by index; a null target hides its button for good.
				if (_myCrystalTree.targetCrystalTrees[i] == null)
				{
					directionButtons[i].gameObject.SetActive(false);
				}
			}

			_myUISFXManager = UISFXManager.singleton;
		}

		public void OpenCrystalTreePanel()
		{
			// Opens only from the fully transparent state (alpha < 0.01); a call during a fade
			// does nothing.
			if (CrystalTreePanelIsClosed())
			{
				UpdatePortalUpgradeButtonPanel();

				// Clearing a pending FadeOut keeps it from firing right after FadeIn and closing
				// the panel again.
				myButtonPanelAnimator.ResetTrigger("FadeOut");
				myButtonPanelAnimator.SetTrigger("FadeIn");
			}
		}

		public bool CloseCrystalTreePanel()
		{
			// Counts as open only above alpha 0.99, so clicks made while the panel is still fading
			// in are ignored; the bool lets callers act only when a close really started.
			if (CrystalTreePanelIsOpen())
			{
				myButtonPanelAnimator.SetTrigger("FadeOut");
				return true;
			}

			return false;
		}

		public void ForceCloseCrystalTreePanel()
		{
			// Skips the alpha check, so the fade-out is requested whatever state the panel is in.
			myButtonPanelAnimator.SetTrigger("FadeOut");
		}

		public void UpdatePortalUpgradeButtonPanel()
		{
			if (!_gm.useQuickPortalUpgradeSell)
			{
				return;
			}

			// With no portals, the whole quick panel is hidden and the totals are not
			// recalculated.
			if (_myCrystalTree.myPortals.Count == 0)
			{
				myPortalUpgradeButtonPanel.SetActive(false);
				return;
			} else {
				myPortalUpgradeButtonPanel.SetActive(true);
			}

			CalculateCostAndRefund();

			UpdateSellButtons();

			UpdateUpgradeButton();
		}

		public void UpgradeButtonIsClicked()
		{
			if (CloseCrystalTreePanel())
			{
				if (_myPlayerController == null)
				{return;}

				// The cost sent is the one shown on the button, computed at the last refresh
				// rather than now.
				_myPlayerController.UpgradeAllPortalsAroundTheSelectedCrystalTree(_upgradeAllPortalCost);

				TriggerClickProtection();
				int portalListLength = _myCrystalTree.myPortals.Count;
				for (int i = 0;i < portalListLength;i++)
				{
					_myCrystalTree.myPortals[i].myPortalUpgradePanelDisplay.TriggerClickProtection();
				}

			}
		}

		public void SellButtonIsClicked()
		{
			// Selling takes two steps: this swaps in the confirm button, and UpdateSellButtons
			// swaps it back on every refresh.
			mySellButtonGameObject.SetActive(false);
			mySellConfirmButtonGameObject.SetActive(true);
			_myUISFXManager.AButtonIsClicked();
		}

		public void SellConfirmButtonIsClicked()
		{
			if (CloseCrystalTreePanel())
			{
				if (_myPlayerController == null)
				{return;}

				_myPlayerController.SellAllPortalsAroundTheSelectedCrystalTree(_refundMagicCrystal);

				TriggerClickProtection();
			}
		}

		public void CloseButtonIsClicked()
		{
			if (CloseCrystalTreePanel())
			{
				_myUISFXManager.AButtonIsClicked();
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
			// Methods are called by name string, so renaming either target breaks this without a
			// compile error. The panel locks at 0.2 s and unlocks at 1.5 s.
			Invoke("SetbuttonsToNotInteractable", 0.2f);
			Invoke("SetbuttonsBackToInteractable", 1.5f);
		}

		public void SetDirectionAnimation(int index)
		{
			int i, l = myDisplayDirectionGameObjects.Length;
			for (i = 0; i < l; i++)
			{
				// Only the matching object stays active; an index outside the array turns all of
				// them off.
				if (i == index)
				{
					myDisplayDirectionGameObjects[i].SetActive(true);
				} else {
					myDisplayDirectionGameObjects[i].SetActive(false);
				}
			}
		}

		private void CalculateCostAndRefund()
		{
			_allPortalsAreMaxLevel = true;
			_upgradeAllPortalCost = 0;
			_refundMagicCrystal = 0;

			// Example: portals at levels 1 and 3 add only the first one's level-two cost, set the
			// all-max flag false, and add both refunds. An unexpected level logs an error but its
			// refund is still counted.
			int length = _myCrystalTree.myPortals.Count;
			for (int i = 0;i < length;i++)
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

					default :
						Debug.LogError("Level is wrong!");
						break;
				}

				_refundMagicCrystal += _myCrystalTree.myPortals[i].refundMagicCrystal;
			}
		}

		private void UpdateSellButtons()
		{
			mySellButtonText.text = _refundMagicCrystal.ToString();
			mySellConfirmButtonText.text = _refundMagicCrystal.ToString();

			mySellButtonGameObject.SetActive(true);
			mySellConfirmButtonGameObject.SetActive(false);
		}

		private void UpdateUpgradeButton()
		{
			if (_allPortalsAreMaxLevel)
			{
				myUpgradeButtonGameObject.SetActive(false);
			} else {
				myUpgradeButtonText.text = _upgradeAllPortalCost.ToString();
				myUpgradeButtonGameObject.SetActive(true);
				// Only reached when some portal can still be upgraded.
				UpdateUpgradeButtonInteractable();
			}
		}

		private void UpdateUpgradeButtonInteractable()
		{
			// Without a player controller, the button keeps its previous interactable state and
			// colour.
			if (_myPlayerController == null)
			{return;}

			// Compares the player's crystals with the group cost, so the button is disabled, and
			// its text tinted, whenever the full upgrade is unaffordable.
			if (_myPlayerController.magicalCrystal < _upgradeAllPortalCost)
			{
				myUpgradeButton.interactable = false;
				if (!_isInUpgradeCoolDown)
				{
					myUpgradeButtonText.color = new Color32(250,124,113,255);
				}
			} else {
				myUpgradeButton.interactable = true;
				if (!_isInUpgradeCoolDown)
				{
					myUpgradeButtonText.color = new Color32(255,252,155,255);
				}
			}
		}

		private bool CrystalTreePanelIsOpen()
		{
			if (myButtonPanelCanvasGroup.alpha > 0.99f)
			{
				return true;
			}
			return false;
		}

		private bool CrystalTreePanelIsClosed()
		{
			if (myButtonPanelCanvasGroup.alpha < 0.01f)
			{
				return true;
			}
			return false;
		}

		private void SetbuttonsToNotInteractable()
		{
			// Blocks input for the whole panel, not only the quick buttons.
			myButtonPanelCanvasGroup.interactable = false;


			_isInUpgradeCoolDown = true;
			myUpgradeButtonText.color = new Color32(180,180,180,255);
			mySellButtonText.color = new Color32(180,180,180,255);
		}

		private void SetbuttonsBackToInteractable()
		{
			myButtonPanelCanvasGroup.interactable = true;

			_isInUpgradeCoolDown = false;
			// Recomputes totals and resets the upgrade text colour now that the cooldown flag is
			// cleared; the sell text colour is set here because the refresh does not touch it.
			UpdatePortalUpgradeButtonPanel();

			mySellButtonText.color = new Color32(143,235,146,255);

		}

		void Start()
		{
			_gm = GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>();
			// The panel is hidden once at start when the feature is off;
			// UpdatePortalUpgradeButtonPanel then returns early and never shows it.
			if (!_gm.useQuickPortalUpgradeSell)
			{
				DisablePortalUpgradeButtonPanel();
			}
		}

		private void DisablePortalUpgradeButtonPanel()
		{
			myPortalUpgradeButtonPanel.SetActive(false);
		}
	}

}
