/*
 * Holds one player's saved progress: name, difficulty, story progress, multiplayer record,
 * unlocked characters, hero upgrade levels, and the hero weights and moonlight stone balance
 * derived from them. Most mutators end with SaveChange, which asks GameDataManager's singleton to
 * save. A locked hero is stored as level -1 and unlocking sets it to 0. Weights and the stone
 * balance are recomputed from the levels through HeroUpgradeDataManager, and the balance also
 * draws on GameDataManager's challenge earnings and ShopDataManager's purchases, so those
 * singletons must exist before recalculation.
 */
using UnityEngine;

[System.Serializable]
public class PlayerProfile
{
	private string _playerName;
	private int _singlePlayerProgress;
	private GameDifficulty _gameDifficulty;
	private int _multiplayerWins;
	private int _multiplayerLosses;
	/// <summary>
	/// Holds -1 until a game is played; after that it is wins / (wins + losses), in the range 0..1.
	/// </summary>
	private float _multiplayerWinRate;
	private bool[] _charactersUnlocked;
	/// <summary>
	/// One level per hero: -1 locked, 0 unlocked at base, higher after upgrades. These values index
	/// HeroUpgradeDataManager's level tables.
	/// </summary>
	private int[] _heroUpgradeLevels;
	private int[] _heroRandomWeights;
	private int _moonlightStone;
	private int _challengeNetWins;

	public PlayerProfile ()
	{
		Init ();
	}

	public string playerName {
		get {
			return _playerName;
		}
	}

	public int singlePlayerProgress {
		get {
			return _singlePlayerProgress;
		}
	}

	public GameDifficulty gameDifficulty {
		get {
			return _gameDifficulty;
		}
	}

	public int multiplayerWins {
		get {
			return _multiplayerWins;
		}
	}

	public float multiplayerWinRate {
		get {
			return _multiplayerWinRate;
		}
	}

	public bool[] charactersUnlocked {
		get {
			return _charactersUnlocked;
		}
	}

	public int[] heroUpgradeLevels {
		get {
			return _heroUpgradeLevels;
		}
	}

	public int[] heroRandomWeights {
		get {
			return _heroRandomWeights;
		}
	}

	public int moonlightStone {
		get {
			return _moonlightStone;
		}
	}

	public int challengeNetWins {
		get {
			return _challengeNetWins;
		}
	}

	public void CreateNewPlayerProfile (string newPlayerName, GameDifficulty newGameDifficulty)
	{
		// Init wipes all fields first, so a new profile keeps nothing from the previous one;
		// UpdatePlayerProfile then restores the shop-bought hero and recomputes weights and stone.
		Init ();
		_playerName = newPlayerName;
		_gameDifficulty = newGameDifficulty;
		UpdatePlayerProfile ();
		SaveChange ();
	}

	public void UpdateSinglePlayerProgress (int newProgressInt)
	{
		_singlePlayerProgress = newProgressInt;
		SaveChange ();
	}

	public void ChangeGameDifficulty (GameDifficulty newGameDifficulty)
	{
		_gameDifficulty = newGameDifficulty;
		SaveChange ();
	}

	public void WinAMultiplayerGame ()
	{
		_multiplayerWins ++;
		CalculateMultiplayerWinRate ();
		SaveChange ();
	}

	public void LoseAMultiplayerGame ()
	{
		_multiplayerLosses ++;
		CalculateMultiplayerWinRate ();
		SaveChange ();
	}

	public void UpdateChallengeNetWins (int amount)
	{
		_challengeNetWins += amount;
		// Only the upper bound is clamped (74): 73 + 5 gives 78, which is cut to 74. A negative
		// amount lowers the value with no floor.
		if (_challengeNetWins > StaticVariables.maxChallengeNetWins) {
			_challengeNetWins = StaticVariables.maxChallengeNetWins;
		}
		SaveChange ();
	}

	public void UpgradeHeroRandomWeight (int heroIndex, int upgradeLevels)
	{
		if (_heroUpgradeLevels [heroIndex] == -1) {
			Debug.LogError ("Hero hasn't been unlocked.");
			return;
		}
		// Weights and stone are recomputed afterwards, so the balance immediately includes the
		// cost of the newly reached levels.
		_heroUpgradeLevels [heroIndex] += upgradeLevels;
		UpdateHeroRandomWeights ();
		CalculateMoonlightStone ();
		SaveChange ();
	}

	public void PostBuyMoonlightStone ()
	{
		CalculateMoonlightStone ();
		SaveChange ();
	}

	public void PostBuyHero0 ()
	{
		// Hero index 4 is the hero granted by the hero0 shop purchase; RestoreShopHeroUnlock uses
		// the same index.
		UnlockAHero (4);
		UpdateHeroRandomWeights ();
		SaveChange ();
	}

	public void UpdatePlayerProfile ()
	{
		RestoreShopHeroUnlock ();
		UpdateHeroRandomWeights ();
		CalculateMoonlightStone ();
		SaveChange ();
	}

	public void UpdateHeroesAndCharactersUnlock ()
	{
		int _difficultyLevel = ChallengeModeManager.singleton.difficultyLevel;
		bool _updated = false;
		// Challenge difficulty 4 or more unlocks hero 2, and 19 or more also unlocks hero 3. The
		// profile is saved only if either hero was newly unlocked.
		if (_difficultyLevel >= 4) {
			if (UnlockAHero (2)) {
				_updated = true;
			}
		}
		if (_difficultyLevel >= 19) {
			if (UnlockAHero (3)) {
				_updated = true;
			}
		}
		if (_updated) {
			UpdateHeroRandomWeights ();
			SaveChange ();
		}
	}

