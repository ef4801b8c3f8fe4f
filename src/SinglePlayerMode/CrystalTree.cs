/*
 * Runs one capturable crystal tree in single-player mode: it holds health and an owner,
 * regenerates health and attacks enemy characters on a game-time schedule, and changes hands when
 * its health falls below a quarter. Init must be called with the GameMaster before FixedUpdate
 * does anything. TakeDamage feeds the target list that Attack reads, and a capture runs through
 * RpcOnOwnerChange, which updates the controllers, portals, panel and colour. Neighbouring trees
 * share owner and safety-level data, which AI-owned trees use to pick a direction to send units.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

namespace SinglePlayerMode {
public class CrystalTree : MonoBehaviour {
	/*---------------------------------------sounds---------------------------------------------------*/
	public AudioSource onCrystalTreeChangeOwnerAudioSource;
	public AudioSource crystalTreeAttackAudioSource;
	public float attackAudioDelay;
	/*---------------------------------------sounds---------------------------------------------------*/

	private Transform _myTransform;
	private GameObject _myGameObject;

	private int _maxHealth = 10000;
	private int _curHealth;
	public int CurHealth {
		get {
			return _curHealth;
		}
		set {
			// Clamps to 0..10000, so an overflowing heal stops at full and a large hit stops at
			// zero.
			if (value <= _maxHealth && value >= 0) {
				_curHealth = value;
			} else if (value < 0) {
				_curHealth = 0;
			} else {
				_curHealth = _maxHealth;
			}
		}
	}
	private Transform _healthBar;

	private Animator _animator;

	private int _healthRegeneration = 35;
	private float _nextHealthRegenerate = 2f;

	private List<BaseCharacter> _targets;
	private int _attackRangeSqr = 28 * 28;
	private int _attackDamage = 500;
	private float _attackSpeed = 1f;
	private float _nextAttack = 10f;

	private BaseCharacter _firstTarget;
	private BaseCharacter _firstTargetCache;
	private Vector3 _firstTargetPositionCache;

	public CrystalTreeAttackFX myAttackFX;
	private CrystalTreeAttackFX _myAttackFX;
	private float _startHeight;
	private float _endHeight = 13f;
	public float EndHeight {
		get {
			return _endHeight;
		}
	}

	private GameMaster _gm;
	private PortalSpawnPoint[] _myPortalSpawnPoints;
	public PortalSpawnPoint[] myPortalSpawnPoints {
		get {
			return _myPortalSpawnPoints;
		}
	}
	private PlayerController _myCurrentPlayerController;
	private CrystalTreePanelDisplay _myCrystalTreePanelDisplay;
	public CrystalTreePanelDisplay myCrystalTreePanelDisplay {
		get {
			return _myCrystalTreePanelDisplay;
		}
	}
	private HeroBlinkControlDisplay _myHeroBlinkControlDisplay;
	private const float ALERT_FREQUENCY = 2f;
	private float _nextAlert;
	/*---------------------------------------variables------------------------------------------------*/
	[HideInInspector] public PlayerList owner;
	[HideInInspector] public GameObject targetCrystalTree;
	[HideInInspector] public List<BasePortal> myPortals;
	private TBPanPinchZoom _myTBPanPinchZoom;
	public CrystalTree[] targetCrystalTrees = new CrystalTree[8];
	/*---------------------------------------variables------------------------------------------------*/

	private void Awake () {
		_myTransform = transform;
		// Copies the y coordinate into z, so a tree at (3, 7, 0) ends at (3, 7, 7).
		_myTransform.position = new Vector3(_myTransform.position.x, _myTransform.position.y, _myTransform.position.y);
		_myGameObject = gameObject;

		// Trees start at half health (5000).
		_curHealth = _maxHealth / 2;
		_healthBar = _myTransform.Find("CrystalTreeHealthBar");
		UpdateHealthBar();

		_animator = GetComponent<Animator>();

		_targets = new List<BaseCharacter>();

		// Each tree gets its own FX instance, created far above the map until an attack positions
		// it.
		_myAttackFX = Instantiate(myAttackFX, new Vector3(0f, 1000f, 0f), Quaternion.identity);
		_myAttackFX.myCrystalTree = this;
		_startHeight = _myTransform.Find("AttackFXLaunchSpot").localPosition.y;

		_myTBPanPinchZoom = Camera.main.GetComponent<TBPanPinchZoom>();

		// Both neighbour lists must be built here, because safety-level checks read the script
		// array.
		InitNearbyCrystalTrees();
		InitNearbyCrystalTreesScripts();

		_myCrystalTreePanelDisplay = _myTransform.GetComponentInChildren<CrystalTreePanelDisplay>();
		_myHeroBlinkControlDisplay = GameObject.FindGameObjectWithTag("HeroBlinkControlCanvas").GetComponent<HeroBlinkControlDisplay>();

		// Every tree starts neutral and only gets an owner through RpcOnOwnerChange.
		owner = PlayerList.Neutral;
		targetCrystalTree = _myGameObject;
		myPortals = new List<BasePortal>(8);
	}

	private void Start () {
		Messenger.AddListener("Game Over", OnGameOver);
	}

	private void FixedUpdate () {
		// Nothing is scheduled until Init has supplied the GameMaster clock.
		if (!_gm) return;
		if (_nextAttack <= _gm.realGameTime) {
			Attack();
			// Advancing from the scheduled time rather than the current time keeps one attack per
			// second. The first attack comes no earlier than game time 10.
			_nextAttack += _attackSpeed;
		}
		if (_nextHealthRegenerate <= _gm.realGameTime) {
			HealthRegeneration();
			// The same static value is both the interval and the multiplier. If it were 2, the
			// tree would gain 70 health every 2 seconds.
			_nextHealthRegenerate += StaticVariables.healthRegenerationRate;
		}
	}

	private void InitPortalSpawnPoints () {
		_myPortalSpawnPoints = _myTransform.parent.GetComponentsInChildren<PortalSpawnPoint>();
		for (int x = 0; x < _myPortalSpawnPoints.Length; x++) {
			_myPortalSpawnPoints[x].Init(this, _gm);
		}
	}

	private void HealthRegeneration () {
		CurHealth += _healthRegeneration * StaticVariables.healthRegenerationRate;
		UpdateHealthBar();
	}

	protected void UpdateHealthBar () {
		// The bar's x scale is the health fraction: 2500 of 10000 gives 0.25.
		_healthBar.localScale = new Vector3((float)_curHealth / _maxHealth, 1f, 1f);
	}

	private void Attack () {
		 // Don't attack if it's neutral
		if (owner == PlayerList.Neutral) return;

		// Don't attack if it has no target
		if (_targets.Count == 0) return;

		Target();

		// After clearing out invalid targets, nothing is left, return
		if (_firstTarget == null) return;

		// The target and its position are cached, because the damage and FX come later and must
		// match the target chosen now.
		_firstTargetCache = _firstTarget;
		_firstTargetPositionCache = _firstTarget.transform.position;
		// Only the animation starts here; damage is applied later by DealDamageToFirstTarget.
		_animator.SetTrigger("ReadyToAttack");
		BoardcastAlert(_firstTargetCache.gameObject, _firstTargetCache.GetComponent<BaseCharacter>());

		crystalTreeAttackAudioSource.volume = Random.Range(0.2f, 0.3f);
		crystalTreeAttackAudioSource.PlayDelayed(attackAudioDelay);
	}

	private void Target () {
		// Walking backwards keeps RemoveAt from skipping the element that shifts into the removed
		// slot.
		for (int x = _targets.Count - 1; x > -1; x--) {
			if (_targets[x] == null || _targets[x].myState == BaseCharacter.CharacterState.Retreat) {
				_targets.RemoveAt(x);
			} else if (((Vector2)(_targets[x].Position - _myTransform.position)).sqrMagnitude > _attackRangeSqr) {
				_targets.RemoveAt(x);
			}
		}

		if (_targets.Count > 0) {
			// The oldest remaining entry is the target, so the tree keeps hitting the same
			// character while it stays valid.
			_firstTarget = _targets[0];
		} else {
			_firstTarget = null;
		}
	}

	private void InitAttackFX () {
		_myAttackFX.InitForCrystalTree(_myTransform.position, _firstTargetPositionCache, _startHeight, _firstTargetCache.EndHeight);
	}

	protected bool CanChangeOwner () {
		// Capture becomes possible below 2500 health.
		return (_curHealth < _maxHealth / 4);
	}

	private IEnumerator ChangeSpriteColor (float blendParameter) {
		float tempTimer = 1f;
		while (tempTimer > 0f) {
			// Passing the shrinking timer as damp time eases the blend towards the new value over
			// about one second.
			_animator.SetFloat("Owner", blendParameter, tempTimer, Time.deltaTime);
			tempTimer -= Time.deltaTime;
			yield return null;
		}
		// The final exact set removes any leftover difference from damping.
		_animator.SetFloat("Owner", blendParameter);
	}

	private void OnGameOver () {
		// This stops the first-owner reservation and the offence/defence toggle.
		CancelInvoke();
		StopAllCoroutines();
	}

	private float _firstOwnerMaxReserveTime = 5f;
	private PlayerList _potentialFirstOwner = PlayerList.Neutral;

	/// <summary>
	/// The first player to hit a neutral tree reserves it for 5 seconds. Each further hit from that
	/// player restarts the timer, and hits from other players leave it unchanged.
	/// </summary>
	private void SetFirstOwner (PlayerList newOwner) {
		if (_potentialFirstOwner == PlayerList.Neutral) {
			_potentialFirstOwner = newOwner;
			Invoke("ResetFirstOwner", _firstOwnerMaxReserveTime);
		} else {
			if (_potentialFirstOwner == newOwner) {
				CancelInvoke("ResetFirstOwner");
				Invoke("ResetFirstOwner", _firstOwnerMaxReserveTime);
			}
		}
	}

	private void ResetFirstOwner () {
		_potentialFirstOwner = PlayerList.Neutral;
	}

	public void Init (GameMaster gmScript) {
		_gm = gmScript;
		InitPortalSpawnPoints();
	}


	public bool IsEnemy (PlayerList ownerOfCollidedCharacter) {
		return (owner != ownerOfCollidedCharacter);
	}

	public void TakeDamage (GameObject damageSource, BaseCharacter bcScript, PlayerList damageSourceOwner, int damage) {
		if (owner == PlayerList.Neutral) {
			SetFirstOwner(damageSourceOwner);
		}

		// A single hit removes at most 300 health.
		CurHealth -= Mathf.Min(damage, 300);
		BoardcastAlert(damageSource, bcScript);
		// Any attacker becomes a target, even when the tree is neutral, although Attack ignores
		// targets while it is.
		if (!_targets.Contains(bcScript)) _targets.Add(bcScript);

		if (CanChangeOwner()) {
			if (owner == PlayerList.Neutral) {
				if (damageSourceOwner == _potentialFirstOwner) {
					RpcOnOwnerChange((int)damageSourceOwner);
				} else {
					// A player without the reservation can't capture. Its damage is refunded: a
					// tree at 2600 hit for 300 drops to 2300, below the threshold, and is restored
					// to 2600.
					CurHealth += Mathf.Min(damage, 300);
				}
			} else {
				RpcOnOwnerChange((int)damageSourceOwner);
			}
		}

		UpdateHealthBar();
	}

	public void BoardcastAlert (GameObject damageSource, BaseCharacter bcScript) {
		// Alerts are limited to one every 2 game seconds. The message name is built from this
		// tree's GameObject name.
		if (_nextAlert < _gm.realGameTime && damageSource != null && bcScript.myState != BaseCharacter.CharacterState.Retreat) {
			Messenger.Broadcast<GameObject, PlayerList>(name + " is under attack", damageSource, owner);
			_nextAlert = _gm.realGameTime + ALERT_FREQUENCY;
		}
	}

	public void DealDamageToFirstTarget () {
		// Damage lands only if the cached target is still the current target and isn't retreating.
		if (_firstTargetCache == null || _firstTargetCache != _firstTarget
		    || _firstTargetCache.myState == BaseCharacter.CharacterState.Retreat) return;
	    _firstTargetCache.TakeDamage(_myGameObject, TypeName.Normal, _attackDamage, false);
	}

	public void OnPlayerTap () {
		if (_myCurrentPlayerController != null) {
			_myCurrentPlayerController.ACrystalTreeIsClicked(this);
		}
	}


	// this block is called by PlayerController or it is executed in the InGameTouchButton 
	// and is used to control the crystaltreeautotargetpanel
	public void OpenCrystalTreePanel () {
		_myCrystalTreePanelDisplay.OpenCrystalTreePanel();
	}

	public void CloseCrystalTreePanel () {
		_myCrystalTreePanelDisplay.CloseCrystalTreePanel();
	}

	// this method controls the buttons on the CrystalTreePanelDisplay class
	// the buttons are set in unity hierarchy
	// if one of them is pushed, its index will be passed to the playerController
	public void ATargetCrystalTreeButtonIsClicked (int targetCrystalTreeIndex) {
		if (_myCurrentPlayerController != null) {
			_myCurrentPlayerController.ATargetCrystalTreeButtonIsClicked(targetCrystalTreeIndex);
		}
	}

	public void SetDirectionAnimation (int index) {
		_myCrystalTreePanelDisplay.SetDirectionAnimation(index);
	}

	public void RpcOnOwnerChange (int newOwnerInt) {
		PlayerList newOwner = (PlayerList)newOwnerInt;

		// The previous owner loses the tree and its panel binding before the new owner is set.
		if (owner != PlayerList.Neutral) {
			if (_myCurrentPlayerController != null) {
				// reset crystaltreepanel
				_myCrystalTreePanelDisplay.ForceCloseCrystalTreePanel();
				_myCrystalTreePanelDisplay.myPlayerController = null;
				_myCurrentPlayerController = null;
			}
			_gm.baseControllers[(int)owner].myCrystalTrees.Remove(this);
		}

		owner = newOwner;
		_myHeroBlinkControlDisplay.UpdateHeroBlinkButtons();

		// The exact-type comparison means only a controller whose runtime type is PlayerController
		// gets the panel.
		if (_gm.baseControllers[(int)owner].GetType().Equals(typeof(PlayerController))) {
			_myCurrentPlayerController = (PlayerController)_gm.baseControllers[(int)owner];
			_myCrystalTreePanelDisplay.myPlayerController = _myCurrentPlayerController;
		}

		_gm.baseControllers[(int)owner].myCrystalTrees.Add(this);
		_gm.UpdateCrystalTreeCountsTexts();

		targetCrystalTree = _myGameObject;
		SetDirectionAnimation(8);
		// A captured tree restarts at three quarters of its health (7500).
		_curHealth = _maxHealth * 3 / 4;
		UpdateHealthBar();
		// StopCoroutine by string stops only coroutines started by string, as the ones below are.
		StopCoroutine("ChangeSpriteColor");
		// Each owner maps to a blend value for the animator's Owner parameter; neutral uses 0.5.
		switch (owner) {
			case (PlayerList.Player1):
				StartCoroutine("ChangeSpriteColor", 0f);
				break;
			case (PlayerList.Player2):
				StartCoroutine("ChangeSpriteColor", 1f);
				break;
			case (PlayerList.Player3):
				StartCoroutine("ChangeSpriteColor", 0.25f);
				break;
			case (PlayerList.Player4):
				StartCoroutine("ChangeSpriteColor", 0.75f);
				break;
			default:
				StartCoroutine("ChangeSpriteColor", 0.5f);
				break;
		}
		for (int x = 0; x < _myPortalSpawnPoints.Length; x++) {
			_myPortalSpawnPoints[x].OnOwnerChange((int)owner);
		}
		// Existing portals are told about the new owner before the list is cleared.
		for (int x = 0, y = myPortals.Count; x < y; x++) {
			myPortals[x].OnOwnerChange((int)owner);
		}
		// Old targets and portals are dropped so the new owner starts with none.
		_targets = new List<BaseCharacter>();
		_firstTarget = null;
		myPortals = new List<BasePortal>(8);

		_gm.CheckCrystalTreeCount();

		// An AI owner starts in defend mode and then toggles at its controller's switch rate.
		if (_gm.baseControllers[(int)owner].GetType().Equals(typeof(AIController))) {
			ResetSwitchBetweenOffenceAndDefence();
		}

		// Don't play sound and shake if it is game initializing
		if (_gm.gameInitializing) return;

		onCrystalTreeChangeOwnerAudioSource.Play();
		_myTBPanPinchZoom.ShakeCamera();
	}



	private List<GameObject> _nearbyCrystalTrees;

	private void InitNearbyCrystalTrees () {
		// Null slots are skipped, so positions in this list and in the script array don't match
		// the direction slots of targetCrystalTrees.
		_nearbyCrystalTrees = new List<GameObject>();
		for (int x = 0; x < 8; x++) {
			if (targetCrystalTrees[x]) {
				_nearbyCrystalTrees.Add(targetCrystalTrees[x].gameObject);
			}
		}
	}

	private CrystalTree[] _nearbyCrystalTreesScripts;

	private void InitNearbyCrystalTreesScripts () {
		_nearbyCrystalTreesScripts = new CrystalTree[_nearbyCrystalTrees.Count];
		for (int x = 0; x < _nearbyCrystalTreesScripts.Length; x++) {
			_nearbyCrystalTreesScripts[x] = _nearbyCrystalTrees[x].GetComponent<CrystalTree>();
		}
	}

	private List<GameObject> _nearbyEnemyCrystalTrees;
	private int _safetyLevel;
	public int safetyLevel {
		get {
			return _safetyLevel;
		}
	}

	/// <summary>
	/// Only neighbour ownership is compared. The safety level becomes 0 when any neighbour has a
	/// different owner, and -1 otherwise.
	/// </summary>
	public void CheckNearbyEnemyCrystalTrees () {
		_nearbyEnemyCrystalTrees = new List<GameObject>();

		for (int x = 0, y = _nearbyCrystalTreesScripts.Length; x < y; x++) {
			if (_nearbyCrystalTreesScripts[x].owner != owner) {
				_nearbyEnemyCrystalTrees.Add(_nearbyCrystalTrees[x]);
			}
		}

		_safetyLevel = -1;
		if (_nearbyEnemyCrystalTrees.Count > 0) {
			_safetyLevel = 0;
		}
	}

	/// <summary>
	/// A tree takes level n when any neighbour has level n-1, whatever its current level, so rising
	/// levels count hops from a tree that borders an enemy.
	/// </summary>
	public void TryToSetSafetyLevel (int newLevel) {
		for (int x = 0, y = _nearbyCrystalTreesScripts.Length; x < y; x++) {
			if (_nearbyCrystalTreesScripts[x].safetyLevel == newLevel - 1) {
				_safetyLevel = newLevel;
				break;
			}
		}
	}

	private List<int> _potentialTargetCrystalTreeIndices;
	private bool _defendCrystalTree;

	/// <summary>
	/// Returns a direction index from 0 to 7, or 8 to stay and defend; a tree that no level
	/// reached (-1, every neighbour is its owner's) stays.
	/// </summary>
	public int FindATargetCrystalTreeIndex () {
		// At level 0 at least one neighbour had a different owner when levels were last checked.
		// Unless the tree is defending, a random one of those directions is picked.
		if (_safetyLevel == 0) {
			if (_defendCrystalTree) {
				return 8;
			} else {
				FindOutPotentialCrystalTreeIndices();

				// Random.Range with int arguments excludes the upper bound, so every index in the
				// list can be chosen.
				return _potentialTargetCrystalTreeIndices[Random.Range(0, _potentialTargetCrystalTreeIndices.Count)];
			}
		} else {
			FindOutPotentialCrystalTreeIndices();
			// At level -1 every neighbour is the same owner's, so the list is empty and the tree
			// stays.
			if (_potentialTargetCrystalTreeIndices.Count == 0) return 8;

			return _potentialTargetCrystalTreeIndices[Random.Range(0, _potentialTargetCrystalTreeIndices.Count)];
		}
	}

	private void FindOutPotentialCrystalTreeIndices () {
		_potentialTargetCrystalTreeIndices = new List<int>();
		// Levels 0 and -1 look for neighbours with another owner.
		if (_safetyLevel <= 0) { // AI's crystal tree is in a safe place
			// Don't check the eight directions
			// Check if every crystal tree is owned by the enemy AI wants to attack
			for (int x = 0, y = targetCrystalTrees.Length; x < y; x++) {
				if (targetCrystalTrees[x] && (targetCrystalTrees[x].owner != owner)) {
					_potentialTargetCrystalTreeIndices.Add(x);
				}
			}
		} else {
			// Check the eight directions
			// Check if safetyLevel of adjacent crystalTree is the crystalTree's safetyLevel - 1
			for (int x = 0, y = targetCrystalTrees.Length; x < y; x++) {
				// Higher levels choose neighbours one step closer to the front. At level 2, for
				// example, only neighbours at level 1 qualify.
				if (targetCrystalTrees[x] && targetCrystalTrees[x].safetyLevel == _safetyLevel - 1) {
					_potentialTargetCrystalTreeIndices.Add(x);
				}
			}
		}
	}

	private void ResetSwitchBetweenOffenceAndDefence () {
		_defendCrystalTree = true;
		CancelInvoke("SwitchBetweenOffenceAndDefence");
		// Cancelling first keeps repeated captures from stacking several toggles.
		InvokeRepeating("SwitchBetweenOffenceAndDefence", (_gm.baseControllers[(int)owner] as AIController).offenceAndDefenceSwitchRate, (_gm.baseControllers[(int)owner] as AIController).offenceAndDefenceSwitchRate);
	}

	private void SwitchBetweenOffenceAndDefence () {
		_defendCrystalTree = !_defendCrystalTree;
	}
}
}
