/*
 * Runs one summoning portal. After SetUpSyncVars gives it an owner and a spawn point, it parents
 * itself under that point, registers with the point's crystal tree and with the owner's
 * controller, and starts a coroutine that spawns magicalGirl instances toward the tree whenever
 * the controller allows. Upgrade and sell requests only set a target time, and FixedUpdate carries
 * them out once the game clock passes it. Upgrades raise the level up to 3, restart summoning and
 * animate the sprites. Selling or an owner change tears the portal down through DestroyMe, which
 * plays a destroy animation and removes the object two seconds later.
 */
using SinglePlayerMode;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace SinglePlayerMode
{
    public class BasePortal : MonoBehaviour {

        /// <summary>
        /// Owner as a PlayerList index; it also selects the controller from the game master's
        /// baseControllers.
        /// </summary>
        protected int _myOwnerInt;

        protected PortalSpawnPoint _myPortalSpawnPointNID;

        public int characterIndex = 0;
        /// <summary>
        /// Seconds between spawns, read in SetUpPortalData; it is also the wait before the first
        /// spawn.
        /// </summary>
        private float _summonRate;

        private int _portalConstructionCost = 0;
        private int _portalUpgradeToLevelTwoCost = 0;
        private int _portalUpgradeToLevelThreeCost = 0;
        /// <summary>
        /// Whole-number percent of the total spent on this portal that selling returns.
        /// </summary>
        private int _refundPercentage;


        protected UnitsDataManager _myUnitsDataManager;
        protected Transform _myTransform;
        protected GameMaster _gm;
        protected PlayerList _owner;
        protected BaseController _myController;
        protected PlayerController _myPlayerController;



        protected Transform _myCrystalTreeTransform;
        protected CrystalTree _myCrystalTreeScript;
        protected PortalSpawnPoint _myPortalSpawnPoint;

        protected bool _isDestroyed = false;
        /// <summary>
        /// Length in seconds of the sprite blend, and of the wait between an upgrade or sell
        /// request and its execution.
        /// </summary>
        protected const float TIME_DELAY = 0.5f;
        protected float _upgradeTime;
        protected bool _readyToUpgrade = false;

        protected float _sellTime;
        protected bool _readyToSell = false;
    
        protected Animator _animator;
        protected Transform _mySpritesTransform;
        protected SpriteRenderer _myInnerVortexSpriteRenderer;
        protected SpriteRenderer _myOuterVortexSpriteRenderer;
        protected Coroutine _myChangePortalSpriteCoroutine;
        protected PortalUpgradePanelDisplay _myPortalUpgradePanelDisplay;

        public GameObject magicalGirl;

        public AudioSource characterSpawnAudioSource;
        public AudioSource portalLevelUpAudioSource;
        public AudioSource portalSellAudioSource;

        protected int _myLevel = 1;
        public int myLevel
        {
            get { return _myLevel; }
        }

        public CrystalTree myCrystalTree
        {
            get { return _myCrystalTreeScript; }
        }

        public PortalUpgradePanelDisplay myPortalUpgradePanelDisplay
        {
            get { return _myPortalUpgradePanelDisplay; }
        }

        public int portalUpgradeToLevelTwoCost
        {
            get { return _portalUpgradeToLevelTwoCost; }
        }

        public int portalUpgradeToLevelThreeCost
        {
            get { return _portalUpgradeToLevelThreeCost; }
        }

        /// <summary>
        /// Adds every cost paid up to the current level and takes _refundPercentage of it with
        /// integer division, so fractions are dropped. For example, costs 100 and 150 at level 2
        /// with 50 percent give (100 + 150) * 50 / 100 = 125, and a cost of 101 at level 1 with 50
        /// percent gives 50. A level outside 1 to 3 logs an error and yields 0.
        /// </summary>
        public int refundMagicCrystal
        {
            get
            {
                switch (myLevel)
                {
                    case 1:
                        return _portalConstructionCost * _refundPercentage / 100;
                    case 2:
                        return (_portalConstructionCost + _portalUpgradeToLevelTwoCost) * _refundPercentage / 100;
                    case 3:
                        return (_portalConstructionCost + _portalUpgradeToLevelTwoCost + _portalUpgradeToLevelThreeCost) * _refundPercentage / 100;
                    default:
                        Debug.LogError("Level is wrong!");
                        break;
                }

                return 0;
            }
        }

        /// <summary>
        /// Loads the costs and summon rate before anything reads them, then caches the child
        /// sprites and upgrade panel by fixed paths; a missing child makes these lookups throw.
        /// </summary>
        protected virtual void Awake()
        {
            _myUnitsDataManager = UnitsDataManager.singleton;
            SetUpPortalData();

            _myTransform = transform;
            _animator = GetComponent<Animator>();
            _mySpritesTransform = _myTransform.Find("PortalSprites");
            _myInnerVortexSpriteRenderer = _myTransform.Find("PortalSprites/InnerVortex").GetComponent<SpriteRenderer>();
            _myOuterVortexSpriteRenderer = _myTransform.Find("PortalSprites/OuterVortex").GetComponent<SpriteRenderer>();
            _myPortalUpgradePanelDisplay = _myTransform.GetComponentInChildren<PortalUpgradePanelDisplay>();

            // Copies y into z so the portal's depth follows its vertical position.
            _myTransform.position = new Vector3(_myTransform.position.x, _myTransform.position.y, _myTransform.position.y);

            Messenger.AddListener("Game Over", OnGameOver);

        }

        /// <summary>
        /// Needs _myOwnerInt and _myPortalSpawnPointNID to be set first, which SetUpSyncVars does
        /// just before calling this.
        /// </summary>
        protected void SetUpBasePortal()
        {
            _owner = (PlayerList)_myOwnerInt;

            //Adjust position
            _myTransform.parent = _myPortalSpawnPointNID.transform;
            // Searches this object and its new ancestors, so the reparenting above has to come
            // first.
            _myPortalSpawnPoint = GetComponentInParent<PortalSpawnPoint>();

            _gm = GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>();

            _myController = _gm.baseControllers[_myOwnerInt];

            // This is an exact type match, so only a controller whose runtime type is
            // PlayerController, not a subclass, is wired to the upgrade panel. For any other
            // controller _myPlayerController stays null, and OnPlayerTap does nothing.
            if (_myController.GetType().Equals(typeof(PlayerController)))
            {
                _myPlayerController = (PlayerController)_myController;
                _myPortalUpgradePanelDisplay.myPlayerController = _myPlayerController;
            }

            _myCrystalTreeTransform = _myPortalSpawnPoint.myCrystalTree.transform; //Portal has Tree Transform
            _myCrystalTreeScript = _myCrystalTreeTransform.GetComponent<CrystalTree>();
            _myCrystalTreeScript.myPortals.Add(this); // CrystalTree has information of this portal

            _myController.APortalIsAdded(); //Controller info of magical girl amount

            // Started by name so UpgradePortal can stop and restart it with
            // StopCoroutine("Summon").
            StartCoroutine("Summon");
        }

        /// <summary>
        /// Runs the delayed actions scheduled by RpcUpgradePortal and RpcSellPortal. The comparison
        /// is strict, so a request made at game time 10 runs on the first step where realGameTime
        /// exceeds 10.5. Each flag is cleared after its action, so the action runs only once.
        /// </summary>
        protected void FixedUpdate()
        {
            if (_readyToUpgrade && _gm.realGameTime > _upgradeTime)
            {
                UpgradePortal();
                _readyToUpgrade = false;
            }

            if (_readyToSell && _gm.realGameTime > _sellTime)
            {
                SellPortal();
                _readyToSell = false;
            }
        }

        protected void SetUpPortalData()
        {
            CharacterData characterData = _myUnitsDataManager.characterDataArray[characterIndex];
            _summonRate = characterData.summonRate;

            _portalConstructionCost = characterData.levelOneAttributes.cost;
            _portalUpgradeToLevelTwoCost = characterData.levelTwoAttributes.cost;
            _portalUpgradeToLevelThreeCost = characterData.levelThreeAttributes.cost;
            _refundPercentage = characterData.refundPercentage;
        }

        /// <summary>
        /// Waits one full interval before the first spawn, so a freshly built or upgraded portal
        /// does not spawn at once. The loop ends once _isDestroyed is set.
        /// </summary>
        protected IEnumerator Summon()
        {
            yield return new WaitForSeconds(_summonRate);

            while (!_isDestroyed)
            {
                if (_myController.CanSpawnAMagicalGirl())
                {
                    // The spawn point lies 10 percent of the way from the portal toward its
                    // crystal tree.
                    Vector3 tempPosition = Vector3.Lerp(_myTransform.position, _myCrystalTreeTransform.position, 0.1f);
                    GameObject magicalGirlGO = Instantiate(magicalGirl, tempPosition, Quaternion.identity); //Initial position is the portal

                    // Random.Range with int bounds excludes the upper bound, so the value passed
                    // is between -10 and 10. The current level is passed on with each spawn.
                    magicalGirlGO.GetComponent<BaseCharacter>().SetUpSyncVars(_myCrystalTreeScript, (int)_owner, Random.Range(-10, 11), _myLevel, _summonRate);
                    RpcPlayCharacterSpawnClip();               
                }

                yield return new WaitForSeconds(_summonRate);
            }
        }

        /// <summary>
        /// Only levels 1 and 2 can upgrade. At level 3 the default branch logs an error and returns
        /// before the level changes or summoning restarts.
        /// </summary>
        protected void UpgradePortal()
        {
            // Stopping a running blend first keeps two coroutines from writing the same scale and
            // colours.
            if (_myChangePortalSpriteCoroutine != null)
            {
                StopCoroutine(_myChangePortalSpriteCoroutine);
            }

            switch (_myLevel)
            {
                case 1:
                    _myChangePortalSpriteCoroutine = StartCoroutine(ChangePortalSprite(1.0f, 0.9f, new Color(0, 0.53f, 0.53f, 1), new Color(0, 0.5f, 0.5f, 1)));
                    break;
                case 2:
                    _myChangePortalSpriteCoroutine = StartCoroutine(ChangePortalSprite(1.1f, 1.0f, new Color(0, 0.56f, 0.56f, 1), new Color(0, 0.53f, 0.53f, 1)));
                    break;
                default:
                    Debug.LogError("Level is wrong!");
                    return;
            }
            // Restarting Summon makes the next spawn use the new level and begins a fresh wait of
            // _summonRate.
            _myLevel++;
            StopCoroutine("Summon");
            StartCoroutine("Summon");

        }
        /// <summary>
        /// Runs TIME_DELAY seconds, blending from the start values to the end values; the last frame
        /// may stop just before the exact end values.
        /// </summary>
        protected IEnumerator ChangePortalSprite(float endX, float startX, Color endColor, Color startColor)
        {
            float tempTimer = TIME_DELAY;
            while (tempTimer > 0.0f)
            {
                _mySpritesTransform.localScale = new Vector3(Mathf.Lerp(endX, startX, tempTimer / TIME_DELAY), 1, 1);
                _myInnerVortexSpriteRenderer.color = Color.Lerp(endColor, startColor, tempTimer / TIME_DELAY);
                _myOuterVortexSpriteRenderer.color = Color.Lerp(endColor, startColor, tempTimer / TIME_DELAY);

                tempTimer -= Time.deltaTime;
                yield return null;
            }
        }

        /// <summary>
        /// Returns the spawn point to the owner's controller so a new portal can be built there. No
        /// crystals are added here; the panel passes refundMagicCrystal to the player controller.
        /// </summary>
        protected void SellPortal()
        {
            _myCrystalTreeScript.myPortals.Remove(this);
            _myController.myPortalSpawnPoints.Add(_myPortalSpawnPoint);
            DestroyMe();

        }

        /// <summary>
        /// The order matters. _isDestroyed blocks further taps and ends the summon loop,
        /// CancelInvoke runs before the new Invoke so the delayed removal is not cancelled, and the
        /// two-second delay leaves time for the Destroy animation.
        /// </summary>
        protected void DestroyMe()
        {
            _myController.APortalIsRemoved();
            _isDestroyed = true;

            Messenger.RemoveListener("Game Over", OnGameOver);

            _animator.SetTrigger("Destroy");

            CancelInvoke();
            StopAllCoroutines();
            Invoke("DestroyOnNetwork", 2.0f);
        }

        protected void DestroyOnNetwork()
        {
            Destroy(gameObject);
        }

        /// <summary>
        /// Stopping coroutines ends summoning and any blend, and cancelling invokes also drops a
        /// pending removal. Disabling the component stops FixedUpdate, so a scheduled upgrade or
        /// sell never runs.
        /// </summary>
        protected void OnGameOver()
        {
            CancelInvoke();
            StopAllCoroutines();
            this.enabled = false;
        }

        #region Interface for Local Player
        /// <summary>
        /// Must be called once after instantiation before the portal can summon, respond to taps or
        /// be sold, because it triggers SetUpBasePortal.
        /// </summary>
        public void SetUpSyncVars(int myOwnerInt, PortalSpawnPoint portalSpawnPointNID)
        {
            _myOwnerInt = myOwnerInt;
            _myPortalSpawnPointNID = portalSpawnPointNID;

            SetUpBasePortal();
        }

        /// <summary>
        /// The new owner value is not used; any owner change removes this portal.
        /// </summary>
        public void OnOwnerChange(int newOwnerInt)
        {
            DestroyMe();
        }
        #endregion

        /// <summary>
        /// Ignores taps while upgrading and selling are switched off in the game master, or while
        /// the portal is being destroyed.
        /// </summary>
        public void OnPlayerTap()
        {
            if (!_gm.usePortalUpgradeSell)
            {
                return;
            }

            if (_isDestroyed)
            {
                return;
            }

            if (_myPlayerController != null)
            {
                _myPlayerController.APortalIsClicked(this);
            }
        }


        public void OpenPortalUpgradePanel()
        {
            _myPortalUpgradePanelDisplay.OpenPortalUpgradePanel();
        }

        public void ClosePortalUpgradePanel()
        {
            _myPortalUpgradePanelDisplay.ClosePortalUpgradePanel();
        }

        /// <summary>
        /// Schedules the upgrade TIME_DELAY seconds of game time ahead instead of running it now;
        /// FixedUpdate carries it out.
        /// </summary>
        public void SetUpForUpgradePortal()
        {
            RpcUpgradePortal(_gm.realGameTime + TIME_DELAY);
        }

        public void SetUpForSellPortal()
        {
            RpcSellPortal(_gm.realGameTime + TIME_DELAY);
        }

        #region RPC section
        protected void RpcUpgradePortal(float upgradeTime)
        {
            _upgradeTime = upgradeTime;
            _readyToUpgrade = true;
        }

        protected void RpcSellPortal(float sellTime)
        {
            _sellTime = sellTime;
            _readyToSell = true;
        }
        #endregion

        #region SFX section
        /// <summary>
        /// Randomises the volume between 0.15 and 0.2 on each spawn.
        /// </summary>
        protected void RpcPlayCharacterSpawnClip()
        {
            characterSpawnAudioSource.volume = Random.Range(0.15f, 0.2f);
            characterSpawnAudioSource.Play();
        }
        #endregion
    }
}
