/*
 * Drives the shop panel UI. Awake builds a PanelController from this object's Animator and
 * CanvasGroup. Start fills six commodity slots with localized names, descriptions and default
 * price labels. Each successful open refreshes the moonlight stone count, replaces prices with
 * those the Purchaser fetches, and marks items already owned. Buy buttons forward to the Purchaser
 * on the same object and play a click sound. Returning closes the panel and later asks the parent
 * SinglePlayerMenuCanvasDisplay to open the challenge mode panel; the singleton managers are read
 * only in Start, so public methods rely on Start having run.
 */
using UnityEngine;
using UnityEngine.UI;

[System.Serializable]
public class CommodityTexts{
	public Text nameText;
	public Text descriptionText;
	public Text priceText;
}

public class ShopPanelDisplay : MonoBehaviour {

	private Animator _myAnimator;
	private CanvasGroup _myCanvasGroup;

	private PanelController _myPanelController;
	private SinglePlayerMenuCanvasDisplay _mySinglePlayerMenuCanvasDisplay;

	private Purchaser _myPurchaser;

	private ShopDataManager _myShopDataManager;
	private ModalPanelDisplay _myModalPanelDisplay;
	private UISFXManager _myUISFXManager;
	private LanguageManager _myLanguageManager;

	public Text moonlightStoneAmountText;

	/// <summary>
	/// Slot order is fixed by hardcoded indices: 0 is the double award badge, 1 to 4 are the
	/// moonlight stone tiers, and 5 is the hero unlock. At least six entries are required.
	/// </summary>
	public CommodityTexts[] commodityTextsArray;

	public Button buyDoubleAwardBadgeButton;
	public Button buyHero0Button;

	/// <summary>
	/// Awake only looks up components on this object and its parents; singleton lookups wait until
	/// Start.
	/// </summary>
	void Awake(){
		_myAnimator = GetComponent<Animator>();
		_myCanvasGroup = GetComponent<CanvasGroup>();
		_myPanelController = new PanelController(_myAnimator, _myCanvasGroup);
		_mySinglePlayerMenuCanvasDisplay = GetComponentInParent<SinglePlayerMenuCanvasDisplay>();

		_myPurchaser = GetComponent<Purchaser>();
	}

	// Use this for initialization
	void Start () {
		_myShopDataManager = ShopDataManager.singleton;
		_myModalPanelDisplay = ModalPanelDisplay.singleton;
		_myUISFXManager = UISFXManager.singleton;
		_myLanguageManager = LanguageManager.singleton;

		moonlightStoneAmountText.font = _myLanguageManager.currentFont;
		for(int i = 0; i < commodityTextsArray.Length; i ++){
			commodityTextsArray[i].nameText.font = _myLanguageManager.currentFont;
			commodityTextsArray[i].descriptionText.font = _myLanguageManager.currentFont;
			commodityTextsArray[i].priceText.font = _myLanguageManager.currentFont;
		}

		SetUpShopPanel();
	}

	public void OpenShopPanel(){
		// The refresh runs only when OpenPanel returns true.
		if(_myPanelController.OpenPanel()){
			UpdateMoonlightStonePanel();
			// Order matters: fetched prices overwrite every price label first, then
			// UpdateCommodityPanel replaces the labels of owned items, so the owned text wins.
			UpdateCommodityPrices();
			UpdateCommodityPanel();
		}
	}

	public void BuyDoubleAwardBadgeButtonIsClicked(){
		_myPurchaser.BuyDoubleAwardBadge();
		_myUISFXManager.AButtonIsClicked();
	}

	public void BuyMoonlightStoneTier1ButtonIsClicked(){
		_myPurchaser.BuyMoonlightStoneTier1();
		_myUISFXManager.AButtonIsClicked();
	}

	public void BuyMoonlightStoneTier2ButtonIsClicked(){
		_myPurchaser.BuyMoonlightStoneTier2();
		_myUISFXManager.AButtonIsClicked();
	}

	public void BuyMoonlightStoneTier3ButtonIsClicked(){
		_myPurchaser.BuyMoonlightStoneTier3();
		_myUISFXManager.AButtonIsClicked();
	}

	public void BuyMoonlightStoneTier4ButtonIsClicked(){
		_myPurchaser.BuyMoonlightStoneTier4();
		_myUISFXManager.AButtonIsClicked();
	}

	public void BuyHero0ButtonIsClicked(){
		_myPurchaser.BuyUnlockHero0();
		_myUISFXManager.AButtonIsClicked();
	}

	public void ReturnButtonIsClicked(){
		if(_myPanelController.ClosePanel()){
			// Invoke finds the method by its string name, so renaming OpenChallengeModePanel
			// breaks this without a compile error. The delay equals the long close animation
			// duration, so the challenge panel opens once this one has closed.
			Invoke("OpenChallengeModePanel", PanelController.longClosePanelAnimationDuration);
			_myUISFXManager.AButtonIsClicked();
		}
	}

	public void RestoreButtonIsClicked(){
		_myPurchaser.RestorePurchases();
		_myUISFXManager.AButtonIsClicked();
	}