	public void UnlockFireMinionAndLavaGolem ()
	{
		bool _updated = false;
		// Both characters are tried every time, and the profile is saved only if at least one
		// changed.
		if (UnlockACharacter (9)) {
			_updated = true;
		}
		if (UnlockACharacter (10)) {
			_updated = true;
		}
		if (_updated) {
			SaveChange ();
		}
	}

	public void CalculateMoonlightStone ()
	{
		ShopDataManager _shopDataManager = ShopDataManager.singleton;
		if (_shopDataManager == null) {
			Debug.LogError ("ShopDataManager is Null.");
			return;
		}
		HeroUpgradeDataManager _heroUpgradeDataManager = HeroUpgradeDataManager.singleton;
		if (_heroUpgradeDataManager == null) {
			Debug.LogError ("HeroUpgradeDataManager is Null.");
			return;
		}

		// The balance is rebuilt from scratch rather than adjusted: challenge earnings plus shop
		// stones minus each hero's cumulative upgrade cost, with locked heroes costing 0. For
		// example, 100 earned + 6000 bought − 50 spent gives 6050.
		_moonlightStone = GameDataManager.singleton.myGameData.moonlightStoneEarnedFromChallenge;
		_moonlightStone += ShopDataManager.singleton.myShopData.shopMoonlightStoneAmount;
		for (int i = 0; i < StaticVariables.totalHeroCount; i++) {
			_moonlightStone -= _heroUpgradeDataManager.GetMoonlightStoneConsumeForSingleHero (i, _heroUpgradeLevels [i]);
		}
		if (_moonlightStone < 0) {
			Debug.LogError ("There is something wrong!");
		}
	}

	private void Init ()
	{
		_playerName = string.Empty;

		_gameDifficulty = GameDifficulty.normal;

		_singlePlayerProgress = 0;

		_multiplayerWins = 0;

		_multiplayerLosses = 0;

		_multiplayerWinRate = -1.0f;

		_charactersUnlocked = new bool[StaticVariables.totalCharacterCount];
		// Characters 0 to 8 start unlocked; every other character starts locked.
		for (int i = 0; i < 9; i ++) {
			_charactersUnlocked [i] = true;
		}
		for (int i = 9; i < _charactersUnlocked.Length; i ++) {
			_charactersUnlocked [i] = false;
		}

		_heroUpgradeLevels = new int[StaticVariables.totalHeroCount];
		// Heroes 0 and 1 start unlocked at level 0; all other heroes start locked at -1.
		for (int i = 0; i < 2; i ++) {
			_heroUpgradeLevels [i] = 0;
		}
		for (int i = 2; i < _heroUpgradeLevels.Length; i ++) {
			_heroUpgradeLevels [i] = -1;
		}

		_heroRandomWeights = new int[StaticVariables.totalHeroCount];
		// These starting weights stand until UpdateHeroRandomWeights overwrites them from the
		// loaded tables.
		_heroRandomWeights [0] = 100;
		_heroRandomWeights [1] = 80;
		for (int i = 2; i < _heroRandomWeights.Length; i ++) {
			_heroRandomWeights [i] = 0;
		}

		_moonlightStone = 0;

		_challengeNetWins = 0;
	}

	private void CalculateMultiplayerWinRate ()
	{
		if (_multiplayerLosses + _multiplayerWins == 0) {
			_multiplayerWinRate = -1.0f;
		} else {
			// The float cast avoids integer division: 3 wins and 1 loss give 0.75, not 0.
			_multiplayerWinRate = (float)_multiplayerWins / (_multiplayerLosses + _multiplayerWins);
		}
	}

	private bool UnlockAHero (int heroIndex)
	{
		// Returns whether anything changed, so that callers save only on a real unlock.
		if (_heroUpgradeLevels [heroIndex] == -1) {
			_heroUpgradeLevels [heroIndex] = 0;
			return true;
		} else {
			return false;
		}
	}

	private void UpdateHeroRandomWeights ()
	{
		HeroUpgradeDataManager _heroUpgradeDataManager = HeroUpgradeDataManager.singleton;
		if (_heroUpgradeDataManager != null) {
			for (int i = 0; i < StaticVariables.totalHeroCount; i ++) {
				_heroRandomWeights [i] = _heroUpgradeDataManager.GetHeroRandamWeight (i, _heroUpgradeLevels [i]);
			}
		} else {

			Debug.LogError ("HeroUpgradeDataManager is Null.");
		}
	}

	private bool UnlockACharacter (int characterIndex)
	{
		if (!_charactersUnlocked [characterIndex]) {
			_charactersUnlocked [characterIndex] = true;
			return true;
		} else {
			return false;
		}
	}

	private void RestoreShopHeroUnlock ()
	{
		ShopDataManager _shopDataManager = ShopDataManager.singleton;
		if (_shopDataManager == null) {
			Debug.LogError ("ShopDataManager is Null.");
			return;
		}

		// This is needed after Init relocks hero 4, so that a recreated profile keeps the
		// purchased unlock.
		if (_shopDataManager.myShopData.hero0Unlocked) {
			UnlockAHero (4);
		}
	}

	private void SaveChange ()
	{
		if (GameDataManager.singleton != null) {
			GameDataManager.singleton.SaveGameData ();
		} else {
			Debug.LogError ("GameDataManager is Null.");
		}
	}
}

public enum GameDifficulty
{
	easy,
	normal,
	hard
}
