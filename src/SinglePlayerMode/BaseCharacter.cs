using UnityEngine;
using System;
using System.Collections.Generic;

namespace SinglePlayerMode {
	/// <summary>
	/// Base character. The ideal base character class.
	/// Not only includes player use magic girl (CHARACTER),
	/// but also monster (MONSTER).The abstract daughter class inherited from BaseCharacter are CharacterBase & MonsterBase.
	/// 
	/// Monobehaviour call order:
	/// 1, OnTriggerEnter2D - - detect the near-by characters - - coordinates with Target()
	/// 2, FixedUpdate - - check the state of the character - -  findout the move direction - - move
	/// 3, override Attack  - - check the state of the attack target          - - assgin targets to the attack FX
	///                     - - instantiate missiles and AOEs (CharacterBtomAttackFX and CharacterTopAttackFX)
	/// 4, override InitAttackFX or InitBlinkFX  - - assign the damage value and other attck effects
	///                                          - - the attack FX would deal damage in to the targets based on the variations in these variables
	/// 
	/// Additional triggers:
	/// 1, when collision happens - - CharacterAttackFX.cs triggered.
	///                           - - the character deliver the attck effects to the attck collision source.
	///                           - - the attack source would apply those effects to the targets in collision range.
	/// 2, when character dies - - RetreatEffect.cs triggered.
	///                        - - the death animation is played and after the short time delay the character is destoryed.
	/// 
	/// Variables:
	/// For game pace control, the character movement related variables are barely none public. But the attribute variables
	/// are all public. When adding or changing the characters, please use the magic girl object in the prefab folder to open the prefab, 
	/// and right click it, choose open perfab -> double click the magic girl that you want to change or add. You can adjust the variables
	/// in Unity window! The varaibles in Unity window override the corresponding ones in the magic girl scripts!
	/// </summary>
	/// 
	[RequireComponent(typeof(CircleCollider2D))]
	[RequireComponent(typeof(BoxCollider2D))]
	[RequireComponent(typeof(Animator))]
	public abstract class BaseCharacter : MonoBehaviour {

		/// <summary> The character states. </summary>
		public enum CharacterState { Idle, Move, Attack, Retreat, Blink };

		/// <summary> The CRYSTAL tree. </summary>
		
		public CrystalTree _superviserNID;
		
		/// <summary>The owner of the crystal crystalTreeOwner</summary>
		
		public int _ownerInt;
		
		/// <summary> The random number. Using it to arc the route of movementDirection.</summary>
		
		public int _randomInt;
		
		public int _level;
		
		public float _summonRate;

		/// <summary> The character state. </summary>
		public CharacterState myState;
		/// <summary> The attack FX. </summary>
		public CharacterAttackFX myAttackFX;
		public CharacterAttackFX mySkillFX;
		/// <summary> The attack audio. </summary>
		public AudioSource attackAudioSource;
		public AudioSource skillAudioSource;
		/// <summary> Sound effects delay. </summary>
		public float attackAudioDelay;
		public float skillAudioDelay;
		/// <summary> The attackBaseVolume. </summary>
		public float attackAudioBaseVolume;
		public float skillAudioBaseVolume;

		/// <summary> The unit data manager. - - the xml file defines the attribute variables. </summary>
		protected UnitsDataManager _myUnitsDataManager;

		/// <summary> Easy distinguish between hero and monster. </summary>
		protected bool _isHero;

		/// <summary> The type of the magic girl. – Initally used to be the basic attack type conponent. 
		/// When the July 1st modification, since that the type is no longer the component of the basic attack, it becomes useless (daunting to delete).</summary>
		protected TypeName _type;

		/// <summary> The flame resistance percentage of the character</summary>
		protected int _flameResistance;

		/// <summary> The frost resistance percentage of the character</summary>
		protected int _frostResistance;

		/// <summary> The nature resistance percentage of the character</summary>
		protected int _natureResistance;

		/// <summary> The psychic resistance percentage of the character</summary>
		protected int _psychicResistance;

		/// <summary> The maximum health - - 生命值上限.</summary>
		protected int _maxHealth;

		/// <summary> The health regeneration constant. - - 生命恢复速度.</summary>
		protected int _healthRegeneration;

		/// <summary> The  armor value of the character. - - 护甲.</summary>
		protected int _armor;

		/// <summary> The move speed - - 行进速度.</summary>
		protected int _moveSpeed;

		/// <summary> The attack damage value - - 伤害值.</summary>
		protected int _attackDamage;

		/// <summary> The attack range value. </summary>
		protected int _attackRange;

		/// <summary> The attack speed of the character. </summary>
		protected float _attackSpeed;
		protected const int MIN_SQRMAGNITUDE_FROM_SUPERVISER = 9 * 9; //when magical girl get this close to the tower, it keep looking for new spot to go
		protected const int MAX_MAINTARGET2_SQRMAGNITUDE = 45 * 45; //if mainTarget2 get too far, alway go for the main target

		/// <summary> The seconds of a character will skill after used the skill. </summary>
		protected int _skillCoolDown;

		/// <summary> The attack FX count. – How many attack FX need to be instantiated in the Unity window.</summary>
		protected int _attackFXCount;

		/// <summary> True if ground monster.</summary>
		protected bool _isMonster;

		/// <summary> The crystalTreeOwner of the character. – which team the character is from.</summary>
		protected PlayerList _owner;

		/// <summary> The game master class. – Needed for assessment the game time.</summary>
		protected GameMaster _gm;

		/// <summary> Handel all the behaviors of the character. Including, updating the hero command click etc.</summary>
		protected BaseController _myController;

		/// <summary> My superviser.</summary>
		protected GameObject _superviser;

		/// <summary> True if has registered message listeners.</summary>
		protected bool _hasRegisteredMessengers = false;

		/// <summary> The my level text sprite renderer.</summary>
		protected SpriteRenderer _myLevelTextSpriteRenderer;

		/// <summary> The level of the character text sprite array. </summary>
		public Sprite[] levelTextSpriteArray;

		/// <summary> My current level. </summary>
		protected int _myLevel = 1;

		/// <summary> The current health.</summary>
		protected int _curHealth;

		/// <summary> The health bar in Unity window.</summary>
		protected Transform _healthBar;

		/// <summary> The defense reduction pencentage of the character. – Used for physical damage assessment.</summary>
		protected float _defensePencentage = 1.0f; //1.0f is the base value

		/// <summary> The max life time of the magical girl.</summary>
		protected float _maxLifeTime;

		/// <summary> The animator defined by a state machine.</summary>
		protected Animator _animator;

		/// <summary> The sprite mount transform.</summary>
		protected Transform _spriteMountTransform;

		/// <summary> True if the character is facing right.</summary>
		protected bool _isFacingRight = true;

		/// <summary> Next flipping time. -- Used when the characeter is in the idle state.</summary>
		protected float _nextFlip;

		protected const float FLIP_FREQUENCY = 5.0f; //this is how often the character flip left or right when th character is idle

		protected Transform _myTransform;
		protected GameObject _myGameObject;

		/// <summary> The move speed buffed, - - 行进速度加倍.</summary>
		protected int _moveSpeedBuffed;

		/// <summary> The current move position direction.</summary>
		protected Vector3 _moveDirection;

		/// <summary> The max random vibration.</summary>
		protected float _maxRandomVibration;
		protected float _randomRatio = 0.06f;

		/// <summary> My random int - - allow same class magical girl teams going to slightly diffrent directions.</summary>
		protected int _myRandomInt;

		/// <summary> The speed modifier.</summary>
		protected float _speedModifier = 1.0f;

		/// <summary> The next finding of a move direction defined by a game time.</summary>
		protected float _nextFindMoveDirection;

		/// <summary> Time for next redirect. Used for when the target 2 aproch directions, if the magical girl direction is not keep up with, switch toward this direction.</summary>
		protected float _nextMainTarget2Redirect;

		/// <summary> The main target.</summary>
		protected GameObject _mainTarget;

		/// <summary> The main target 2. When the superviser under attack.</summary>
		protected GameObject _mainTarget2;

		/// <summary> The move speed buff.</summary>
		protected int _moveSpeedBuff = 10;

		protected float _findMoveDirectionFrequency;


		protected const float MAIN_TARGET2_REDIRECT_FREQUENCY = 1.0f; //record the time for magic girl start detecting speed change due to the change in first target  

		/// <summary> The attack speed buffed, Defined by 攻击速度加倍. </summary>
		protected float _attackSpeedBuffed;

