/*
 * Keeps the in-match HUD in step with game events. Other code pushes crystal counts, timer
 * seconds, tree counts, hero level and health and XP fractions into the update methods, which set
 * texts, fill amounts and Standout animation triggers. The hero toggle forwards to the
 * PlayerController. Hero retreat and blink lock the toggle and run a once-a-second countdown
 * through InvokeRepeating, which unlocks it at zero. A flag mutes the toggle sound while code
 * rather than the player changes the toggle. myPlayerController must be set before OpenHUDPanel or
 * any toggle use.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MultiplayerMode
{
    public class HeadUpDisplay : MonoBehaviour
    {
        public Text magicalCrystalText;

        public Text countDownTimerText;

        public Text player1CrystalTreeCountText;
        public Text player2CrystalTreeCountText;

        public Toggle heroToggle;

        public Image heroIconImage;

        public Text coolDownTimeText;

        public Text levelText;

        public Image healthBarImage;

        public Image xpBarImage;

        /// <summary>
        /// Seconds left on the hero cooldown, shown and then decremented once a second by
        /// UpdateCoolDownTimeText.
        /// </summary>
        int _coolDownTimer;

        public AudioSource magicalCrystalCollectAudioSource;

        public AudioSource heroLevelUpAudioSource;

        public Animator myAnimator;
        public CanvasGroup myCanvasGroup;

        PanelController _myPanelController;

        OptionPanelDisplay _myOptionPanelDisplay;

        /* SFX */
        UISFXManager _myUISFXManager;
        /* SFX End */

        LanguageManager _myLanguageManager;

        public Animator magicalCrystalTextAnimator;
        public Animator player1CrystalTreeCountTextAnimator;
        public Animator player2CrystalTreeCountTextAnimator;

        /// <summary>
        /// Cleared around code-driven toggle changes so the toggle handler skips its click sound.
        /// </summary>
        bool _didClickHeroToggle = true;

        [HideInInspector]
        public PlayerController myPlayerController;


        void Awake()
        {
            _myPanelController = new PanelController(myAnimator, myCanvasGroup);
            _myOptionPanelDisplay = GetComponent<OptionPanelDisplay>();
            _myUISFXManager = UISFXManager.singleton;

            _myLanguageManager = LanguageManager.singleton;

            magicalCrystalText.font = _myLanguageManager.currentFont;
            countDownTimerText.font = _myLanguageManager.currentFont;
            player1CrystalTreeCountText.font = _myLanguageManager.currentFont;
            player2CrystalTreeCountText.font = _myLanguageManager.currentFont;
            coolDownTimeText.font = _myLanguageManager.currentFont;
        }

        public void OpenHUDPanel()
        {
            _myPanelController.OpenPanel();

            GameMaster gameMaster = GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>();

            // The player's slot indexes heroIndices, and the value found there indexes
            // heroIconSprites.
            heroIconImage.sprite = gameMaster.heroIconSprites[gameMaster.heroIndices[myPlayerController.slot]];
            heroIconImage.preserveAspect = true;
            heroIconImage.color = new Color(0, 0.5f, 0.5f);
            heroIconImage.type = Image.Type.Simple;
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
            // Whole minutes and remaining seconds, two digits each; for example, 125 seconds gives
            // "02 : 05".
            countDownTimerText.text = string.Format("{0:D2} : {1:D2}", secondsLeft / 60, secondsLeft % 60);
            // Above 30 seconds the colour is not touched. From 30 down it is red on even seconds
            // and white on odd ones, so the timer blinks with each tick.
            if (secondsLeft > 30)
            {
                return;
            }
            else
            {
                if (secondsLeft % 2 == 0)
                {
                    countDownTimerText.color = new Color32(229, 63, 63, 255);
                }
                else
                {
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
            /* SFX */
            _myUISFXManager.AButtonIsClicked();
            /* SFX End */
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
            // The controller call is made whatever the flag says; only the sound depends on it.
            myPlayerController.HeroToggleIsClicked(newBool);
            if (_didClickHeroToggle)
            {
                /* SFX */
                _myUISFXManager.AToggleIsClicked();
                /* SFX End */
            }

        }

        /// <summary>
        /// Locks the toggle for reviveTime seconds. CancelInvoke stops an earlier countdown so only
        /// one runs. A delay of 0 shows the full value at once: reviveTime 3 shows 3, 2, 1, and on
        /// the fourth tick clears the text and unlocks.
        /// </summary>
        public void HeroRetreat(int reviveTime)
        {
            _didClickHeroToggle = false;
            heroToggle.isOn = false;
            _coolDownTimer = reviveTime;
            heroToggle.interactable = false;
            CancelInvoke("UpdateCoolDownTimeText");
            InvokeRepeating("UpdateCoolDownTimeText", 0, 1);
            _didClickHeroToggle = true;
        }

        /// <summary>
        /// At zero it clears the text, re-enables the toggle and stops its own repetition.
        /// </summary>
        void UpdateCoolDownTimeText()
        {
            if (_coolDownTimer > 0)
            {
                coolDownTimeText.text = _coolDownTimer.ToString();
                _coolDownTimer--;
            }
            else
            {
                coolDownTimeText.text = string.Empty;
                heroToggle.interactable = true;
                CancelInvoke("UpdateCoolDownTimeText");
            }
        }


        /// <summary>
        /// Same toggle lock and countdown as HeroRetreat, running for coolDownTime seconds.
        /// </summary>
        public void AHeroBlinkButtonIsClicked(int coolDownTime)
        {
            
            _didClickHeroToggle = false;
            heroToggle.isOn = false;
            heroToggle.interactable = false;
            _coolDownTimer = coolDownTime;
            InvokeRepeating("UpdateCoolDownTimeText", 0, 1);
            _didClickHeroToggle = true;
        }

    }
}