	public void MoonlightStonePanelIsClicked(){
		// The modal only informs; its confirm action just closes it.
		_myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails{
			question = _myLanguageManager.GetString("SinglePlayerMenuCanvas_001"),
			confirmAction = CloseModalPanel
		});
		_myUISFXManager.AToggleIsClicked();
	}

	public void UpdateMoonlightStonePanel(){
		// Shows the player's stone count after a multiplication sign, e.g. 250 becomes "× 250".
		moonlightStoneAmountText.text = "\u00D7 " + GameDataManager.singleton.currentPlayerProfile.moonlightStone;
	}

	/// <summary>
	/// An owned one-time item gets its buy button disabled and its price label replaced by a
	/// localized string. The else branches re-enable the buttons but leave the price text as set
	/// earlier.
	/// </summary>
	public void UpdateCommodityPanel(){
		if (_myShopDataManager.myShopData.doubleAwardBadge) {
			buyDoubleAwardBadgeButton.interactable = false;
			commodityTextsArray [0].priceText.text = _myLanguageManager.GetString("ShopPanelDisplay_203");
		} else {
			buyDoubleAwardBadgeButton.interactable = true;
		}
		if (_myShopDataManager.myShopData.hero0Unlocked) {
			buyHero0Button.interactable = false;
			commodityTextsArray [5].priceText.text = _myLanguageManager.GetString("ShopPanelDisplay_203");
		} else {
			buyHero0Button.interactable = true;
		}
	}

	/// <summary>
	/// Runs once from Start. The default price labels set here remain until UpdateCommodityPrices
	/// overwrites them.
	/// </summary>
	private void SetUpShopPanel(){
		commodityTextsArray [0].nameText.text = _myLanguageManager.GetString("ShopPanelDisplay_001");
		commodityTextsArray [0].descriptionText.text = _myLanguageManager.GetString("ShopPanelDisplay_002");
		commodityTextsArray [0].priceText.text = _myLanguageManager.GetString("ShopPanelDisplay_003");

		commodityTextsArray [1].nameText.text = _myLanguageManager.GetString("ShopPanelDisplay_011");
		// All four tiers share one format string, with the tier's stone amount inserted.
		commodityTextsArray [1].descriptionText.text = string.Format(_myLanguageManager.GetString("ShopPanelDisplay_101"), ShopData.MOONLIGHT_STONE_AMOUNT_TIER_1.ToString());
		commodityTextsArray [1].priceText.text = _myLanguageManager.GetString("ShopPanelDisplay_013");

		commodityTextsArray [2].nameText.text = _myLanguageManager.GetString("ShopPanelDisplay_021");
		commodityTextsArray [2].descriptionText.text = string.Format(_myLanguageManager.GetString("ShopPanelDisplay_101"), ShopData.MOONLIGHT_STONE_AMOUNT_TIER_2.ToString());
		commodityTextsArray [2].priceText.text = _myLanguageManager.GetString("ShopPanelDisplay_023");

		commodityTextsArray [3].nameText.text = _myLanguageManager.GetString("ShopPanelDisplay_031");
		commodityTextsArray [3].descriptionText.text = string.Format(_myLanguageManager.GetString("ShopPanelDisplay_101"), ShopData.MOONLIGHT_STONE_AMOUNT_TIER_3.ToString());
		commodityTextsArray [3].priceText.text = _myLanguageManager.GetString("ShopPanelDisplay_033");

		commodityTextsArray [4].nameText.text = _myLanguageManager.GetString("ShopPanelDisplay_041");
		commodityTextsArray [4].descriptionText.text = string.Format(_myLanguageManager.GetString("ShopPanelDisplay_101"), ShopData.MOONLIGHT_STONE_AMOUNT_TIER_4.ToString());
		commodityTextsArray [4].priceText.text = _myLanguageManager.GetString("ShopPanelDisplay_043");

		// Slot 5's name is a localized prefix joined to the hero name, and its description inserts
		// the same name into a format string.
		commodityTextsArray [5].nameText.text = _myLanguageManager.GetString("ShopPanelDisplay_102") + _myLanguageManager.GetString("HeroData_4_Name");
		commodityTextsArray [5].descriptionText.text = string.Format(_myLanguageManager.GetString("ShopPanelDisplay_103"), _myLanguageManager.GetString("HeroData_4_Name"));
		commodityTextsArray [5].priceText.text = _myLanguageManager.GetString("ShopPanelDisplay_053");
	}

	private void OpenChallengeModePanel(){
		_mySinglePlayerMenuCanvasDisplay.OpenChallengeModePanel();
	}

	private void CloseModalPanel(){
		_myModalPanelDisplay.modalPanelController.ClosePanel();
	}

	/// <summary>
	/// If FetchCommodityPrices returns false, the existing labels stay. If it returns true,
	/// commodityPrices is indexed per slot, so it must have at least as many entries as
	/// commodityTextsArray.
	/// </summary>
	private void UpdateCommodityPrices(){
		string[] commodityPrices;
		if(_myPurchaser.FetchCommodityPrices(out commodityPrices)){
			for (int i = 0; i < commodityTextsArray.Length; i ++) {
				commodityTextsArray [i].priceText.text = commodityPrices [i];
			}
		}
	}
}
