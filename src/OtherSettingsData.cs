/*
 * Holds one persisted flag that picks the slower physics step; changing it saves through
 * OtherSettingsManager and reapplies the timing at once.
 */
using UnityEngine;

[System.Serializable]
public class OtherSettingsData
{
	private bool _useHigherFixedDeltaTime;

	public OtherSettingsData ()
	{
		_useHigherFixedDeltaTime = false;
	}

	public bool useHigherFixedDeltaTime {
		get {
			return _useHigherFixedDeltaTime;
		}
	}

	public void ToggleFixedDeltaTime (bool newbool)
	{
		// The flag is set before saving so that the written file holds the new value.
		_useHigherFixedDeltaTime = newbool;
		SaveChange ();
		OtherSettingsManager.singleton.UpdateFixedDeltaTime ();
	}

	private void SaveChange ()
	{
		if (OtherSettingsManager.singleton != null) {
			OtherSettingsManager.singleton.SaveOtherSettingsData ();
		} else {
			Debug.LogError ("OtherSettingsInstance is Null.");
		}
	}
}
