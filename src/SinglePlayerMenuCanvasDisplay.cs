/*
 * Controls the single-player menu canvas, switching between the start, story mode and challenge
 * mode panels, each through its own PanelController, and hands off to the child encyclopedia and
 * shop displays. Start applies the current font, fades out the loading screen and picks the first
 * panel from flags left on the story and challenge mode managers, clearing each flag after use.
 * Transitions close the current panel, then use Invoke to open the next one after the long close
 * animation duration, so the method names passed as strings must match. The challenge panel shows
 * rank, awards, daily award state and moonlight stones, and modal pop-ups explain items or confirm
 * the daily award.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class SinglePlayerMenuCanvasDisplay : MonoBehaviour {
	/// <summary>
	/// Awake wraps each panel's Animator and CanvasGroup pair in a PanelController.
	/// </summary>
	public Animator startPanelAnimator;
	public CanvasGroup startPanelCanvasGroup;

	public Animator storyModePanelAnimator;
	public CanvasGroup storyModePanelCanvasGroup;

	public Animator challengeModePanelAnimator;
	public CanvasGroup challengeModePanelCanvasGroup;

	private PanelController _startPanelController;
	private PanelController _storyModePanelController;
	private PanelController _challengeModePanelController;

	// references:
	private EncyclopediaPanelDisplay _myEncyclopediaPanelDisplay;
	private ShopPanelDisplay _myShopPanelDisplay;
	// other managers:
	private GameDataManager _myGameDataManager;
	private StoryModeManager _myStoryModeManager;
	private ChallengeModeManager _myChallengeModeManager;
	private DailyAwardManager _myDailyAwardManager;
	private ModalPanelDisplay _myModalPanelDisplay;
	private SceneLoadingCanvasDisplay _mySceneLoadingCanvasDisplay;
	private ShopDataManager _myShopDataManager;
	private UISFXManager _myUISFXManager;
	private LanguageManager _myLanguageManager;

	/// <summary>
	/// storyModeStageTexts is indexed in step with storyModeStageButtons, so it needs at least as
	/// many entries.
	/// </summary>
	public Button[] storyModeStageButtons;
	public Text[] storyModeStageTexts;

	/// <summary>
	/// Star and moon icons that display the challenge rank; UpdateChallengeModePanel decides how
	/// many are shown.
	/// </summary>
	public GameObject[] rankStars;
	public GameObject[] rankMoons;
	public Text victoryAwardContentText;
	public Text promotionContentText;
	public GameObject promotionLine;
	public GameObject promotionUnderscore;
	public GameObject dailyAwardButtonGameObject;
	public GameObject doubleAwardBadgeGameObject;
	public Text moonlightStoneAmountText;

	void Awake(){
		_startPanelController = new PanelController(startPanelAnimator, startPanelCanvasGroup);
		_storyModePanelController = new PanelController(storyModePanelAnimator, storyModePanelCanvasGroup);
		_challengeModePanelController = new PanelController(challengeModePanelAnimator, challengeModePanelCanvasGroup);

		// Found among the children in Awake. The shop display in turn finds this component as its
		// parent, so the two link up without inspector references.
		_myEncyclopediaPanelDisplay = GetComponentInChildren<EncyclopediaPanelDisplay>();
		_myShopPanelDisplay = GetComponentInChildren<ShopPanelDisplay>();
	}

	#region - scene start -
	// Use this for initialization
	void Start () {
		_myGameDataManager = GameDataManager.singleton;
		_myStoryModeManager = StoryModeManager.singleton;
		_myChallengeModeManager = ChallengeModeManager.singleton;
		_myDailyAwardManager = DailyAwardManager.singleton;
		_myModalPanelDisplay = ModalPanelDisplay.singleton;
		_mySceneLoadingCanvasDisplay = SceneLoadingCanvasDisplay.singleton;
		_myShopDataManager = ShopDataManager.singleton;
		_myUISFXManager = UISFXManager.singleton;
		_myLanguageManager = LanguageManager.singleton;

		victoryAwardContentText.font = _myLanguageManager.currentFont;
		promotionContentText.font = _myLanguageManager.currentFont;
		moonlightStoneAmountText.font = _myLanguageManager.currentFont;
		for(int i = 0; i < storyModeStageTexts.Length; i ++){
			storyModeStageTexts[i].font = _myLanguageManager.currentFont;
		}

		_mySceneLoadingCanvasDisplay.DelayedFadeOut();
		OpenPanelOnSceneLoaded();
	}

	/// <summary>
	/// Flags are checked in priority order: story mode first, then challenge mode, otherwise the
	/// start panel. Each flag is reset after use, so a later load of this scene falls back to the
	/// start panel unless a flag is set again.
	/// </summary>
	private void OpenPanelOnSceneLoaded(){
		if(_myStoryModeManager.openStoryModePanel){
			OpenStoryModePanel();
			_myStoryModeManager.openStoryModePanel = false;
			// The post-game manga starts only when arriving back at story mode.
			_myStoryModeManager.StartPostGameManga();
		}
		else if(_myChallengeModeManager.openChallengeModePanel){
			OpenChallengeModePanel();
			_myChallengeModeManager.openChallengeModePanel = false;
			// The promotion window appears only when justBePromoted is set, and the flag is then
			// cleared so the window shows once.
			if(_myChallengeModeManager.justBePromoted){
				PopUpPromotionWindow();
				_myChallengeModeManager.justBePromoted = false;
			}
		}
		else
			OpenStartPanel();
	}
	#endregion

	#region - Start Panel -
	public void StoryModeButtonIsClicked(){
		// ClosePanel returning true gates both the sound and the delayed open, so a click that
		// does not close the panel does nothing.
		if(_startPanelController.ClosePanel()){
			Invoke("OpenStoryModePanel", PanelController.longClosePanelAnimationDuration);
			_myUISFXManager.AButtonIsClicked();
		}
	}

	public void ChallengeModeButtonIsClicked(){
		if(_startPanelController.ClosePanel()){
			Invoke("OpenChallengeModePanel", PanelController.longClosePanelAnimationDuration);
			_myUISFXManager.AButtonIsClicked();
		}
	}

	public void EncyclopediaButtonIsClicked(){
		_myEncyclopediaPanelDisplay.OpenEncyclopediaPanel();
		_myUISFXManager.AButtonIsClicked();
	}

	/// <summary>
	/// The scene load waits fadeInDuration so the fade completes first; LaunchMainMenuScene is
	/// called by name through Invoke.
	/// </summary>
	public void ReturnToMainMenuButtonIsClicked(){
		_mySceneLoadingCanvasDisplay.FadeIn();
		_myUISFXManager.AButtonIsClicked();
		Invoke("LaunchMainMenuScene", _mySceneLoadingCanvasDisplay.fadeInDuration);
	}

	private void LaunchMainMenuScene(){
		SceneManager.LoadScene("Menu_Main");
	}
	#endregion

	#region - Story Mode Panel -
	private void OpenStartPanel(){
		_startPanelController.OpenPanel();
	}

	/// <summary>
	/// stageIndex comes from the button's click event and passes straight to the story mode
	/// manager.
	/// </summary>
	public void StageButtonIsClicked(int stageIndex){
		_myStoryModeManager.StoryStageStart(stageIndex);
		_myUISFXManager.AButtonIsClicked();
	}

	public void ReturnToSPButtonOnSMPIsClicked(){
		if(_storyModePanelController.ClosePanel()){
			Invoke("OpenStartPanel", PanelController.longClosePanelAnimationDuration);
			_myUISFXManager.AButtonIsClicked();
		}
	}

	private void OpenStoryModePanel(){
		_storyModePanelController.OpenPanel();
		UpdateStoryModePanel();
	}

	/// <summary>
	/// Unlocks stages up to one past the player's progress, capped by the button count. Example:
	/// progress 2 with 5 buttons gives stageCount 3, so buttons 0 to 2 are enabled and 3 to 4 are
	/// locked. Progress 0 still unlocks stage 0.
	/// </summary>
	private void UpdateStoryModePanel(){
		// enable buttons
		int stageCount = Mathf.Min(_myGameDataManager.currentPlayerProfile.singlePlayerProgress + 1, storyModeStageButtons.Length);
		for (int i = 0; i < stageCount; i ++) {
			storyModeStageButtons[i].interactable = true;
			// Each label key adds 3 to the index and zero-pads it to two digits after the
			// "SinglePlayerMenuCanvas_2" prefix. Index 0 gives "SinglePlayerMenuCanvas_203" and
			// index 7 gives "SinglePlayerMenuCanvas_210".
			storyModeStageTexts [i].text = _myLanguageManager.GetString (string.Format ("SinglePlayerMenuCanvas_2{0:D2}", i + 3));
		}
		for (int i = stageCount; i < storyModeStageButtons.Length; i ++) {
			storyModeStageButtons [i].interactable = false;
			// All locked stages share one label.
			storyModeStageTexts [i].text = _myLanguageManager.GetString ("SinglePlayerMenuCanvas_202");
		}
	}
	#endregion

	#region - Challenge Mode Panel -
	/// <summary>
	/// Unlike the panel transitions, this one waits on the loading fade, and StartChallenge is
	/// invoked by name.
	/// </summary>
	public void StartChallengeButtonIsClicked(){
		_mySceneLoadingCanvasDisplay.FadeIn();
		Invoke ("StartChallenge", _mySceneLoadingCanvasDisplay.fadeInDuration);
		_myUISFXManager.AButtonIsClicked();
	}

	public void ShopButtonIsClicked(){
		if(_challengeModePanelController.ClosePanel()){
			Invoke("OpenShopPanel", PanelController.longClosePanelAnimationDuration);
			_myUISFXManager.AButtonIsClicked();
		}
	}

	public void ReturnToSPButtonOnCMPIsClicked(){
		if(_challengeModePanelController.ClosePanel()){
			Invoke("OpenStartPanel", PanelController.longClosePanelAnimationDuration);
			_myUISFXManager.AButtonIsClicked();
		}
	}

	/// <summary>
	/// A required-wins count of zero or less means the award can be claimed now, so the modal
	/// offers it with GetDailyAward as its confirm action. Otherwise the modal only informs, using
	/// one string for a single win and another for several.
	/// </summary>
	public void DailyAwardButtonIsClicked(){
		int winsRequired = _myDailyAwardManager.myDailyAwardData.ChallengeWinRequired();
		if(winsRequired <= 0){
			_myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails{
				question = string.Format(_myLanguageManager.GetString("SinglePlayerMenuCanvas_006"), _myDailyAwardManager.myDailyAwardData.AwardAmount()),
				confirmAction = GetDailyAward
			});
		}
		else{
			if(winsRequired == 1){
				_myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails{
					question = string.Format(_myLanguageManager.GetString("SinglePlayerMenuCanvas_007"), winsRequired),
					confirmAction = CloseModalPanel
				});
			}
			else
				_myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails{
					question = string.Format(_myLanguageManager.GetString("SinglePlayerMenuCanvas_008"), winsRequired),
					confirmAction = CloseModalPanel
				});
		}
		_myUISFXManager.AButtonIsClicked();
	}

	public void MoonlightStonePanelIsClicked(){
		_myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails{
			question = _myLanguageManager.GetString("SinglePlayerMenuCanvas_001"),
			confirmAction = CloseModalPanel
		});
		_myUISFXManager.AToggleIsClicked();
	}

	public void DoubleAwardBadgeImageIsClicked(){
		_myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails{
			question = _myLanguageManager.GetString("SinglePlayerMenuCanvas_002"),
			confirmAction = CloseModalPanel
		});
		_myUISFXManager.AToggleIsClicked();
	}

	/// <summary>
	/// Public because ShopPanelDisplay calls back here after its own close. The contents refresh
	/// only when OpenPanel reports success.
	/// </summary>
	public void OpenChallengeModePanel(){
		if(_challengeModePanelController.OpenPanel()){
			UpdateChallengeModePanel();
		}
	}

	private void UpdateChallengeModePanel(){
		// difficultyLevel plus one is split into moons worth five and leftover stars. Level 6
		// gives 7, so 2 stars and 1 moon; level 4 gives 5, so 0 stars and 1 moon.
		int currentStars = (_myChallengeModeManager.difficultyLevel + 1) % 5;
		int currentMoons = (_myChallengeModeManager.difficultyLevel + 1) / 5;
		// currentStars is at most 4 while currentMoons grows with the level. So rankStars needs at
		// least four entries and rankMoons enough entries for the highest level, or indexing
		// fails.
		for(int i = 0; i < currentStars; i ++){
			rankStars [i].SetActive (true);
		}
		for(int i = currentStars; i < rankStars.Length; i ++){
			rankStars [i].SetActive (false);
		}
		for(int i = 0; i < currentMoons; i ++){
			rankMoons [i].SetActive (true);
		}
		for(int i = currentMoons; i < rankMoons.Length; i ++){
			rankMoons [i].SetActive (false);
		}

		victoryAwardContentText.text = "\u00D7 " + _myChallengeModeManager.moonlightStoneBaseAward.ToString ();

		// The promotion line is hidden at the top level, totalDifficultyLevels minus one. When one
		// win remains, a separate string is used.
		if (_myChallengeModeManager.difficultyLevel < StaticVariables.totalDifficultyLevels - 1){
			promotionLine.SetActive (true);
			promotionUnderscore.SetActive (true);
			if (_myChallengeModeManager.winsRequiredToBePromoted == 1){
				promotionContentText.text = _myLanguageManager.GetString("SinglePlayerMenuCanvas_003");
			}
			else{
				promotionContentText.text = string.Format(_myLanguageManager.GetString("SinglePlayerMenuCanvas_004"), _myChallengeModeManager.winsRequiredToBePromoted);
			}
		}
		else{
			promotionLine.SetActive (false);
			promotionUnderscore.SetActive (false);
		}

		// Hides the daily award button once the award is claimed.
		if (_myDailyAwardManager.myDailyAwardData.AwardClaimed ()) {
			dailyAwardButtonGameObject.SetActive (false);
		} else {
			dailyAwardButtonGameObject.SetActive (true);
		}

		if (_myShopDataManager.myShopData.doubleAwardBadge) {
			doubleAwardBadgeGameObject.SetActive (true);
		} else {
			doubleAwardBadgeGameObject.SetActive (false);
		}

		// Shows the same "×" count as the shop panel, read directly through the singleton.
		moonlightStoneAmountText.text = "\u00D7 " + GameDataManager.singleton.currentPlayerProfile.moonlightStone;
	}

	private void StartChallenge(){
		_myChallengeModeManager.StartChallenge();
	}

	/// <summary>
	/// Levels 4 and 19 use format strings that combine the generic promotion text with a hero name;
	/// every other level shows the generic text alone.
	/// </summary>
	private void PopUpPromotionWindow(){
		switch(_myChallengeModeManager.difficultyLevel){
		case 4:
			_myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails{
				question = string.Format(_myLanguageManager.GetString("SinglePlayerMenuCanvas_401"), _myLanguageManager.GetString("SinglePlayerMenuCanvas_005"), _myLanguageManager.GetString("HeroData_2_Name")),
				confirmAction = CloseModalPanel
			});
			break;
		case 19:
			_myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails{
				question = string.Format(_myLanguageManager.GetString("SinglePlayerMenuCanvas_402"), _myLanguageManager.GetString("SinglePlayerMenuCanvas_005"), _myLanguageManager.GetString("HeroData_3_Name")),
				confirmAction = CloseModalPanel
			});
			break;
		default:
			_myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails{
				question = _myLanguageManager.GetString("SinglePlayerMenuCanvas_005"),
				confirmAction = CloseModalPanel
			});
			break;
		}
	}

	private void CloseModalPanel(){
		_myModalPanelDisplay.modalPanelController.ClosePanel();
	}

	/// <summary>
	/// Claims the award, then refreshes the challenge panel so the daily award button hides, then
	/// closes the modal.
	/// </summary>
	private void GetDailyAward(){
		_myDailyAwardManager.myDailyAwardData.ClaimAward();
		UpdateChallengeModePanel();
		_myModalPanelDisplay.modalPanelController.ClosePanel();
	}

	/// <summary>
	/// Invoked by name from ShopButtonIsClicked after the challenge panel has closed.
	/// </summary>
	private void OpenShopPanel(){
		_myShopPanelDisplay.OpenShopPanel();
	}
	#endregion
}
