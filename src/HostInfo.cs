using System;

/// <summary>
/// Role data for a broadcast host.
/// </summary>
[Serializable]
public class HostInfo
{
	public string ipAddress;
	public int mapIndex;
	public string hostPlayerName;
	public string playerNumberString;

	/// <summary>
	/// Verifies whether two host info are the same.
	/// </summary>
	/// <returns><c>true</c>, if same host info was this, <c>false</c> otherwise.</returns>
	/// <param name="anotherHostInfo">Another host info.</param>
	public bool IsSameHostInfo (HostInfo anotherHostInfo)
	{
		// Every field, including the player count text, must match for two entries to count as the
		// same.
		if (ipAddress != anotherHostInfo.ipAddress) {
			return false;
		}
		if (mapIndex != anotherHostInfo.mapIndex) {
			return false;
		}
		if (hostPlayerName != anotherHostInfo.hostPlayerName) {
			return false;
		}
		if (playerNumberString != anotherHostInfo.playerNumberString) {
			return false;
		}
		return true;
	}
}
