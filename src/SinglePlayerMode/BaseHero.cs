/*
 * Runs a hero unit's life cycle: setup from an owner and a supervising crystal tree, levelling on
 * a timer, retreat on death, a timed revive beside a crystal tree, and blinking to another tree.
 * SetUpSyncVarsForHero is the entry point: it stores the values SetUpHero reads, SetUpHero wires
 * the GameMaster, controller, tints and hero data, then SetUpHeroForSinglePlayer starts a
 * one-second level tick. Each Cmd method calls its Rpc twin directly, so changes take effect in
 * the same call. Timed steps chain through Invoke by method name, and the _isRetreating,
 * _isBlinking and _isLevelingUp flags gate damage and re-entry.
 */
using System.Collections.Generic;
using UnityEngine;


namespace SinglePlayerMode {
    public abstract class BaseHero : BaseCharacter {
        /// <summary>
        /// Base values and per-level growth; a subclass's SetUpHeroData must assign it before
        /// UpdateHeroAttributes reads it.
        /// </summary>
        protected HeroData _heroData;

        /// <summary>
        /// Seconds spent retreated before Revive runs; truncated to whole seconds when scheduled,
        /// and halved for the blink cooldown shown on the HUD.
        /// </summary>
        protected float _reviveTime;
        /// <summary>
        /// Whole seconds counted by UpdateLevelUpTimer since the last level-up; a retreat pauses it
        /// without resetting it.
        /// </summary>
        protected int _levelUpTimer;
        /// <summary>
        /// Seconds needed for the next level: 20 for level 2, then 5 more after each level-up below
        /// 10, so 25 for level 3, 30 for level 4.
        /// </summary>
        protected int _secondsToLevelUp = 20;
        /// <summary>
        /// True from the tick that triggers a level-up until RpcLevelUp finishes; while it is set,
        /// TakeDamage does not start a retreat.
        /// </summary>
        protected bool _isLevelingUp;
        /// <summary>
        /// True only for owner 0; every HUD update is gated on it, and _myHeadUpDisplay is assigned
        /// only in that case.
        /// </summary>
        protected bool _isPlayersHero;

        protected HeadUpDisplay _myHeadUpDisplay;
        
        /// <summary>
        /// Blink destination and destination tree, held between RpcHeroBlinkTo and its two delayed
        /// steps.
        /// </summary>
        protected Vector3 _blinkPosCache;
        protected GameObject _superviserCache;
        /// <summary>
        /// Set for the whole blink, from HeroBlinkTo until HeroBlinkFinish; TakeDamage ignores all
        /// damage while it is true.
        /// </summary>
        protected bool _isBlinking;

        protected Animator _myReviveFXAnimator;

        public override int CurHealth {
            get {
                return base.CurHealth;
            }
            set {
                base.CurHealth = value;
            }
        }

