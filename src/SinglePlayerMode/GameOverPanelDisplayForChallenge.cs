/*
 * Extends the result panel with a breakdown of challenge rewards. It shows difficulty as stars and
 * moons, the result multiplier, the opponent-hero bonus, the Lukia bonus with an outline colour
 * chosen by tier, the double-award badge and the total. It then calls the base ShowGameResult.
 * Every value arrives already computed, so this class only formats the numbers and never adds them
 * up.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SinglePlayerMode{
	public class GameOverPanelDisplayForChallenge : GameOverPanelDisplay
	{
		public GameObject[] rankStars;
		public GameObject[] rankMoons;

		public Text gameResultFactorTitleText;
		public Text heroBonusTitleText;
		public Text rankAwardText;
		public Text gameResultFactorText;
		public Text heroBonusText;
		public Text blessFromLukiaText;
		public Text doubleAwardBadgeText;
		public Text totalAwardText;

		public Outline blessFromLukiaTitleOutline;
		public Outline blessFromLukiaOutline;

		public GameObject heroBonusLineGameObject;

		protected override void Awake()
		{
			// Runs first so that _myLanguageManager is set before the fonts below are applied.
			base.Awake();

			gameResultFactorTitleText.font = _myLanguageManager.currentFont;
			heroBonusTitleText.font = _myLanguageManager.currentFont;
			rankAwardText.font = _myLanguageManager.currentFont;
			gameResultFactorText.font = _myLanguageManager.currentFont;
			heroBonusText.font = _myLanguageManager.currentFont;
			blessFromLukiaText.font = _myLanguageManager.currentFont;
			doubleAwardBadgeText.font = _myLanguageManager.currentFont;
			totalAwardText.font = _myLanguageManager.currentFont;
		}

		/// <summary>
		/// resultFlag 1 means a win and 0 a tie; any other value is treated as a loss here, and
		/// ShowGameResult reads its sign.
		/// </summary>
		public void SetUpGameOverPanel(int player1CrystalTreeCount, int player2CrystalTreeCount,
		                               int resultFlag, int difficultyLevel, int rankAward, int loseLoss,
		                               bool isPerfectWin, int opponentHeroIndex, BonusEntry myBonusData, bool hasDoubleAwardBadge, int totalAward)
		{
			// set up rank display
			// each rank star and moon worth 0.5
			int starAmount = (difficultyLevel + 1) % 5;
			// Example: difficultyLevel 6 gives 7, which is 2 stars and 1 moon. rankStars needs at
			// least 4 entries, since the remainder never goes above 4, and rankMoons needs at
			// least moonAmount entries.
			int moonAmount = (difficultyLevel + 1) / 5;
			int i;
			for (i = 0;i < starAmount;i++)
			{
				rankStars[i].SetActive(true);
			}
			for (i = starAmount;i < rankStars.Length;i++)
			{
				rankStars[i].SetActive(false);
			}
			for (i = 0;i < moonAmount;i++)
			{
				rankMoons[i].SetActive(true);
			}
			for (i = moonAmount;i < rankMoons.Length;i++)
			{
				rankMoons[i].SetActive(false);
			}

			rankAwardText.text = "× " + rankAward.ToString();

			// Hidden by default and shown again only in the win branch, so a tie or a loss carries
			// no hero line from an earlier result.
			heroBonusLineGameObject.SetActive(false);

			if (resultFlag == 1)	// player win
			{
				// display game result factor
				if (isPerfectWin)
				{
					gameResultFactorTitleText.text = _myLanguageManager.GetString("GameOverPanelDisplayForChallenge_003");
					gameResultFactorText.text = _myLanguageManager.GetString("GameOverPanelDisplayForChallenge_001")+"5";
				}else{
					gameResultFactorTitleText.text = _myLanguageManager.GetString("GameOverPanelDisplayForChallenge_004");
					gameResultFactorText.text = "× 1";
				}

				//display hero bonus
				heroBonusLineGameObject.SetActive(true);
				heroBonusTitleText.text = _myLanguageManager.GetString("GameOverPanelDisplayForChallenge_007") + _myLanguageManager.GetString("HeroData_"+opponentHeroIndex+"_Name");
				// Only indices 0 to 4 have a bonus text; any other index logs an error and leaves
				// the previous text in place.
				switch (opponentHeroIndex)
				{
				case 0:
					heroBonusText.text = _myLanguageManager.GetString("GameOverPanelDisplayForChallenge_001") + "1";
					break;
				case 1:
					heroBonusText.text = _myLanguageManager.GetString("GameOverPanelDisplayForChallenge_001") + "1";
					break;
				case 2:
					heroBonusText.text = _myLanguageManager.GetString("GameOverPanelDisplayForChallenge_001") + "3";
					break;
				case 3:
					heroBonusText.text = _myLanguageManager.GetString("GameOverPanelDisplayForChallenge_001") + "5";
					break;
				case 4:
					heroBonusText.text = "× 3";
					break;
				default:
					Debug.LogError("There is something wrong!");
					break;
				}
			} else if (resultFlag == 0)		// tie
			{
				gameResultFactorTitleText.text = _myLanguageManager.GetString("GameOverPanelDisplayForChallenge_005");
				gameResultFactorText.text = "÷ 2";
			} else {		// lose
				gameResultFactorTitleText.text = _myLanguageManager.GetString("GameOverPanelDisplayForChallenge_006");
				gameResultFactorText.text = _myLanguageManager.GetString("GameOverPanelDisplayForChallenge_002")+loseLoss.ToString();
			}

			// display bonus from Lukia
			if (myBonusData.bonusType == BonusType.Add)
			{
				blessFromLukiaText.text = _myLanguageManager.GetString("GameOverPanelDisplayForChallenge_001") + myBonusData.bonusInt;
				if (myBonusData.bonusInt > 10)
				{
					blessFromLukiaTitleOutline.effectColor = new Color32(71,178,79,255);
					blessFromLukiaOutline.effectColor = new Color32(71,178,79,255);
				}
			}else{
				blessFromLukiaText.text = "× " + myBonusData.bonusInt;
				// Multiply tiers go up to 5, 10 and 20, with anything above 20 in a last tier. For
				// example, a bonus of 8 takes the second colour.
				if (myBonusData.bonusInt <= 5)
				{
					blessFromLukiaTitleOutline.effectColor = new Color32(0,87,164,255);
					blessFromLukiaOutline.effectColor = new Color32(0,87,164,255);
				}else if (myBonusData.bonusInt <= 10)
				{
					blessFromLukiaTitleOutline.effectColor = new Color32(99,51,143,255);
					blessFromLukiaOutline.effectColor = new Color32(99,51,143,255);
				}else if (myBonusData.bonusInt <= 20)
				{
					blessFromLukiaTitleOutline.effectColor = new Color32(238,102,47,255);
					blessFromLukiaOutline.effectColor = new Color32(238,102,47,255);
				}else
				{
					blessFromLukiaTitleOutline.effectColor = new Color32(0,0,0,255);
					blessFromLukiaOutline.effectColor = new Color32(0,0,0,255);
				}
			}

			// display double award factor
			if (hasDoubleAwardBadge)
			{
				doubleAwardBadgeText.text = "× 2";
			}else{
				doubleAwardBadgeText.text = _myLanguageManager.GetString("GameOverPanelDisplayForChallenge_008");
			}

			// display total battle points
			totalAwardText.text = "× " + totalAward.ToString();


			// Called last because it opens the panel; all the texts are filled in before it
			// becomes visible.
			ShowGameResult(player1CrystalTreeCount, player2CrystalTreeCount, resultFlag);
		}
	}

}