		/// <summary> The attack damage buff. </summary>
		protected int _attackDamageBuff = 10;

		/// <summary> The attack speed buff. </summary>
		protected float _attackSpeedBuff = 1.0f;

		/// <summary> The controll 目标list, of a magical girl.</summary>
		protected List<BaseCharacter> _targets;

		/// <summary> The target. </summary>
		protected BaseCharacter _firstTarget;

		/// <summary> The target cache. </summary>
		protected BaseCharacter _firstTargetCache;

		protected Vector3 _firstTargetPositionCache;

		/// <summary> True if the character is attacking a character. </summary>
		protected bool _isAttackingACharacter;

		/// <summary> The crystal tree to attack. </summary>
		protected CrystalTree _secondTarget;

		/// <summary> The character collider - - used for detecting enemies. </summary>
		protected CircleCollider2D _circleCollider;

		/// <summary> Next attack defined by a game time. </summary>
		protected float _nextAttack;

		/// <summary> The my attack FX objects - - allow characters with more than one attack points launch attack FX in the time. </summary>
		protected CharacterAttackFX[] _myAttackFXObjects;
		protected CharacterAttackFX _mySkillFXObject;

		/// <summary> The index of next attack FX object. </summary>
		protected int _nextAttackFXIndex;

		/// <summary> The height of attack source. </summary>
		protected float _startHeight;

		/// <summary> The height of attack target. </summary>
		protected float _endHeight;

		/// <summary> The attack counter for skill. </summary>
		protected int _attackCounter;

		/// <summary> The skill cold down buffed. </summary>
		protected int _skillColdDownBuffed;

		/// <summary> The current position value of the character.</summary>
		public Vector3 Position { get { return _myTransform.position; } }

		/// <summary> True is retreating. </summary>
		protected bool _isRetreating = false;

		//	allow character get buffs or debuffs
		//	the magnitude of the buff or debuff is not changed, fixed
		//	the buff and debuff applied to the character is passed in from character, which is passed in from controller
		protected int _healthRegenerationBuffLevel;  //green + purple
		protected int _poisonBuffLevel;      // -
		protected int _armorBuffLevel;       // blue + purple
		protected int _moveSpeedBuffLevel;   // bronwn + purple
		protected int _attackDamageBuffLevel;    // red + purple
		protected int _attackRangeBuffLevel; // gray + purple
		protected int _attackSpeedBuffLevel; // yellow + purple
		protected int _skillColdDownBuffLevel;   // white + purple

		protected int _healthRegenerationBuff;
		protected int _poisonBuff;
		protected int _armorBuff;
		protected int _attackRangeBuff;
		protected int _skillColdDownBuff;

		/// <summary> Gets a value indicating whether this instance is hero.</summary>
		public bool isHero { get { return _isHero; } }

		/// <summary> Gets the current health.</summary>
		public virtual int CurHealth {
			get { return _curHealth; }

			set { 
				// Health is clamped to 0..max, so regeneration, heals and poison never overflow
				// the bar.
				if (value <= _maxHealth && value >= 0) {
					_curHealth = value; 
				} else if (value < 0) {
					_curHealth = 0;
				} else {
					_curHealth = _maxHealth;
				}
			}

		}

		/// <summary> Gets the height of the end of the character’s object – Where the attack FX attacking sources should be placed.</summary>
		public float EndHeight { get { return _endHeight; } }

		/// <summary> Gets the attack speed buff. – The protected parameter 护攻击速度增益值.</summary>
		public float AttackSpeedBuff { get{ return _attackSpeedBuff;} }

		protected virtual void Awake() {

			_myUnitsDataManager = UnitsDataManager.singleton;
			
			_myTransform = transform;
			_myGameObject = gameObject;
			_moveDirection = Vector3.zero;
			_animator = GetComponent<Animator>();
			_spriteMountTransform = _myTransform.Find("SpriteMount");
			
			_targets = new List<BaseCharacter>();
			_circleCollider = GetComponent<CircleCollider2D>();
			_circleCollider.isTrigger = true;
			
			_healthBar = _myTransform.Find("CharacterHealthBarBase/CharacterHealthBar");
			_myLevelTextSpriteRenderer = _myTransform.Find("CharacterHealthBarBase/LevelText").GetComponent<SpriteRenderer>();
			_startHeight = _myTransform.Find("SpriteMount/AttackFXLaunchSpot").localPosition.y;
			_endHeight = _myTransform.Find("SpriteMount/Sprite").GetComponent<SpriteRenderer>().bounds.extents.y + _myTransform.Find("SpriteMount/Sprite").localPosition.y;

			Messenger.AddListener("Game Over", OnGameOver);

		}

		/// <summary> Called by controller classes when the character is spawn in. To set the attribute variables of the character variables.</summary>
		protected void SetUpCharacter() {
			_superviser = _superviserNID.gameObject;
			_mainTarget = _superviser;
			
			//class attribute variables
			_owner = (PlayerList)_ownerInt;
			// The controller array is indexed by the owner int, so it must match the PlayerList
			// numbering.
			_gm = GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>();
			_myController = _gm.baseControllers[_ownerInt];    //i get it from the game master				  
			_myRandomInt = _randomInt;

			//update controller variables
			_myController.AMagicalGirlIsAdded();

			//sprite related
			_myLevel = _level;
			// The level indexes the sprite array directly, so the array needs an entry at each
			// level used (1..3), and index 0 goes unused.
			_myLevelTextSpriteRenderer.sprite = levelTextSpriteArray [_myLevel];
			
			//magical girl characteristics
			_maxLifeTime = _summonRate * 10.0f;		//this is life span template from the magic summoning tower
			Invoke("GetIntoRetreatState", _maxLifeTime);

			//team color
			switch (_owner) {
				case PlayerList.Player1:
					_myTransform.Find("SpriteMount/PlayerColor").GetComponent<SpriteRenderer>().color = new Color32(255, 106, 138, 255); //red
				break;
				case PlayerList.Player2:
					_myTransform.Find("SpriteMount/PlayerColor").GetComponent<SpriteRenderer>().color = new Color32(76, 188, 255, 255); //blue
				break;
				case PlayerList.Player3:
					_myTransform.Find("SpriteMount/PlayerColor").GetComponent<SpriteRenderer>().color = new Color32(255, 167, 71, 255); //orange
				break;
				case PlayerList.Player4:
					_myTransform.Find("SpriteMount/PlayerColor").GetComponent<SpriteRenderer>().color = new Color32(56, 246, 217, 255); //green
				break;
			}

			//level color
			switch (_myLevel) {
				case 1:
					_myTransform.Find("SpriteMount/Sprite").GetComponent<SpriteRenderer>().color = new Color(0, 0.5f, 0.5f, 1);
				break;
				case 2:
					_myTransform.Find("SpriteMount/Sprite").GetComponent<SpriteRenderer>().color = new Color(0, 0.6f, 0.54f, 1);
				break;
				case 3:
					_myTransform.Find("SpriteMount/Sprite").GetComponent<SpriteRenderer>().color = new Color(0, 0.7f, 0.58f, 1);
				break;
				default:
				Debug.LogError("Level is wrong!");
				break;
			}

			//child character data set up
			SetUpCharacterData();

			//base character data set up
			Init();
			
		}

		/// <summary> 
		/// State machine. Controling the pace, interactions between the character and its collaiders, 
		/// 		      the choice of the target etc.
		/// When the character gets in retreat state, no more change in states.
		/// After the character is killed, it collect the kill reward from the control risource of the controller,
		/// instantiate the crystal - - a resource can be used to summon a new magical girl of the same team and partial restore the game time.
		/// </summary>
		protected void FixedUpdate() {
			if(!_isRetreating) {
				switch(myState) {
				case CharacterState.Move:
					Move();
					break;
				case CharacterState.Attack:
					Attack();
					break;
				case CharacterState.Idle:
					Idle();      //this one is for the base character, althou usally invalid
					break;
				case CharacterState.Retreat:
					Retreat();
					break;
				default:
					break;
				}

			}
		}

