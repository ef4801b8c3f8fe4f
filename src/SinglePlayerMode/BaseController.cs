using UnityEngine;
using System.Collections.Generic;

namespace SinglePlayerMode
{
    /// <summary>
    /// Holds one player's crystals, portal and hero counts and the current selection; subclasses
    /// add UI on top of the shared economy rules.
    /// </summary>
    public class BaseController : MonoBehaviour
    {
        public int slot;
        public PlayerList player;

        protected UnitsDataManager _myUnitsDataManager;

        protected GameMaster _gm;
        protected int[] _heroRandomWeights;
        /// <summary>
        /// Magic Cystals
        /// </summary>
        protected int _magicalCrystal;

        public int magicalCrystal
        {
            get { return _magicalCrystal; }
        }

        protected int _crystalTreeProductRate;
        protected int _portalConsumeRate;
        protected int _totalProtalNumber;
        protected int _maxNumberOfMagicalGirls;
        protected int _currentNumberOfMagicalGirls;
        protected BasePortal[] _portalScripts;

        /// <summary>
        /// Prefabs
        /// </summary>
        public GameObject[] portals;
        public GameObject[] heroes;
        public bool[] portalSelectionToggleArray;
        public List<CrystalTree> myCrystalTrees;
        public List<PortalSpawnPoint> myPortalSpawnPoints;

        /// <summary>
        /// The hero type of this player
        /// </summary>
        public int myHeroIndex;
        public BaseHero myHero;

        /// <summary>
        /// SyncVar of changing TargetCrystalTree process
        /// </summary>
        protected CrystalTree _crystalTreeNID;
        protected int _indexOfTargetCrystalTrees;
        protected float _changeTargetCrystalTreeTime;
        protected bool _readyToChangeTargetCrystalTree;
        protected const float CHANGE_TARGET_CRYSTAL_TREE_TIME_DELAY = 0.5f;
        /// <summary>
        /// Used to check if a hero of this player has been summoned
        /// </summary>
        protected bool _heroHasBeenSummoned;

        /// <summary>
        /// Selected object
        /// </summary>
        public PortalSpawnPoint selectedPortalSpawnPoint;
        public CrystalTree selectedCrystalTree;
        public BasePortal selectedPortal;

        protected virtual void Awake()
        {
            slot = -1;
            player = PlayerList.Neutral;

            _myUnitsDataManager = UnitsDataManager.singleton;
            
            // Caches each portal prefab's BasePortal so lookups by portal index need no
            // GetComponent call later; every entry in portals must carry a BasePortal.
            _portalScripts = new BasePortal[portals.Length];
            for (int x = 0; x < portals.Length; x++)
            {
                _portalScripts[x] = portals[x].GetComponent<BasePortal>();
            }

            myCrystalTrees = new List<CrystalTree>();
            myPortalSpawnPoints = new List<PortalSpawnPoint>();
        }

        protected void Start()
        {
            // Register for events
            Messenger.AddListener("Game Over", OnGameOver);
        }

        protected void FixedUpdate()
        {
            // A target change is queued by RpcChangeTargetCrystalTree and applied only once game
            // time reaches the stored time, so a redirect takes effect after its delay rather than
            // at once.
            if(_readyToChangeTargetCrystalTree == true)
            {
                if (_gm.realGameTime < _changeTargetCrystalTreeTime)
                {
                    return;
                }

                ChangeTargetCrystalTree();
                // The flag is cleared only after the change runs, so an early return keeps the
                // request pending until a later physics step.
                _readyToChangeTargetCrystalTree = false;
            }
        }

        /// <summary>
        /// Calculate and get income
        /// </summary>
        public virtual void GetIncome()
        {
            // Income is trees times the production rate minus portals times the consume rate,
            // floored at zero, so upkeep never takes crystals away. Example: 3 trees at 10 and 4
            // portals at 5 give 30 - 20 = 10.
            _magicalCrystal += Mathf.Max(0, myCrystalTrees.Count * _crystalTreeProductRate - _totalProtalNumber * _portalConsumeRate);
            if (_magicalCrystal < 0)
            {
                // The total is kept within 0 to 99999 after every income tick.
                _magicalCrystal = 0;
            }
            else if (_magicalCrystal > 99999)
            {
                _magicalCrystal = 99999;
            }
        }

