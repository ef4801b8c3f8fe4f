/*
 * Keeps one ShopData alive across scenes, loaded from a binary file under the persistent data
 * path. A loaded file is kept only if its recorded device model matches the current device.
 * Otherwise, or when there is no file, a fresh ShopData stamped with this device's model replaces
 * it and is written out at once.
 */
using UnityEngine;

using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

public class ShopDataManager : MonoBehaviour
{
	public static ShopDataManager singleton;

	private ShopData _myShopData;

	public ShopData myShopData {
		get {
			return _myShopData;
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
		// The && short-circuits, so dui is read only after a successful load has filled
		// _myShopData.
		if (LoadShopData () && _myShopData.dui == SystemInfo.deviceModel) {
			// Do nothing.
		} else {
			_myShopData = new ShopData ();
			_myShopData.InitDUI ();
			SaveShopData ();
		}
	}

	public void SaveShopData ()
	{
		BinaryFormatter _binaryFormatter = new BinaryFormatter ();
		FileStream _fileStream = File.Create (Application.persistentDataPath + "/UI_Opening.png");
		_binaryFormatter.Serialize (_fileStream, _myShopData);
		_fileStream.Close ();
	}

	private bool LoadShopData ()
	{
		if (File.Exists (Application.persistentDataPath + "/UI_Opening.png")) {
			BinaryFormatter _binaryFormatter = new BinaryFormatter ();
			FileStream _fileStream = File.Open (Application.persistentDataPath + "/UI_Opening.png", FileMode.Open);
			try {
				// There is no catch here: a deserialization error leaves Awake after finally
				// closes the stream, whereas OtherSettingsManager treats the same error like a
				// missing file.
				_myShopData = (ShopData)_binaryFormatter.Deserialize (_fileStream);
			} finally {
				_fileStream.Close ();
			}
			return true;
		} else {
			return false;
		}
	}
}