		/// <summary>
		/// Handel collions, not in a collision message form, the call is triggered by the collider2D of the crystal tree or other magical girls/
		/// </summary>
		/// <param name="other">Other collision.</param>
		protected void OnTriggerEnter2D(Collider2D other) {
			// Only the box collider counts as a unit's body; the circle collider is its detection
			// range, so trigger contacts between two range circles are ignored.
			if(other.CompareTag("MagicalGirl") && other.GetType().Equals(typeof(BoxCollider2D)) ) { //a magical girl in collides with the room collider
				BaseCharacter magicalGirl = other.GetComponent<BaseCharacter>();
				if(magicalGirl.IsEnemy(_owner) && magicalGirl.myState != CharacterState.Retreat) { //if the other character is not in the retreat state
					// The list holds each enemy once, and retreating or destroyed entries are
					// removed in Target.
					if(_targets.Contains(magicalGirl)) { //if the target is already in the list
						return;
					} else {
						_targets.Add(magicalGirl);
						// Only idle guards alert their tower, so units already moving or fighting
						// do not flood it.
						if(myState == CharacterState.Idle  && _superviser != null ) {//only explicitly inform other characters when the character itself isn't in trouble
							_superviser.GetComponent<CrystalTree>().BoardcastAlert(other.gameObject, magicalGirl); //it reports to the crytal tree of the same team when an enemy incurdes. 
						}
						//如果有人非正式进入我的碰撞区，我检查有没有人在区域内，如果有，或者我在移动，就去攻击
						if(myState != CharacterState.Blink) {
							Target();
						}
					}
				} 

			} else if(other.CompareTag("CrystalTree") && other.GetType().Equals(typeof(BoxCollider2D)) ) { //a crystal tree collides with the collider
				CrystalTree crystalTree = other.GetComponent<CrystalTree>();
				if(crystalTree.IsEnemy(_owner)) {
					_secondTarget = crystalTree;
					// Entering an enemy tower's body switches straight to attacking it, whatever
					// the character-target state.
					GetIntoAttackState();
				}
			}
		}

		/// <summary> Part of the NetWork manager. Change the state of a character to move after the main target assign.</summary>
		/// <param name="mainTarget">Main target.</param>
		/// <param name="crystalTreeOwner">Which team the crystal tree main target is.</param>
		protected void OnMainTargetChange(GameObject mainTarget, PlayerList crystalTreeOwner) {

			// Messages reach every listener, so each unit ignores those meant for other teams.
			if(_owner != crystalTreeOwner) {
				return;
			} 

			RpcOnMainTargetChange(mainTarget.GetComponent<CrystalTree>());

		}
		/// <summary> Send out alert that there is an enemy charater(target2) close to the tower.</summary>
		/// <param name="mainTarget2">MainTarget2.</param>
		/// <param name="crystalTreeOwner">Supiviser team.</param>
		protected void OnSuperviserBeAttacked(GameObject mainTarget2, PlayerList crystalTreeOwner) {
			if(_owner != crystalTreeOwner) {
				return;
			}
			if(mainTarget2.tag == "MagicalGirl" && mainTarget2.GetComponent<BaseCharacter>().IsEnemy(_owner)) {
				_mainTarget2 = mainTarget2;
			}

			if(myState == CharacterState.Idle) { //如果grandMaster被攻击时，完全停止工作的护卫，要动起来去找新目标
				GetIntoMoveState();
			} else if(myState == CharacterState.Move && _nextMainTarget2Redirect < _gm.realGameTime) {
				GetIntoMoveState();
				_nextMainTarget2Redirect = _gm.realGameTime + MAIN_TARGET2_REDIRECT_FREQUENCY;
			}
		}

		/// <summary> 
		/// When the character is absent around its team's tower radiation for a certain period of time, it gets to the Idle state. 
		/// </summary>
		protected virtual void Idle() {

			if(_nextFlip < _gm.realGameTime) {
				if(_isFacingRight) {
					_spriteMountTransform.localScale = new Vector3(-1, 1, 1);
					_isFacingRight = false;
				} else {
					_spriteMountTransform.localScale = Vector3.one;
					_isFacingRight = true;
				}
				_nextFlip = _gm.realGameTime + FLIP_FREQUENCY;
			}
		}

		/// <summary>
		/// Update the move direction towards the target include an offset. Character state will get back to move state 
		/// – actually contain the logic of  moveToState – findOutmoveDirection
		/// </summary>
		protected void Move() {
			// Within 9 units of the main target with no mainTarget2, an own tower means the unit
			// stops and guards it. An enemy tower, or one captured since the target was set,
			// becomes the attack target instead.
			if((((Vector2)(_mainTarget.transform.position - _myTransform.position)).sqrMagnitude < MIN_SQRMAGNITUDE_FROM_SUPERVISER) && _mainTarget2 == null) { //要么接近目标时，停止移动，切回idle，因为crystalTree会自己检查，然后通知transform移动 //there are two condiations here, please draw a diagram to understand
				if(_mainTarget.GetComponent<CrystalTree>().owner == _owner) { //I dont like this way, this means it check 4 times. But otherwise, if a character kills the main target and then the enemy is swap into main target again, nobody is going to token down the tower
				GetIntoIdleState();
				return;
				} else {
					_secondTarget = _mainTarget.GetComponent<CrystalTree>();
					GetIntoAttackState();
					return;
				}
			} 

			//this part is not must, (not even in the original code), can be chagned. it is an algorithms for checking stupid move
			if(_nextFindMoveDirection < _gm.realGameTime) {
				GetIntoMoveState();
			}

			_myTransform.position +=(_moveSpeedBuffed * _moveDirection * Time.deltaTime * _speedModifier);
			// Z is copied from Y so units lower on screen draw in front.
			_myTransform.position = new Vector3(_myTransform.position.x, _myTransform.position.y, _myTransform.position.y); //iso rendering effect.

		}

		/// <summary>
		/// Update the attack task and trigger the animation of the attack(prepare for) according the attack source type (CrystalTree, MagicalGirl).
		/// Also decide switch to progress to difernet attack state such as “ReadyToAttack” or “ReadyToSkill” states based on the attackCounter.
		/// When the attack destination or source (target) gets killed/retreat – switch back to the move state or targeting other enemies.
		/// </summary>
		protected virtual void Attack() {
			if(_nextAttack < _gm.realGameTime) {
				// A character target outranks a tower. The target and its position are cached so
				// the FX callback hits what the animation aimed at.
				if(_firstTarget != null && _firstTarget.myState != CharacterState.Retreat) { //i can attack a magic girl
					_firstTargetCache = _firstTarget;
					_firstTargetPositionCache = _firstTarget.transform.position;
					_isAttackingACharacter = true;
					FindOutSpriteDirection(_firstTargetPositionCache);
					_animator.speed = _attackSpeedBuff; //re initialize the speed after skill, base characteristic of the class. should be in the fram of the character class. and character class plus momory balance can be good to go current game
					// Once enough normal attacks have landed, the skill animation plays instead.
					// InitSkillFX resets the counter.
					if(_attackCounter >= _skillColdDownBuffed) {
						_animator.SetTrigger("ReadyToUseSkill");
					} else {

						_animator.SetTrigger("ReadyToAttack");
					}
					// The next attack is timed from the trigger, not from the hit landing, so
					// attack speed also bounds how often a target is rechecked.
					_nextAttack = _gm.realGameTime + _attackSpeedBuffed;
				} else if(_targets.Count > 0) { //if other targets are close
					Target();
				} else if(_secondTarget != null) { //I can attack a crystal tree
					//check if the crystal tree is still enemy
					if(_secondTarget.IsEnemy(_owner)) {
						_isAttackingACharacter = false;
						FindOutSpriteDirection(_secondTarget.transform.position);
						_animator.speed = _attackSpeedBuff; 
						_animator.SetTrigger("ReadyToAttack");
						_nextAttack = _gm.realGameTime + _attackSpeedBuffed;
					} else {
						// A tower that changed owner is dropped, and the next tick falls through
						// to Move.
						_secondTarget = null;
					}
				} else { //nothing to attack (crystalTreeTarget is null, firstTarget is null), set back to Move
					GetIntoMoveState();
				}
			}
		}

		/// <summary> Plays the attack SF effects. </summary>
		protected void PlayAttackSFX() {
			attackAudioSource.volume = attackAudioBaseVolume + UnityEngine.Random.Range(0.0f, 0.1f);
			attackAudioSource.PlayDelayed(attackAudioDelay);
		}

		/// <summary> Plays the skill sf effects. </summary>
		protected void PlaySkillSFX() {
			skillAudioSource.volume = skillAudioBaseVolume + UnityEngine.Random.Range(0.1f, 0.2f);
			skillAudioSource.PlayDelayed(skillAudioDelay);
		}

		///<summary>
		/// Start the timer and switch to the retreat state. Distroy the character game object after the retreat life span.
		///</summary>
		protected void Retreat() {
			_isRetreating = true;

		}

