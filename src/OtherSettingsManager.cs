/*
 * Keeps one OtherSettingsData alive across scenes. It loads the data from a binary file under the
 * persistent data path, or creates a default and writes it, then applies the physics step and
 * frame-rate target. Later duplicate GameObjects are destroyed. Each save rewrites the whole file
 * from the in-memory object.
 */
using UnityEngine;

using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

public class OtherSettingsManager : MonoBehaviour
{
	public static OtherSettingsManager singleton;

	private OtherSettingsData _myOtherSettingsData;

	public OtherSettingsData myOtherSettingsData {
		get {
			return _myOtherSettingsData;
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
		if (!LoadOtherSettingsData ()) {
			_myOtherSettingsData = new OtherSettingsData ();
			SaveOtherSettingsData ();
		}
		// Invoke finds the method by its string name, so renaming UpdateFixedDeltaTime stops the
		// initial timing from being applied.
		Invoke ("UpdateFixedDeltaTime", 0.5f);
	}

	public void SaveOtherSettingsData ()
	{
		BinaryFormatter _binaryFormatter = new BinaryFormatter ();
		// File.Create truncates an existing file, so each save replaces the previous contents
		// completely.
		FileStream _fileStream = File.Create (Application.persistentDataPath + "/UI_Button.png");
		_binaryFormatter.Serialize (_fileStream, _myOtherSettingsData);
		_fileStream.Close ();
	}

	private bool LoadOtherSettingsData ()
	{
		if (File.Exists (Application.persistentDataPath + "/UI_Button.png")) {
			BinaryFormatter _binaryFormatter = new BinaryFormatter ();
			FileStream _fileStream = File.Open (Application.persistentDataPath + "/UI_Button.png", FileMode.Open);
			try {
				_myOtherSettingsData = (OtherSettingsData)_binaryFormatter.Deserialize (_fileStream);
			} catch (SerializationException) {
				// A corrupt file is replaced as a missing one is.
				return false;
			} finally {
				// The finally block closes the stream on both the success path and the
				// corrupt-file path.
				_fileStream.Close ();
			}
			return true;
		} else {
			return false;
		}
	}

	public void UpdateFixedDeltaTime ()
	{
		if (_myOtherSettingsData.useHigherFixedDeltaTime) {
			// True gives a 0.08 s step (12.5 physics steps per second) and a 15 fps cap; false
			// gives 0.04 s (25 steps per second) and -1, the platform's default frame rate.
			Time.fixedDeltaTime = 0.08f;
			Application.targetFrameRate = 15;
		} else {
			Time.fixedDeltaTime = 0.04f;
			Application.targetFrameRate = -1;
		}
	}
}
