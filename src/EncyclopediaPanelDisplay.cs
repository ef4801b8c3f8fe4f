/*
 * Drives the encyclopedia screen, which has tabbed content panels, a character view and a hero
 * view, and lets the player buy hero random-weight upgrades with moonlight stones. Awake builds a
 * PanelController for the main panel and one for each tab panel, reads the manager singletons,
 * localizes the fixed labels and fills both views for index 0. Each click callback compares the
 * clicked index with the stored current index, redraws only on a change, and then stores the new
 * index. The upgrade buttons read the current hero index and the player's upgrade level to open a
 * confirmation modal; confirming calls UpgradeHeroRandomWeight, which changes the profile and then
 * redraws the weight row.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class EncyclopediaPanelDisplay : MonoBehaviour
{
	// panel animator component
	private Animator _myAnimator;

	// panel canvas group component
	private CanvasGroup _myCanvasGroup;

	// my panel controller
	private PanelController _myPanelController;

	// reference to this panel's pedia content panels' animators
	public Animator[] pediaContentPanelAnimators;

	// reference to this panel's pedia content panels' canvas group components
	public CanvasGroup[] pediaContentPanelCanvasGroups;

	// reference to this panel's pedia content tab toggle texts
	public Text[] pediaTabToggleTexts;

	// collections of pedia content panel controllers
	private PanelController[] _pediaContentPanelControllers;

	// current pedia content panel object index value
	private int _currentPediaContentPanelIndex;

	// reference to this panel's characters toggle components
	public Toggle[] characterToggles;

	// reference to this panel's characters toggle lock gameobject components
	public GameObject[] characterToggleLockGameObjects;

	// reference to this panel's characters toggle container transform
	public RectTransform characterTogglesContainerRect;

	// current character index
	private int _currentCharacterIndex;

	// current character data
	private CharacterData _currentCharacterData;

	// reference to character type icon sprite
	public Sprite flameTypeIcon;

	/// <summary>
	/// Each of the three type sprites is chosen by unit type in both the character view and the
	/// hero view; a type outside the three logs an error and leaves the icons unchanged.
	/// </summary>
	public Sprite frostTypeIcon;

	public Sprite natureTypeIcon;

	// reference to this panel's character type icon image components
	public Image[] characterTypeIconImages;

	// reference to this panel's character name text component
	public Text characterNameText;

	// reference to this panel's character summon rate text component
	public Text characterSummonTimeText;

	// reference to this panel's character skill description text component
	public Text characterSkillDescriptionText;

	// reference to this panel's character attributes name text components
	public Text[] characterAttributesNameTexts;

	// reference to this panel's character level one attributes text components
	public Text[] characterLevelOneAttributesTexts;

	// reference to this panel's character level two attributes text components
	public Text[] characterLevelTwoAttributesTexts;

	/// <summary>
	/// Every level-attribute array, this one included, is written at indices 0 to 8, so each needs
	/// at least nine elements in the same row order as the attribute name texts.
	/// </summary>
	public Text[] characterLevelThreeAttributesTexts;

	// reference to this panel's heroes toggle components
	public Toggle[] heroToggles;

	// reference to this panel's hero toggle lock gameobject components
	public GameObject[] heroToggleLockGameObjects;

	// reference to this panel's heroes toggle container transform
	public RectTransform heroTogglesContainerRect;

	// current hero index
	private int _currentHeroIndex;

	// current hero data
	private HeroData _currentHeroData;

	// reference to this panel's hero type icon image components
	public Image[] heroTypeIconImages;

	// reference to this panel's hero name text component
	public Text heroNameText;

	// reference to this panel's hero random weight text component
	public Text heroRandomWeightText;

	// reference to this panel's hero random weight info display button gameobject
	public GameObject heroRandomWeightUpgradeButtonGameObject;

	// reference to this panel's hero random weight upgrade quick button component
	public Button heroRandomWeightQuickUpgradeButton;

	/// <summary>
	/// One quick purchase buys this many levels. Example: at upgrade level 3 with ten table
	/// entries, entries 4 to 8 are paid for and the new weight comes from entry 8; at level 5, 5 +
	/// 5 = 10 reaches the length, so the quick button is disabled.
	/// </summary>
	private const int QUICK_UPGRADE_LEVELS = 5;

	// reference to this panel's hero random weight max label
	public GameObject heroRandomWeightMaxLabel;

	// reference to this panel's hero skill description text component
	public Text heroSkillDescriptionText;

	// reference to this panel's hero global buff description text component
	public Text heroGlobalBuffDescriptionText;

	// reference to this panel's hero attributes name text components
	public Text[] heroAttributesNameTexts;

	// reference to this panel's hero level one attributes text components
	public Text[] heroLevelOneAttributesTexts;

	// reference to this panel's hero attributes growth per level text components
	public Text[] heroAttributesGrowPerLevelTexts;

	// reference to GameDataManager
	private GameDataManager _myGameDataManager;

	// reference to UnitsDataManager
	private UnitsDataManager _myUnitsDataManager;

	// reference to HeroUpgradeDataManager
	private HeroUpgradeDataManager _myHeroUpgradeDataManager;

	// reference to ModalPanelDisplay
	private ModalPanelDisplay _myModalPanelDisplay;

	// reference to UISFXManager
	private UISFXManager _myUISFXManager;

	// reference to LanguageManager
	private LanguageManager _myLanguageManager;

	// reference to moonlight stone sprite
	public Sprite moonlightStoneSprite;

	/// <summary>
	/// Every later step here reads the singletons, so they must already be assigned when this Awake
	/// runs.
	/// </summary>
	private void Awake()
	{
		_myAnimator = GetComponent<Animator>();
		
		_myCanvasGroup = GetComponent<CanvasGroup>();
		
		_myPanelController = new PanelController(_myAnimator, _myCanvasGroup);

		// The canvas group array is indexed in parallel with the animator array, so it must be at
		// least as long; entry i of both makes up tab panel i.
		_pediaContentPanelControllers = new PanelController[pediaContentPanelAnimators.Length];

		for(int i = 0; i < _pediaContentPanelControllers.Length; ++i)
		{
			_pediaContentPanelControllers[i] = new PanelController(pediaContentPanelAnimators[i], pediaContentPanelCanvasGroups[i]);
		}

		// Tab 1 is opened first, and the tab toggles pass indices into this same controller array.
		_currentPediaContentPanelIndex = 1;
		OpenCurrentPediaContentPanel();

		_myGameDataManager = GameDataManager.singleton;
		_myUnitsDataManager = UnitsDataManager.singleton;
		_myHeroUpgradeDataManager = HeroUpgradeDataManager.singleton;
		_myModalPanelDisplay = ModalPanelDisplay.singleton;
		_myUISFXManager = UISFXManager.singleton;
		_myLanguageManager = LanguageManager.singleton;

		// Fonts are set before the localized strings are written, so the first text drawn already
		// uses the language's font.
		SetUpTextFont();

		SetUpPediaTabToggleTexts();

		SetUpCharacterAttributesNameTexts();

		SetUpHeroAttributesNameTexts();

		// Both views start on index 0 even though the lock toggles are not set until the panel is
		// opened.
		_currentCharacterIndex = 0;
		UpdateCharacterPanelContent(_currentCharacterIndex);

		_currentHeroIndex = 0;
		// The weight row reads heroUpgradeLevels from the player profile, so the profile must be
		// loaded before this Awake.
		UpdateHeroRandomWeightText(_currentHeroIndex);
		UpdateHeroPanelContent(_currentHeroIndex);
	}

	public void OpenEncyclopediaPanel()
	{
		// The toggles are rebuilt only when OpenPanel returns true, so each successful open picks
		// up any unlocks made since the last one.
		if(_myPanelController.OpenPanel())
		{
			SetUpCharacterToggles();

			// Hero toggles are built after this refresh because they read heroUpgradeLevels, where
			// -1 marks a locked hero.
			_myGameDataManager.currentPlayerProfile.UpdateHeroesAndCharactersUnlock();
			SetUpHeroToggles();
		}
	}

	public void CloseEncyclopediaPanel()
	{
		if(_myPanelController.ClosePanel())
		{}
	}

	// callback function on pedia tab toggles
	public void PediaTabToggleIsClicked(int panelIndex)
	{
		// Clicking the tab that is already open does nothing, so the panel is not closed and
		// reopened and no sound plays.
		if(panelIndex != _currentPediaContentPanelIndex)
		{
			CloseCurrentPediaContentPanel();

			_currentPediaContentPanelIndex = panelIndex;

			// The new panel opens only after the short close animation has had time to run; Invoke
			// looks up the method by its name string, so renaming OpenCurrentPediaContentPanel
			// breaks this call without a compile error.
			Invoke("OpenCurrentPediaContentPanel", PanelController.shortClosePanelAnimationDuration);

			_myUISFXManager.AButtonIsClicked();
		}
	}

	// callback function on character toggles
	public void CharacterToggleIsClicked(int characterIndex)
	{
		// The same index is ignored, so clicking the current character neither redraws nor plays
		// the click sound.
		if(characterIndex != _currentCharacterIndex)
		{
			UpdateCharacterPanelContent(characterIndex);

			_currentCharacterIndex = characterIndex;

			_myUISFXManager.AButtonIsClicked();
		}
	}

	// callback function on hero toggles
	public void HeroToggleIsClicked(int heroIndex)
	{
		if(heroIndex != _currentHeroIndex)
		{
			// Both refreshes take heroIndex directly because _currentHeroIndex is updated only
			// afterwards; the upgrade buttons read it from then on.
			UpdateHeroRandomWeightText(heroIndex);
			UpdateHeroPanelContent(heroIndex);

			_currentHeroIndex = heroIndex;

			_myUISFXManager.AButtonIsClicked();
		}
	}

	public void HeroToggleLockIsClicked(int heroIndex)
	{
		// The key is a prefix plus the index padded to two digits; for example, hero 3 reads
		// "EncyclopediaPanelDisplay_403".
		string heroUnlockRequirement = _myLanguageManager.GetString("EncyclopediaPanelDisplay_4" + heroIndex.ToString("D2"));

		ModalPanelDetails encyclopediaConfirmationModalPanelDetails = new ModalPanelDetails();
		
		encyclopediaConfirmationModalPanelDetails.question = heroUnlockRequirement;
		
		// The modal only informs the player, so its single confirm action just closes it.
		encyclopediaConfirmationModalPanelDetails.confirmAction += CloseModalPanel;

		_myModalPanelDisplay.PopUpModalPanel(encyclopediaConfirmationModalPanelDetails);

		_myUISFXManager.AToggleIsClicked();
	}

	public void CharacterToggleLockIsClicked(int characterIndex)
	{
		// For example, character 12 reads the key "EncyclopediaPanelDisplay_512".
		string characterUnlockRequirement = _myLanguageManager.GetString("EncyclopediaPanelDisplay_5" + characterIndex.ToString("D2"));

		ModalPanelDetails encyclopediaConfirmationModalPanelDetails = new ModalPanelDetails();
		
		encyclopediaConfirmationModalPanelDetails.question = characterUnlockRequirement;
		
		encyclopediaConfirmationModalPanelDetails.confirmAction += CloseModalPanel;

		_myModalPanelDisplay.PopUpModalPanel(encyclopediaConfirmationModalPanelDetails);

		_myUISFXManager.AToggleIsClicked();
	}

	// hero random weight upgrade button is clicked
	public void HeroRandomWeightUpgradeButtonIsClicked()
	{
		PlayerProfile currentPlayerProfile = _myGameDataManager.currentPlayerProfile;
		// Upgrade levels index straight into the per-hero table. Example: at level 2 the current
		// entry is 2, and the next entry, 3, supplies the new weight and the price. The button is
		// shown only while level + 1 is inside the table, which keeps the next index in range.
		HeroUpgradeInfoSingleLevel[] heroUpgradeInfoSingleLevelArray = _myHeroUpgradeDataManager.heroUpgradeDataArray[_currentHeroIndex].heroUpgradeInfoSingleLevelArray;

		// current random weights
		HeroUpgradeInfoSingleLevel heroCurrentWeightsUpgradeInfo = heroUpgradeInfoSingleLevelArray[currentPlayerProfile.heroUpgradeLevels[_currentHeroIndex]];

		// after upgrade random weights
		HeroUpgradeInfoSingleLevel heroNextWeightsUpgradeInfo = heroUpgradeInfoSingleLevelArray[currentPlayerProfile.heroUpgradeLevels[_currentHeroIndex] + 1];

		// player has enough moonlight stones to upgrade
		if(currentPlayerProfile.moonlightStone >= heroNextWeightsUpgradeInfo.upgradeCost)
		{
			ModalPanelDetails randomWeightsUpgradeConfirmationModalPanelDetails = new ModalPanelDetails();
			// The format arguments are, in order, the localized hero name, the current weight, the
			// next weight, the cost and the current balance; the shortfall text below receives the
			// same five in the same order.
			randomWeightsUpgradeConfirmationModalPanelDetails.question = string.Format(_myLanguageManager.GetString("EncyclopediaPanelDisplay_301"), 
				_myLanguageManager.GetString(_currentHeroData.heroName),
				heroCurrentWeightsUpgradeInfo.randomWeight,
				heroNextWeightsUpgradeInfo.randomWeight,
				heroNextWeightsUpgradeInfo.upgradeCost,
				currentPlayerProfile.moonlightStone);
			// UpgradeHeroRandomWeight reads _currentHeroIndex when the confirm button fires, not
			// when this modal opens.
			randomWeightsUpgradeConfirmationModalPanelDetails.confirmAction += delegate { UpgradeHeroRandomWeight(1); };
			randomWeightsUpgradeConfirmationModalPanelDetails.cancelAction += CloseModalPanel;
			randomWeightsUpgradeConfirmationModalPanelDetails.sprite = moonlightStoneSprite;
			randomWeightsUpgradeConfirmationModalPanelDetails.spriteSize = new Vector2(240, 240);

			_myModalPanelDisplay.PopUpModalPanel(randomWeightsUpgradeConfirmationModalPanelDetails);
		}
		// player lacks moonlight stones to upgrade
		else
		{
			// When the player cannot afford it, the modal offers no purchase: its only action
			// closes it, and no cancel action is set.
			ModalPanelDetails randomWeightsUpgradeConfirmationModalPanelDetails = new ModalPanelDetails();
			randomWeightsUpgradeConfirmationModalPanelDetails.question = string.Format(_myLanguageManager.GetString("EncyclopediaPanelDisplay_302"), 
				_myLanguageManager.GetString(_currentHeroData.heroName),
				heroCurrentWeightsUpgradeInfo.randomWeight,
				heroNextWeightsUpgradeInfo.randomWeight,
				heroNextWeightsUpgradeInfo.upgradeCost,
				currentPlayerProfile.moonlightStone);
			randomWeightsUpgradeConfirmationModalPanelDetails.confirmAction += CloseModalPanel;
			randomWeightsUpgradeConfirmationModalPanelDetails.sprite = moonlightStoneSprite;
			randomWeightsUpgradeConfirmationModalPanelDetails.spriteSize = new Vector2(240, 240);

			_myModalPanelDisplay.PopUpModalPanel(randomWeightsUpgradeConfirmationModalPanelDetails);
		}

		// The click sound plays on both paths, after the modal is requested.
		_myUISFXManager.AButtonIsClicked();
	}

	// hero random weight quick upgrade button is clicked
	public void HeroRandomWeightQuickUpgradeButtonIsClicked()
	{
		PlayerProfile currentPlayerProfile = _myGameDataManager.currentPlayerProfile;
		HeroUpgradeInfoSingleLevel[] heroUpgradeInfoSingleLevelArray = _myHeroUpgradeDataManager.heroUpgradeDataArray[_currentHeroIndex].heroUpgradeInfoSingleLevelArray;

		// The price is the sum of the next five entries' costs. Example: at level 2, entries 3, 4,
		// 5, 6 and 7 are added. The button is interactable only while level + 5 is inside the
		// table, which keeps each index in range.
		int totalUpgradeCost = 0;
		for(int i = 0; i < QUICK_UPGRADE_LEVELS; ++i)
		{
			totalUpgradeCost += heroUpgradeInfoSingleLevelArray[currentPlayerProfile.heroUpgradeLevels[_currentHeroIndex] + 1 + i].upgradeCost;
		}

		// player has enough moonlight stones to upgrade
		if(currentPlayerProfile.moonlightStone >= totalUpgradeCost)
		{
			ModalPanelDetails randomWeightsUpgradeConfirmationModalPanelDetails = new ModalPanelDetails();
			randomWeightsUpgradeConfirmationModalPanelDetails.question = string.Format(_myLanguageManager.GetString("EncyclopediaPanelDisplay_301"), 
				_myLanguageManager.GetString(_currentHeroData.heroName),
				heroUpgradeInfoSingleLevelArray[currentPlayerProfile.heroUpgradeLevels[_currentHeroIndex]].randomWeight,
				heroUpgradeInfoSingleLevelArray[currentPlayerProfile.heroUpgradeLevels[_currentHeroIndex] + QUICK_UPGRADE_LEVELS].randomWeight,
				totalUpgradeCost,
				currentPlayerProfile.moonlightStone);
			// The lambda passes five levels, so one confirmation buys the whole batch priced
			// above.
			randomWeightsUpgradeConfirmationModalPanelDetails.confirmAction += delegate { UpgradeHeroRandomWeight(QUICK_UPGRADE_LEVELS); };
			randomWeightsUpgradeConfirmationModalPanelDetails.cancelAction += CloseModalPanel;
			randomWeightsUpgradeConfirmationModalPanelDetails.sprite = moonlightStoneSprite;
			randomWeightsUpgradeConfirmationModalPanelDetails.spriteSize = new Vector2(240, 240);

			_myModalPanelDisplay.PopUpModalPanel(randomWeightsUpgradeConfirmationModalPanelDetails);
		}
		// player lacks moonlight stones to upgrade
		else
		{
			ModalPanelDetails randomWeightsUpgradeConfirmationModalPanelDetails = new ModalPanelDetails();
			randomWeightsUpgradeConfirmationModalPanelDetails.question = string.Format(_myLanguageManager.GetString("EncyclopediaPanelDisplay_302"), 
				_myLanguageManager.GetString(_currentHeroData.heroName),
				heroUpgradeInfoSingleLevelArray[currentPlayerProfile.heroUpgradeLevels[_currentHeroIndex]].randomWeight,
				heroUpgradeInfoSingleLevelArray[currentPlayerProfile.heroUpgradeLevels[_currentHeroIndex] + QUICK_UPGRADE_LEVELS].randomWeight,
				totalUpgradeCost,
				currentPlayerProfile.moonlightStone);
			randomWeightsUpgradeConfirmationModalPanelDetails.confirmAction += CloseModalPanel;
			randomWeightsUpgradeConfirmationModalPanelDetails.sprite = moonlightStoneSprite;
			randomWeightsUpgradeConfirmationModalPanelDetails.spriteSize = new Vector2(240, 240);

			_myModalPanelDisplay.PopUpModalPanel(randomWeightsUpgradeConfirmationModalPanelDetails);
		}

		_myUISFXManager.AButtonIsClicked();
	}

	/// <summary>
	/// This private method runs only from Awake, so every listed text takes the font that is
	/// current at that moment.
	/// </summary>
	private void SetUpTextFont()
	{
		for(int i = 0; i < pediaTabToggleTexts.Length; ++i)
		{
			pediaTabToggleTexts[i].font = _myLanguageManager.currentFont;
		}

		characterNameText.font = _myLanguageManager.currentFont;
		characterSummonTimeText.font = _myLanguageManager.currentFont;
		characterSkillDescriptionText.font = _myLanguageManager.currentFont;

		for(int i = 0; i < characterAttributesNameTexts.Length; ++i)
		{
			characterAttributesNameTexts[i].font = _myLanguageManager.currentFont;
		}

		for(int i = 0; i < characterLevelOneAttributesTexts.Length; ++i)
		{
			characterLevelOneAttributesTexts[i].font = _myLanguageManager.currentFont;
		}

		for(int i = 0; i < characterLevelTwoAttributesTexts.Length; ++i)
		{
			characterLevelTwoAttributesTexts[i].font = _myLanguageManager.currentFont;
		}

		for(int i = 0; i < characterLevelThreeAttributesTexts.Length; ++i)
		{
			characterLevelThreeAttributesTexts[i].font = _myLanguageManager.currentFont;
		}

		heroNameText.font = _myLanguageManager.currentFont;
		heroRandomWeightText.font = _myLanguageManager.currentFont;
		heroSkillDescriptionText.font = _myLanguageManager.currentFont;
		heroGlobalBuffDescriptionText.font = _myLanguageManager.currentFont;

		for(int i = 0; i < heroAttributesNameTexts.Length; ++i)
		{
			heroAttributesNameTexts[i].font = _myLanguageManager.currentFont;
		}

		for(int i = 0; i < heroLevelOneAttributesTexts.Length; ++i)
		{
			heroLevelOneAttributesTexts[i].font = _myLanguageManager.currentFont;
		}

		for(int i = 0; i < heroAttributesGrowPerLevelTexts.Length; ++i)
		{
			heroAttributesGrowPerLevelTexts[i].font = _myLanguageManager.currentFont;
		}
	}
	
	private void SetUpPediaTabToggleTexts()
	{
		for(int i = 0; i < pediaTabToggleTexts.Length; ++i)
		{
			// For example, tab 0 reads "EncyclopediaPanelDisplay_001" and tab 1 reads
			// "EncyclopediaPanelDisplay_002"; the number is not zero-padded, so a tenth tab would
			// read "..._0010".
			pediaTabToggleTexts[i].text = _myLanguageManager.GetString("EncyclopediaPanelDisplay_00" + (i + 1).ToString());
		}
	}
	
	private void SetUpCharacterAttributesNameTexts()
	{
		for(int i = 0; i < characterAttributesNameTexts.Length; ++i)
		{
			// Rows map to keys "EncyclopediaPanelDisplay_101" upward, in the same row order that
			// UpdateCharacterPanelContent writes the values.
			characterAttributesNameTexts[i].text = _myLanguageManager.GetString("EncyclopediaPanelDisplay_10" + (i + 1).ToString());
		}
	}
	
	private void SetUpHeroAttributesNameTexts()
	{
		for(int i = 0; i < heroAttributesNameTexts.Length; ++i)
		{
			// Rows map to keys "EncyclopediaPanelDisplay_201" upward, matching the row order in
			// UpdateHeroPanelContent.
			heroAttributesNameTexts[i].text = _myLanguageManager.GetString("EncyclopediaPanelDisplay_20" + (i + 1).ToString());
		}
	}

	private void SetUpCharacterToggles()
	{
		for(int i = 0; i < characterToggles.Length; ++i)
		{
			// charactersUnlocked is indexed once per toggle, so it must have at least as many
			// entries as there are toggles; a locked toggle cannot be selected and shows its lock
			// object.
			if(_myGameDataManager.currentPlayerProfile.charactersUnlocked[i])
			{
				characterToggles[i].interactable = true;
				characterToggleLockGameObjects[i].SetActive(false);
			}
			else
			{
				characterToggles[i].interactable = false;
				characterToggleLockGameObjects[i].SetActive(true);
			}
		}

		// Each toggle gets 300 units of height, so six toggles make the container 1800 tall;
		// resetting anchoredPosition moves the list back to its origin on every open.
		characterTogglesContainerRect.sizeDelta = new Vector2(0, characterToggles.Length * 300);
        characterTogglesContainerRect.anchoredPosition = Vector2.zero;
	}

	private void SetUpHeroToggles()
	{
		for(int i = 0; i < heroToggles.Length; ++i)
		{
			// An upgrade level of -1 is the locked marker; any other level makes the hero
			// selectable.
			if(_myGameDataManager.currentPlayerProfile.heroUpgradeLevels[i] == -1)
			{
				heroToggles[i].interactable = false;
				heroToggleLockGameObjects[i].SetActive(true);
			}
			else
			{
				heroToggles[i].interactable = true;
				heroToggleLockGameObjects[i].SetActive(false);
			}
		}

		heroTogglesContainerRect.sizeDelta = new Vector2(0f, heroToggles.Length * 300);
        heroTogglesContainerRect.anchoredPosition = Vector2.zero;
	}

	// close current pedia content panel
	private void CloseCurrentPediaContentPanel()
	{
		// The closed controller is the one at the old index, so this must run before the index is
		// changed.
		_pediaContentPanelControllers[_currentPediaContentPanelIndex].ClosePanel();
	}

	// open current pedia content panel
	private void OpenCurrentPediaContentPanel()
	{
		// This is a separate parameterless method so that Invoke can call it by name after the
		// close delay.
		_pediaContentPanelControllers[_currentPediaContentPanelIndex].OpenPanel();
	}

	// update character info display text
	private void UpdateCharacterPanelContent(int characterIndex)
	{
		// The record is looked up by the clicked index, so toggle order must match the order of
		// characterDataArray.
		_currentCharacterData = _myUnitsDataManager.characterDataArray[characterIndex];

		switch(_currentCharacterData.unitType)
		{
			case UnitType.Flame:
				UpdateCharacterTypeIconImages(flameTypeIcon);
				break;
			case UnitType.Frost:
				UpdateCharacterTypeIconImages(frostTypeIcon);
				break;
			case UnitType.Nature:
				UpdateCharacterTypeIconImages(natureTypeIcon);
				break;
			default:
				// An unmatched type logs an error and leaves the icons showing the previous unit's
				// type.
				Debug.LogError("There is something wrong!");
				break;
		}
		characterNameText.text = _myLanguageManager.GetString(_currentCharacterData.characterName);
		// The localized suffix is concatenated directly after the number, with no space added
		// here.
		characterSummonTimeText.text = _currentCharacterData.summonRate + _myLanguageManager.GetString("EncyclopediaPanelDisplay_003");
		characterSkillDescriptionText.text = _myLanguageManager.GetString(_currentCharacterData.skillDescriptionString);

		// Rows 0 to 8 are level, cost, max health, regeneration, armor, move speed, damage, range
		// and attack speed; the same order repeats for levels two and three.
		characterLevelOneAttributesTexts[0].text = _currentCharacterData.levelOneAttributes.level.ToString();
		characterLevelOneAttributesTexts[1].text = _currentCharacterData.levelOneAttributes.cost.ToString();
		characterLevelOneAttributesTexts[2].text = _currentCharacterData.levelOneAttributes.maxHealth.ToString();
		characterLevelOneAttributesTexts[3].text = _currentCharacterData.levelOneAttributes.healthRegeneration.ToString();
		characterLevelOneAttributesTexts[4].text = _currentCharacterData.levelOneAttributes.armor.ToString();
		characterLevelOneAttributesTexts[5].text = _currentCharacterData.levelOneAttributes.moveSpeed.ToString();
		characterLevelOneAttributesTexts[6].text = _currentCharacterData.levelOneAttributes.attackDamage.ToString();
		characterLevelOneAttributesTexts[7].text = _currentCharacterData.levelOneAttributes.attackRange.ToString();
		characterLevelOneAttributesTexts[8].text = _currentCharacterData.levelOneAttributes.attackSpeed.ToString();

		characterLevelTwoAttributesTexts[0].text = _currentCharacterData.levelTwoAttributes.level.ToString();
		characterLevelTwoAttributesTexts[1].text = _currentCharacterData.levelTwoAttributes.cost.ToString();
		characterLevelTwoAttributesTexts[2].text = _currentCharacterData.levelTwoAttributes.maxHealth.ToString();
		characterLevelTwoAttributesTexts[3].text = _currentCharacterData.levelTwoAttributes.healthRegeneration.ToString();
		characterLevelTwoAttributesTexts[4].text = _currentCharacterData.levelTwoAttributes.armor.ToString();
		characterLevelTwoAttributesTexts[5].text = _currentCharacterData.levelTwoAttributes.moveSpeed.ToString();
		characterLevelTwoAttributesTexts[6].text = _currentCharacterData.levelTwoAttributes.attackDamage.ToString();
		characterLevelTwoAttributesTexts[7].text = _currentCharacterData.levelTwoAttributes.attackRange.ToString();
		characterLevelTwoAttributesTexts[8].text = _currentCharacterData.levelTwoAttributes.attackSpeed.ToString();

		characterLevelThreeAttributesTexts[0].text = _currentCharacterData.levelThreeAttributes.level.ToString();
		characterLevelThreeAttributesTexts[1].text = _currentCharacterData.levelThreeAttributes.cost.ToString();
		characterLevelThreeAttributesTexts[2].text = _currentCharacterData.levelThreeAttributes.maxHealth.ToString();
		characterLevelThreeAttributesTexts[3].text = _currentCharacterData.levelThreeAttributes.healthRegeneration.ToString();
		characterLevelThreeAttributesTexts[4].text = _currentCharacterData.levelThreeAttributes.armor.ToString();
		characterLevelThreeAttributesTexts[5].text = _currentCharacterData.levelThreeAttributes.moveSpeed.ToString();
		characterLevelThreeAttributesTexts[6].text = _currentCharacterData.levelThreeAttributes.attackDamage.ToString();
		characterLevelThreeAttributesTexts[7].text = _currentCharacterData.levelThreeAttributes.attackRange.ToString();
		characterLevelThreeAttributesTexts[8].text = _currentCharacterData.levelThreeAttributes.attackSpeed.ToString();
	}
	
	private void UpdateCharacterTypeIconImages(Sprite newSprite)
	{
		for(int i = 0; i < characterTypeIconImages.Length; ++i)
		{
			// Every image gets the same sprite, so several places on the panel show one type icon
			// at once.
			characterTypeIconImages[i].sprite = newSprite;
		}
	}

	private void UpdateHeroRandomWeightText(int heroIndex)
	{
		PlayerProfile currentPlayerProfile = _myGameDataManager.currentPlayerProfile;
		// The number shown comes from the player's stored weights, not from the upgrade table.
		heroRandomWeightText.text = currentPlayerProfile.heroRandomWeights[heroIndex].ToString();

		// hero's random weights are at max
		if(currentPlayerProfile.heroUpgradeLevels[heroIndex] + 1 >= _myHeroUpgradeDataManager.heroUpgradeDataArray[heroIndex].heroUpgradeInfoSingleLevelArray.Length)
		{
			heroRandomWeightUpgradeButtonGameObject.SetActive(false);
			heroRandomWeightQuickUpgradeButton.gameObject.SetActive(false);
			heroRandomWeightMaxLabel.SetActive(true);
		}
		// hero's random weights are not at max
		else
		{
			heroRandomWeightUpgradeButtonGameObject.SetActive(true);
			heroRandomWeightQuickUpgradeButton.gameObject.SetActive(true);
			heroRandomWeightMaxLabel.SetActive(false);

			// The quick button stays visible but is disabled when five more levels do not fit.
			// Example: with ten entries, level 4 gives 9, which is enabled and buys entries 5 to
			// 9, while level 5 gives 10, which is disabled.
			if(currentPlayerProfile.heroUpgradeLevels[heroIndex] + QUICK_UPGRADE_LEVELS >= _myHeroUpgradeDataManager.heroUpgradeDataArray[heroIndex].heroUpgradeInfoSingleLevelArray.Length)
			{
				heroRandomWeightQuickUpgradeButton.interactable = false;
			}
			else
			{
				heroRandomWeightQuickUpgradeButton.interactable = true;
			}
		}
	}

	// update hero info display text
	private void UpdateHeroPanelContent(int heroIndex)
	{
		// This is indexed like the toggles, so hero toggle order must match heroDataArray.
		_currentHeroData = _myUnitsDataManager.heroDataArray[heroIndex];
		
		switch(_currentHeroData.unitType)
		{
			case UnitType.Flame:
				UpdateHeroTypeIconImages(flameTypeIcon);
				break;
			case UnitType.Frost:
				UpdateHeroTypeIconImages(frostTypeIcon);
				break;
			case UnitType.Nature:
				UpdateHeroTypeIconImages(natureTypeIcon);
				break;
			default:
				Debug.LogError("There is something wrong!");
				break;
		}

		heroNameText.text = _myLanguageManager.GetString(_currentHeroData.heroName);
		heroSkillDescriptionText.text = _myLanguageManager.GetString(_currentHeroData.skillDescriptionString);
		heroGlobalBuffDescriptionText.text = _myLanguageManager.GetString(_currentHeroData.globalBuffDescriptionString);

		// The level row is fixed at "1", and its growth is fixed at "+1" below, instead of being
		// read from the data.
		heroLevelOneAttributesTexts[0].text = "1";
		heroLevelOneAttributesTexts[1].text = _currentHeroData.levelOneAttributes.reviveTime.ToString();
		heroLevelOneAttributesTexts[2].text = _currentHeroData.levelOneAttributes.maxHealth.ToString();
		heroLevelOneAttributesTexts[3].text = _currentHeroData.levelOneAttributes.healthRegeneration.ToString();
		heroLevelOneAttributesTexts[4].text = _currentHeroData.levelOneAttributes.armor.ToString();
		heroLevelOneAttributesTexts[5].text = _currentHeroData.levelOneAttributes.moveSpeed.ToString();
		heroLevelOneAttributesTexts[6].text = _currentHeroData.levelOneAttributes.attackDamage.ToString();
		heroLevelOneAttributesTexts[7].text = _currentHeroData.levelOneAttributes.attackRange.ToString();
		heroLevelOneAttributesTexts[8].text = _currentHeroData.levelOneAttributes.attackSpeed.ToString();

		heroAttributesGrowPerLevelTexts[0].text = "+1";
		// Each row calls the int or float overload, whichever matches that field's declared type.
		heroAttributesGrowPerLevelTexts[1].text = DisplayGrowPerLevelText(_currentHeroData.attributesGrowPerLevel.reviveTime);
		heroAttributesGrowPerLevelTexts[2].text = DisplayGrowPerLevelText(_currentHeroData.attributesGrowPerLevel.maxHealth);
		heroAttributesGrowPerLevelTexts[3].text = DisplayGrowPerLevelText(_currentHeroData.attributesGrowPerLevel.healthRegeneration);
		heroAttributesGrowPerLevelTexts[4].text = DisplayGrowPerLevelText(_currentHeroData.attributesGrowPerLevel.armor);
		heroAttributesGrowPerLevelTexts[5].text = DisplayGrowPerLevelText(_currentHeroData.attributesGrowPerLevel.moveSpeed);
		heroAttributesGrowPerLevelTexts[6].text = DisplayGrowPerLevelText(_currentHeroData.attributesGrowPerLevel.attackDamage);
		heroAttributesGrowPerLevelTexts[7].text = DisplayGrowPerLevelText(_currentHeroData.attributesGrowPerLevel.attackRange);
		heroAttributesGrowPerLevelTexts[8].text = DisplayGrowPerLevelText(_currentHeroData.attributesGrowPerLevel.attackSpeed);
	}

	// change hero panel type icons related details
	private void UpdateHeroTypeIconImages(Sprite newSprite)
	{
		for(int i = 0; i < heroTypeIconImages.Length; ++i)
		{
			heroTypeIconImages[i].sprite = newSprite;
		}
	}

	/// <summary>
	/// Positive values get a leading plus, zero shows "-", and negatives keep their own minus sign.
	/// Examples: 0.5 gives "+0.5", 0 gives "-", and -1.5 gives "-1.5". float.ToString follows the
	/// current culture, so the decimal separator may be a comma.
	/// </summary>
	private string DisplayGrowPerLevelText(float myFloat)
	{
		if(myFloat > 0f)
		{
			return "+" + myFloat.ToString();
		}
		else if(myFloat == 0f)
		{
			return "-";
		}
		else
		{
			return myFloat.ToString();
		}
	}

	/// <summary>
	/// This follows the same rule for integers: 3 gives "+3", 0 gives "-", and -2 gives "-2".
	/// </summary>
	private string DisplayGrowPerLevelText(int myInt)
	{
		if(myInt > 0)
		{
			return "+" + myInt.ToString();
		}
		else if(myInt == 0)
		{
			return "-";
		}
		else
		{
			return myInt.ToString();
		}
	}

	// upgrade current hero's random weight
	private void UpgradeHeroRandomWeight(int upgradeLevels)
	{
		// close modal panel
		if(_myModalPanelDisplay.modalPanelController.ClosePanel())
		{
			// is able to upgrade
			_myGameDataManager.currentPlayerProfile.UpgradeHeroRandomWeight(_currentHeroIndex, upgradeLevels);

			// Only the weight row and its buttons are redrawn, because the rest of the hero view
			// does not depend on upgrade level; the new level can move the hero to max or disable
			// the quick button.
			UpdateHeroRandomWeightText(_currentHeroIndex);
		}
	}

	// close modalpanel
	private void CloseModalPanel()
	{
		// The result of ClosePanel is ignored here, because no follow-up step depends on it.
		_myModalPanelDisplay.modalPanelController.ClosePanel();
	}
}