		/// <summary> Switch the state to the move state and update necessary varibles and caches.</summary>
		protected void GetIntoMoveState() {
			if(myState == CharacterState.Retreat) {
				return;
			}
			myState = CharacterState.Move;
			_nextFindMoveDirection = _gm.realGameTime + _findMoveDirectionFrequency;
			if(_mainTarget2 != null) {									
				// mainTarget2 is dropped when it is retreating or over 45 units away, so the unit
				// returns to its main target and never chases forever.
				if(_mainTarget2.GetComponent<BaseCharacter>().myState == CharacterState.Retreat) { //and if mainTarget2 been kill, set it back to main target
					_mainTarget2 = null;
				} else if(((Vector2)(_mainTarget2.transform.position - _myTransform.position)).sqrMagnitude > MAX_MAINTARGET2_SQRMAGNITUDE) {//or if mainTarget2 gets too far away
					_mainTarget2 = null;
				}
			}

			if(_mainTarget2 != null) {
				FindOutMoveDirection(_mainTarget2);
			} else {
				FindOutMoveDirection(_mainTarget);
			}
			// Walk animation speed follows the movement buff: buff 12 plays at 1.2x.
			_animator.speed = _moveSpeedBuff / 10.0f;
			_animator.SetInteger("State", 1);
		}

		/// <summary> Switch the state to the idle state and update necessary varibles and caches. Delegate the crystal tree 
		/// to find its own target 2 but not exist.(Only when the super viser is a crystal tree not another magical girl.)</summary>
		protected void GetIntoIdleState() {
			if(myState == CharacterState.Retreat) {
				return;
			}
			_nextFlip = _gm.realGameTime + FLIP_FREQUENCY;
			myState = CharacterState.Idle;
			_animator.speed = 1.0f;
			_animator.SetInteger("State", 0);

			// The tower the unit stops at becomes its supervisor. Listeners on that tower's named
			// messages are added once and removed on target change, retreat or game over.
			_superviser = _mainTarget;
			if(!_hasRegisteredMessengers) {
				// The message names depend on the supervisor's name, so removal must use the same
				// name before _superviser is cleared.
				Messenger.AddListener<GameObject, PlayerList>(_superviser.name + " main target assign", OnMainTargetChange); //when the tower is taken down, the magical girl has to find a new master
				Messenger.AddListener<GameObject, PlayerList>(_superviser.name + " is under attack",    OnSuperviserBeAttacked);
				_hasRegisteredMessengers = true;
			}
		}

		/// <summary> Switch the character to the attack state and update necessary varibles and caches. Clear the target2 notation. </summary>
		protected void GetIntoAttackState() {
			if(myState == CharacterState.Retreat) {
				return;
			}
			myState = CharacterState.Attack;
			_animator.speed = 1.0f;
			_animator.SetInteger("State", 2);
			_mainTarget2 = null;

		}

		/// <summary> Switch the character to the retreat state. Send rpc annoucement of this plan. Distroy the character game object after the retreat life span. </summary>
		public virtual void GetIntoRetreatState() {
			// The flag makes retreat run once, whether death, lifetime or a buff triggers it.
			if(!_isRetreating) {
				RpcGetIntoRetreatState();
				_isRetreating = true;
			}
		}

		protected virtual void SetUpCharacterData() {
						//old initialization code
						_isHero = false;
		}

		/// <summary> Sets up the character data from XML file.</summary>
		/// <param name="characterIndex">Character index. This is the index of the character type (which is basically base on names).</param>
		protected void SetUpCharacterDataFromXml(int characterIndex) {
			CharacterData myData = _myUnitsDataManager.characterDataArray [characterIndex];
		
			switch (_myLevel) {
				case 1:
					_maxHealth = myData.levelOneAttributes.maxHealth;
					_healthRegeneration = myData.levelOneAttributes.healthRegeneration;
					_armor = myData.levelOneAttributes.armor;
					_moveSpeed = myData.levelOneAttributes.moveSpeed;
					_attackDamage = myData.levelOneAttributes.attackDamage;
					_attackRange = myData.levelOneAttributes.attackRange;
					_attackSpeed = GetAttackSpeedFromData(myData.levelOneAttributes.attackSpeed);
					_skillCoolDown = myData.levelOneAttributes.skillCoolDown;
				break;
				case 2:
					_maxHealth = myData.levelTwoAttributes.maxHealth;
					_healthRegeneration = myData.levelTwoAttributes.healthRegeneration;
					_armor = myData.levelTwoAttributes.armor;
					_moveSpeed = myData.levelTwoAttributes.moveSpeed;
					_attackDamage = myData.levelTwoAttributes.attackDamage;
					_attackRange = myData.levelTwoAttributes.attackRange;
					_attackSpeed = GetAttackSpeedFromData(myData.levelTwoAttributes.attackSpeed);
					_skillCoolDown = myData.levelTwoAttributes.skillCoolDown;
				break;
				case 3:
					_maxHealth = myData.levelThreeAttributes.maxHealth;
					_healthRegeneration = myData.levelThreeAttributes.healthRegeneration;
					_armor = myData.levelThreeAttributes.armor;
					_moveSpeed = myData.levelThreeAttributes.moveSpeed;
					_attackDamage = myData.levelThreeAttributes.attackDamage;
					_attackRange = myData.levelThreeAttributes.attackRange;
					_attackSpeed = GetAttackSpeedFromData(myData.levelThreeAttributes.attackSpeed);
					_skillCoolDown = myData.levelThreeAttributes.skillCoolDown;
				break;
				default:
					Debug.LogError("Level is wrong!");
				break;
			}
		
		}

		/// <summary> Gets the attack speed from data. – The relationship between the number reading from the xml file and the animator speed multiplier.</summary>
		/// <returns>The attack speed from data.</returns>
		/// <param name="dataAttackSpeed">Data attack speed.</param>
		protected float GetAttackSpeedFromData(float dataAttackSpeed) {
			// A data value of 50 gives a 2-second interval and 200 gives 0.5; a value of 0 gives
			// infinity.
			return 100.0f / dataAttackSpeed;
		}

		/// <summary> Initialize private variables and init a new protect – Template of initialization to overridden by the children class.</summary>
		protected void Init() {
			_curHealth = _maxHealth;
			UpdateHealthBar();
			SetUpDefensePencentage();
			// Integer arithmetic with the default buff of 10 leaves the base speed unchanged. Buff
			// 12 on speed 25 gives 300/10 = 30; buff 5 on speed 3 gives 15/10 = 1. A speed that
			// buffs down to 0 divides by zero on the next line.
			_moveSpeedBuffed = _moveSpeed * _moveSpeedBuff / 10;	//20 is 10, 30 is 15, 40 is 20, 50 is 25
			// Faster units re-aim more often: buffed speed 20 re-aims every 1 second, speed 40
			// every 0.5 seconds.
			_findMoveDirectionFrequency = 20.0f / _moveSpeedBuffed;
			// The attack interval shrinks as the buff grows: an interval of 2 with buff 1.25 gives
			// 1.6 seconds between attacks.
			_attackSpeedBuffed = _attackSpeed / _attackSpeedBuff;
			// The trigger circle is the detection and attack range, so range buffs must also
			// resize it.
			_circleCollider.radius = _attackRange + _attackRangeBuff;
			
			// instantiate needed amount of attack game object(s)
			_myAttackFXObjects = new CharacterAttackFX[_attackFXCount];
			for(int i = 0; i < _attackFXCount; i++) {
				// FX objects are parked far off screen until InitForCharacter places them.
				_myAttackFXObjects[i] = Instantiate(myAttackFX, new Vector3(0, 1000, 0), Quaternion.identity);
				_myAttackFXObjects[i].myCharacter = this;
			}
			
			// instantiate need amount of skill game object(s)
			_mySkillFXObject = Instantiate(mySkillFX, new Vector3(0, 1000, 0), Quaternion.identity);
			_mySkillFXObject.myCharacter = this;
			
			// The skill fires once the attack counter reaches this many normal attacks. The floor
			// of 1 keeps a cool-down reduction from firing the skill before every attack.
			_skillColdDownBuffed = _skillCoolDown + _skillColdDownBuff;
			if(_skillColdDownBuffed < 1) {
				_skillColdDownBuffed = 1;
			}

			_attackCounter = 0;
			
			//NPC hero global buff
			ApplyHeroGlobalBuff();
			
			// Regeneration ticks every healthRegenerationRate seconds, and each tick adds that
			// many seconds' worth of health.
			InvokeRepeating("HealthRegeneration", StaticVariables.healthRegenerationRate, StaticVariables.healthRegenerationRate);
			// The state is forced to Idle first so GetIntoMoveState does not return early on an
			// uninitialised Retreat value.
			myState = CharacterState.Idle;
			GetIntoMoveState();

		}

