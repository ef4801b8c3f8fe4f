using System.IO;
using System.Xml.Serialization;
using UnityEngine;

/// <summary>
/// Units data are set up by XML format
/// </summary>
public class UnitsDataManager : MonoBehaviour {
	public static UnitsDataManager singleton;

	private CharacterData[] _characterDataArray;
	private HeroData[] _heroDataArray;

	public CharacterData[] characterDataArray{
		get{ return _characterDataArray; }
	}
	public HeroData[] heroDataArray{
		get{ return _heroDataArray; }
	}

	//Preparation at creation
	private void Awake()
	{
		//Soft Singleton
		if (singleton == null) {
			singleton = this;
			DontDestroyOnLoad (gameObject);
			Init ();
		} else if (singleton != this) {
			Destroy (gameObject);
		}
	}

	private void Init()
	{
		// Slot i loads Character_i, so slot 0 is filled as well, with defaults if no file exists
		// for it.
		_characterDataArray = new CharacterData[StaticVariables.totalCharacterCount];
		_heroDataArray = new HeroData[StaticVariables.totalHeroCount];

		// set up character data
		for (int i = 0; i < StaticVariables.totalCharacterCount; i++) {
			SetUpCharacterData (i);
		}

		// set up hero data
		for (int i = 0; i < StaticVariables.totalHeroCount; i++) {
			SetUpHeroData (i);
		}		
	}

	// Character 0 is None，Character Data will use Character_1 ~ n
	private void SetUpCharacterData(int characterIndex)
	{
		var charDataText = Resources.Load<TextAsset>("Xml/CharacterData/Character_" + characterIndex.ToString());

		// A missing file yields a default object with index -1 instead of null. Malformed XML
		// throws from Deserialize and stops Init.
		if (charDataText == null) {
			_characterDataArray [characterIndex] = new CharacterData ();
		} else {
			XmlSerializer serializer = new XmlSerializer(typeof(CharacterData));
			StringReader reader = new StringReader(charDataText.text);
			_characterDataArray [characterIndex] = serializer.Deserialize(reader) as CharacterData;
			reader.Close ();
		}
	}

	// PLEASE Make sure the HeroIndex is same with its store in DataText folder in order to make sure all hero are set up correct
	// Hero index start from 1
	private void SetUpHeroData(int heroIndex)
	{
		// Heroes follow the same rule: slot i loads Hero_i, and slot 0 gets defaults if no file
		// exists.
		var heroDataText = Resources.Load<TextAsset>("Xml/HeroData/Hero_" + heroIndex.ToString());

		if (heroDataText == null) {
			_heroDataArray [heroIndex] = new HeroData ();
		} else {
			XmlSerializer serializer = new XmlSerializer(typeof(HeroData));
			StringReader reader = new StringReader(heroDataText.text);
			_heroDataArray [heroIndex] = serializer.Deserialize(reader) as HeroData;
			reader.Close ();
		}
	}
}