        /// <summary>
        /// Reads _superviserNID, _ownerInt and _randomInt, so these must be set first, as
        /// SetUpSyncVarsForHero does.
        /// </summary>
        protected void SetUpHero() {
            _superviser = _superviserNID.gameObject;
            _mainTarget = _superviser;
            _owner = (PlayerList)_ownerInt;

            if (_ownerInt == 0) {
                _isPlayersHero = true;
            }
            else {
                _isPlayersHero = false;
            }

            // Finds the scene's GameMaster by tag; later steps such as RpcRevive and the
            // subclasses' Attack read game time from _gm.
            _gm = GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>();
            if (_isPlayersHero) {
                _myHeadUpDisplay = _gm.myHeadUpDisplay;
            }
            // The controller at index _ownerInt takes this hero as its hero, and Revive later
            // reads that controller's crystal trees.
            _myController = _gm.baseControllers[_ownerInt];
            _myController.myHero = this;

            _myRandomInt = _randomInt;
            _myLevel = 1;
            // The level sprite array is indexed by level, so it needs an entry for every level up
            // to 10, where the level timer stops.
            _myLevelTextSpriteRenderer.sprite = levelTextSpriteArray[_myLevel];
            _myReviveFXAnimator = _myTransform.Find("SpriteMount/HeroReviveFX").GetComponent<Animator>();

            // Each of the four owners gets its own tint on the colour marker; the blink and revive
            // sprites get the same tint with alpha 0, so they start hidden. Any other owner value
            // leaves the tints unchanged.
            switch (_owner) {
                case PlayerList.Player1:
                    _myTransform.Find("SpriteMount/PlayerColor").GetComponent<SpriteRenderer>().color = new Color32(255, 106, 138, 255);
                    _myTransform.Find("SpriteMount/HeroBlink/Sprite").GetComponent<SpriteRenderer>().color = new Color32(255, 106, 138, 0);
                    _myTransform.Find("SpriteMount/HeroReviveFX/HeroReviveFront/Sprite").GetComponent<SpriteRenderer>().color = new Color32(255, 106, 138, 0);
                    break;
                case PlayerList.Player2:
                    _myTransform.Find("SpriteMount/PlayerColor").GetComponent<SpriteRenderer>().color = new Color32(76, 188, 255, 255);
                    _myTransform.Find("SpriteMount/HeroBlink/Sprite").GetComponent<SpriteRenderer>().color = new Color32(76, 188, 255, 0);
                    _myTransform.Find("SpriteMount/HeroReviveFX/HeroReviveFront/Sprite").GetComponent<SpriteRenderer>().color = new Color32(76, 188, 255, 0);
                    break;
                case PlayerList.Player3:
                    _myTransform.Find("SpriteMount/PlayerColor").GetComponent<SpriteRenderer>().color = new Color32(255, 167, 71, 255);
                    _myTransform.Find("SpriteMount/HeroBlink/Sprite").GetComponent<SpriteRenderer>().color = new Color32(255, 167, 71, 0);
                    _myTransform.Find("SpriteMount/HeroReviveFX/HeroReviveFront/Sprite").GetComponent<SpriteRenderer>().color = new Color32(255, 167, 71, 0);
                    break;
                case PlayerList.Player4:
                    _myTransform.Find("SpriteMount/PlayerColor").GetComponent<SpriteRenderer>().color = new Color32(56, 246, 217, 255);
                    _myTransform.Find("SpriteMount/HeroBlink/Sprite").GetComponent<SpriteRenderer>().color = new Color32(56, 246, 217, 0);
                    _myTransform.Find("SpriteMount/HeroReviveFX/HeroReviveFront/Sprite").GetComponent<SpriteRenderer>().color = new Color32(56, 246, 217, 0);
                    break;
            }
            // The starting body colour matches the formula in RpcLevelUp at level 1: 0.48 + 0.02 =
            // 0.5 and 0.49 + 0.01 = 0.5.
            _myTransform.Find("SpriteMount/Sprite").GetComponent<SpriteRenderer>().color = new Color(0, 0.5f, 0.5f, 1);

            // The subclass override sets type, resistances and _heroData and computes attributes,
            // all before Init runs.
            SetUpHeroData();
            Init();
        }

        protected void SetUpHeroForSinglePlayer() {
            if (_isPlayersHero) {
                _myHeadUpDisplay = _gm.myHeadUpDisplay;
                _myHeadUpDisplay.UpdateLevelText(_myLevel);
            }
            // First tick after one second, then every second, until level 10 or a retreat cancels
            // it.
            InvokeRepeating("UpdateLevelUpTimer", 1, 1);
        }

        public override void GetIntoRetreatState() {
            // The guard makes a second kill during a retreat a no-op, so Revive is never scheduled
            // twice from here.
            if (!_isRetreating) {
                // At level 10 the timer is already cancelled by RpcLevelUp.
                if (_myLevel < 10) {
                    CancelInvoke("UpdateLevelUpTimer");
                }
                _isRetreating = true;

                CmdGetIntoRetreatState();
            }
        }

        protected void Revive() {
            // With int arguments Random.Range excludes the upper bound, so one of the four cases 0
            // to 3 is picked.
            int randomInt = Random.Range(0, 4);

            // With no crystal tree there is nowhere to respawn; the hero stays retreated, and
            // since Revive ran as a one-shot Invoke, nothing here retries it.
            if (_myController.myCrystalTrees.Count == 0) {
                return;
            }

            // Example: tree at (10, 20) with case 1 gives (3, 24), and z then becomes 24.
            var position = _myController.myCrystalTrees[0].transform.position;

            switch (randomInt) {
                case 0:
                    position += new Vector3(7, 4, 0);
                    break;
                case 1:
                    position += new Vector3(-7, 4, 0);
                    break;
                case 2:
                    position += new Vector3(7, -4, 0);
                    break;
                case 3:
                    position += new Vector3(-7, -4, 0);
                    break;
            }

            // z is copied from y, the same placement rule HeroBlinkTo uses.
            position = new Vector3(position.x, position.y, position.y);
            CmdRevive(position, _myController.myCrystalTrees[0], _myRandomInt);
        }

