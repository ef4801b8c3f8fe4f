/*
 * Base class for networked units that walk toward a crystal tree, fight enemies within a trigger
 * circle and retreat when killed or when their lifetime ends. The server fills the SyncVars
 * through SetUpSyncVars; OnStartClient reads them on each client, loads the level's stats, tints
 * the sprites and calls Init, which derives speeds, the cooldown and the collider radius, then
 * starts moving. FixedUpdate runs an Idle/Move/Attack/Retreat state machine, and OnTriggerEnter2D
 * feeds enemies into a target list. Messenger listeners keyed by the supervisor tree's name link a
 * unit to its group. Buff and debuff changes go through clamped level counters that recompute the
 * derived values.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections.Generic;

namespace MultiplayerMode
{
	[RequireComponent(typeof(BoxCollider2D))]
	[RequireComponent(typeof(CircleCollider2D))]
	[RequireComponent(typeof(Animator))]
	public abstract class BaseCharacter : NetworkBehaviour
	{
		/// <summary>
		/// Written together in SetUpSyncVars and read in OnStartClient, which copies them into the
		/// local fields used from then on.
		/// </summary>
		[SyncVar] public NetworkInstanceId _superviserNID;
		[SyncVar] public int _ownerInt;
		[SyncVar] public int _randomInt;
		[SyncVar] public int _level;
		[SyncVar] public float _summonRate;
		
		protected UnitsDataManager _myUnitsDataManager;
		/// <summary>
		/// _hasRegisteredMessengers records that the two listeners named after the current
		/// supervisor are attached, so they are added once and removed once.
		/// </summary>
		protected bool _isHero, _hasRegisteredMessengers, _isRetreating;
		
		protected TypeName _type;
		
		protected int _myLevel = 1;
		protected int _flameResistance, _frostResistance, _natureResistance, _psychicResistance;
		protected int _maxHealth, _healthRegeneration, _armor, _moveSpeed, _attackDamage, _attackRange, _skillCoolDown;
		/// <summary>
		/// Multiplier applied to incoming damage, recomputed by SetUpDefensePencentage whenever
		/// armor changes; 1 means no change.
		/// </summary>
		protected float _attackSpeed, _defensePencentage = 1f;
		protected int _attackFXCount;

		protected bool _isMonster = false, _isFacingRight = true;

		protected PlayerList _owner;
		protected GameMaster _gm;
		protected BaseController _myController;
		protected GameObject _superviser;
		protected SpriteRenderer _myLevelTextSpriteRenderer;
		public Sprite[] levelTextSpriteArray;
		protected int _curHealth;
		protected Transform _healthBar;
		protected float _maxLifeTime;
		protected Animator _animator;
		protected Transform _spriteMountTransform;
		protected float _nextFlip;
		/// <summary>
		/// Seconds of game time between facing flips while idle.
		/// </summary>
		protected const float FLIP_FREQUENCY = 5f;
		protected Transform _myTransform;
		protected GameObject _myGameObject;
		
		protected int _moveSpeedBuffed;
		protected Vector3 _moveDirection;
		/// <summary>
		/// Squared 2D distances: 81 is 9 units from the main target before stopping, and 2025 is 45
		/// units, the farthest a chased or retaliated attacker stays of interest.
		/// </summary>
		protected const int MIN_SQRMAGNITUDE_FROM_SUPERVISER = 81;
		protected const int MAX_MAINTARGET2_SQRMAGNITUDE = 2025;
		protected float _maxRandomVibration;
		/// <summary>
		/// Scales the per-unit angle offset that FindOutMoveDirection adds so units heading the
		/// same way spread out.
		/// </summary>
		protected float _randomRatio = 0.06f;
		protected int _myRandomInt;
		/// <summary>
		/// _speedModifier slows movement that is more vertical than horizontal;
		/// _nextFindMoveDirection and _nextMainTarget2Redirect are game-time deadlines.
		/// </summary>
		protected float _speedModifier = 1f, _nextFindMoveDirection, _findMoveDirectionFrequency, _nextMainTarget2Redirect;
		protected const float MAIN_TARGET2_REDIRECT_FREQUENCY = 1f;
		protected GameObject _mainTarget, _mainTarget2;
		
		protected float _attackSpeedBuffed;
		/// <summary>
		/// Enemies seen by the trigger circle, in order of entry; Target takes the earliest one
		/// still alive as _firstTarget.
		/// </summary>
		protected List<BaseCharacter> _targets;
		/// <summary>
		/// _firstTargetCache is the target captured when an attack animation starts; FX and damage
		/// proceed only while it still equals _firstTarget.
		/// </summary>
		protected BaseCharacter _firstTarget = null, _firstTargetCache = null;
		protected CrystalTree _secondTarget;
		protected CircleCollider2D _circleCollider;
		protected float _nextAttack;
		protected Vector3 _firstTargetPositionCache;
		/// <summary>
		/// Pool of _attackFXCount attack effects used round robin through _nextAttackFXIndex.
		/// </summary>
		protected CharacterAttackFX[] _myAttackFXObjects;
		protected CharacterAttackFX _mySkillFXObject;
		protected int _nextAttackFXIndex;
		protected float _startHeight, _endHeight;
		/// <summary>
		/// _attackCounter counts attack effects launched at characters; when it reaches
		/// _skillColdDownBuffed the next attack uses the skill instead.
		/// </summary>
		protected int _attackCounter, _skillColdDownBuffed;
		protected bool _isAttackingACharacter;
		/// <summary>
		/// Raw buff levels, which may go past the range; each Set method clamps a copy before
		/// looking up the value.
		/// </summary>
		protected int _healthRegenerationBuffLevel, _poisonBuffLevel, _armorBuffLevel, _moveSpeedBuffLevel, _attackDamageBuffLevel, _attackRangeBuffLevel, _attackSpeedBuffLevel, _skillColdDownBuffLevel;
		protected int _healthRegenerationBuff, _poisonBuff, _armorBuff, _attackRangeBuff, _skillColdDownBuff;
		
		/// <summary>
		/// Tenths multipliers where 10 means 100 percent, so 15 is 150 percent.
		/// </summary>
		protected int _moveSpeedBuff = 10, _attackDamageBuff = 10;
		protected float _attackSpeedBuff = 1f; 
		public enum CharacterState {Idle, Move, Attack, Retreat, Blink}
		public CharacterState myState = CharacterState.Idle;
		
		public CharacterAttackFX myAttackFX, mySkillFX;
		public AudioSource attackAudioSource, skillAudioSource;
		public float attackAudioDelay, skillAudioDelay;
		public float attackAudioBaseVolume, skillAudioBaseVolume;

		public bool isHero {
			get {
				return _isHero;
			}
		}

		/// <summary>
		/// Setter clamps to 0 through _maxHealth; with a max of 500, setting 650 stores 500 and
		/// setting -20 stores 0.
		/// </summary>
		public virtual int CurHealth {
			get {
				return _curHealth;
			}
			set {
				if(value <= _maxHealth && value >= 0)
				{
					_curHealth = value;
				}

				else if(value < 0)
				{
					_curHealth = 0;
				}

				else
				{
					_curHealth = _maxHealth;
				}
			}
		}

		public float EndHeight {
			get {
				return _endHeight;
			}
		}

		public float AttackSpeedBuff {
			get {
				return _attackSpeedBuff;
			}
		}

		public Vector3 Position {
			get {
				return _myTransform.position;
			}
		}


		/// <summary>
		/// Caches components and child transforms by fixed paths; if a path is missing Find returns
		/// null and the chained GetComponent or localPosition throws.
		/// </summary>
		protected virtual void Awake ()
		{
			_myUnitsDataManager = UnitsDataManager.singleton;
			_myTransform = transform;
			_myGameObject = gameObject;
			_moveDirection = Vector3.zero;
			_animator = GetComponent<Animator> ();
			_spriteMountTransform = _myTransform.Find("SpriteMount");

			_targets = new List<BaseCharacter>();
			_circleCollider = GetComponent<CircleCollider2D>();
			_circleCollider.isTrigger = true;
			_healthBar = _myTransform.Find("CharacterHealthBarBase/CharacterHealthBar");
			_myLevelTextSpriteRenderer = _myTransform.Find("CharacterHealthBarBase/LevelText").GetComponent<SpriteRenderer>();
			// _startHeight is where attack effects leave this unit; _endHeight, the sprite's half
			// height plus its offset, is where other units' effects land on it.
			_startHeight = _myTransform.Find("SpriteMount/AttackFXLaunchSpot").localPosition.y;
			_endHeight = _myTransform.Find ("SpriteMount/Sprite").GetComponent<SpriteRenderer> ().bounds.extents.y + _myTransform.Find ("SpriteMount/Sprite").localPosition.y;

			// Removed again in RpcGetIntoRetreatState and in OnGameOver.
			Messenger.AddListener("Game Over", OnGameOver);
		}

		/// <summary>
		/// Runs on every client, the host included, after the SyncVars have arrived, so the owner,
		/// level and supervisor can be resolved here.
		/// </summary>
		public override void OnStartClient() {

			_superviser = ClientScene.FindLocalObject(_superviserNID);
			_mainTarget = _superviser;

			_owner = (PlayerList)_ownerInt;
			_gm = GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>();
			// The owner index selects the controller; AMagicalGirlIsAdded here is paired with
			// AMagicalGirlIsRemoved in the retreat RPC.
			_myController = _gm.baseControllers[_ownerInt];
			_myRandomInt = _randomInt;
			_myController.AMagicalGirlIsAdded();
			_myLevel = _level;
			// The sprite array is indexed by the level itself, so it needs entries up to index 3
			// for levels 1 to 3.
			_myLevelTextSpriteRenderer.sprite = levelTextSpriteArray[_myLevel];
			// Lifetime is ten times the summon rate, for example 3 gives 30 seconds; only the
			// server schedules the retreat, and clients learn of it by RPC.
			_maxLifeTime = _summonRate * 10f;
			
			if(isServer)
			{
				Invoke("GetIntoRetreatState",_maxLifeTime);
			}
			
			switch(_owner)
			{
			case PlayerList.Player1:
				_myTransform.Find("SpriteMount/PlayerColor").GetComponent<SpriteRenderer>().color = new Color32(255, 106, 138, 255);
				break;
			case PlayerList.Player2:
				_myTransform.Find("SpriteMount/PlayerColor").GetComponent<SpriteRenderer>().color = new Color32(76, 188, 255, 255);
				break;
			case PlayerList.Player3:
				_myTransform.Find("SpriteMount/PlayerColor").GetComponent<SpriteRenderer>().color = new Color32(255, 167, 71, 255);
				break;
			case PlayerList.Player4:
				_myTransform.Find("SpriteMount/PlayerColor").GetComponent<SpriteRenderer>().color = new Color32(56, 246, 217, 255);
				break;
			default:
				break;
			}
			
			// An unexpected level only logs an error and keeps the sprite's color;
			// SetUpCharacterDataFromXml then leaves the stats at zero.
			switch(_myLevel)
			{
			case 1:
				_myTransform.Find("SpriteMount/Sprite").GetComponent<SpriteRenderer>().color = new Color(0f, 0.5f, 0.5f, 1f);
				break;
			case 2:
				_myTransform.Find("SpriteMount/Sprite").GetComponent<SpriteRenderer>().color = new Color(0f, 0.6f, 0.54f, 1f);
				break;
			case 3:
				_myTransform.Find("SpriteMount/Sprite").GetComponent<SpriteRenderer>().color = new Color(0f, 0.7f, 0.58f, 1f);
				break;
			default:
				Debug.LogError ("Level is wrong!");
				break;
			}

			// SetUpCharacterData must supply the stats first, because Init derives health, speeds,
			// cooldown and collider radius from them.
			SetUpCharacterData();
			Init();
		}

		/// <summary>
		/// Once _isRetreating is set, whether by retreat or by game over, no state logic runs;
		/// Blink has no case and does nothing here.
		/// </summary>
		protected void FixedUpdate()
		{
			if(_isRetreating)
			{
				return;
			}
			switch(myState)
			{
			case CharacterState.Move:
				Move ();
				break;
			case CharacterState.Attack:
				Attack();
				break;
			case CharacterState.Idle:
				Idle ();
				break;
			case CharacterState.Retreat:
				Retreat();
				break;
			}
		}

		protected void OnTriggerEnter2D(Collider2D other)
		{
			// Only the other unit's BoxCollider2D counts, so two attack circles overlapping do not
			// register as contact.
			if( other.CompareTag("MagicalGirl") && other.GetType().Equals(typeof(BoxCollider2D)) )
			{
				BaseCharacter collidedCharacter = other.GetComponent<BaseCharacter>();
				if( collidedCharacter.IsEnemy(_owner) && collidedCharacter.myState != CharacterState.Retreat )
				{
					// A unit already listed is ignored, so re-entering the circle does not
					// duplicate it.
					if(_targets.Contains(collidedCharacter))
					{
						return;
					}
					_targets.Add(collidedCharacter);

					// An idle unit that spots an intruder hands it to its supervisor tree's
					// BoardcastAlert.
					if(myState == CharacterState.Idle && _superviser != null)
					{
						_superviser.GetComponent<CrystalTree>().BoardcastAlert(other.gameObject, collidedCharacter);
					}

					// During Blink the enemy is listed but not engaged until later targeting.
					if(myState != CharacterState.Blink)
					{
						Target();
					}
				}
			}
			else if( other.CompareTag("CrystalTree") && other.GetType().Equals(typeof(BoxCollider2D)) )
			{
				CrystalTree collidedCrystalTree = other.GetComponent<CrystalTree>();
				if( collidedCrystalTree.IsEnemy(_owner) )
				{
					_secondTarget = collidedCrystalTree;
					GetIntoAttackState();
				}
			}
		}

		public abstract void DealSkillDamageAndEffectToFirstTarget();

		/// <summary>
		/// Server-side listener; the owner filter skips messages meant for other players, and the
		/// new target's netId goes to every client through RpcOnMainTargetChange.
		/// </summary>
		[Server]
		protected void OnMainTargetChange(GameObject mainTarget, PlayerList crystalTreeOwner)
		{
			if(_owner != crystalTreeOwner)
			{
				return;
			}
			RpcOnMainTargetChange(mainTarget.GetComponent<CrystalTree>().netId);
		}
		
		/// <summary>
		/// Listener for the supervisor's alert: keeps an enemy unit as the chase target, wakes an
		/// idle unit, and lets a moving unit re-aim at most once per second.
		/// </summary>
		protected void OnSuperviserBeAttacked(GameObject mainTarget2, PlayerList crystalTreeOwner)
		{
			if(_owner != crystalTreeOwner)
			{
				return;
			}
			if(mainTarget2.tag == "MagicalGirl" && mainTarget2.GetComponent<BaseCharacter>().IsEnemy(_owner))
			{
				_mainTarget2 = mainTarget2;
			}

			if(myState == CharacterState.Idle)
			{
				GetIntoMoveState();
			}
			else if(this.myState == CharacterState.Move && _nextMainTarget2Redirect < _gm.realGameTime)
			{
				GetIntoMoveState();
				_nextMainTarget2Redirect = _gm.realGameTime + MAIN_TARGET2_REDIRECT_FREQUENCY;
			}
		}

		/// <summary>
		/// Idle units flip their facing every FLIP_FREQUENCY seconds.
		/// </summary>
		protected virtual void Idle()
		{
			if(_nextFlip < _gm.realGameTime)
			{
				if(_isFacingRight)
				{
					_spriteMountTransform.localScale = new Vector3(-1f, 1f, 1f);
					_isFacingRight = false;
				}
				else
				{
					_spriteMountTransform.localScale = Vector3.one;
					_isFacingRight = true;
				}
				_nextFlip = _gm.realGameTime + FLIP_FREQUENCY;
			}
		}

		protected void Move()
		{
			// Within 9 units of the main target and with no chase target, the unit stops: it idles
			// beside its own tree or attacks an enemy one.
			if( ((Vector2)(_mainTarget.transform.position - _myTransform.position)).sqrMagnitude < MIN_SQRMAGNITUDE_FROM_SUPERVISER && _mainTarget2 == null)
			{
				if(_mainTarget.GetComponent<CrystalTree>().owner == _owner)
				{
					GetIntoIdleState();
				}
				else
				{
					_secondTarget = _mainTarget.GetComponent<CrystalTree>();
					GetIntoAttackState();
				}
				return;
			}

			else if(_nextFindMoveDirection < _gm.realGameTime)
			{
				GetIntoMoveState();
			}
			_myTransform.position += _moveSpeedBuffed * _moveDirection * Time.deltaTime * _speedModifier;
			// z mirrors y, so drawing depth follows vertical position.
			_myTransform.position = new Vector3(_myTransform.position.x, _myTransform.position.y, _myTransform.position.y);
		}

		/// <summary>
		/// One action per cooldown: attack or skill on a live character target, else retarget from
		/// the list, else hit an enemy tree, else walk on.
		/// </summary>
		protected virtual void Attack()
		{
			if(_nextAttack < _gm.realGameTime)
			{
				if(_firstTarget != null && _firstTarget.myState != CharacterState.Retreat)
				{
					_firstTargetCache = _firstTarget;
					_firstTargetPositionCache = _firstTarget.transform.position;
					_isAttackingACharacter = true;
					FindOutSpriteDirection(_firstTargetPositionCache);
					_animator.speed = _attackSpeedBuff;
					// The skill replaces the attack once the counter reaches the cooldown;
					// InitSkillFX resets it after launching.
					if(_attackCounter >= _skillColdDownBuffed)
					{
						_animator.SetTrigger("ReadyToUseSkill");
					}
					else
					{
						_animator.SetTrigger("ReadyToAttack");
					}

					// The cooldown is _attackSpeedBuffed; a base of 2 seconds with a 1.25 buff
					// gives 1.6 seconds.
					_nextAttack = _gm.realGameTime + _attackSpeedBuffed;
				}
				else if(_targets.Count > 0)
				{
					Target();
				}
				else if(_secondTarget != null)
				{
					// A tree that now belongs to this owner is dropped instead of attacked.
					if(_secondTarget.IsEnemy(_owner))
					{
						_isAttackingACharacter = false;
						FindOutSpriteDirection(_secondTarget.transform.position);
						_animator.speed = _attackSpeedBuff;
						_animator.SetTrigger("ReadyToAttack");
						_nextAttack = _gm.realGameTime + _attackSpeedBuffed;
					}
					else
					{
						_secondTarget = null;
					}
				}
				else
				{
					GetIntoMoveState();
				}
			}
		}

		protected void PlayAttackSFX()
		{
			// Small random volume jitter, slightly louder for skills.
			attackAudioSource.volume = attackAudioBaseVolume + Random.Range(0f, 0.1f);
			attackAudioSource.PlayDelayed (attackAudioDelay);
		}
		
		protected void PlaySkillSFX()
		{
			skillAudioSource.volume = skillAudioBaseVolume + Random.Range(0.1f, 0.2f);
			skillAudioSource.PlayDelayed (skillAudioDelay);
		}
		
		/// <summary>
		/// Reached only after the retreat RPC sets the state; it stops all further FixedUpdate
		/// work.
		/// </summary>
		protected void Retreat()
		{
			_isRetreating = true;
		}

		/// <summary>
		/// No-op once retreating. Drops the chase target if it is retreating or beyond 45 units,
		/// aims at it if still valid or else at the main target, and schedules the next heading
		/// refresh.
		/// </summary>
		protected void GetIntoMoveState()
		{
			if(this.myState == CharacterState.Retreat)
			{
				return;
			}
			this.myState = CharacterState.Move;
			_nextFindMoveDirection = _gm.realGameTime + _findMoveDirectionFrequency;
			if( _mainTarget2 != null )
			{
				if(_mainTarget2.GetComponent<BaseCharacter>().myState == CharacterState.Retreat)
				{
					_mainTarget2 = null;
				}
				else if( ((Vector2)(_mainTarget2.transform.position - _myTransform.position)).sqrMagnitude > MAX_MAINTARGET2_SQRMAGNITUDE)
				{
					_mainTarget2 = null;
				}
			}
			if( _mainTarget2 != null  )
			{
				FindOutMoveDirection(_mainTarget2);
			}
			else
			{
				FindOutMoveDirection(_mainTarget);
			}
			// Walk animation follows the move buff; a buff of 14 plays at 1.4 speed.
			_animator.speed = _moveSpeedBuff / 10f;
			_animator.SetInteger("State", 1);
		}

		/// <summary>
		/// Makes the reached main target the supervisor and, the first time, subscribes to its two
		/// named messages; only the server listens for target reassignment.
		/// </summary>
		protected void GetIntoIdleState()
		{
			if(this.myState == CharacterState.Retreat)
			{
				return;
			}
			_nextFlip = _gm.realGameTime + FLIP_FREQUENCY;
			this.myState = CharacterState.Idle;
			_animator.speed = 1f;
			_animator.SetInteger("State", 0);

			_superviser = _mainTarget;

			if(!_hasRegisteredMessengers)
			{
				if(isServer)
				{
					Messenger.AddListener<GameObject, PlayerList>(_superviser.name + " main target assign", OnMainTargetChange);
				}

				Messenger.AddListener<GameObject, PlayerList>(_superviser.name + " is under attack", OnSuperviserBeAttacked);

				_hasRegisteredMessengers = true;
			}
		}

		/// <summary>
		/// Entering Attack clears the chase target so movement later resumes toward the main
		/// target.
		/// </summary>
		protected void GetIntoAttackState()
		{
			if(this.myState == CharacterState.Retreat)
			{
				return;
			}
			this.myState = CharacterState.Attack;
			_animator.speed = 1f;
			_animator.SetInteger("State", 2);
			_mainTarget2 = null;
		}
		/// <summary>
		/// Runs on each client, the host included: zeroes health, detaches listeners, updates the
		/// controller, plays the retreat animation, cancels timers and removes the FX; the server
		/// destroys the object 2.5 seconds later.
		/// </summary>
		[ClientRpc]
		protected virtual void RpcGetIntoRetreatState()
		{
			myState = CharacterState.Retreat;
			CurHealth = 0;
			UpdateHealthBar();

			if(_hasRegisteredMessengers)
			{
				if(isServer)
				{
					Messenger.RemoveListener<GameObject, PlayerList>(_superviser.name + " main target assign", OnMainTargetChange);
				}

				Messenger.RemoveListener<GameObject, PlayerList>(_superviser.name + " is under attack", OnSuperviserBeAttacked);
				_superviser = null;

				_hasRegisteredMessengers = false;
			}

			Messenger.RemoveListener("Game Over", OnGameOver);
			_myController.AMagicalGirlIsRemoved();
			_animator.speed = 1f;
			_animator.SetInteger("State", 3);

			// This stops health regeneration, the lifetime timer and any pending debuff reversals.
			CancelInvoke();
			
			for(int i = 0; i < _attackFXCount; ++i)
			{
				Destroy(_myAttackFXObjects[i].gameObject, 2f);
			}
			// FX objects get 2 seconds so effects already in flight can finish.
			Destroy(_mySkillFXObject.gameObject, 2f);

			if(isServer)
			{
				Invoke("DestroyOnNetwork",2.5f);
			}
		}
		/// <summary>
		/// The _isRetreating guard makes the RPC go out once, whether from the lifetime timer or
		/// from lethal damage on the server.
		/// </summary>
		public virtual void GetIntoRetreatState()
		{
			if(!_isRetreating)
			{
				RpcGetIntoRetreatState();
				_isRetreating = true;
			}
		}

		protected virtual void SetUpCharacterData()
		{
			_isHero = false;
		}

		/// <summary>
		/// Copies the stats for the current level from the character's data entry; any other level
		/// leaves them unset after logging.
		/// </summary>
		protected void SetUpCharacterDataFromXml(int characterIndex)
		{
			CharacterData myCharacterData = _myUnitsDataManager.characterDataArray[characterIndex];

			switch(_myLevel)
			{
			case 1:
				_maxHealth = myCharacterData.levelOneAttributes.maxHealth;
				_healthRegeneration = myCharacterData.levelOneAttributes.healthRegeneration;
				_armor = myCharacterData.levelOneAttributes.armor;
				_moveSpeed = myCharacterData.levelOneAttributes.moveSpeed;
				_attackDamage = myCharacterData.levelOneAttributes.attackDamage;
				_attackRange = myCharacterData.levelOneAttributes.attackRange;
				_attackSpeed = GetAttackSpeedFromData(myCharacterData.levelOneAttributes.attackSpeed);
				_skillCoolDown = myCharacterData.levelOneAttributes.skillCoolDown;
				break;
			case 2:
				_maxHealth = myCharacterData.levelTwoAttributes.maxHealth;
				_healthRegeneration = myCharacterData.levelTwoAttributes.healthRegeneration;
				_armor = myCharacterData.levelTwoAttributes.armor;
				_moveSpeed = myCharacterData.levelTwoAttributes.moveSpeed;
				_attackDamage = myCharacterData.levelTwoAttributes.attackDamage;
				_attackRange = myCharacterData.levelTwoAttributes.attackRange;
				_attackSpeed = GetAttackSpeedFromData(myCharacterData.levelTwoAttributes.attackSpeed);
				_skillCoolDown = myCharacterData.levelTwoAttributes.skillCoolDown;
				break;
			case 3:
				_maxHealth = myCharacterData.levelThreeAttributes.maxHealth;
				_healthRegeneration = myCharacterData.levelThreeAttributes.healthRegeneration;
				_armor = myCharacterData.levelThreeAttributes.armor;
				_moveSpeed = myCharacterData.levelThreeAttributes.moveSpeed;
				_attackDamage = myCharacterData.levelThreeAttributes.attackDamage;
				_attackRange = myCharacterData.levelThreeAttributes.attackRange;
				_attackSpeed = GetAttackSpeedFromData(myCharacterData.levelThreeAttributes.attackSpeed);
				_skillCoolDown = myCharacterData.levelThreeAttributes.skillCoolDown;
				break;
			default:
				Debug.LogError ("Level is wrong!");
				break;
			}
		}

		/// <summary>
		/// Data gives a rate and the result is seconds between attacks, so 50 becomes 2 seconds.
		/// </summary>
		protected float GetAttackSpeedFromData(float dataAttackSpeed)
		{
			return 100f / dataAttackSpeed;
		}

		/// <summary>
		/// Derives runtime values from the stats; it ends in Idle before calling GetIntoMoveState
		/// so the Retreat guard passes and a first heading is computed.
		/// </summary>
		protected void Init()
		{
			_curHealth = _maxHealth;
			UpdateHealthBar();
			SetUpDefensePencentage();

			// Integer math truncates: speed 7 with buff 12 gives 84 / 10 = 8.
			_moveSpeedBuffed = _moveSpeed * _moveSpeedBuff / 10;
			// Heading refresh interval shrinks with speed; speed 8 refreshes every 2.5 seconds.
			_findMoveDirectionFrequency = 20f / _moveSpeedBuffed;
			_attackSpeedBuffed = _attackSpeed / _attackSpeedBuff;
			_circleCollider.radius = _attackRange + _attackRangeBuff;

			_myAttackFXObjects = new CharacterAttackFX[_attackFXCount];
			for(int i = 0; i < _attackFXCount; ++i)
			{
				// Pooled effects start parked at y 1000, out of view, until launched.
				_myAttackFXObjects[i] = Instantiate(myAttackFX, new Vector3(0f, 1000f, 0f), Quaternion.identity);
				_myAttackFXObjects[i].myCharacter = this;
			}
			_mySkillFXObject = Instantiate(mySkillFX, new Vector3(0f, 1000f, 0f), Quaternion.identity);
			_mySkillFXObject.myCharacter = this;
			// Skill cooldown is counted in attacks and never drops below 1.
			_skillColdDownBuffed = _skillCoolDown + _skillColdDownBuff;
			if(_skillColdDownBuffed < 1)
			{
				_skillColdDownBuffed = 1;
			}
			_attackCounter = 0;

			// Applied after the base values exist, because the buff setters recompute derived
			// values from them.
			ApplyHeroGlobalBuff();

			InvokeRepeating("HealthRegeneration", StaticVariables.healthRegenerationRate, StaticVariables.healthRegenerationRate);

			myState = CharacterState.Idle;
			GetIntoMoveState();
		}

		protected void ApplyHeroGlobalBuff()
		{
			// The owning player's hero index picks one team-wide buff; index 4 and unknown indices
			// change nothing.
			switch(_myController.myHeroIndex)
			{
			case 0:
				ChiYuDuanGlobalBuff();
				break;
			case 1:
				XiaoNuanGlobalBuff();
				break;
			case 2:
				ShiTianJiFengGlobalBuff();
				break;
			case 3:
				FeiHongZhiYiGlobalBuff();
				break;
			case 4:
				ZiYanGlobalBuff();
				break;
			default:
				break;
			}
		}

		protected void HealthRegeneration() 
		{
			// Each tick adds regeneration plus buff minus poison, times the rate; regen 5 and
			// poison 10 at rate 1 lose 5 health, floored at 0 by CurHealth.
			CurHealth += (_healthRegeneration + _healthRegenerationBuff - _poisonBuff) * StaticVariables.healthRegenerationRate;
			UpdateHealthBar();
		}

		protected virtual void UpdateHealthBar()
		{
			// The float cast keeps the ratio fractional, so 250 of 500 scales to 0.5 rather than
			// 0.
			_healthBar.localScale = new Vector3((float)_curHealth / _maxHealth, 1f, 1f);
		}

		protected void SetUpDefensePencentage()
		{
			// Positive armor gives 1 - a/(1+a) with a = armor/100, so 60 yields 0.625; negative
			// armor yields more than 1, so -60 yields 1.375.
			int currentArmor = _armor + _armorBuff;
			if(currentArmor >= 0)
			{
				_defensePencentage = 1f - 0.01f * currentArmor / (1 + 0.01f * currentArmor);
			}
			else
			{
				_defensePencentage = 1f - 0.01f * currentArmor / (1 - 0.01f * currentArmor);
			}
		}
	
		/// <summary>
		/// Aims at the target with a per-unit angle offset that grows with steeper angles and
		/// shrinks with speed; purely vertical paths skip the offset.
		/// </summary>
		protected void FindOutMoveDirection(GameObject moveTarget)
		{
			_moveDirection = moveTarget.transform.position - _myTransform.position;
			_moveDirection.z = 0f;
			if(_moveDirection.x != 0)
			{
				float atan = Mathf.Atan( _moveDirection.y / _moveDirection.x);
				// With ratio 0.06, offset value 5, angle 0 and speed 10 the turn is 0.06 * 5 * 1 /
				// 10 = 0.03 radians.
				atan += _randomRatio * _myRandomInt * (Mathf.Abs(atan)*1.9f + 1f) / _moveSpeedBuffed;
				
				// An offset that pushes the angle past vertical is clamped to straight up or down,
				// chosen by the sign of x.
				if(atan >= (Mathf.PI / 2))
				{
					if(_moveDirection.x > 0)
					{
						_moveDirection.x = 0f;
						_moveDirection.y = 1f;
					}
					else
					{
						_moveDirection.x = 0f;
						_moveDirection.y = -1f;
					}
				}
				else if(atan <= -(Mathf.PI / 2))
				{
					if(_moveDirection.x > 0)
					{
						_moveDirection.x = 0f;
						_moveDirection.y = -1f;
					}
					else
					{
						_moveDirection.x = 0f;
						_moveDirection.y = 1f;
					}
				}
				else
				{
					// Rebuilding y from the new angle keeps x, so the horizontal side is preserved
					// before normalizing.
					_moveDirection.y = Mathf.Tan(atan) * _moveDirection.x;
				}
				UpdateRandomInt();
				
			}
			_moveDirection.Normalize();
			float cos = Vector3.Dot(_moveDirection, Vector3.right);
			// Horizontal motion keeps full speed and vertical motion half; at 45 degrees the
			// modifier is about 0.85.
			_speedModifier = 0.5f * (1f + Mathf.Abs(cos));
			FindOutSpriteDirection(moveTarget.transform.position);
		}
		
		protected void UpdateRandomInt()
		{
			// For any start of -27 or more the result stays within -10 to 10; starting at 5 it
			// runs 1, -3, -7, 10.
			_myRandomInt = (_myRandomInt + 27) % 21 - 10; 
		}
		
		protected void FindOutSpriteDirection(Vector3 facingTargetPosition)
		{
			// Faces right when the target lies to the right, otherwise mirrors the sprite; equal x
			// mirrors.
			float cos = Vector3.Dot(facingTargetPosition - _myTransform.position, Vector3.right);
			if(cos > 0)
			{
				_spriteMountTransform.localScale = Vector3.one;
			}
			else
			{
				_spriteMountTransform.localScale = new Vector3(-1f, 1f, 1f);
			}
		}

		/// <summary>
		/// Prunes destroyed or retreating entries from the back so removals do not skip indices,
		/// then engages the earliest remaining one.
		/// </summary>
		protected void Target()
		{
			for(int i = _targets.Count - 1; i > -1 ; --i)
			{
				if(_targets[i] == null || _targets[i].myState == CharacterState.Retreat)
				{
					_targets.RemoveAt(i);
				}
			}
			if(_targets.Count > 0)
			{
				_firstTarget = _targets[0];
				if(this.myState != CharacterState.Attack)
				{
					GetIntoAttackState();
				}
			}
			else
			{
				// With nothing left, the Attack state stays, and Attack falls through to the tree
				// or to moving.
				_firstTarget = null;
			}
		}

		/// <summary>
		/// Launches the next pooled effect at the captured target; a character farther than range
		/// plus 5 is dropped and retargeted instead, for example range 10 allows 225 squared units.
		/// </summary>
		protected void InitAttackFX()
		{
			if(_isAttackingACharacter)
			{
				if(_firstTargetCache != null && _firstTarget != null && _firstTargetCache.myState != CharacterState.Retreat)
				{
					if(((Vector2)(_firstTarget.Position - _myTransform.position)).sqrMagnitude > (_attackRange + 5) * (_attackRange + 5))
					{
						_targets.Remove(_firstTarget);
						Target();
						return;
					}
					_myAttackFXObjects[_nextAttackFXIndex].InitForCharacter(_myTransform.position, _firstTargetCache.transform.position, _startHeight, _firstTargetCache.EndHeight, _isAttackingACharacter);
					PlayAttackSFX();
					// Only hits on characters count toward the skill; attacks on trees do not.
					_attackCounter++;
				}
				else
				{
					return;
				}
			}
			else
			{
				if(_secondTarget != null && _secondTarget.owner != _owner)
				{
					_myAttackFXObjects[_nextAttackFXIndex].InitForCharacter(_myTransform.position, _secondTarget.transform.position, _startHeight, _secondTarget.EndHeight, _isAttackingACharacter);
					PlayAttackSFX();
				}
				else
				{
				return;
				}
			}

			// Round robin through the pool; with 3 effects the index runs 0, 1, 2, 0.
			if(_nextAttackFXIndex >= _attackFXCount - 1)
			{
				_nextAttackFXIndex = 0;
			}
			else
			{
				_nextAttackFXIndex ++;
			}		
		}

		/// <summary>
		/// Same checks as InitAttackFX for the skill effect, but the counter resets only when the
		/// effect actually launches.
		/// </summary>
		protected virtual void InitSkillFX()
		{
			if(_isAttackingACharacter)
			{
				if(_firstTargetCache != null && _firstTarget != null && _firstTargetCache.myState != CharacterState.Retreat)
				{
					if(((Vector2)(_firstTarget.Position - _myTransform.position)).sqrMagnitude > (_attackRange + 5) * (_attackRange + 5))
					{
						_targets.Remove(_firstTarget);
						Target();
					}
					else
					{
						_mySkillFXObject.InitForCharacter(_myTransform.position, _firstTargetCache.transform.position, _startHeight, _firstTargetCache.EndHeight, _isAttackingACharacter);
						PlaySkillSFX();
						_attackCounter = 0;
					}
				}

			}
			else
			{
				Debug.Log("use skill to a crystal tree?");
			}
		}

		/// <summary>
		/// Resistances scale by tenths, so 100 flame damage against resistance 8 becomes 80, then
		/// 50 after a 0.625 defense; Normal damage is halved.
		/// </summary>
		protected bool TakeDamageAndIsKilled(GameObject damageSource, TypeName attackType, int damage, bool ignoreDefense)
		{
			int attackDamage = damage;

			switch(attackType)
			{
			case TypeName.Flame:
				attackDamage = attackDamage * _flameResistance / 10;
				break;
			case TypeName.Frost:
				attackDamage = attackDamage * _frostResistance / 10;
				break;
			case TypeName.Nature:
				attackDamage = attackDamage * _natureResistance / 10;
				break;
			case TypeName.Psychic:
				attackDamage = attackDamage * _psychicResistance / 10;
				break;
			case TypeName.Normal:
				attackDamage = attackDamage / 2;
				break;
			default:
				break;
			}

			// ignoreDefense skips only a reducing defense; a multiplier above 1 from negative
			// armor is still applied.
			if(!ignoreDefense || _defensePencentage > 1f)
			{
				attackDamage = (int)(attackDamage * _defensePencentage);
			}
			int sqrMagnitude = (int)((Vector2)(damageSource.transform.position - _myTransform.position)).sqrMagnitude;
			// When the damage would reach zero health, health is left alone and true is returned;
			// TakeDamage then zeroes it and starts the retreat.
			if(CurHealth > attackDamage)
			{
				CurHealth -= attackDamage;
				UpdateHealthBar ();

				// A live attacker within 45 units draws a reaction: idle units chase and alert the
				// tree, moving units re-aim at most once a second, and attackers without a
				// character target go after it.
				if(	damageSource != null &&  damageSource.tag == "MagicalGirl" && damageSource.GetComponent<BaseCharacter>().myState != CharacterState.Retreat && sqrMagnitude < MAX_MAINTARGET2_SQRMAGNITUDE)
				{
					if(this.myState == CharacterState.Idle)
					{
						this._mainTarget2 = damageSource;
						if(_superviser != null)
						{
							_superviser.GetComponent<CrystalTree>().BoardcastAlert(damageSource, damageSource.GetComponent<BaseCharacter>());
						}
						GetIntoMoveState();
					}
					else if(this.myState == CharacterState.Move)
					{
						if(_nextMainTarget2Redirect < _gm.realGameTime && _mainTarget2 == null)
						{
							this._mainTarget2 = damageSource;						
							GetIntoMoveState();
							_nextMainTarget2Redirect = _gm.realGameTime + MAIN_TARGET2_REDIRECT_FREQUENCY;

						}
					}
					else if(this.myState == CharacterState.Attack && _firstTarget == null)
					{
						this._mainTarget2 = damageSource;
						GetIntoMoveState();
					}
				}
				return false;

			}

			return true;
		}

		/// <summary>
		/// Called on the server to fill the synced fields for OnStartClient.
		/// </summary>
		public void SetUpSyncVars(NetworkInstanceId superviserNID, int myOwnerInt, int myRandomInt, int myLevel, float mySummonRate)
		{
			this._superviserNID = superviserNID;
			this._ownerInt = myOwnerInt;
			this._randomInt = myRandomInt;
			this._level = myLevel;
			this._summonRate = mySummonRate;
		}

		/// <summary>
		/// Every owner other than this one counts as an enemy.
		/// </summary>
		public bool IsEnemy(PlayerList ownerOfCollidedCharacter)
		{
			return (!(this._owner == ownerOfCollidedCharacter));
		}


		/// <summary>
		/// Parks the unit far below the play area.
		/// </summary>
		protected void MoveOutOfMap()
		{
			_myTransform.position = new Vector3(0f, -1000f, 0f);
		}

		/// <summary>
		/// Scheduled by the retreat RPC on the server; NetworkServer.Destroy removes the object for
		/// every client.
		/// </summary>
		protected void DestroyOnNetwork()
		{
			if(isServer)
			{
				NetworkServer.Destroy(gameObject);
			}
		}

		/// <summary>
		/// Detaches all listeners and timers and freezes living units idle; setting _isRetreating
		/// makes FixedUpdate skip them from then on.
		/// </summary>
		protected void OnGameOver()
		{
			if(_hasRegisteredMessengers)
			{
				if(isServer)
				{
					Messenger.RemoveListener<GameObject, PlayerList>(_superviser.name + " main target assign", OnMainTargetChange);
				}
				Messenger.RemoveListener<GameObject, PlayerList>(_superviser.name + " is under attack", OnSuperviserBeAttacked);
				_superviser = null;
				_hasRegisteredMessengers = false;
			}
			Messenger.RemoveListener("Game Over", OnGameOver);
			CancelInvoke();
			if(myState != CharacterState.Retreat)
			{
				_animator.speed = 1f;
				_animator.SetInteger("State", 0);
				myState = CharacterState.Idle;
				_isRetreating = true;
			}
		}

		protected void ChiYuDuanGlobalBuff()
		{
			if(this._type == TypeName.Flame)
			{
				IncreaseAttackDamageBuffLevelByOne();
			}
		}

		/// <summary>
		/// Flame units gain 300 max health and a full heal; non-hero ones on the server also lose
		/// their lifetime timer, which OnStartClient set before Init runs this.
		/// </summary>
		protected void XiaoNuanGlobalBuff()
		{
			if(this._type == TypeName.Flame)
			{
				if(!this._isHero && isServer)
				{
					CancelInvoke("GetIntoRetreatState");
				}
				this._maxHealth += 300;
				this._curHealth = this._maxHealth;
				UpdateHealthBar();
			}
		}

		protected void ShiTianJiFengGlobalBuff()
		{
			if(this._type == TypeName.Nature)
			{
				IncreaseMoveSpeedBuffLevelByTwo();
			}
		}

		protected void FeiHongZhiYiGlobalBuff()
		{
			// Raises regeneration for units whose _isMonster is set.
			if(_isMonster)
			{
				IncreaseHealthRegenerationBuffLevelByOne();
			}
		}

		protected void ZiYanGlobalBuff()
		{
			return;
		}

		/// <summary>
		/// Each debuff lowers a level now and schedules the matching raise; stacking works through
		/// the level counters, and CancelInvoke on retreat drops pending reversals.
		/// </summary>
		public void FlameEffectDebuff()
		{
			DecreaseArmorBuffLevelByOne();
			Invoke("IncreaseArmorBuffLevelByOne", 10f);
		}

		public void FrozenEffectDebuff()
		{
			DecreaseAttackSpeedBuffLevelByOne();
			Invoke("IncreaseAttackSpeedBuffLevelByOne", 10f);
		}

		public void AbsolutezeroEffectDebuff()
		{
			DecreaseAttackDamageBuffLevelByOne();
			Invoke("IncreaseAttackDamageBuffLevelByOne", 10f);
		}

		public void ElfEffectDebuff()
		{
			// Heroes are not affected by this poison.
			if(!_isHero)
			{
				IncreasePoisonBuffLevelByOne();
				Invoke("DecreasePoisonBuffLevelByOne", 10f);
			}
		}

		public void PeaceHeal(int healPencentage)
		{
			// Heals a percentage of max health with integer truncation; 20 percent of 500 is 100.
			CurHealth += healPencentage * _maxHealth / 100;
			UpdateHealthBar();
		}

		public void ChiYuDuanEffectDebuff()
		{
			IncreasePoisonBuffLevelByThree();
			Invoke("DecreasePoisonBuffLevelByThree", 5f);
		}

		public void XiaoNuanEffectBuff()
		{
			IncreaseAttackDamageBuffLevelByTwo();
			Invoke("DecreaseAttackDamageBuffLevelByTwo", 5f);
		}

		/// <summary>
		/// On a kill the server retreats the unit directly; a client asks the server through its
		/// local player's controller using this unit's netId.
		/// </summary>
		public virtual void TakeDamage(GameObject damageSource, TypeName attackType, int damage, bool ignoreDefense = false)
		{
			if(TakeDamageAndIsKilled(damageSource, attackType, damage, ignoreDefense))
			{
				CurHealth = 0;
				UpdateHealthBar();
				if(isServer)
				{
					GetIntoRetreatState();
				}
				else
				{
					_gm.localPlayerBaseController.CmdCharacterRetreatFromClient(netId);
				}
			}
		}

		public void DealDamageToFirstTarget()
		{
			// Damage lands only if the captured target is still the current one and not
			// retreating.
			if(_firstTargetCache == null || _firstTargetCache != _firstTarget || _firstTargetCache.myState == CharacterState.Retreat)
			{
				return;
			}
			// 40 base damage with a 15 buff deals 40 * 15 / 10 = 60.
			_firstTargetCache.TakeDamage(_myGameObject, _type, _attackDamage * _attackDamageBuff / 10);
		}

		public void DealDamageToSecondTarget()
		{
			if(_secondTarget == null || _secondTarget.owner == _owner)
			{
				return;
			}
			// Trees take half the rate, so 40 at buff 10 deals 20; this overload also passes the
			// attacker and its owner.
			_secondTarget.TakeDamage(_myGameObject, this, _owner, _attackDamage * _attackDamageBuff / 20);
		}

		protected void IncreaseHealthRegenerationBuffLevelByOne()
		{
			_healthRegenerationBuffLevel ++;
			SetHealthRegenerationBuff();
		}
		
		protected void DecreaseHealthRegenerationBuffLevelByOne()
		{
			_healthRegenerationBuffLevel --;
			SetHealthRegenerationBuff();
		}
		
		protected void IncreaseHealthRegenerationBuffLevelByTwo()
		{
			_healthRegenerationBuffLevel += 2;
			SetHealthRegenerationBuff();
		}
		
		protected void DecreaseHealthRegenerationBuffLevelByTwo()
		{
			_healthRegenerationBuffLevel -= 2;
			SetHealthRegenerationBuff();
		}
		
		protected void IncreaseHealthRegenerationBuffLevelByThree()
		{
			_healthRegenerationBuffLevel += 3;
			SetHealthRegenerationBuff();
		}
		
		protected void DecreaseHealthRegenerationBuffLevelByThree()
		{
			_healthRegenerationBuffLevel -= 3;
			SetHealthRegenerationBuff();
		}
		
		/// <summary>
		/// The level is clamped to 0 through 3 and each step adds 1 percent of max health per
		/// regeneration tick; a raw level of 5 still needs three decreases to drop below 3.
		/// </summary>
		protected void SetHealthRegenerationBuff()
		{
			int level = _healthRegenerationBuffLevel;
			if(level > 3)
			{
				level = 3;
			}
			else if(level < 0)
			{
				level = 0;
			}
			switch(level)
			{
			case 0:
				_healthRegenerationBuff = 0;
				break;
			case 1:
				_healthRegenerationBuff = _maxHealth / 100;
				break;
			case 2:
				_healthRegenerationBuff = 2 * _maxHealth / 100;
				break;
			case 3:
				_healthRegenerationBuff = 3 * _maxHealth / 100;
				break;
			default:
				break;
			}
		}
		
		protected void IncreasePoisonBuffLevelByOne()
		{
			_poisonBuffLevel ++;
			SetPoisonBuff();
		}
		
		protected void DecreasePoisonBuffLevelByOne()
		{
			_poisonBuffLevel --;
			SetPoisonBuff();
		}
		
		protected void IncreasePoisonBuffLevelByTwo()
		{
			_poisonBuffLevel += 2;
			SetPoisonBuff();
		}
		
		protected void DecreasePoisonBuffLevelByTwo()
		{
			_poisonBuffLevel -= 2;
			SetPoisonBuff();
		}
		
		protected void IncreasePoisonBuffLevelByThree()
		{
			_poisonBuffLevel += 3;
			SetPoisonBuff();
		}
		
		protected void DecreasePoisonBuffLevelByThree()
		{
			_poisonBuffLevel -= 3;
			SetPoisonBuff();
		}
		
		/// <summary>
		/// Clamped to 0 through 3; each level drains 2 percent of max health per tick, so max 500
		/// at level 3 loses 30.
		/// </summary>
		protected void SetPoisonBuff()
		{
			int level = _poisonBuffLevel;
			if(level > 3)
			{
				level = 3;
			}
			else if(level < 0)
			{
				level = 0;
			}
			switch(level)
			{
			case 0:
				_poisonBuff = 0;
				break;
			case 1:
				_poisonBuff = 2 * _maxHealth / 100;
				break;
			case 2:
				_poisonBuff = 4 * _maxHealth / 100;
				break;
			case 3:
				_poisonBuff = 6 * _maxHealth / 100;
				break;
			default:
				break;
			}
		}
		
		protected void IncreaseArmorBuffLevelByOne()
		{
			_armorBuffLevel ++;
			SetArmorBuff();
		}
		
		protected void DecreaseArmorBuffLevelByOne()
		{
			_armorBuffLevel --;
			SetArmorBuff();
		}
		
		protected void IncreaseArmorBuffLevelByTwo()
		{
			_armorBuffLevel += 2;
			SetArmorBuff();
		}
		
		protected void DecreaseArmorBuffLevelByTwo()
		{
			_armorBuffLevel -= 2;
			SetArmorBuff();
		}
		
		protected void IncreaseArmorBuffLevelByThree()
		{
			_armorBuffLevel += 3;
			SetArmorBuff();
		}
		
		protected void DecreaseArmorBuffLevelByThree()
		{
			_armorBuffLevel -= 3;
			SetArmorBuff();
		}
		
		/// <summary>
		/// Clamped to -3 through 3 at 60 armor per level, then the damage multiplier is recomputed.
		/// </summary>
		protected void SetArmorBuff()
		{
			int level = _armorBuffLevel;
			if(level > 3)
			{
				level = 3;
			}
			else if(level < -3)
			{
				level = -3;
			}
			switch(level)
			{
			case -3:
				_armorBuff = -180;
				break;
			case -2:
				_armorBuff = -120;
				break;
			case -1:
				_armorBuff = -60;
				break;
			case 0:
				_armorBuff = 0;
				break;
			case 1:
				_armorBuff = 60;
				break;
			case 2:
				_armorBuff = 120;
				break;
			case 3:
				_armorBuff = 180;
				break;
			default:
				break;
			}
			SetUpDefensePencentage();
		}
		
		protected void IncreaseMoveSpeedBuffLevelByOne()
		{
			_moveSpeedBuffLevel ++;
			SetMoveSpeedBuff();
		}
		
		protected void DecreaseMoveSpeedBuffLevelByOne()
		{
			_moveSpeedBuffLevel --;
			SetMoveSpeedBuff();
		}
		
		protected void IncreaseMoveSpeedBuffLevelByTwo()
		{
			_moveSpeedBuffLevel += 2;
			SetMoveSpeedBuff();
		}
		
		protected void DecreaseMoveSpeedBuffLevelByTwo()
		{
			_moveSpeedBuffLevel -= 2;
			SetMoveSpeedBuff();
		}
		
		protected void IncreaseMoveSpeedBuffLevelByThree()
		{
			_moveSpeedBuffLevel += 3;
			SetMoveSpeedBuff();
		}
		
		protected void DecreaseMoveSpeedBuffLevelByThree()
		{
			_moveSpeedBuffLevel -= 3;
			SetMoveSpeedBuff();
		}
		
		/// <summary>
		/// Clamped speed table; derived speed and refresh interval update at once, while the
		/// current heading holds until its next refresh.
		/// </summary>
		protected void SetMoveSpeedBuff()
		{
			int level = _moveSpeedBuffLevel;
			if(level > 3)
			{
				level = 3;
			}
			else if(level < -3)
			{
				level = -3;
			}
			switch(level)
			{
			case -3:
				_moveSpeedBuff = 5;
				break;
			case -2:
				_moveSpeedBuff = 6;
				break;
			case -1:
				_moveSpeedBuff = 8;
				break;
			case 0:
				_moveSpeedBuff = 10;
				break;
			case 1:
				_moveSpeedBuff = 12;
				break;
			case 2:
				_moveSpeedBuff = 14;
				break;
			case 3:
				_moveSpeedBuff = 16;
				break;
			default:
				break;
			}
			_moveSpeedBuffed = _moveSpeed * _moveSpeedBuff / 10;
			_findMoveDirectionFrequency = 20f / _moveSpeedBuffed;
		}
		
		protected void IncreaseAttackDamageBuffLevelByOne()
		{
			_attackDamageBuffLevel ++;
			SetAttackDamageBuff();
		}
		
		protected void DecreaseAttackDamageBuffLevelByOne()
		{
			_attackDamageBuffLevel --;
			SetAttackDamageBuff();
		}
		
		protected void IncreaseAttackDamageBuffLevelByTwo()
		{
			_attackDamageBuffLevel += 2;
			SetAttackDamageBuff();
		} 
		protected void DecreaseAttackDamageBuffLevelByTwo()
		{
			_attackDamageBuffLevel -= 2;
			SetAttackDamageBuff();
		}
		
		protected void IncreaseAttackDamageBuffLevelByThree()
		{
			_attackDamageBuffLevel += 3;
			SetAttackDamageBuff();
		}
		
		protected void DecreaseAttackDamageBuffLevelByThree()
		{
			_attackDamageBuffLevel -= 3;
			SetAttackDamageBuff();
		}
		
		/// <summary>
		/// Clamped damage multiplier in tenths, from 40 to 250 percent.
		/// </summary>
		protected void SetAttackDamageBuff()
		{
			int level = _attackDamageBuffLevel;
			if(level > 3)
			{
				level = 3;
			}
			else if(level < -3)
			{
				level = -3;
			}
			switch(level)
			{
			case -3:
				_attackDamageBuff = 4;
				break;
			case -2:
				_attackDamageBuff = 5;
				break;
			case -1:
				_attackDamageBuff = 7;
				break;
			case 0:
				_attackDamageBuff = 10;
				break;
			case 1:
				_attackDamageBuff = 15;
				break;
			case 2:
				_attackDamageBuff = 20;
				break;
			case 3:
				_attackDamageBuff = 25;
				break;
			default:
				break;
			}
		}
		
		protected void IncreaseAttackRangeBuffLevelByOne()
		{
			_attackRangeBuffLevel ++;
			SetAttackRangeBuff();
		}
		
		protected void DecreaseAttackRangeBuffLevelByOne()
		{
			_attackRangeBuffLevel --;
			SetAttackRangeBuff();
		}
		
		protected void IncreaseAttackRangeBuffLevelByTwo()
		{
			_attackRangeBuffLevel += 2;
			SetAttackRangeBuff();
		}
		
		protected void DecreaseAttackRangeBuffLevelByTwo()
		{
			_attackRangeBuffLevel -= 2;
			SetAttackRangeBuff();
		}
		
		protected void IncreaseAttackRangeBuffLevelByThree()
		{
			_attackRangeBuffLevel += 3;
			SetAttackRangeBuff();
		}
		
		protected void DecreaseAttackRangeBuffLevelByThree()
		{
			_attackRangeBuffLevel -= 3;
			SetAttackRangeBuff();
		}
		
		/// <summary>
		/// Range grows 2 per level from 0 through 3, and the trigger radius follows, changing what
		/// OnTriggerEnter2D detects.
		/// </summary>
		protected void SetAttackRangeBuff()
		{
			int level = _attackRangeBuffLevel;
			if(level > 3)
			{
				level = 3;
			}
			else if(level < 0)
			{
				level = 0;
			}
			switch(level)
			{
			case 0:
				_attackRangeBuff = 0;
				break;
			case 1:
				_attackRangeBuff = 2;
				break;
			case 2:
				_attackRangeBuff = 4;
				break;
			case 3:
				_attackRangeBuff = 6;
				break;
			default:
				break;
			}
			_circleCollider.radius = _attackRange + _attackRangeBuff;
		}
		
		protected void IncreaseAttackSpeedBuffLevelByOne()
		{
			_attackSpeedBuffLevel ++;
			SetAttackSpeedBuff();
		}
		
		protected void DecreaseAttackSpeedBuffLevelByOne()
		{
			_attackSpeedBuffLevel --;
			SetAttackSpeedBuff();
		}
		
		protected void IncreaseAttackSpeedBuffLevelByTwo()
		{
			_attackSpeedBuffLevel += 2;
			SetAttackSpeedBuff();
		}
		
		protected void DecreaseAttackSpeedBuffLevelByTwo()
		{
			_attackSpeedBuffLevel -= 2;
			SetAttackSpeedBuff();
		}
		
		protected void IncreaseAttackSpeedBuffLevelByThree()
		{
			_attackSpeedBuffLevel += 3;
			SetAttackSpeedBuff();
		}
		
		protected void DecreaseAttackSpeedBuffLevelByThree()
		{
			_attackSpeedBuffLevel -= 3;
			SetAttackSpeedBuff();
		}
		
		/// <summary>
		/// Each level scales speed by about 1.25; level 3 turns a 2 second interval into about
		/// 1.03.
		/// </summary>
		protected void SetAttackSpeedBuff()
		{
			int level = _attackSpeedBuffLevel;
			if(level > 3)
			{
				level = 3;
			}
			else if(level < -3)
			{
				level = -3;
			}
			switch(level)
			{
			case -3:
				_attackSpeedBuff = 0.51f;
				break;
			case -2:
				_attackSpeedBuff = 0.64f;
				break;
			case -1:
				_attackSpeedBuff = 0.8f;
				break;
			case 0:
				_attackSpeedBuff = 1f;
				break;
			case 1:
				_attackSpeedBuff = 1.25f;
				break;
			case 2:
				_attackSpeedBuff = 1.56f;
				break;
			case 3:
				_attackSpeedBuff = 1.95f;
				break;
			default:
				break;
			}
			_attackSpeedBuffed = _attackSpeed / _attackSpeedBuff;
		}
		
		protected void IncreaseSkillColdDownBuffLevelByOne()
		{
			_skillColdDownBuffLevel ++;
			SetSkillColdDownBuff();
		}
		
		protected void DecreaseSkillColdDownBuffLevelByOne()
		{
			_skillColdDownBuffLevel --;
			SetSkillColdDownBuff();
		}
		
		protected void IncreaseSkillColdDownBuffLevelByTwo()
		{
			_skillColdDownBuffLevel += 2;
			SetSkillColdDownBuff();
		}
		
		protected void DecreaseSkillColdDownBuffLevelByTwo()
		{
			_skillColdDownBuffLevel -= 2;
			SetSkillColdDownBuff();
		}
		
		protected void IncreaseSkillColdDownBuffLevelByThree()
		{
			_skillColdDownBuffLevel += 3;
			SetSkillColdDownBuff();
		}
		
		protected void DecreaseSkillColdDownBuffLevelByThree()
		{
			_skillColdDownBuffLevel -= 3;
			SetSkillColdDownBuff();
		}
		
		/// <summary>
		/// Positive levels shorten the skill cooldown in attacks and negative ones lengthen it,
		/// never below 1.
		/// </summary>
		protected void SetSkillColdDownBuff()
		{
			int level = _skillColdDownBuffLevel;
			if(level > 3)
			{
				level = 3;
			}
			else if(level < -3)
			{
				level = -3;
			}
			switch(level)
			{
			case -3:
				_skillColdDownBuff = 6;
				break;
			case -2:
				_skillColdDownBuff = 4;
				break;
			case -1:
				_skillColdDownBuff = 2;
				break;
			case 0:
				_skillColdDownBuff = 0;
				break;
			case 1:
				_skillColdDownBuff = -1;
				break;
			case 2:
				_skillColdDownBuff = -2;
				break;
			case 3:
				_skillColdDownBuff = -3;
				break;
			default:
				break;
			}
			_skillColdDownBuffed = _skillCoolDown + _skillColdDownBuff;
			if(_skillColdDownBuffed < 1)
			{
				_skillColdDownBuffed = 1;
			}
		}

		/// <summary>
		/// Runs on each client: takes the new main target, detaches listeners from the old
		/// supervisor and sends idle units off; GetIntoIdleState subscribes anew once the unit
		/// reaches the new target.
		/// </summary>
		[ClientRpc]
		protected void RpcOnMainTargetChange(NetworkInstanceId mainTargetNId)
		{
			_mainTarget = ClientScene.FindLocalObject(mainTargetNId);
			if(_hasRegisteredMessengers)
			{
				if(isServer)
				{
					Messenger.RemoveListener<GameObject, PlayerList>(_superviser.name + " main target assign", OnMainTargetChange);
				}

				Messenger.RemoveListener<GameObject, PlayerList>(_superviser.name + " is under attack", OnSuperviserBeAttacked);
				_superviser = null;

				_hasRegisteredMessengers = false;
			}
			if(myState == CharacterState.Idle)
			{
				GetIntoMoveState();
			}
		}
	}
}
