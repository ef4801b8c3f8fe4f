/*
 * Updates the in-match HUD: crystal count, match timer, crystal tree counts, hero health/XP bars
 * and the hero toggle with its cooldown countdown. It also opens the option and help panels, which
 * must be on the same GameObject. Another component pushes every value in through the public
 * Update methods. The class only formats those values and triggers the matching animator and audio
 * cues.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SinglePlayerMode{
	public class HeadUpDisplay : MonoBehaviour
	{

		public Text magicalCrystalText;
		public Animator magicalCrystalTextAnimator;

		public Text countDownTimerText;

		public Text player1CrystalTreeCountText;
		public Animator player1CrystalTreeCountTextAnimator;
		public Text player2CrystalTreeCountText;
		public Animator player2CrystalTreeCountTextAnimator;

		public Toggle heroToggle;
		public Image heroIconImage;
		public Text coolDownTimeText;
		public Text levelText;

		public Image healthBarImage;
		public Image xpBarImage;

		/// <summary>
		/// Seconds left on the hero toggle's countdown, decreased once per second by
		/// UpdateCoolDownTimeText.
		/// </summary>
		private int _coolDownTimer = 0;

	    [HideInInspector]
		public PlayerController myPlayerController;

		public AudioSource magicalCrystalCollectAudioSource;
		public AudioSource heroLevelUpAudioSource;

		public Animator myAnimator;
		public CanvasGroup myCanvasGroup;
		private PanelController _myPanelController;
		private OptionPanelDisplay _myOptionPanelDisplay;
		private HelpPanelDisplay _myHelpPanelDisplay;

		private UISFXManager _myUISFXManager;

		private LanguageManager _myLanguageManager;

		void Awake() {
			_myPanelController = new PanelController(myAnimator, myCanvasGroup);

			_myOptionPanelDisplay = GetComponent<OptionPanelDisplay>();
			_myHelpPanelDisplay = GetComponent<HelpPanelDisplay>();

			// get UI sfx manager
			_myUISFXManager = UISFXManager.singleton;

			// set text font
			_myLanguageManager = LanguageManager.singleton;
			magicalCrystalText.font = _myLanguageManager.currentFont;
			countDownTimerText.font = _myLanguageManager.currentFont;
			player1CrystalTreeCountText.font = _myLanguageManager.currentFont;
			player2CrystalTreeCountText.font = _myLanguageManager.currentFont;
			coolDownTimeText.font = _myLanguageManager.currentFont;
		}

		/// <summary>
		/// Cleared while the code sets heroToggle.isOn itself, so that HeroToggleIsClicked does not
		/// play the click sound for a change the player didn't make.
		/// </summary>
		bool _didClickHeroToggle = true;

		public void OpenHUDPanel()
		{
			_myPanelController.OpenPanel();

			// show the icon of self hero
			GameMaster gameMaster = GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>();
			if (gameMaster.useHero)
			{
				// Uses the hero chosen for this player's slot, so myPlayerController must be
				// assigned before the panel opens.
				heroIconImage.sprite = gameMaster.heroIconSprites[
					gameMaster.heroIndices[myPlayerController.slot]
				];
				heroIconImage.preserveAspect = true;
				heroIconImage.color = new Color(0,0.5f,0.5f);

				heroIconImage.type = Image.Type.Simple;
			}
		}

		public void UpdateMagicalCrystalText(string magicalCrystalCount)
		{
			magicalCrystalText.text = magicalCrystalCount;
			magicalCrystalTextAnimator.SetTrigger("Standout");
		}

		public void PlayMagicalCrystalCollectSound()
		{
			magicalCrystalCollectAudioSource.Play();
		}

		public void UpdateCountDownTimerText(int secondsLeft)
		{
			// Example: 95 seconds shows as "01 : 35".
			countDownTimerText.text = string.Format("{0:D2} : {1:D2}",
			                 secondsLeft/60, secondsLeft % 60);

			// In the last 30 seconds the colour switches each second, taking the red-toned colour
			// on even seconds and white on odd ones. Above 30 the colour is left as it is.
			if (secondsLeft <= 30)
			{
				if (secondsLeft % 2 == 0)
				{
					countDownTimerText.color = new Color32(229,63,63,255);
				} else {
					countDownTimerText.color = Color.white;
				}
			}
		}

		public void UpdatePlayerCrystalTreeCountTexts(int player1CrystalTreeCount, int player2CrystalTreeCount)
		{
			player1CrystalTreeCountText.text = player1CrystalTreeCount.ToString();
			player2CrystalTreeCountText.text = player2CrystalTreeCount.ToString();
			player1CrystalTreeCountTextAnimator.SetTrigger("Standout");
			player2CrystalTreeCountTextAnimator.SetTrigger("Standout");
		}

		public void OptionButtonIsClicked()
		{
			_myOptionPanelDisplay.OpenOptionPanel();
			_myUISFXManager.AButtonIsClicked();
		}

		public void HelpButtonIsClicked()
		{
			_myHelpPanelDisplay.OpenHelpPanel();

			_myUISFXManager.AButtonIsClicked();
		}

		public void UpdateLevelText(int level)
		{
			levelText.text = level.ToString();
		}

		public void PlayHeroLevelUpAudio()
		{
			heroLevelUpAudioSource.Play();
		}

		public void UpdateHealthBarImage(float percentage)
		{
			healthBarImage.fillAmount = percentage;
		}

		public void UpdateXpBarIamge(float percentage)
		{
			xpBarImage.fillAmount = percentage;
		}

		public void HeroToggleIsClicked(bool newBool)
		{
			// The player controller is told about every change, including ones the code makes;
			// only the sound depends on the flag.
			myPlayerController.HeroToggleIsClicked(newBool);
			if (_didClickHeroToggle)
			{
				_myUISFXManager.AToggleIsClicked();
			}
		}

		public void HeroRetreat(int reviveTime)
		{
			_didClickHeroToggle = false;
			heroToggle.isOn = false;

			_coolDownTimer = reviveTime;
			heroToggle.interactable = false;
			// Cancelling first means a retreat during a running countdown restarts it instead of
			// running two timers.
			CancelInvoke("UpdateCoolDownTimeText");
			InvokeRepeating("UpdateCoolDownTimeText", 0.0f, 1.0f);

			_didClickHeroToggle = true;
		}

		private void UpdateCoolDownTimeText()
		{
			// Example: reviveTime 3 shows 3, 2 and 1 at 0 s, 1 s and 2 s; at 3 s the text clears,
			// the toggle unlocks and the repeat stops.
			if (_coolDownTimer > 0)
			{
				coolDownTimeText.text = _coolDownTimer.ToString();
				_coolDownTimer--;
			}else {
				coolDownTimeText.text = string.Empty;
				heroToggle.interactable = true;
				CancelInvoke("UpdateCoolDownTimeText");
			}
		}

		public void AHeroBlinkButtonIsClicked(int coolDownTime)
		{
			_didClickHeroToggle = false;
			heroToggle.isOn = false;
			heroToggle.interactable = false;

			_coolDownTimer = coolDownTime;
			InvokeRepeating("UpdateCoolDownTimeText", 0.0f, 1.0f);

			_didClickHeroToggle = true;
		}

		public void DisableHeroToggle()
		{
			heroToggle.gameObject.SetActive(false);
		}

		public void EnableHeroToggle()
		{
			heroToggle.gameObject.SetActive(true);
		}

	}

}