        protected virtual void SetUpHeroData() {
            _isHero = true;
        }

        /// <summary>
        /// Each stat is linear in level: base + (level − 1) × growth. For example maxHealth 500
        /// with growth 40 gives 580 at level 3. moveSpeed, attackRange and skillCoolDown are
        /// truncated to int after the sum.
        /// </summary>
        protected void UpdateHeroAttributes() {
            _reviveTime = _heroData.levelOneAttributes.reviveTime + (_myLevel - 1) * _heroData.attributesGrowPerLevel.reviveTime;
            _maxHealth = _heroData.levelOneAttributes.maxHealth + (_myLevel - 1) * _heroData.attributesGrowPerLevel.maxHealth;
            _healthRegeneration = _heroData.levelOneAttributes.healthRegeneration + (_myLevel - 1) * _heroData.attributesGrowPerLevel.healthRegeneration;
            _armor = _heroData.levelOneAttributes.armor + (_myLevel - 1) * _heroData.attributesGrowPerLevel.armor;
            _moveSpeed = (int)(_heroData.levelOneAttributes.moveSpeed + (_myLevel - 1) * _heroData.attributesGrowPerLevel.moveSpeed);
            _attackDamage = _heroData.levelOneAttributes.attackDamage + (_myLevel - 1) * _heroData.attributesGrowPerLevel.attackDamage;
            _attackRange = (int)(_heroData.levelOneAttributes.attackRange + (_myLevel - 1) * _heroData.attributesGrowPerLevel.attackRange);
            // Attack speed is converted through GetAttackSpeedFromData rather than stored as the
            // raw sum.
            _attackSpeed = GetAttackSpeedFromData(_heroData.levelOneAttributes.attackSpeed + (_myLevel - 1) * _heroData.attributesGrowPerLevel.attackSpeed);
            _skillCoolDown = (int)(_heroData.levelOneAttributes.skillCoolDown + (_myLevel - 1) * _heroData.attributesGrowPerLevel.skillCoolDown);
        }

        /// <summary>
        /// At the default 20 seconds per level, the bar fills one twentieth per tick. The timer
        /// resets to 0 before the level-up is applied, so the level-up redraws an empty bar.
        /// </summary>
        protected void UpdateLevelUpTimer() {
            _levelUpTimer++;
            if (_isPlayersHero) {
                _myHeadUpDisplay.UpdateXpBarIamge((float)_levelUpTimer / _secondsToLevelUp);
            }
            if (_levelUpTimer >= _secondsToLevelUp) {
                _isLevelingUp = true;
                _levelUpTimer = 0;
                CmdLevelUp();
            }
        }

        /// <summary>
        /// Also mirrors the health fraction onto the HUD for the local player's hero.
        /// </summary>
        protected override void UpdateHealthBar() {
            base.UpdateHealthBar();
            if (_isPlayersHero) {
                _myHeadUpDisplay.UpdateHealthBarImage((float)_curHealth / _maxHealth);
            }
        }

        /// <summary>
        /// Runs 0.4 s after RpcHeroBlinkTo, halfway through the blink: pending attack and skill
        /// triggers are cleared and the state set to idle before the hero is moved.
        /// </summary>
        protected void HeroBlinkChangePosition() {
            _animator.ResetTrigger("ReadyToAttack");
            _animator.ResetTrigger("ReadyToUseSkill");
            _animator.SetInteger("State", (int)CharacterState.Idle);
            _myTransform.position = _blinkPosCache;
        }

        /// <summary>
        /// Runs 0.8 s after RpcHeroBlinkTo: the cached tree becomes the main target, damage is
        /// accepted again, and the hero falls back to moving when Target finds no first target.
        /// </summary>
        protected void HeroBlinkFinish() {
            _mainTarget = _superviserCache;
            _isBlinking = false;
            Target();
            if (_firstTarget == null) {
                GetIntoMoveState();
            }
        }

        protected void TriggerHeroReviveFX() {
            _myReviveFXAnimator.SetTrigger("ReviveFX");
        }

        /// <summary>
        /// Spawn entry point: stores the values SetUpHero reads, then runs the full setup and
        /// starts the level timer.
        /// </summary>
        public void SetUpSyncVarsForHero(CrystalTree superviserNID, int myOwnerInt, int myRandomInt) {
            _superviserNID = superviserNID;
            _ownerInt = myOwnerInt;
            _randomInt = myRandomInt;
            SetUpHero();
            SetUpHeroForSinglePlayer();
        }