        /// <summary>
        /// Changes the current target crystal tree's targetCrystalTree variable to another crystal tree
        /// </summary>
        protected void ChangeTargetCrystalTree()
        {
            CrystalTree myCrystalTree = _crystalTreeNID;

            // if _indexOfTargetCrystalTrees >= 0 & <= 7, It's around this crystal tree;
            // if _indexOfTargetCrystalTrees == 8, It's on this crystal tree;
            if (_indexOfTargetCrystalTrees >= 0 && _indexOfTargetCrystalTrees <= 7)
            {
                myCrystalTree.targetCrystalTree = myCrystalTree.targetCrystalTrees[_indexOfTargetCrystalTrees].gameObject;
                myCrystalTree.SetDirectionAnimation(_indexOfTargetCrystalTrees);
            }
            else if(_indexOfTargetCrystalTrees == 8)
            {
                // Index 8 makes the tree target itself.
                myCrystalTree.targetCrystalTree = myCrystalTree.gameObject;
                myCrystalTree.SetDirectionAnimation(_indexOfTargetCrystalTrees);
            }
        }

        protected void OnGameOver()
        {
            // On game over, pending Invoke calls and coroutines on this controller stop so no
            // further timed actions run.
            CancelInvoke();
            StopAllCoroutines();
        }

        /// <summary>
        /// Get an index between 0 and [_heroRandomWeights.Length - 1] randomly with considering of the weight array
        /// </summary>
        /// <returns>an index</returns>
        public int GetARandomHeroIndex()
        {
            int totalWeight = 0;
            int heroArrayLength = _heroRandomWeights.Length;
            for (int x = 0; x < heroArrayLength; x++)
            {
                totalWeight += _heroRandomWeights[x];
            }

            // Random.Range with ints excludes the upper bound, so the roll lies in 0 to
            // totalWeight - 1. Example: weights {1, 3} give rolls 0..3; roll 0 picks index 0 and
            // rolls 1..3 pick index 1.
            int randomNumber = Random.Range(0, totalWeight);
            for (int x = 0; x < heroArrayLength; x++)
            {
                randomNumber -= _heroRandomWeights[x];
                if (randomNumber < 0)
                {
                    return x;
                }
            }
            // Reached only when no weight is positive, for example an all-zero array; index 0 is
            // then returned.
            Debug.Log("There is something wrong!");
            return 0;
        }

        /// <summary>
        /// Check if it is valid to construct a new portal
        /// </summary>
        /// <param name="portalIndex"></param>
        /// <returns> a bool; ture for valid and false for invalid</returns>
        public bool CanConstructPortal(int portalIndex)
        {
            // Only the level-one cost is checked because a new portal always starts at that level.
            return _myUnitsDataManager.characterDataArray[portalIndex].levelOneAttributes.cost <= _magicalCrystal;
        }

        /// <summary>
        /// Construct a new Portal
        /// </summary>
        /// <param name="portalIndex"></param>
        public virtual void ConstructPortal(int portalIndex)
        {
            // The cost is subtracted without a check here; callers are expected to call
            // CanConstructPortal first.
            _magicalCrystal -= _myUnitsDataManager.characterDataArray[portalIndex].levelOneAttributes.cost;

            // Call Cmd for spwaning a Portal
            CmdSpawnAPortal(portalIndex, selectedPortalSpawnPoint, (int)player);

            // The used spawn point is removed from this player's free list so it cannot be built
            // on twice.
            myPortalSpawnPoints.Remove(selectedPortalSpawnPoint);
        }

        /// <summary>
        /// Upgrade the selected Portal
        /// </summary>
        public virtual void UpgradePortal()
        {
            // Upgrade the portal
            switch (selectedPortal.myLevel)
            {
                // Only levels 1 and 2 can be upgraded; any other level charges nothing but still
                // plays the sound and sends the upgrade request.
                case 1:
                    _magicalCrystal -= selectedPortal.portalUpgradeToLevelTwoCost;
                    break;
                case 2:
                    _magicalCrystal -= selectedPortal.portalUpgradeToLevelThreeCost;
                    break;
                default:
                    Debug.LogError("Level is wrong!");
                    break;
            }
            
            // Play portals' level up sound
            selectedPortal.portalLevelUpAudioSource.PlayDelayed(0.3f);

            // Call Cmd for upgrading the Portal
            CmdSetUpForUpgradePortal(selectedPortal);
        }

        /// <summary>
        /// Update _totalProtalNumber, called by a newly constructed portal
        /// </summary>
        public void APortalIsAdded()
        {
            _totalProtalNumber++;
        }

        /// <summary>
        /// Update _totalProtalNumber, called by a destroyed portal
        /// </summary>
        public void APortalIsRemoved()
        {
            _totalProtalNumber--;
        }

        /// <summary>
        /// Update _currentNumberOfMagicalGirls, called by a newly spawned hero
        /// </summary>
        public void AMagicalGirlIsAdded()
        {
            _currentNumberOfMagicalGirls++;
        }

        /// <summary>
        /// Update _currentNumberOfMagicalGirls, called by a deceased hero
        /// </summary>
        public void AMagicalGirlIsRemoved()
        {
            _currentNumberOfMagicalGirls--;
        }

