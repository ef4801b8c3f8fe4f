/*
 * Drives a portal's button panel, which shows the cost of the next upgrade, the refund amount, and
 * a two-step sell confirmation, and passes confirmed actions to the player controller. Whether the
 * panel is open is read from its CanvasGroup alpha while an Animator fades it in and out, and
 * actions only go through when the panel was fully open. After an action, click protection greys
 * out the buttons for a short window and then refreshes them. BasePortal sets myPlayerController
 * only when the owning controller is a PlayerController, and the click handlers use it without
 * checking for null.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MultiplayerMode
{
	public class PortalUpgradePanelDisplay : MonoBehaviour
	{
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
		/// <summary>
		/// Cached by UpdateUpgradeButton and read by UpdateUpgradeButtonInteractable, so the two
		/// must run in that order.
		/// </summary>
		private int _upgradePortalCost;

		/// <summary>
		/// True while click protection is active; while it is set, the upgrade text keeps its grey
		/// colour whatever the player can afford.
		/// </summary>
		private bool _isInUpgradeCoolDown = false;

		private UISFXManager _myUISFXManager;

		public PlayerController myPlayerController
		{
			set { _myPlayerController = value; }
		}

		private void Awake()
		{
			_myTransform = transform;

			_myPortalUpgradeButtonPanel = _myTransform.Find ("Portal Upgrade Button Panel").gameObject;
			_myPortalUpgradeButtonPanelCanvasGroup = _myPortalUpgradeButtonPanel.GetComponent<CanvasGroup> ();
			_myPortalUpgradeButtonPanelAnimator = _myPortalUpgradeButtonPanel.GetComponent<Animator> ();

			_myUpgradeButtonGameObject = _myTransform.Find ("Portal Upgrade Button Panel/Upgrade Button").gameObject;
			_myUpgradeButton = _myUpgradeButtonGameObject.GetComponent<Button> ();
			_myUpgradeButtonText = _myTransform.Find ("Portal Upgrade Button Panel/Upgrade Button/Image/Text").GetComponent<Text> ();

			_mySellButtonGameObject = _myTransform.Find ("Portal Upgrade Button Panel/Sell Button").gameObject;
			_mySellButtonText = _myTransform.Find ("Portal Upgrade Button Panel/Sell Button/Image/Text").GetComponent<Text> ();

			_mySellConfirmButtonGameObject = _myTransform.Find ("Portal Upgrade Button Panel/Sell Confirm Button").gameObject;
			_mySellConfirmButtonText = _myTransform.Find ("Portal Upgrade Button Panel/Sell Confirm Button/Image/Text").GetComponent<Text> ();

			_myBasePortal = GetComponentInParent<BasePortal> ();

			_myUISFXManager = UISFXManager.singleton;

			// The confirm button stays hidden until the first sell click.
			_mySellConfirmButtonGameObject.SetActive (false);
		}

		/// <summary>
		/// The initial texts assume level 1; UpdatePortalUpgradeButtonPanel corrects them whenever
		/// the panel opens.
		/// </summary>
		private void Start()
		{
			_myUpgradeButtonText.text = _myBasePortal.portalUpgradeToLevelTwoCost.ToString ();
			_myUpgradeButtonGameObject.SetActive (true);

			_mySellButtonText.text = _myBasePortal.refundMagicCrystal.ToString();
			_mySellConfirmButtonText.text = _myBasePortal.refundMagicCrystal.ToString ();
		}

		public void OpenPortalUpgradePanel()
		{
			// A panel that is partly faded in or out ignores open requests.
			if (PortalUpgradePanelIsClosed () == true) 
			{
				UpdatePortalUpgradeButtonPanel ();
				_myPortalUpgradeButtonPanelAnimator.SetTrigger ("FadeIn");
			}	
		}

		/// <summary>
		/// Returns whether the panel was fully open; the click handlers use this result, so clicks
		/// that arrive during a fade are ignored.
		/// </summary>
		public bool ClosePortalUpgradePanel()
		{
			if (PortalUpgradePanelIsOpen () == true) 
			{
				_myPortalUpgradeButtonPanelAnimator.SetTrigger ("FadeOut");
				return true;
			} else 
			{
				return false;
			}
		}

		public void UpdatePortalUpgradeButtonPanel()
		{
			UpdateSellButtons ();
			UpdateUpgradeButton ();
		}

		public void UpgradeButtonIsClicked()
		{
			if(ClosePortalUpgradePanel () == true)
			{
				_myPlayerController.UpgradePortal ();

				TriggerClickProtection ();
				// Also protects the crystal tree's panel, so the same tap cannot land on it.
				_myBasePortal.myCrystalTree.myCrystalTreePanelDisplay.TriggerClickProtection ();
			}
		}

		/// <summary>
		/// First step of selling: it only swaps in the confirm button, and nothing is sold yet.
		/// </summary>
		public void SellButtonIsClicked()
		{
			_mySellButtonGameObject.SetActive (false);
			_mySellConfirmButtonGameObject.SetActive (true);

			_myUISFXManager.AButtonIsClicked ();
		}

		public void SellConfirmButtonIsClicked()
		{
			if(ClosePortalUpgradePanel () == true)
			{
				// The refund is recalculated from the portal's current level at the moment of
				// confirmation.
				_myPlayerController.SellPortal (_myBasePortal.refundMagicCrystal);

				_myBasePortal.myCrystalTree.myCrystalTreePanelDisplay.TriggerClickProtection ();
			}
		}

		public void CloseButtonIsClicked()
		{
			if(ClosePortalUpgradePanel () == true)
			{
				_myUISFXManager.AButtonIsClicked ();
			}
		}

		/// <summary>
		/// Buttons lock after 0.2 seconds and unlock after 1.5 seconds; each call schedules its own
		/// pair of invokes, so overlapping triggers unlock at the later time.
		/// </summary>
		public void TriggerClickProtection()
		{
			Invoke ("SetbuttonsToNotInteractable", 0.2f);
			Invoke ("SetbuttonsBackToInteractable", 1.5f);
		}

		private void UpdateSellButtons()
		{
			_mySellButtonText.text = _myBasePortal.refundMagicCrystal.ToString ();
			_mySellConfirmButtonText.text = _myBasePortal.refundMagicCrystal.ToString ();
			_mySellButtonGameObject.SetActive (true);
			_mySellConfirmButtonGameObject.SetActive (false);
		}

		/// <summary>
		/// At level 3 there is nothing more to buy, so the upgrade button is hidden.
		/// </summary>
		private void UpdateUpgradeButton()
		{
			switch (_myBasePortal.myLevel)
			{
				case 1:
					_upgradePortalCost = _myBasePortal.portalUpgradeToLevelTwoCost;
					_myUpgradeButtonText.text = _upgradePortalCost.ToString ();
					_myUpgradeButtonGameObject.SetActive (true);

					UpdateUpgradeButtonInteractable ();
					break;
				case 2:
					_upgradePortalCost = _myBasePortal.portalUpgradeToLevelThreeCost;
					_myUpgradeButtonText.text = _upgradePortalCost.ToString ();
					_myUpgradeButtonGameObject.SetActive (true);

					UpdateUpgradeButtonInteractable ();
					break;
				case 3:
					_myUpgradeButtonGameObject.SetActive (false);
					break;
				default:
					Debug.LogError ("Level is wrong!");
					break;
			}
		}

		private void UpdateUpgradeButtonInteractable()
		{
			// With 120 crystals and a cost of 150, the button is disabled and turns red unless
			// protection is active.
			if (_myPlayerController.magicalCrystal < _upgradePortalCost) 
			{
				_myUpgradeButton.interactable = false;

				if (_isInUpgradeCoolDown == false) 
				{
					_myUpgradeButtonText.color = new Color32 (250, 124, 113, 255);
				}
			}
			else
			{
				_myUpgradeButton.interactable = true;

				if (_isInUpgradeCoolDown == false) 
				{
					_myUpgradeButtonText.color = new Color32 (255, 252, 155, 255);
				}	
			}
		}

		private bool PortalUpgradePanelIsOpen()
		{
			// The thresholds treat any alpha between 0.01 and 0.99 as mid-fade, which counts as
			// neither open nor closed.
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
			_myUpgradeButtonText.color = new Color32 (180, 180, 180, 255);
			_mySellButtonText.color = new Color32 (180, 180, 180, 255);
		}

		private void SetbuttonsBackToInteractable()
		{
			_myPortalUpgradeButtonPanelCanvasGroup.interactable = true;

			// The flag is cleared before the refresh so that UpdateUpgradeButtonInteractable
			// restores the upgrade text colour; the sell text is recoloured separately afterwards.
			_isInUpgradeCoolDown = false;
			UpdatePortalUpgradeButtonPanel ();
			_mySellButtonText.color = new Color32 (143, 235, 146, 255);
		}
	}
}