        /// <summary>
        /// A hero that is blinking or retreating takes no damage at all.
        /// </summary>
        public override void TakeDamage(GameObject damageSource, TypeName attackType, int damage, bool ignoreDefense = false) {
            if (_isBlinking) {
                return;
            }

            if (_isRetreating) {
                return;
            }

            // While _isLevelingUp is set, a fatal hit does not start a retreat; RpcLevelUp then
            // restores full health.
            if (TakeDamageAndIsKilled(damageSource, attackType, damage, ignoreDefense)) {
                if (_isLevelingUp == false) {
                    CurHealth = 0;
                    UpdateHealthBar();
                    GetIntoRetreatState();
                }
            }
        }

        /// <summary>
        /// Refused during a retreat; otherwise _isBlinking is set before the delayed steps, so
        /// damage stops at once.
        /// </summary>
        public void HeroBlinkTo(CrystalTree ctScript) {
            if (_isRetreating) {
                return;
            }

            if (_isPlayersHero) {
                // The HUD blink cooldown is half the revive time in whole seconds, for example 15
                // gives 7.
                _myHeadUpDisplay.AHeroBlinkButtonIsClicked((int)(_reviveTime / 2));
            }

            int randomInt = Random.Range(0, 4);

            // Picks one of four corner offsets around the destination tree, as Revive does.
            Vector3 position = ctScript.transform.position;

            switch (randomInt) {
                case 0:
                    position += new Vector3(7, 4, 0);
                    break;
                case 1:
                    position += new Vector3(-7, 4, 0);
                    break;
                case 2:
                    position += new Vector3(7, -4, 0);
                    break;
                case 3:
                    position += new Vector3(-7, -4, 0);
                    break;
            }

            position = new Vector3(position.x, position.y, position.y);
            _isBlinking = true;
            CmdHeroBlinkTo(position, ctScript, _myRandomInt);
        }

        #region For multiple players

        /// <summary>
        /// In this class each Cmd method only calls its Rpc twin, so its effects are immediate.
        /// </summary>
        protected void CmdLevelUp() {
            RpcLevelUp();
        }
        protected void RpcLevelUp() {
            _myLevel++;
            _myLevelTextSpriteRenderer.sprite = levelTextSpriteArray[_myLevel];
            UpdateHeroAttributes();
            // Body colour brightens with level: at level 10 it is (0, 0.68, 0.59).
            _myTransform.Find("SpriteMount/Sprite").GetComponent<SpriteRenderer>().color = new Color(0, 0.48f + 0.02f * _myLevel, 0.49f + 0.01f * _myLevel, 1);
            // A level-up refills health to the new maximum.
            _curHealth = _maxHealth;
            UpdateHealthBar();
            SetUpDefensePencentage();
            // Buffed values are recomputed from the new base stats; _moveSpeedBuff counts in
            // tenths, so 10 leaves speed unchanged and 15 makes it about 1.5 times.
            _moveSpeedBuffed = _moveSpeed * _moveSpeedBuff / 10;
            // 20 divided by the buffed speed: speed 10 gives 2, speed 20 gives 1.
            _findMoveDirectionFrequency = 20f / _moveSpeedBuffed;
            _attackSpeedBuffed = _attackSpeed / _attackSpeedBuff;
            // The collider radius follows attack range plus its buff.
            _circleCollider.radius = _attackRange + _attackRangeBuff;
            _skillColdDownBuffed = _skillCoolDown + _skillColdDownBuff;
            // The skill cooldown is compared with _attackCounter, the number of attacks since the
            // last skill, and is kept at 1 or more.
            if (_skillColdDownBuffed < 1) {
                _skillColdDownBuffed = 1;
            }
            // Resetting the counter restarts the skill cooldown after every level-up.
            _attackCounter = 0;
            TriggerHeroReviveFX();

            _isLevelingUp = false;

            if (_isPlayersHero) {
                _myHeadUpDisplay.UpdateLevelText(_myLevel);
                _myHeadUpDisplay.PlayHeroLevelUpAudio();
            }

            // Below 10 the next level costs 5 more seconds; reaching 10 cancels the timer, and
            // RpcRevive will not restart it.
            if (_myLevel < 10) {
                if (_isPlayersHero) {
                    _myHeadUpDisplay.UpdateXpBarIamge((float)_levelUpTimer / _secondsToLevelUp);
                }
                _secondsToLevelUp += 5;
            }
            else {
                CancelInvoke("UpdateLevelUpTimer");
            }
        }

