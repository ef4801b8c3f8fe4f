/*
 * Loads single-player configuration once at startup from XML text assets in Resources: one
 * StoryModeData per story stage, one ChallengeModeData per challenge difficulty level, and one
 * bonus table. The first instance becomes the static singleton and survives scene loads; later
 * duplicate GameObjects are destroyed. A missing stage or difficulty asset gives a default object
 * with index -1, while a missing bonus asset leaves the table null. GetABonusEntry draws one bonus
 * entry at random, weighted by each entry's randomWeight. The data classes below are what
 * XmlSerializer fills, and their constructors supply the defaults.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

public class SinglePlayerDataManager : MonoBehaviour
{
	public static SinglePlayerDataManager singleton;

	private StoryModeData[] _storyModeDataArray;
	private ChallengeModeData[] _challengeModeDataArray;
	private BonusData _bonusData;

	public StoryModeData[] storyModeDataArray {
		get {
			return _storyModeDataArray;
		}
	}

	public ChallengeModeData[] challengeModeDataArray {
		get {
			return _challengeModeDataArray;
		}
	}

	private void Awake ()
	{
		if (singleton == null) {
			singleton = this;
			DontDestroyOnLoad (gameObject);
			Init ();
		} else if (singleton != this) {
			Destroy (gameObject);
		}
	}

	private void Init ()
	{
		// Arrays are sized from StaticVariables (7 stages, 25 difficulty levels), and each index
		// matches an asset suffix, e.g. Stage_0 to Stage_6.
		_storyModeDataArray = new StoryModeData[StaticVariables.totalStoryStages];
		for (int i = 0; i < StaticVariables.totalStoryStages; i ++) {
			SetUpStoryModeData (i);
		}
		_challengeModeDataArray = new ChallengeModeData[StaticVariables.totalDifficultyLevels];
		for (int i = 0; i < StaticVariables.totalDifficultyLevels; i ++) {
			SetUpChallengeModeData (i);
		}
		SetUpBonusData ();
	}

	private void SetUpStoryModeData (int stageInt)
	{
		TextAsset _textAsset = Resources.Load<TextAsset> ("Xml/StoryModeData/Stage_" + stageInt.ToString ());
		if (_textAsset == null) {
			_storyModeDataArray [stageInt] = new StoryModeData ();
		} else {
			XmlSerializer _xmlSerializer = new XmlSerializer (typeof(StoryModeData));
			StringReader _stringReader = new StringReader (_textAsset.text);
			_storyModeDataArray [stageInt] = _xmlSerializer.Deserialize (_stringReader) as StoryModeData;
			_stringReader.Close ();
		}
	}

	private void SetUpChallengeModeData (int difficultyLevel)
	{
		TextAsset _textAsset = Resources.Load<TextAsset> ("Xml/ChallengeModeData/Difficulty_" + difficultyLevel.ToString ());
		if (_textAsset == null) {
			_challengeModeDataArray [difficultyLevel] = new ChallengeModeData ();
		} else {
			XmlSerializer _xmlSerializer = new XmlSerializer (typeof(ChallengeModeData));
			StringReader _stringReader = new StringReader (_textAsset.text);
			_challengeModeDataArray [difficultyLevel] = _xmlSerializer.Deserialize (_stringReader) as ChallengeModeData;
			_stringReader.Close ();
		}
	}

	private void SetUpBonusData ()
	{
		TextAsset _textAsset = Resources.Load<TextAsset> ("Xml/Others/Bonus");
		if (_textAsset == null) {
			// No default object is made here; _bonusData stays null, so GetABonusEntry depends on
			// this asset being present.
			return;
		} else {
			XmlSerializer _xmlSerializer = new XmlSerializer (typeof(BonusData));
			StringReader _stringReader = new StringReader (_textAsset.text);
			_bonusData = _xmlSerializer.Deserialize (_stringReader) as BonusData;
			_stringReader.Close ();
		}
	}

	public BonusEntry GetABonusEntry ()
	{
		// Weighted draw: sum the weights, pick an integer below the total, then subtract weights
		// in order until the value goes negative. With weights 100, 50, 50 the total is 200; a
		// draw of 120 becomes 20 and then -30, so the second entry is returned.
		int _totalWeight = 0;
		int i;
		int count = _bonusData.bonusEntryArray.Length;
		for (i = 0; i < count; i ++) {
			_totalWeight += _bonusData.bonusEntryArray [i].randomWeight;
		}
		// Unity's int Random.Range excludes the maximum, so the draw lies in 0..total-1 and, with
		// positive weights, lands inside some entry.
		int _randomInt = Random.Range (0, _totalWeight);
		for (i = 0; i < count; i ++) {
			_randomInt -= _bonusData.bonusEntryArray [i].randomWeight;
			if (_randomInt < 0) {
				return _bonusData.bonusEntryArray [i];
			}
		}
		// Reached when the total weight is 0, for instance when every weight is zero: Range(0, 0)
		// returns 0, no subtraction goes below zero, and the first entry is returned.
		Debug.Log ("There is something wrong!");
		return _bonusData.bonusEntryArray [0];
	}
}

[System.Serializable]
public class StoryModeData
{
	public int stageInt;
	public bool hasGame;
	public int[] preGameMangaPageIndexArray;
	public int[] postGameMangaPageIndexArray;
	public StoryModeWinCondition storyModeWinCondition;
	public bool useHero;
	public bool useCharacterSelect;
	public bool usePortalUpgradeSell;
	public bool useQuickPortalUpgradeSell;
	public bool[] playerPortalSelection;
	public bool[] aiPortalSelection;
	public int playerHeroIndex;
	public int aiHeroIndex;
	public StoryModeDifficultyConfig easyConfig;
	public StoryModeDifficultyConfig normalConfig;
	public StoryModeDifficultyConfig hardConfig;

	public StoryModeData ()
	{
		// XmlSerializer calls this constructor before filling members, so any element an asset
		// omits keeps these defaults; -1 marks an object built without an asset.
		stageInt = -1;
		hasGame = true;
		preGameMangaPageIndexArray = new int[] { 1 };
		postGameMangaPageIndexArray = new int[0];
		storyModeWinCondition = StoryModeWinCondition.occupyAllCrystalTrees;
		useHero = false;
		useCharacterSelect = false;
		usePortalUpgradeSell = false;
		useQuickPortalUpgradeSell = false;
		// One selection flag per character, 30 in all.
		playerPortalSelection = new bool[StaticVariables.totalCharacterCount];
		aiPortalSelection = new bool[StaticVariables.totalCharacterCount];
		playerHeroIndex = -1;
		aiHeroIndex = -1;
		easyConfig = new StoryModeDifficultyConfig ();
		normalConfig = new StoryModeDifficultyConfig ();
		hardConfig = new StoryModeDifficultyConfig ();
	}
}

[System.Serializable]
public class ChallengeModeData
{
	public int difficultyLevel;
	public int aiCharacterCount;
	public int[] aiCharacterCandidateIndices;
	public int[] aiHeroRandomWeights;
	public int aiStartMagicalCrystal;
	public int aiIncomeAdjustRate;
	public int aiStartCrystalTreeCount;
	public int[] mapRandomWeights;
	public int moonlightStoneBaseAward;
	public int challengeNetWinsDropPerLose;
	public int challengeNetWinsRequired;

	public ChallengeModeData ()
	{
		difficultyLevel = -1;
		aiCharacterCount = 1;
		// These array sizes (9 candidates, 30 hero weights, 6 map weights) only matter when XML
		// omits the element, since deserialized arrays replace them.
		aiCharacterCandidateIndices = new int[9];
		aiHeroRandomWeights = new int[StaticVariables.totalHeroCount];
		aiStartMagicalCrystal = 500;
		aiIncomeAdjustRate = 100;
		aiStartCrystalTreeCount = 1;
		mapRandomWeights = new int[6];
		moonlightStoneBaseAward = 5;
		challengeNetWinsDropPerLose = 1;
		challengeNetWinsRequired = 1;
	}
}

[System.Serializable]
public class StoryModeDifficultyConfig
{
	public int maxGameTimeInSecond;
	public int[] playerStartCrystalTreeIndices;
	public int[] aiStartCrystalTreeIndices;
	public int playerStartMagicalCrystal;
	public int aiStartMagicalCrystal;
	public int aiIncomeAdjustRate;

	public StoryModeDifficultyConfig ()
	{
		// 480 seconds is an eight-minute game limit.
		maxGameTimeInSecond = 480;
		playerStartCrystalTreeIndices = new int[3];
		aiStartCrystalTreeIndices = new int[3];
		playerStartMagicalCrystal = 500;
		aiStartMagicalCrystal = 500;
		aiIncomeAdjustRate = 100;
	}
}

[System.Serializable]
public class BonusData
{
	public BonusEntry[] bonusEntryArray;

	public BonusData ()
	{
		// If the XML omits the array, these 40 entries of weight 100 stay in place, and each draw
		// then picks any one of them with a 1 in 40 chance.
		bonusEntryArray = new BonusEntry[40];
		for (int i = 0; i < 40; i ++) {
			bonusEntryArray [i] = new BonusEntry ();
		}
	}
}

[System.Serializable]
public class BonusEntry
{
	public BonusType bonusType;
	public int randomWeight;
	public int bonusInt;

	public BonusEntry ()
	{
		bonusType = BonusType.Plus;
		randomWeight = 100;
		bonusInt = 1;
	}
}

public enum StoryModeWinCondition
{
	occupyAllCrystalTrees,
	occupyMoreThanHalfCrystalTrees,
	occupyAtLeastOneCrystalTree
}

public enum BonusType
{
	Plus,
	Add
}
