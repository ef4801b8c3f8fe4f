/*
 * Per-player network controller for a UNet match. It tracks one player's crystal currency, crystal
 * trees, portal spawn points and hero, and forwards that player's actions to the server as
 * Commands. On the owning client, OnStartLocalPlayer sends the profile's hero weights to the
 * server. A server coroutine then waits for the GameMaster, registers this controller under its
 * slot and, once every scene-loaded flag is set, starts the game. RpcSetUpBaseController then
 * gives each client its player identity and economy settings. Spending is deducted locally before
 * the matching Command, which checks ownership on the server. Target-tree changes travel Command →
 * ClientRpc → FixedUpdate, which applies them at a scheduled game time.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

namespace MultiplayerMode
{
public class BaseController : NetworkBehaviour
    {
    // member variables
    [SyncVar]
    public int slot;      // which number out of the number of players

    /// <summary>
    /// Assigned from the slot number in RpcSetUpBaseController and compared with object owners in
    /// the server-side Command checks.
    /// </summary>
    public PlayerList player;

/////////////////////////////////////////////
    protected UnitsDataManager _myUnitsDataManager;
    protected GameMaster _gm;
    /// <summary>
    /// Filled on the server by CmdSceneLoaded and read by GetARandomHeroIndex; null before that
    /// Command arrives.
    /// </summary>
    protected int[] _heroRandomWeights;
    protected int _magicalCrystal;
    protected int _crystalTreeProductRate;
    protected int _portalConsumeRate;
    /// <summary>
    /// Kept by APortalIsAdded/APortalIsRemoved and charged at _portalConsumeRate per portal in
    /// GetIncome.
    /// </summary>
    protected int _totalProtalNumber;
    protected int _maxNumberOfMagicalGirls;
    protected int _currentNumberOfMagicalGirls;
    /// <summary>
    /// Parallel to portals: entry i is the BasePortal on portals[i], filled in Awake.
    /// </summary>
    protected BasePortal[] _portalScripts;
    protected GameObject _characterGameObject;    //< for client retreat
/////////////////////////////////////////////
    public GameObject[] portals;
    public GameObject[] heroes;
    public bool[] portalSelectionToggleArray;
    public System.Collections.Generic.List<CrystalTree> myCrystalTrees;
    public System.Collections.Generic.List<PortalSpawnPoint> myPortalSpawnPoints;
    public int myHeroIndex;

    public BaseHero myHero;

    protected const float CHANGE_TARGET_CRYSTAL_TREE_TIME_DELAY = 0.5f;
    protected NetworkInstanceId _crystalTreeNID;
    /// <summary>
    /// 0–7 selects an entry of the tree's targetCrystalTrees, 8 makes the tree target itself, and
    /// any other value is ignored by ChangeTargetCrystalTree.
    /// </summary>
    protected int _indexOfTargetCrystalTrees;
    protected float _changeTargetCrystalTreeTime;
    /// <summary>
    /// Set by RpcChangeTargetCrystalTree and cleared by FixedUpdate once the change has been
    /// applied.
    /// </summary>
    protected bool _readyToChangeTargetCrystalTree;

    protected bool _heroHasBeenSummoned;    //< all hero can only exist one at a time

    public PortalSpawnPoint selectedPortalSpawnPoint;
    public CrystalTree selectedCrystalTree;
    public BasePortal selectedPortal;

    //member functions
    public int magicalCrystal
    {
        // Read-only outside; changed by GetIncome, ConstructPortal and UpgradePortal.
        get { return _magicalCrystal; }
    }

    protected virtual void Awake()
        {
        // -1 and Neutral mark the controller as not yet assigned to a player.
        slot = -1;
        player = PlayerList.Neutral;
        _myUnitsDataManager = UnitsDataManager.singleton;

        // Every entry of portals must be assigned and carry a BasePortal, or this loop fails.
        _portalScripts = new BasePortal[portals.Length];

        for (int i = 0; i < portals.Length; ++i)
            {
            _portalScripts[i] = portals[i].GetComponent<BasePortal>();
            }

        myCrystalTrees = new System.Collections.Generic.List<CrystalTree>();
        myPortalSpawnPoints = new System.Collections.Generic.List<PortalSpawnPoint>();
        }

    protected void Start()
        {
        // OnGameOver stops this component's invokes and coroutines when the "Game Over" message
        // fires.
        Messenger.AddListener("Game Over", OnGameOver);
        }

    protected void FixedUpdate()
        {
        if (_readyToChangeTargetCrystalTree)
            {
            // Holds the change until game time reaches the time sent with the Rpc, so each client
            // applies it at that game time and not when the message arrives.
            if (_gm.realGameTime < _changeTargetCrystalTreeTime)
                {
                return; //< need to wait
                }

            this.ChangeTargetCrystalTree();
            _readyToChangeTargetCrystalTree = false;
            }
        }
    
    public override void OnStartLocalPlayer()
        {
        // Runs only on the owning client and sends that profile's weights to the server.
        CmdSceneLoaded(GameDataManager.singleton.currentPlayerProfile.heroRandomWeights);
        }

    [Command]
    protected void CmdSceneLoaded(int[] heroRandomWeights)
        {
        _heroRandomWeights = new int[heroRandomWeights.Length];

        for (int i = 0, length = heroRandomWeights.Length; i < length; ++i)
            {
            _heroRandomWeights[i] = heroRandomWeights[i];
            }

        // Runs on the server, since this is a Command body.
        StartCoroutine(WaitForGameMasterToBeLoaded());
        }

    protected IEnumerator WaitForGameMasterToBeLoaded()
    {
        // A fixed 3-second wait comes first; after that the tag is polled every networkDelayTime
        // seconds.
        yield return new WaitForSeconds(3f);

        while (GameObject.FindGameObjectWithTag("GameMaster") == null)
        {
            yield return new WaitForSeconds(StaticVariables.networkDelayTime);
        }

        _gm = GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>();
        _gm.sceneLoadedFlags[slot] = true;
        _gm.baseControllers[slot] = this;

        // Each controller checks all flags after setting its own, so whichever registers last
        // triggers InitGame.
        if(_gm.CheckSceneLoadedFlags())
            {
            _gm.InitGame();
            }
    }

    [ClientRpc]
    public void RpcSetUpBaseController(int slotInt)
        {
        // The slot number is cast straight to the enum, so slot 1 becomes the PlayerList member
        // with value 1, and the object is renamed after that member.
        player = (PlayerList)slotInt;
        name = player.ToString();

        // Clients do not run the server's loading coroutine, so they look the GameMaster up here;
        // the lookup throws if no tagged object exists.
        if(!_gm)
            {
            _gm = GameObject.FindGameObjectWithTag("GameMaster").GetComponent<GameMaster>();
            }

        _gm.baseControllers[slotInt] = this;

        // Magical Girl
        _magicalCrystal = _gm.startMagicalCrystal;
        _crystalTreeProductRate = _gm.crystalTreeProductRate;
        _portalConsumeRate = _gm.portalConsumeRate;
        _maxNumberOfMagicalGirls = _gm.maxNumberOfMagicalGirls;
        }

    public virtual void GetIncome()
        {
        // Net income is trees × production minus portals × consumption, floored at 0. With 3 trees
        // at 10 and 2 portals at 5, that is 30 − 10 = 20 added. A negative net adds nothing and
        // never subtracts.
        _magicalCrystal += Mathf.Max(0, (myCrystalTrees.Count * _crystalTreeProductRate - _totalProtalNumber * _portalConsumeRate));

        // Clamps the running total to 0–99999; the lower bound only matters when earlier spending
        // pushed it below zero.
        if(_magicalCrystal < 0)
            {
            _magicalCrystal = 0;
            }
        else if(_magicalCrystal > 99999)
            {
            _magicalCrystal = 99999;
            }
        }
    
    /// <summary>
    /// Weighted pick: draw in [0, sum) and subtract weights in order until the value drops below 0.
    /// With weights {2,3,5}, a draw of 4 gives 4−2=2, then 2−3=−1, so index 1. Draws 0–1 map to 0,
    /// 2–4 to 1 and 5–9 to 2. If every weight is 0, the draw is 0, never goes negative, and the
    /// method logs and returns 0.
    /// </summary>
    public int GetARandomHeroIndex()
        {
        int weightsSum = 0;

        for (int i = 0, length = _heroRandomWeights.Length; i < length; ++i)
            {
            weightsSum += _heroRandomWeights[i];
            }

        int heroRandomWeight = UnityEngine.Random.Range(0, weightsSum);

        for (int i = 0, length = _heroRandomWeights.Length; i < length; ++i)
            {
            heroRandomWeight -= _heroRandomWeights[i];

            if(heroRandomWeight < 0)
                {
                return i;
                }
            }

        Debug.Log("There is something wrong!");
        return 0;
        }

    [Command]
    public void CmdSummonHero()
        {
        // Only the first call spawns a hero.
        if (!_heroHasBeenSummoned)
            {
            _heroHasBeenSummoned = true;

            // The integer Range excludes 4, so one of four offsets (±7 in x, ±4 in y) is chosen
            // around the first crystal tree, which must exist.
            int summonPositionConstant = Random.Range(0, 4);
            Vector3 summonPosition = myCrystalTrees[0].transform.position;

            switch (summonPositionConstant)
                {
                case 0:
                    summonPosition += new Vector3(7, 4, 0);
                    break;

                case 1:
                    summonPosition += new Vector3(-7, 4, 0);
                    break;

                case 2:
                    summonPosition += new Vector3(7, -4, 0);
                    break;

                case 3:
                    summonPosition += new Vector3(-7, -4, 0);
                    break;
                }

            // z is replaced by the y value, so z follows vertical position.
            summonPosition = new Vector3(summonPosition.x, summonPosition.y, summonPosition.y);

            var hero = Instantiate(heroes[myHeroIndex], summonPosition, Quaternion.identity);

            // Integer Range(-10, 11) yields -10 through 10 inclusive.
            hero.GetComponent<BaseHero>().SetUpSyncVarsForHero(myCrystalTrees[0].netId, (int)player, Random.Range(-10, 11));

            // The hero is spawned with authority for this player's connection.
            NetworkServer.SpawnWithClientAuthority(hero, connectionToClient);
            }
        }

    public bool CanConstructPortal(int portalIndex)
        {
        // The same portalIndex selects the cost here and the prefab in CmdSpawnAPortal.
        return (_myUnitsDataManager.characterDataArray[portalIndex].levelOneAttributes.cost <= _magicalCrystal);
        }

    public virtual void ConstructPortal(int portalIndex)
        {
        // Crystals are deducted on the client at once, before the server handles the spawn
        // request.
        _magicalCrystal -= _myUnitsDataManager.characterDataArray[portalIndex].levelOneAttributes.cost;

        CmdSpawnAPortal(portalIndex, selectedPortalSpawnPoint.netId, (int)player);

        // The used spawn point leaves the list of free spawn points.
        myPortalSpawnPoints.Remove(selectedPortalSpawnPoint);  // remove empty space
        }

    [Command]
    protected void CmdSpawnAPortal(int portalIndex, NetworkInstanceId portalSpawnPointNID, int playerInt)
        {
        // Rejects an index outside portals and any request naming a slot other than this
        // controller's own.
        if (portalIndex < 0 || portalIndex >= portals.Length || playerInt != slot)
            {
            return;
            }

        GameObject portalSpawnPoint = ClientScene.FindLocalObject(portalSpawnPointNID);

        // The spawn point must exist, carry PortalSpawnPoint and belong to this player.
        if (portalSpawnPoint == null || portalSpawnPoint.GetComponent<PortalSpawnPoint>() == null || portalSpawnPoint.GetComponent<PortalSpawnPoint>().owner != player)
            {
            return;
            }

        GameObject portal = Instantiate(portals[portalIndex], portalSpawnPoint.transform.position, Quaternion.identity);
        // SyncVars are set before Spawn, so clients receive them in the spawn state.
        portal.GetComponent<BasePortal>().SetUpSyncVars(playerInt, portalSpawnPointNID);
        NetworkServer.Spawn(portal);
        }

    [Command]
    protected void CmdChangeTargetCrystalTree(NetworkInstanceId crystalTreeNID, int indexOfTargetCrystalTrees, float changeTargetCrystalTreeTime)
        {
        // The server only relays the change to every client.
        RpcChangeTargetCrystalTree(crystalTreeNID, indexOfTargetCrystalTrees, changeTargetCrystalTreeTime);
        }
    
    [ClientRpc]
    protected void RpcChangeTargetCrystalTree(NetworkInstanceId crystalTreeNID, int indexOfTargetCrystalTrees, float changeTargetCrystalTreeTime)
        {
        _crystalTreeNID = crystalTreeNID;
        _indexOfTargetCrystalTrees = indexOfTargetCrystalTrees;
        _changeTargetCrystalTreeTime = changeTargetCrystalTreeTime;
        _readyToChangeTargetCrystalTree = true;
        }

    protected void ChangeTargetCrystalTree()
        {
        // Throws if the tree's net id is not present locally.
        CrystalTree crystalTree = ClientScene.FindLocalObject(_crystalTreeNID).GetComponent<CrystalTree>();

        if (_indexOfTargetCrystalTrees >= 0 && _indexOfTargetCrystalTrees <= 7)
            {
            crystalTree.targetCrystalTree = crystalTree.targetCrystalTrees[_indexOfTargetCrystalTrees].gameObject;
            crystalTree.SetDirectionAnimation(_indexOfTargetCrystalTrees);
            }
        else if(_indexOfTargetCrystalTrees == 8)
            {
            crystalTree.targetCrystalTree = crystalTree.gameObject;
            crystalTree.SetDirectionAnimation(_indexOfTargetCrystalTrees);
            }
        }

    public virtual void UpgradePortal()
        {
        // Level 1 pays the level-two cost and level 2 the level-three cost. Any other level only
        // logs an error, yet the sound and the Command still follow.
        switch (selectedPortal.myLevel)
            {
            case 1:
                _magicalCrystal -= (selectedPortal.portalUpgradeToLevelTwoCost);
                break;

            case 2:
                _magicalCrystal -= (selectedPortal.portalUpgradeToLevelThreeCost);
                break;

            default:
                Debug.LogError("Level is wrong!");
                break;
            }

        selectedPortal.portalLevelUpAudioSource.PlayDelayed(0.3f);

        CmdSetUpForUpgradePortal(selectedPortal.netId);
        }

    [Command]
    protected void CmdSetUpForUpgradePortal(NetworkInstanceId selectedPortalID)
        {
        GameObject portal = ClientScene.FindLocalObject(selectedPortalID);

        // Ignores missing portals and portals owned by another player; the sell Command below
        // applies the same check.
        if (portal == null || portal.GetComponent<BasePortal>().owner != player)
            {
            return;
            }

        portal.GetComponent<BasePortal>().SetUpForUpgradePortal();
        }

    [Command]
    protected void CmdSetUpForSellPortal(NetworkInstanceId selectedPortalID)
        {
        GameObject portal = ClientScene.FindLocalObject(selectedPortalID);

        if (portal == null || portal.GetComponent<BasePortal>().owner != player)
            {
            return;
            }

        portal.GetComponent<BasePortal>().SetUpForSellPortal();
        }

    /// <summary>
    /// Sent on channel 1 of the network configuration.
    /// </summary>
    [Command(channel = 1)]
    public void CmdCharacterRetreatFromClient(NetworkInstanceId characterID)
        {
        // The field is overwritten on every call and holds only the most recent character looked
        // up.
        _characterGameObject = ClientScene.FindLocalObject(characterID);

        if (_characterGameObject != null)
            {
            _characterGameObject.GetComponent<BaseCharacter>().GetIntoRetreatState();
            }
        }

    /// <summary>
    /// The portal counter has no bounds check, and neither do the magical-girl counters below.
    /// </summary>
    public void APortalIsAdded()
        {
        _totalProtalNumber++;
        }

    public void APortalIsRemoved()
        {
        _totalProtalNumber--;
        }

    public void AMagicalGirlIsAdded()
        {
        _currentNumberOfMagicalGirls++;
        }

    public void AMagicalGirlIsRemoved()
        {
        _currentNumberOfMagicalGirls--;
        }

    public bool CanSpawnAMagicalGirl()
        {
        // The cap comes from the GameMaster during RpcSetUpBaseController.
        return (_currentNumberOfMagicalGirls < _maxNumberOfMagicalGirls);
        }

    protected void OnGameOver()
        {
        // This also stops the server's GameMaster wait if it is still running.
        this.CancelInvoke();
        this.StopAllCoroutines();
        }
    }
}