        protected void CmdGetIntoRetreatState() {
            RpcGetIntoRetreatState();
        }

        /// <summary>
        /// Listeners keyed by the supervisor's name are removed so the hero stops reacting to that
        /// tree's events, regeneration stops, and Revive is scheduled once.
        /// </summary>
        protected override void RpcGetIntoRetreatState() {
            myState = CharacterState.Retreat;
            _isRetreating = true;
            CurHealth = 0;
            UpdateHealthBar();
            if (_hasRegisteredMessengers) {
                Messenger.RemoveListener<GameObject, PlayerList>(_superviser.name + " main target assign", OnMainTargetChange);
                Messenger.RemoveListener<GameObject, PlayerList>(_superviser.name + " is under attack", OnSuperviserBeAttacked);
                _hasRegisteredMessengers = false;
            }

            _animator.speed = 1;
            _animator.SetInteger("State", (int)CharacterState.Retreat);
            _animator.ResetTrigger("ReadyToAttack");
            _animator.ResetTrigger("ReadyToUseSkill");
            _animator.ResetTrigger("Blink");
            CancelInvoke("HealthRegeneration");
            // The cast truncates, so a revive time of 12.8 waits 12 seconds.
            Invoke("Revive", (int)_reviveTime);
            if (_isPlayersHero) {
                _myHeadUpDisplay.HeroRetreat((int)_reviveTime);
            }
        }

        protected void CmdRevive(Vector3 pos, CrystalTree superviserNID, int randomInt) {
            RpcRevive(pos, superviserNID, randomInt);
        }

        /// <summary>
        /// The respawn resets targeting, refills health and restarts regeneration and, below level
        /// 10, the level timer; _levelUpTimer keeps its count from before death.
        /// </summary>
        protected void RpcRevive(Vector3 pos, CrystalTree superviserNID, int randomInt) {
            _isRetreating = false;
            _myTransform.position = pos;
            _curHealth = _maxHealth;
            UpdateHealthBar();
            _superviser = superviserNID.gameObject;
            _mainTarget = _superviser;
            _targets = new List<BaseCharacter>();
            _firstTarget = null;
            _secondTarget = null;
            _mainTarget2 = null;
            _myRandomInt = randomInt;
            _animator.speed = 1;
            _animator.SetInteger("State", (int)CharacterState.Idle);
            _animator.SetTrigger("Revive");
            InvokeRepeating("HealthRegeneration", StaticVariables.healthRegenerationRate, StaticVariables.healthRegenerationRate);

            _nextFlip = _gm.realGameTime + FLIP_FREQUENCY;

            myState = CharacterState.Idle;
            GetIntoMoveState();

            if (_myLevel < 10) {
                InvokeRepeating("UpdateLevelUpTimer", 1, 1);
            }
        }

        protected void CmdHeroBlinkTo(Vector3 pos, CrystalTree superviserNID, int randomInt) {
            RpcHeroBlinkTo(pos, superviserNID, randomInt);
        }

        /// <summary>
        /// Listeners on the old tree are dropped and targets reset, then two timed callbacks move
        /// the hero at 0.4 s and end the blink at 0.8 s.
        /// </summary>
        protected void RpcHeroBlinkTo(Vector3 pos, CrystalTree superviserNID, int randomInt) {
            _isBlinking = true;
            if (_hasRegisteredMessengers) {
                Messenger.RemoveListener<GameObject, PlayerList>(_superviser.name + " main target assign", OnMainTargetChange);
                Messenger.RemoveListener<GameObject, PlayerList>(_superviser.name + " is under attack", OnSuperviserBeAttacked);
                // _superviser is cleared only when listeners were registered; HeroBlinkFinish
                // later points _mainTarget at the cached tree.
                _superviser = null;
                _hasRegisteredMessengers = false;
            }
            _targets = new List<BaseCharacter>();
            _firstTarget = null;
            _secondTarget = null;
            _mainTarget2 = null;
            _myRandomInt = randomInt;

            _blinkPosCache = pos;
            _superviserCache = superviserNID.gameObject;
            myState = CharacterState.Blink;

            _animator.speed = 1;
            _animator.SetTrigger("Blink");
            Invoke("HeroBlinkChangePosition", 0.4f);
            Invoke("HeroBlinkFinish", 0.8f);
        }

        #endregion

    }
}