        /// <summary>
        /// Check if we can also spawn a hero with this baseController
        /// </summary>
        /// <returns></returns>
        public bool CanSpawnAMagicalGirl()
        {
            return _currentNumberOfMagicalGirls < _maxNumberOfMagicalGirls;
        }

        /// <summary>
        /// Common set up code for character select done, character confirmed.
        /// </summary>
        public void RpcSetUpBaseController(int slotInt)
        {
            slot = slotInt;
            // The slot number doubles as the PlayerList value, so slots must line up with that
            // enum's values.
            player = (PlayerList)slotInt;
            name = player.ToString();
            // The GameMaster is found by tag here, so _gm and the economy rates are unset until
            // this runs; FixedUpdate and income depend on it.
            _gm = GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>();
            _crystalTreeProductRate = _gm.crystalTreeProductRate;
            _portalConsumeRate = _gm.portalConsumeRate;
            _maxNumberOfMagicalGirls = _gm.maxNumberOfMagicalGirls;
        }
        public void CmdSummonHero()
        {
            if (!_heroHasBeenSummoned)
            {
                // The flag is set first, so only the first call can summon; later calls do
                // nothing.
                _heroHasBeenSummoned = true;
                // Summon a Hero on one of the Crystals this Player controls
                int positionNumber = Random.Range(0, 4);
                // Needs at least one owned crystal tree.
                Vector3 pos = myCrystalTrees[0].transform.position;
                switch (positionNumber)
                {
                    case 0:
                        pos += new Vector3(7.0f, 4.0f, 0f);
                        break;
                    case 1:
                        pos += new Vector3(-7.0f, 4.0f, 0f);
                        break;
                    case 2:
                        pos += new Vector3(7.0f, -4.0f, 0f);
                        break;
                    case 3:
                        pos += new Vector3(-7.0f, -4.0f, 0f);
                        break;
                }
                // z is set to y so objects lower on screen sort in front in depth.
                pos = new Vector3(pos.x, pos.y, pos.y);
                GameObject hero = Instantiate(heroes[myHeroIndex], pos, Quaternion.identity);
                // The last argument is an int in -10..10, because the int Random.Range excludes
                // 11.
                hero.GetComponent<BaseHero>().SetUpSyncVarsForHero(myCrystalTrees[0], (int)player, Random.Range(-10,11));
            }
        }

        /// <summary>
        /// Let this player controller spawn a Portal prefab of [portalIndex]. (all players would call this one, it depends on parameter given.)
        /// </summary>
        /// <param name="portalIndex">Portal index for the prefab</param>
        /// <param name="portalSpawnPointNID">the spawn point object that spawn the new portal</param>
        /// <param name="playerInt">the player that spawns the new portal</param>
        protected void CmdSpawnAPortal(int portalIndex, PortalSpawnPoint portalSpawnPointNID, int playerInt)
        {
            // The portal spawns at the spawn point's position and is handed both the owner and
            // that spawn point.
            GameObject portal = Instantiate(portals[portalIndex], portalSpawnPointNID.transform.position, Quaternion.identity);
            portal.GetComponent<BasePortal>().SetUpSyncVars(playerInt, portalSpawnPointNID);
        }

        /// <summary>
        /// Command for changing target crystal tree on all clients
        /// </summary>
        /// <param name="crystalTreeNID">the crystal tree object that want to change its target crystal tree</param>
        /// <param name="indexOfTargetCrystalTrees">the new target index</param>
        /// <param name="changeTargetCrystalTreeTime">the changing time</param>
        protected void CmdChangeTargetCrystalTree(CrystalTree crystalTreeNID, int indexOfTargetCrystalTrees, float changeTargetCrystalTreeTime)
        {
            RpcChangeTargetCrystalTree(crystalTreeNID, indexOfTargetCrystalTrees, changeTargetCrystalTreeTime);
        }

        /// <summary>
        /// Tell all clients to set up SyncVars for changing target crystal tree
        /// </summary>
        protected void RpcChangeTargetCrystalTree(CrystalTree crystalTreeNID, int indexOfTargetCrystalTrees, float changeTargetCrystalTreeTime)
        {
            _crystalTreeNID = crystalTreeNID;
            _indexOfTargetCrystalTrees = indexOfTargetCrystalTrees;
            _changeTargetCrystalTreeTime = changeTargetCrystalTreeTime;
            _readyToChangeTargetCrystalTree = true;
        }

        protected void CmdSetUpForUpgradePortal(BasePortal selectedPortalID)
        {
            selectedPortalID.SetUpForUpgradePortal();
        }

        protected void CmdSetUpForSellPortal(BasePortal selectedPortalID)
        {
            selectedPortalID.SetUpForSellPortal();
        }
    }
}