		/// <summary>  CrystalTree detects the initialization scene is ready to apply hero global buffs on characters; This is triggered by BaseController.</summary>
		protected void ApplyHeroGlobalBuff() {
			switch (_myController.myHeroIndex) {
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

		/// <summary>  Called repeatedly. Recover the current health and update the health bar length.</summary>
		protected void HealthRegeneration() {
			// Net regeneration can go negative under poison; CurHealth clamps it at 0, and
			// reaching 0 this way does not trigger a retreat.
			CurHealth += (_healthRegeneration + _healthRegenerationBuff - _poisonBuff) * StaticVariables.healthRegenerationRate;
			UpdateHealthBar();
		}

		/// <summary> Update the health bar length based on the current/max health.</summary>
		protected virtual void UpdateHealthBar() {
			// A maxHealth of 0 divides to NaN here.
			_healthBar.localScale = new Vector3((float)_curHealth / _maxHealth, 1, 1);
		}

		/// <summary> Setups the defense pencentage. - - defense mechanism is defined by DotA.</summary>
		protected void SetUpDefensePencentage() {
			int armorValue = _armor + _armorBuff;
			if(armorValue >= 0) {
				// Positive armour follows 1 - 0.01a/(1 + 0.01a): 60 armour gives 1 - 0.6/1.6 =
				// 0.625, 180 gives about 0.357. The result stays in (0, 1] and never reaches zero.
				_defensePencentage = 1.0f - 0.01f*armorValue/(1.0f+0.01f*armorValue);
			} else {
				// Negative armour gives a multiplier above 1: -60 gives 1 + 0.6/1.6 = 1.375, -180
				// gives about 1.643. It falls toward 2 but stays below it.
				_defensePencentage = 1.0f - 0.01f*armorValue/(1.0f-0.01f*armorValue);
			}
		}

		/// <summary> Finds out the move direction.</summary>
		/// <param name="moveTarget">Move to.</param>
		protected void FindOutMoveDirection(GameObject moveTarget) {
			//Find out the trajectory of moving towards the asigned target.
			_moveDirection = moveTarget.transform.position - _myTransform.position;
			_moveDirection.z = 0; //because all these magicla girls are just slid up in the air.
			//BGM: tangent, so the position of the moveDirection can be found out easily.
			if (_moveDirection.x != 0) {
				float thetaAngle = Mathf.Atan (_moveDirection.y / _moveDirection.x);
				// The heading is bent by a small angle built from the unit's random int, so
				// same-class units fan out. Steeper headings and slower units bend more: at angle
				// 0, int 5 and speed 10 the bend is 0.06*5*1/10 = 0.03 rad.
				thetaAngle += _randomRatio * _myRandomInt * (Mathf.Abs (thetaAngle) * 1.9f + 1f) / _moveSpeedBuffed;
				// A bend past ±90° cannot be rebuilt from tan, so the direction snaps to straight
				// up or down. The sign depends on which side the target lies.
				if (thetaAngle >= Mathf.PI / 2) { //thetaAngle tell us if I should ++/+ 1.57
					if (_moveDirection.x > 0) {
						_moveDirection.x = 0;
						_moveDirection.y = 1;
					} else {
						_moveDirection.x = 0;
						_moveDirection.y = - 1;
					}
				} else if (thetaAngle <= -Mathf.PI / 2) { //gets back to a range of -90 degrees to 90 degress
					if (_moveDirection.x > 0) {
						_moveDirection.x = 0;
						_moveDirection.y = -1;
					} else {
						_moveDirection.x = 0;
						_moveDirection.y = 1;
					}
				} else {
					// The x component is kept and y is rebuilt from the bent angle, so the vector
					// keeps pointing toward the target's side.
					_moveDirection.y = Mathf.Tan (thetaAngle) * _moveDirection.x;
				}
				UpdateRandomInt();
			}
		
			_moveDirection.Normalize();
			float theDot = Vector3.Dot(_moveDirection, Vector3.right);

			// Horizontal travel runs at full speed and vertical travel at half, for the isometric
			// look: straight up gives 0.5, diagonal about 0.85.
			_speedModifier = 0.5f * (1 + Mathf.Abs(theDot));
			FindOutSpriteDirection(moveTarget.transform.position);
		}

		/// <summary> Pseudo-random number linear congruential generator. Is the new number based on the old number</summary>
		protected void UpdateRandomInt() {
			// Steps the offset through a fixed cycle inside -10..10. Starting at 0 the sequence
			// runs 0, -4, 2, -2, 4, 0, so the pattern repeats every five updates. Negative inputs
			// can leave the range because C# % keeps the sign.
			_myRandomInt = ((_myRandomInt + 27) % 21) - 10;
		}

		/// <summary> Set the character sprite face the assigned position.</summary>
		/// <param name="facingTargetPosition">Facing target position.</param>
		protected void FindOutSpriteDirection(Vector3 facingTargetPosition) {
			float theDot = Vector3.Dot(facingTargetPosition - _myTransform.position, Vector3.right);
			if(theDot > 0) {
				_spriteMountTransform.localScale = Vector3.one;
			} else {
				_spriteMountTransform.localScale = new Vector3(-1, 1, 1);
			}
		}

		/// <summary> In _targets list it removes the element if the element in the list is no longer active or inside the collider of the characterer.
		/// If there are still elements in the list, sets up the first target to be the lead character.</summary>
		protected void Target() {
			// Walks backwards so RemoveAt does not shift entries that have not been checked yet.
			for (int i = _targets.Count - 1; i > -1; i--) {
				if (_targets [i] == null) {
					_targets.RemoveAt (i); //removal based on the index, thus the loop should be in descending order
				} else if (_targets [i].myState == CharacterState.Retreat) {
					_targets.RemoveAt (i);
				}
			}
		if (_targets.Count > 0) {
				// The oldest surviving entry is always attacked first.
				_firstTarget = _targets[0];
				if (myState != CharacterState.Attack) {
					GetIntoAttackState ();
				}
			} else {
				_firstTarget = null;
			}
		}

		/// <summary> Initialize a attack game object and trigger SF effects.</summary>
		protected void InitAttackFX() {
			if (_isAttackingACharacter) { //if the attack source is a magical girl
				if(_firstTargetCache != null && _firstTarget != null && _firstTargetCache.myState != CharacterState.Retreat) { //is not supposed to be attacking when the first target is Null
					// A target more than 5 units beyond the attack range is dropped when the hit
					// would land. This covers targets that walked out of the circle, since exits
					// are not tracked.
					if(((Vector2)(_firstTarget.Position - _myTransform.position)).sqrMagnitude > (_attackRange + 5) * (_attackRange + 5)) { //this is different from its parent class, it would lose track or gain multiple times of points. putting the point it wont gain randomly as it did when it was multiple times
						_targets.Remove(_firstTarget);
						Target();
						return;
					}
					_myAttackFXObjects[_nextAttackFXIndex].InitForCharacter(_myTransform.position, _firstTargetCache.transform.position, _startHeight, _firstTargetCache.EndHeight, _isAttackingACharacter);
					PlayAttackSFX();
					// Only hits on characters advance toward the skill; tower hits never do.
					_attackCounter++;
				} else {
					return;
				}
			} else if(_secondTarget != null && _secondTarget.owner != _owner) { //if the attack source is a crystal tree
				_myAttackFXObjects[_nextAttackFXIndex].InitForCharacter(_myTransform.position, _secondTarget.transform.position, _startHeight, _secondTarget.EndHeight, _isAttackingACharacter);
				PlayAttackSFX();
			} else {
				return;
			}

			// The FX objects are used in a ring so several missiles can be in flight at once: with
			// 3 objects the index runs 0, 1, 2, 0.
			if(_nextAttackFXIndex >= _attackFXCount - 1) { //if the next AttakeFXindex should + 1 or loop back
				_nextAttackFXIndex = 0;
			} else {
				_nextAttackFXIndex++;
			}
		}

		 public abstract void DealSkillDamageAndEffectToFirstTarget();

		/// <summary> Initialize a skill game object and trigger SF effects.</summary>
		protected virtual void InitSkillFX() {
			if(_isAttackingACharacter) { //if the attack source is a magical girl
				if(_firstTargetCache != null && _firstTarget != null && _firstTargetCache.myState != CharacterState.Retreat) {
					if(((Vector2)(_firstTarget.Position - _myTransform.position)).sqrMagnitude > (_attackRange + 5) * (_attackRange + 5)) {
						_targets.Remove(_firstTarget);
						Target();
						return;
					}
					_mySkillFXObject.InitForCharacter(_myTransform.position, _firstTargetCache.transform.position, _startHeight, _firstTargetCache.EndHeight, _isAttackingACharacter);
					PlaySkillSFX();
					_attackCounter = 0;
				} 
			} else { //if the attack source is a crystal tree
				Debug.Log("use skill to a crystal tree?");
			}
		}

		/// <summary> Take damage and true if is killed. – Based on the incoming damage value and the origin character infomation.
		///source.</summary>
		/// <returns><c>true</c>, if is killed.</returns>
		/// <param name="damageSource">Damage source.</param>
		/// <param name="attackType">Attack type.</param>
		/// <param name="damage">Damage.</param>
		/// <param name="ignoreDefense">If set to <c>true</c> ignore defense.</param>
		protected bool TakeDamageAndIsKilled(GameObject damageSource, TypeName attackType, int damage, bool ignoreDefense) {
			int finalDamage = damage;
			switch(attackType) {
				case TypeName.Flame:
					// Resistances act as tenths multipliers, not percentages, so 10 leaves damage
					// unchanged, 5 halves it and 0 cancels it. Integer division truncates, so 7
					// damage at resistance 5 gives 3.
					finalDamage = finalDamage * _flameResistance / 10;
				break;
				case TypeName.Frost:
					finalDamage = finalDamage * _frostResistance / 10;
				break;
				case TypeName.Nature:
					finalDamage = finalDamage * _natureResistance / 10;
				break;
				case TypeName.Psychic:
					finalDamage = finalDamage * _psychicResistance / 10;
				break;
				case TypeName.Normal:
					// Normal damage is always halved before armour applies, so 9 becomes 4.
					finalDamage /= 2;
				break;
				default:
				break;
			}
			// Negative armour pushes the multiplier above 1, so a negative-armour unit still takes
			// the extra damage even when defense is ignored.
			if(!ignoreDefense || _defensePencentage > 1.0f) {
				finalDamage = (int)(finalDamage * _defensePencentage);
			}
			// Read before the null check further down, so a null damageSource fails here rather
			// than being skipped.
			int sqrMagnitude = (int)((Vector2)(damageSource.transform.position - _myTransform.position)).sqrMagnitude;
			// Damage equal to the current health kills. The kill branch returns true without
			// lowering health, so TakeDamage must zero it.
			if(CurHealth > finalDamage) {
				CurHealth -= finalDamage;
				UpdateHealthBar();
				//新需求，开发中期，如果有敌人，并且crystal还没死，伤害来源的range改变，我在移动模式下改变，在静止状态下我也可以呀，一方面静止状态下我自己可没知道，我需要发消息更新状态。我没发，所以要附加上。另一方面走两条路可以统一
				if(damageSource != null && damageSource.tag == "MagicalGirl" && damageSource.GetComponent<BaseCharacter>().myState != CharacterState.Retreat && sqrMagnitude < MAX_MAINTARGET2_SQRMAGNITUDE) {
					if(myState == CharacterState.Idle) { //如果grandMaster被攻击时，完全停止工作的护卫
						_mainTarget2 = damageSource;
						if(_superviser  != null) {
							_superviser.GetComponent<CrystalTree>().BoardcastAlert(damageSource, damageSource.GetComponent<BaseCharacter>());//要发消息，因为grandmaster已经过了那个阶段了
						}
						GetIntoMoveState();
					} else if(myState == CharacterState.Move) { 
						// While moving, the attacker is chased only when no mainTarget2 is set and
						// the one-second redirect window has passed, so repeated hits do not keep
						// re-steering the unit.
						if(_nextMainTarget2Redirect < _gm.realGameTime && _mainTarget2 == null) {//意思是过了时间限制，并且main target2 没内容
							_mainTarget2 = damageSource;
							GetIntoMoveState();
							_nextMainTarget2Redirect = _gm.realGameTime + MAIN_TARGET2_REDIRECT_FREQUENCY;
						}
					} else if(myState == CharacterState.Attack && _firstTarget == null) { //如果攻击的时候被我找到了，但我没找到有区域的collider..//如果有region中的敌人，target列表一定有人
						_mainTarget2 = damageSource;
						GetIntoMoveState();
					}
				}
				return false;
			} 
			return true;

		}

		/// <summary> Moves the character out of map. This is an NetWork method to help detect the clinet side move preformence.</summary>
		protected void MoveOutOfMap() {
			_myTransform.position = new Vector3(0f, -1000f, 0f);
		}

		/// <summary> Destroys the game object on NetWork.</summary>
		protected void DestroyOnNetwork() {
			Destroy(gameObject);
		}

		protected void OnGameOver() {
			if(_hasRegisteredMessengers) {
				Messenger.RemoveListener<GameObject, PlayerList>(_superviser.name + " main target assign",  OnMainTargetChange); 
				Messenger.RemoveListener<GameObject, PlayerList>(_superviser.name + " is under attack",    OnSuperviserBeAttacked); 
				_superviser = null;
				_hasRegisteredMessengers = false;
			}
			Messenger.RemoveListener("Game Over", OnGameOver);
			// All pending invokes stop at game over, including the lifetime retreat and debuff
			// restorations.
			CancelInvoke();
			if(myState != CharacterState.Retreat) {
				_animator.speed = 1.0f;
				_animator.SetInteger("State", 0);
				myState = CharacterState.Idle;
				_isRetreating = true;
			}
		}

		// ---------------------------- SKILL MECHANISM GLOBAL BUFF ---------------------------- //
		/// <summary> Apply Chi Yu Duan global buff – Increase all Fire types Characters’ attack damage by one staff.</summary>
		protected void ChiYuDuanGlobalBuff() {
			if(_type == TypeName.Flame) { //全场火系伤害+1杆
				IncreaseAttackDamageBuffLevelByOne();
			}
		}

		/// <summary> Apply XiaoNuan global buff – Increase all Fire types Characters’ max health by 300.</summary>
		protected void XiaoNuanGlobalBuff() {
			if(_type == TypeName.Flame) {
				if(!_isHero) {
					// Flame non-heroes lose their timed lifetime under this hero and stay until
					// killed.
					CancelInvoke("GetIntoRetreatState");
				}
				_maxHealth += 300;
				// Health is refilled to the new maximum. Regeneration and poison buffs already set
				// keep the old 1% steps until their level changes.
				_curHealth = _maxHealth;
				UpdateHealthBar();
			}
		}

		/// <summary> Apply ShiTianJiFeng global buff</summary>
		protected void ShiTianJiFengGlobalBuff() {
			if(_type == TypeName.Nature) {
				IncreaseMoveSpeedBuffLevelByTwo();
			}
		}

		/// <summary> Apply FeiHongZhiYi global buff</summary>
		protected void FeiHongZhiYiGlobalBuff() {
			if(_isMonster) {
				IncreaseHealthRegenerationBuffLevelByOne();
			}
		}

		/// <summary> Apply ZiYan global buff</summary>
		protected void ZiYanGlobalBuff() {
		}

		/// <summary> Fires the effect debuff – caused by the target's hit。</summary>
		public void FlameEffectDebuff() {
			DecreaseArmorBuffLevelByOne();
			// Each debuff restores itself after its duration, so stacked hits stack levels that
			// unwind one by one.
			Invoke("IncreaseArmorBuffLevelByOne", 10.0f);
		}

		/// <summary> Frozens the effect debuff – caused by the target's hit.</summary>
		public void FrozenEffectDebuff() {
			DecreaseAttackSpeedBuffLevelByOne();
			Invoke("IncreaseAttackSpeedBuffLevelByOne", 10.0f);
		}

		/// <summary> Absolutezeros the effect debuff – caused by the target's hit.</summary>
		public void AbsolutezeroEffectDebuff() {
			DecreaseAttackDamageBuffLevelByOne();
			Invoke("IncreaseAttackDamageBuffLevelByOne", 10.0f);
		}

		/// <summary> Elfs the effect debuff. – caused by the target's hit.</summary>
		public void ElfEffectDebuff() {
			if(!_isHero) {
				IncreasePoisonBuffLevelByOne();
				Invoke("DecreasePoisonBuffLevelByOne", 10.0f);
			}
		}

		/// <summary> Heal the character on an percentage of max health scale basesd on the max health. – Applied by Peace</summary>
		/// <param name="healPencentage"></param>
		public void PeaceHeal(int healPencentage) {
			// Integer percent of max: 25 on 900 max heals 225.
			CurHealth += healPencentage * _maxHealth / 100;
			UpdateHealthBar();
		}

		/// <summary> Chis the yu dua effect debuff – caused by the target's hit.</summary>
		public void ChiYuDuanEffectDebuff() {
			IncreasePoisonBuffLevelByThree();
			Invoke("DecreasePoisonBuffLevelByThree", 5.0f);
		}

		/// <summary> Xiaos the nuan effect buff – caused by the target's hit.</summary>
		public void XiaoNuanEffectBuff() {
			IncreaseAttackDamageBuffLevelByTwo();
			Invoke("DecreaseAttackDamageBuffLevelByTwo", 5.0f);
		}

		/// <summary> Sets up synchronize variables with the info recorded in the controller. – Called by BaseController on spawn</summary>
		/// <param name="superviserNID">Superviser NI.</param>
		/// <param name="myOwnerInt">My owner int.</param>
		/// <param name="myRandomInt">My random int.</param>
		/// <param name="myLevel">My level.</param>
		/// <param name="mySummonRate">My summon rate.</param>
		public void SetUpSyncVars(CrystalTree superviserNID, int myOwnerInt, int myRandomInt, int myLevel, float mySummonRate) {
			_superviserNID = superviserNID;
			_ownerInt = myOwnerInt;
			_randomInt = myRandomInt;
			_level = myLevel;
			_summonRate = mySummonRate;
			SetUpCharacter();
		} 

		/// <summary> Determines whether the character got collided and if this is other team's character.</summary>
		/// <returns><c>true</c> if this instance is enemy the specified ownerOfCollidedCharacter; otherwise, <c>false</c>.</returns>
		/// <param name="ownerOfCollidedCharacter">Owner of collided character.</param>
		public bool IsEnemy(PlayerList ownerOfCollidedCharacter) { // to check if this character and the colliding one are enemies, if not, dont do anything
			return !(_owner == ownerOfCollidedCharacter);
		}

		/// <summary> Deal damage to first target. Callled by attack FX class. When update happened (change the enemybase into enemystoreobject class), some variable names and functions would be changed</summary>
		public void DealDamageToFirstTarget() {
			// Damage lands only if the target the animation started on is still the current,
			// living target; a switched or dead target gets no hit.
			if(_firstTargetCache == null || _firstTargetCache != _firstTarget || _firstTargetCache.myState == CharacterState.Retreat) {
				return;
			}
			// Damage scales by a tenths multiplier: base 40 with buff 15 deals 40*15/10 = 60; at
			// the lowest buff of 4 it deals 16. Integer division truncates, so 3*7/10 gives 2.
			_firstTargetCache.TakeDamage(_myGameObject, _type, _attackDamage * _attackDamageBuff / 10, false);

		}

		/// <summary> Deal damage to second target. Callled by attack FX class. for now, physical attck only
		/// When update happened (change the enemybase into enemystoreobject class), some variable names and functions would be changed.
		/// Mutiplayergame related.
		/// </summary>
		public void DealDamageToSecondTarget() {
					if(_secondTarget == null || _secondTarget.owner == _owner) {
						return;
					}
		// Towers take half the character damage for the same buff: base 40 with buff 10 deals
		// 40*10/20 = 20.
		_secondTarget.TakeDamage (_myGameObject, this, _owner, _attackDamage * _attackDamageBuff / 20);
		}

		/// <summary> Base Take damage script. </summary>
		/// <param name="damageSource">Damage source.</param>
		/// <param name="attackType">Attack type.</param>
		/// <param name="damage">Damage.</param>
		/// <param name="ignoreDefense">If set to <c>true</c> ignore defense.</param>
		public virtual void TakeDamage(GameObject damageSource, TypeName attackType, int damage, bool ignoreDefense = false) {
			/// script for dealing damage to this magical girl
			/// TypeName is an iternal builtin name space enumerator, used for type type name.	 
		if (TakeDamageAndIsKilled (damageSource, attackType, damage, ignoreDefense)) {
				CurHealth = 0;
				UpdateHealthBar();
				GetIntoRetreatState();
			}
		}

		/// <summary> Rpc switching the state into the retreat state</summary>
		protected virtual void RpcGetIntoRetreatState() {
			myState = CharacterState.Retreat;
			CurHealth = 0;
			UpdateHealthBar();

			// Listeners come off before the supervisor is cleared, since their names depend on it.
			if(_hasRegisteredMessengers) {
				Messenger.RemoveListener<GameObject, PlayerList>(_superviser.name + " main target assign",  OnMainTargetChange); 
				Messenger.RemoveListener<GameObject, PlayerList>(_superviser.name + " is under attack",    OnSuperviserBeAttacked); 
				_superviser = null;
				_hasRegisteredMessengers = false;
			}

			Messenger.RemoveListener("Game Over", OnGameOver);

			_myController.AMagicalGirlIsRemoved();
			_animator.speed = 1.0f;
			_animator.SetInteger("State", 3);
			// Cancels the lifetime and regeneration invokes, including pending debuff
			// restorations, so none can fire after death.
			CancelInvoke();
			for(int i = 0; i < _attackFXCount; i++) {
				Destroy(_myAttackFXObjects[i].gameObject, 2.0f);
			}
			Destroy(_mySkillFXObject.gameObject, 2.0f);
			// FX objects go at 2 s, before this object at 2.5 s, so any FX still playing can
			// finish.
			Invoke("DestroyOnNetwork", 2.5f);
		}

		/// <summary> Setups the main target based on the rpc parameter input.</summary>
		/// <param name="mainTargetNId">Main target NI.</param>
		protected void RpcOnMainTargetChange(CrystalTree mainTargetNId) {
			_mainTarget = mainTargetNId.gameObject;
			if(_hasRegisteredMessengers) {
				Messenger.RemoveListener<GameObject, PlayerList>(_superviser.name + " main target assign",  OnMainTargetChange); 
				Messenger.RemoveListener<GameObject, PlayerList>(_superviser.name + " is under attack",    OnSuperviserBeAttacked); 
				_superviser = null;
				_hasRegisteredMessengers = false;
			}

			if(myState == CharacterState.Idle) {
				GetIntoMoveState();
			}
		}

		// ---------------------------- GLOBAL BUFF MECHANISM AND CACHES ----------------------------- //
		protected void IncreaseHealthRegenerationBuffLevelByOne() {
			_healthRegenerationBuffLevel++;
			SetHealthRegenerationBuff();
		}

		protected void DecreaseHealthRegenerationBuffLevelByOne() {
			_healthRegenerationBuffLevel--;
			SetHealthRegenerationBuff();
		}

		protected void IncreaseHealthRegenerationBuffLevelByTwo() {
			_healthRegenerationBuffLevel += 2;
			SetHealthRegenerationBuff();
		}

		protected void DecreaseHealthRegenerationBuffLevelByTwo() {
			_healthRegenerationBuffLevel -= 2;
			SetHealthRegenerationBuff();
		}

		protected void IncreaseHealthRegenerationBuffLevelByThree() {
			_healthRegenerationBuffLevel += 3;
			SetHealthRegenerationBuff();
		}

		protected void DecreaseHealthRegenerationBuffLevelByThree() {
			_healthRegenerationBuffLevel -= 3;
			SetHealthRegenerationBuff();
		}

		protected void SetHealthRegenerationBuff() {
			int index = _healthRegenerationBuffLevel;
			// Levels past the table clamp but are kept, so +4 then -1 still reads as +3, and a
			// later decrease removes the full stack.
			if(index > 3) {
				index = 3;
			} else if(index < 0) {
				index = 0;
			}
			switch(index) {
				case 0:
					_healthRegenerationBuff = 0;
				break;
				case 1:
					// Regeneration buffs are whole percents of max health per second: level 2 on
					// 900 max gives 18 per second.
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

		protected void IncreasePoisonBuffLevelByOne() {
			_poisonBuffLevel++;
			SetPoisonBuff();
		}

		protected void DecreasePoisonBuffLevelByOne() {
			_poisonBuffLevel--;
			SetPoisonBuff();
		}

		protected void IncreasePoisonBuffLevelByTwo() {
			_poisonBuffLevel += 2;
			SetPoisonBuff();
		}

		protected void DecreasePoisonBuffLevelByTwo() {
			_poisonBuffLevel -= 2;
			SetPoisonBuff();
		}

		protected void IncreasePoisonBuffLevelByThree() {
			_poisonBuffLevel += 3;
			SetPoisonBuff();
		}

		protected void DecreasePoisonBuffLevelByThree() {
			_poisonBuffLevel -= 3;
			SetPoisonBuff();
		}

		protected void SetPoisonBuff() {
			int index = _poisonBuffLevel;
			if(index > 3) {
				index = 3;
			} else if(index < 0) {
				index = 0;
			}
			switch(index) {
				case 0:
					_poisonBuff = 0; //default
				break;
				case 1:
					// Poison is 2% of max per step: level 3 on 900 max drains 54 per second.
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

		protected void IncreaseArmorBuffLevelByOne() {
			_armorBuffLevel++;
			SetArmorBuff();
		}

		protected void DecreaseArmorBuffLevelByOne() {
			_armorBuffLevel--;
			SetArmorBuff();
		}

		protected void IncreaseArmorBuffLevelByTwo() {
			_armorBuffLevel += 2;
			SetArmorBuff();
		}

		protected void DecreaseArmorBuffLevelByTwo() {
			_armorBuffLevel -= 2;
			SetArmorBuff();
		}

		protected void IncreaseArmorBuffLevelByThree() {
			_armorBuffLevel += 3;
			SetArmorBuff();
		}

		protected void DecreaseArmorBuffLevelByThree() {
			_armorBuffLevel -= 3;
			SetArmorBuff();
		}

		protected void SetArmorBuff() {
			int index = _armorBuffLevel;
			if(index > 3) {
				index = 3;
			} else if(index < -3) {
				index = -3;
			}
			switch(index) {
				case -3:
					// Each armour step is 60 points, which then flows into the defense multiplier.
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

		protected void IncreaseMoveSpeedBuffLevelByOne() {
			_moveSpeedBuffLevel++;
			SetMoveSpeedBuff();
		}

		protected void DecreaseMoveSpeedBuffLevelByOne() {
			_moveSpeedBuffLevel--;
			SetMoveSpeedBuff();
		}

		protected void IncreaseMoveSpeedBuffLevelByTwo() {
			_moveSpeedBuffLevel += 2;
			SetMoveSpeedBuff();
		}

		protected void DecreaseMoveSpeedBuffLevelByTwo() {
			_moveSpeedBuffLevel -= 2;
			SetMoveSpeedBuff();
		}

		protected void IncreaseMoveSpeedBuffLevelByThree() {
			_moveSpeedBuffLevel += 3;
			SetMoveSpeedBuff();
		}

		protected void DecreaseMoveSpeedBuffLevelByThree() {
			_moveSpeedBuffLevel -= 3;
			SetMoveSpeedBuff();
		}

		protected void SetMoveSpeedBuff() {
			int index = _moveSpeedBuffLevel;
			if(index > 3) {
				index = 3;
			} else if(index < -3) {
				index = -3;
			}
			switch(index) {
				case -3:
					// Tenths multiplier on move speed: 5 halves it and 16 gives 1.6x.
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
			_findMoveDirectionFrequency = 20.0f / _moveSpeedBuffed;
		}

		protected void IncreaseAttackDamageBuffLevelByOne() {
			_attackDamageBuffLevel++;
			SetAttackDamageBuff();
		}

		protected void DecreaseAttackDamageBuffLevelByOne() {
			_attackDamageBuffLevel--;
			SetAttackDamageBuff();
		}

		protected void IncreaseAttackDamageBuffLevelByTwo() {
			_attackDamageBuffLevel += 2;
			SetAttackDamageBuff();
		}

		protected void DecreaseAttackDamageBuffLevelByTwo() {
			_attackDamageBuffLevel -= 2;
			SetAttackDamageBuff();
		}

		protected void IncreaseAttackDamageBuffLevelByThree() {
			_attackDamageBuffLevel += 3;
			SetAttackDamageBuff();
		}

		protected void DecreaseAttackDamageBuffLevelByThree() {
			_attackDamageBuffLevel -= 3;
			SetAttackDamageBuff();
		}

		protected void SetAttackDamageBuff() {
			int index = _attackDamageBuffLevel;
			if(index > 3) {
				index = 3;
			} else if(index < -3) {
				index = -3;
			}
			switch(index) {
				case -3:
					// Tenths multiplier on hit damage, applied by DealDamageTo*Target.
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

		protected void IncreaseAttackRangeBuffLevelByOne() {
			_attackRangeBuffLevel++;
			SetAttackRangeBuff();
		}

		protected void DecreaseAttackRangeBuffLevelByOne() {
			_attackRangeBuffLevel--;
			SetAttackRangeBuff();
		}

		protected void IncreaseAttackRangeBuffLevelByTwo() {
			_attackRangeBuffLevel += 2;
			SetAttackRangeBuff();
		}

		protected void DecreaseAttackRangeBuffLevelByTwo() {
			_attackRangeBuffLevel -= 2;
			SetAttackRangeBuff();
		}

		protected void IncreaseAttackRangeBuffLevelByThree() {
			_attackRangeBuffLevel += 3;
			SetAttackRangeBuff();
		}

		protected void DecreaseAttackRangeBuffLevelByThree() {
			_attackRangeBuffLevel -= 3;
			SetAttackRangeBuff();
		}

		protected void SetAttackRangeBuff() {
			int index = _attackRangeBuffLevel;
			if(index > 3) {
				index = 3;
			} else if(index < 0) {
				index = 0;
			}
			switch(index) {
				case 0:
					_attackRangeBuff = 0; //default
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

		protected void IncreaseAttackSpeedBuffLevelByOne() {
			_attackSpeedBuffLevel++;
			SetAttackSpeedBuff();
		}

		protected void DecreaseAttackSpeedBuffLevelByOne() {
			_attackSpeedBuffLevel--;
			SetAttackSpeedBuff();
		}

		protected void IncreaseAttackSpeedBuffLevelByTwo() {
			_attackSpeedBuffLevel += 2;
			SetAttackSpeedBuff();
		}

		protected void DecreaseAttackSpeedBuffLevelByTwo() {
			_attackSpeedBuffLevel -= 2;
			SetAttackSpeedBuff();
		}

		protected void IncreaseAttackSpeedBuffLevelByThree() {
			_attackSpeedBuffLevel += 3;
			SetAttackSpeedBuff();
		}

		protected void DecreaseAttackSpeedBuffLevelByThree() {
			_attackSpeedBuffLevel -= 3;
			SetAttackSpeedBuff();
		}

		protected void SetAttackSpeedBuff() {
			int index = _attackSpeedBuffLevel;
			if(index > 3) {
				index = 3;
			} else if(index < -3) {
				index = -3;
			}
			switch(index) {
				case -3:
					// Each step scales by 1.25 (1.25, 1.56, 1.95) and its inverse (0.8, 0.64,
					// 0.51).
					_attackSpeedBuff = 0.51f;
				break;
				case -2:
					_attackSpeedBuff = 0.64f;
				break;
				case -1:
					_attackSpeedBuff = 0.8f;
				break;
				case 0:
					_attackSpeedBuff = 1.0f;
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

		protected void IncreaseSkillColdDownBuffLevelByOne() {
			_skillColdDownBuffLevel++;
			SetSkillColdDownBuff();
		}

		protected void DecreaseSkillColdDownBuffLevelByOne() {
			_skillColdDownBuffLevel--;
			SetSkillColdDownBuff();
		}

		protected void IncreaseSkillColdDownBuffLevelByTwo() {
			_skillColdDownBuffLevel += 2;
			SetSkillColdDownBuff();
		}

		protected void DecreaseSkillColdDownBuffLevelByTwo() {
			_skillColdDownBuffLevel -= 2;
			SetSkillColdDownBuff();
		}

		protected void IncreaseSkillColdDownBuffLevelByThree() {
			_skillColdDownBuffLevel += 3;
			SetSkillColdDownBuff();
		}

		protected void DecreaseSkillColdDownBuffLevelByThree() {
			_skillColdDownBuffLevel -= 3;
			SetSkillColdDownBuff();
		}

		protected void SetSkillColdDownBuff() {
			int index = _skillColdDownBuffLevel;
			if(index > 3) {
				index = 3;
			} else if(index < -3) {
				index = -3;
			}
			switch(index) {
				case -3:
					// Debuffs add required attacks and buffs remove them; the floor of 1 still
					// applies.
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
			// A change made while the counter is above the new threshold fires the skill on the
			// next attack.
			_skillColdDownBuffed = _skillCoolDown + _skillColdDownBuff;
			if(_skillColdDownBuffed < 1) {
				_skillColdDownBuffed = 1;
			}
		}

	}
}
