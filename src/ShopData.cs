/*
 * Records purchases: a double-award badge, ten hero unlock flags, how many moonlight stone packs
 * were bought at each of six tiers, and a device-model string. Each PostBuy method sets or
 * increments one field and then saves the whole object through ShopDataManager's singleton. The
 * stone total seen by the rest of the game is computed on every read from pack counts times fixed
 * per-tier amounts; it is not stored.
 */
using UnityEngine;

[System.Serializable]
public class ShopData
{
	private bool _doubleAwardBadge;
	private bool _hero0Unlocked;
	private bool _hero1Unlocked;
	private bool _hero2Unlocked;
	private bool _hero3Unlocked;
	private bool _hero4Unlocked;
	private bool _hero5Unlocked;
	private bool _hero6Unlocked;
	private bool _hero7Unlocked;
	private bool _hero8Unlocked;
	private bool _hero9Unlocked;
	private int _moonlightStoneTier1;
	private int _moonlightStoneTier2;
	private int _moonlightStoneTier3;
	private int _moonlightStoneTier4;
	private int _moonlightStoneTier5;
	private int _moonlightStoneTier6;
	public const int MOONLIGHT_STONE_AMOUNT_TIER_1 = 6000;
	public const int MOONLIGHT_STONE_AMOUNT_TIER_2 = 32000;
	public const int MOONLIGHT_STONE_AMOUNT_TIER_3 = 74000;
	public const int MOONLIGHT_STONE_AMOUNT_TIER_4 = 150000;
	public const int MOONLIGHT_STONE_AMOUNT_TIER_5 = 400000;
	public const int MOONLIGHT_STONE_AMOUNT_TIER_6 = 850000;

	/// <summary>
	/// Stays null until InitDUI runs. ShopDataManager throws away a loaded file whose value differs
	/// from the current device model.
	/// </summary>
	private string _dui;

	public ShopData ()
	{
		_doubleAwardBadge = false;
		_hero0Unlocked = false;
		_hero1Unlocked = false;
		_hero2Unlocked = false;
		_hero3Unlocked = false;
		_hero4Unlocked = false;
		_hero5Unlocked = false;
		_hero6Unlocked = false;
		_hero7Unlocked = false;
		_hero8Unlocked = false;
		_hero9Unlocked = false;
		_moonlightStoneTier1 = 0;
		_moonlightStoneTier2 = 0;
		_moonlightStoneTier3 = 0;
		_moonlightStoneTier4 = 0;
		_moonlightStoneTier5 = 0;
		_moonlightStoneTier6 = 0;
	}

	public bool doubleAwardBadge {
		get {
			return _doubleAwardBadge;
		}
	}

	public bool hero0Unlocked {
		get {
			return _hero0Unlocked;
		}
	}

	public bool hero1Unlocked {
		get {
			return _hero1Unlocked;
		}
	}

	public bool hero2Unlocked {
		get {
			return _hero2Unlocked;
		}
	}

	public bool hero3Unlocked {
		get {
			return _hero3Unlocked;
		}
	}

	public bool hero4Unlocked {
		get {
			return _hero4Unlocked;
		}
	}

	public bool hero5Unlocked {
		get {
			return _hero5Unlocked;
		}
	}

	public bool hero6Unlocked {
		get {
			return _hero6Unlocked;
		}
	}

	public bool hero7Unlocked {
		get {
			return _hero7Unlocked;
		}
	}

	public bool hero8Unlocked {
		get {
			return _hero8Unlocked;
		}
	}

	public bool hero9Unlocked {
		get {
			return _hero9Unlocked;
		}
	}

	/// <summary>
	/// Example: 2 tier-1 packs and 1 tier-3 pack give 2 × 6000 + 74000 = 86000. This is int
	/// arithmetic, so 2527 tier-6 packs already go past int.MaxValue and wrap.
	/// </summary>
	public int shopMoonlightStoneAmount {
		get {
			return _moonlightStoneTier1 * MOONLIGHT_STONE_AMOUNT_TIER_1 
			+ _moonlightStoneTier2 * MOONLIGHT_STONE_AMOUNT_TIER_2 
			+ _moonlightStoneTier3 * MOONLIGHT_STONE_AMOUNT_TIER_3
			+ _moonlightStoneTier4 * MOONLIGHT_STONE_AMOUNT_TIER_4
			+ _moonlightStoneTier5 * MOONLIGHT_STONE_AMOUNT_TIER_5
			+ _moonlightStoneTier6 * MOONLIGHT_STONE_AMOUNT_TIER_6;
		}
	}

	public string dui {
		get {
			return _dui;
		}
	}

	public void InitDUI ()
	{
		// Stamps the data with this device's model; ShopDataManager compares this value when
		// loading.
		_dui = SystemInfo.deviceModel;
	}

	public void PostBuyDoubleAwardBadge ()
	{
		_doubleAwardBadge = true;
		SaveChange ();
	}

	public void PostBuyHero0 ()
	{
		// Only sets the flag here; PlayerProfile.PostBuyHero0 separately unlocks hero index 4 in
		// the profile.
		_hero0Unlocked = true;
		SaveChange ();
	}

	public void PostBuyHero1 ()
	{
		_hero1Unlocked = true;
		SaveChange ();
	}

	public void PostBuyHero2 ()
	{
		_hero2Unlocked = true;
		SaveChange ();
	}

	public void PostBuyHero3 ()
	{
		_hero3Unlocked = true;
		SaveChange ();
	}

	public void PostBuyHero4 ()
	{
		_hero4Unlocked = true;
		SaveChange ();
	}

	public void PostBuyHero5 ()
	{
		_hero5Unlocked = true;
		SaveChange ();
	}

	public void PostBuyHero6 ()
	{
		_hero6Unlocked = true;
		SaveChange ();
	}

	public void PostBuyHero7 ()
	{
		_hero7Unlocked = true;
		SaveChange ();
	}

	public void PostBuyHero8 ()
	{
		_hero8Unlocked = true;
		SaveChange ();
	}

	public void PostBuyHero9 ()
	{
		_hero9Unlocked = true;
		SaveChange ();
	}

	public void PostBuyMoonlightStoneTier1 ()
	{
		// Only the pack count is stored; each increment adds the tier's fixed amount to
		// shopMoonlightStoneAmount. The profile's balance changes only once
		// PlayerProfile.PostBuyMoonlightStone recomputes it.
		_moonlightStoneTier1 ++;
		SaveChange ();
	}

	public void PostBuyMoonlightStoneTier2 ()
	{
		_moonlightStoneTier2 ++;
		SaveChange ();
	}

	public void PostBuyMoonlightStoneTier3 ()
	{
		_moonlightStoneTier3 ++;
		SaveChange ();
	}

	public void PostBuyMoonlightStoneTier4 ()
	{
		_moonlightStoneTier4 ++;
		SaveChange ();
	}

	public void PostBuyMoonlightStoneTier5 ()
	{
		_moonlightStoneTier5 ++;
		SaveChange ();
	}

	public void PostBuyMoonlightStoneTier6 ()
	{
		_moonlightStoneTier6 ++;
		SaveChange ();
	}

	private void SaveChange ()
	{
		if (ShopDataManager.singleton != null) {
			ShopDataManager.singleton.SaveShopData ();
		} else {
			Debug.LogError ("GameDataInstance is Null.");
		}
	}
}
