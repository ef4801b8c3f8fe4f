/*
 * Loads each hero's upgrade table from an XML text asset in Resources when the first instance
 * wakes, and keeps the tables in an array indexed by hero number. Later duplicate GameObjects are
 * destroyed, so the static singleton stays the one loaded copy across scene loads. A missing asset
 * leaves a default entry whose heroIndex is -1, which both lookups treat as no data and answer 0.
 * The lookups give a level's random weight and the total stone cost of all levels up to and
 * including a given level.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.IO;

public class HeroUpgradeDataManager : MonoBehaviour
{
	public static HeroUpgradeDataManager singleton;

	private HeroUpgradeData[] _heroUpgradeDataArray;

	public HeroUpgradeData[] heroUpgradeDataArray {
		get {
			return _heroUpgradeDataArray;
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
		// The array has StaticVariables.totalHeroCount (30) slots, so hero indices passed to the
		// lookups must lie in 0..29.
		_heroUpgradeDataArray = new HeroUpgradeData[StaticVariables.totalHeroCount];
		for (int i = 0; i < StaticVariables.totalHeroCount; i ++) {
			SetUpHeroUpgradeData (i);
		}
	}

	private void SetUpHeroUpgradeData (int heroIndex)
	{
		// The asset path carries the index as a suffix, e.g. hero 3 loads
		// "Xml/HeroUpgradeData/Hero_Upgrade_3".
		TextAsset _textAsset = Resources.Load<TextAsset> ("Xml/HeroUpgradeData/Hero_Upgrade_" + heroIndex.ToString ());
		if (_textAsset == null) {
			_heroUpgradeDataArray [heroIndex] = new HeroUpgradeData ();
		} else {
			XmlSerializer _xmlSerializer = new XmlSerializer (typeof(HeroUpgradeData));
			StringReader _stringReader = new StringReader (_textAsset.text);
			_heroUpgradeDataArray [heroIndex] = _xmlSerializer.Deserialize (_stringReader) as HeroUpgradeData;
			_stringReader.Close ();
		}
	}

	public int GetHeroRandamWeight (int heroIndex, int heroUpgradeLevel)
	{
		// Two sentinels give 0: a default entry (heroIndex -1) and a locked hero (level -1, the
		// value PlayerProfile stores for locked heroes).
		if (_heroUpgradeDataArray [heroIndex].heroIndex == -1) {
			return 0;
		}
		if (heroUpgradeLevel == -1) {
			return 0;
		}
		return _heroUpgradeDataArray [heroIndex].heroUpgradeInfoSingleLevelArray [heroUpgradeLevel].randomWeight;
	}

	public int GetMoonlightStoneConsumeForSingleHero (int heroIndex, int heroUpgradeLevel)
	{
		if (_heroUpgradeDataArray [heroIndex].heroIndex == -1) {
			return 0;
		}
		if (heroUpgradeLevel == -1) {
			return 0;
		}
		HeroUpgradeInfoSingleLevel[] _heroUpgradeInfoSingleLevelArray = _heroUpgradeDataArray [heroIndex].heroUpgradeInfoSingleLevelArray;
		// A level past the table's end is logged and counts as 0 rather than throwing.
		if (heroUpgradeLevel >= _heroUpgradeInfoSingleLevelArray.Length) {
			Debug.LogError ("There is something wrong!");
			return 0;
		}
		int _amount = 0;
		// The cost is cumulative and includes the given level: with costs 0, 10, 20 and level 2,
		// the result is 0 + 10 + 20 = 30.
		for (int i = 0; i <= heroUpgradeLevel; i++) {
			_amount += _heroUpgradeInfoSingleLevelArray [i].upgradeCost;
		}
		return _amount;
	}
}

[System.Serializable]
public class HeroUpgradeData
{
	public int heroIndex;
	public HeroUpgradeInfoSingleLevel[] heroUpgradeInfoSingleLevelArray;

	public HeroUpgradeData ()
	{
		// An XML file has to set heroIndex to something other than -1, or its table is treated as
		// absent.
		heroIndex = -1;
		heroUpgradeInfoSingleLevelArray = new HeroUpgradeInfoSingleLevel[1];
		for (int i = 0, count = heroUpgradeInfoSingleLevelArray.Length; i < count; i ++) {
			heroUpgradeInfoSingleLevelArray [i] = new HeroUpgradeInfoSingleLevel (i);
		}
	}
}

[System.Serializable]
public class HeroUpgradeInfoSingleLevel
{
	/// <summary>
	/// Level is read from an XML attribute; the other two fields are read as child elements.
	/// </summary>
	[XmlAttribute ("Level")]
	public int level;
	public int randomWeight;
	public int upgradeCost;

	public HeroUpgradeInfoSingleLevel ()
	{
		level = 0;
		randomWeight = 0;
		upgradeCost = 0;
	}

	public HeroUpgradeInfoSingleLevel (int upgradeLevel)
	{
		level = upgradeLevel;
		randomWeight = upgradeLevel * 0;
		upgradeCost = upgradeLevel * 0;
	}
}
