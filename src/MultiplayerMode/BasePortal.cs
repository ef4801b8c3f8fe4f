/*
 * A networked portal that repeatedly summons character units toward its crystal tree and can be
 * upgraded through three levels or sold for part of its cost. SetUpSyncVars fills the two sync
 * vars that OnStartClient reads on each peer to find the owner, parent the portal under its spawn
 * point, and register it with the crystal tree and the owner's controller. Only the server runs
 * the Summon loop. Upgrades and sales are announced by the server through client RPCs that carry a
 * shared game time TIME_DELAY ahead, and each peer applies them in FixedUpdate once realGameTime
 * passes that time. Destruction runs on every peer, and the server removes the object from the
 * network two seconds later.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.Networking;

namespace MultiplayerMode
{
	public class BasePortal : NetworkBehaviour
	{
		/// <summary>
		/// Owner index synced from the server; cast to PlayerList and also used directly as an
		/// index into the GameMaster's baseControllers.
		/// </summary>
		[SyncVar] protected int _myOwnerInt;
		/// <summary>
		/// Network id of the spawn point object, looked up on each client to parent this portal
		/// under it.
		/// </summary>
		[SyncVar] protected NetworkInstanceId _myPortalSpawnPointNID;

		/// <summary>
		/// Index into UnitsDataManager.characterDataArray; it must be valid when Awake runs,
		/// because SetUpPortalData reads it there.
		/// </summary>
		public int characterIndex;
		private float _summonRate;
		private int _portalConstructionCost;
		private int _portalUpgradeToLevelTwoCost;
		private int _portalUpgradeToLevelThreeCost;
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

		protected int _myLevel = 1;

		/// <summary>
		/// Lead time for scheduled upgrades and sales, and also the length of the sprite tween in
		/// ChangePortalSprite.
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

		public CrystalTree myCrystalTree
		{
			get { return _myCrystalTreeScript; }
		}

		public int myLevel
		{
			get { return _myLevel; }
		}

		public PlayerList owner
		{
			get { return _owner; }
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

		// cost + upgrade cost =  builtings
		public int refundMagicCrystal
		{
			// Sums the construction cost and every upgrade already bought, then applies the
			// percentage with integer division: with costs 100 and 150 at level 2 and a 50 percent
			// refund, (100 + 150) * 50 / 100 = 125. Any other level logs an error and refunds 0.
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
				}

				Debug.LogError ("Level is wrong!");
				return 0;
			}
		}

		protected virtual void Awake()
		{
			_myUnitsDataManager = UnitsDataManager.singleton;

			SetUpPortalData ();

			_myTransform = transform;

			_animator = GetComponent<Animator> ();

			_mySpritesTransform = _myTransform.Find ("PortalSprites");
			_myInnerVortexSpriteRenderer = _myTransform.Find ("PortalSprites/InnerVortex").GetComponent<SpriteRenderer> ();
			_myOuterVortexSpriteRenderer = _myTransform.Find ("PortalSprites/OuterVortex").GetComponent<SpriteRenderer> ();

			_myPortalUpgradePanelDisplay = _myTransform.GetComponentInChildren<PortalUpgradePanelDisplay> ();

			// Copies the y coordinate into z, so the portal's depth follows its vertical position.
			_myTransform.position = new Vector3 (_myTransform.position.x, _myTransform.position.y, _myTransform.position.y);

			// This listener is removed only in DestroyMe; OnGameOver leaves it registered.
			Messenger.AddListener ("Game Over", OnGameOver);	
		}

		#region Network
		public override void OnStartClient ()
		{
			_owner = (PlayerList)_myOwnerInt;

			// Requires the spawn point object to already exist on this client, or FindLocalObject
			// yields nothing to parent under.
			_myTransform.parent = ClientScene.FindLocalObject(_myPortalSpawnPointNID).transform;
			_myPortalSpawnPoint = GetComponentInParent<PortalSpawnPoint> ();

			_gm = GameObject.FindGameObjectWithTag ("GameMaster").GetComponent<GameMaster> ();
			_myController = _gm.baseControllers [_myOwnerInt];

			// Exact type match, so only a controller whose runtime type is PlayerController gets
			// linked to the panel; for any other controller OnPlayerTap does nothing.
			if (_myController.GetType ().Equals (typeof(PlayerController))) 
			{
				_myPlayerController = (PlayerController)_myController;

				_myPortalUpgradePanelDisplay.myPlayerController = _myPlayerController;
			}

			_myCrystalTreeTransform = _myPortalSpawnPoint.myCrystalTree.transform;
			_myCrystalTreeScript = _myCrystalTreeTransform.GetComponent<CrystalTree> ();

			_myCrystalTreeScript.myPortals.Add (this);
			_myController.APortalIsAdded ();

			if (isServer) 
			{
				StartCoroutine ("Summon");
			}
		}

		public void SetUpSyncVars(int myOwnerInt, NetworkInstanceId portalSpawnPointNID)
		{
			_myOwnerInt = myOwnerInt;
			_myPortalSpawnPointNID = portalSpawnPointNID;
		}

		/// <summary>
		/// The new owner index is not used; the portal is simply torn down.
		/// </summary>
		public void OnOwnerChange(int newOwnerInt)
		{
			DestroyMe ();
		}
		#endregion

		#region Client
		public void OnPlayerTap()
		{
			if (_isDestroyed) {
				return;
			}

			if(_myPlayerController != null)
			{
				_myPlayerController.APortalIsClicked (this);	
			}
		}

		public void OpenPortalUpgradePanel()
		{
			_myPortalUpgradePanelDisplay.OpenPortalUpgradePanel ();
		}

		public void ClosePortalUpgradePanel()
		{
			_myPortalUpgradePanelDisplay.ClosePortalUpgradePanel ();
		}

		protected void FixedUpdate()
		{
			// Each flag is cleared after its action runs, so each RPC triggers its action only
			// once.
			if (_readyToUpgrade == true && _gm.realGameTime > _upgradeTime) 
			{
				UpgradePortal ();
				_readyToUpgrade = false;
			}

			if (_readyToSell == true && _gm.realGameTime > _sellTime) 
			{
				SellPortal ();
				_readyToSell = false;
			}
		}
		#endregion

		#region Server
		public void SetUpForUpgradePortal()
		{
			// Scheduling TIME_DELAY ahead on the shared game clock lets every client apply the
			// upgrade at the same game time.
			RpcUpgradePortal (_gm.realGameTime + TIME_DELAY);
		}

		public void SetUpForSellPortal()
		{
			RpcSellPortal (_gm.realGameTime + TIME_DELAY);
		}
		#endregion

		/// <summary>
		/// Copies the summon interval, the per-level costs and the refund percentage from the
		/// character data chosen by characterIndex.
		/// </summary>
		protected void SetUpPortalData()
		{
			CharacterData characterData = _myUnitsDataManager.characterDataArray [characterIndex];

			_summonRate = characterData.summonRate;
			_portalConstructionCost = characterData.levelOneAttributes.cost;
			_portalUpgradeToLevelTwoCost = characterData.levelTwoAttributes.cost;
			_portalUpgradeToLevelThreeCost = characterData.levelThreeAttributes.cost;
			_refundPercentage = characterData.refundPercentage;
		}

		#region Client
		[ClientRpc] 
		protected void RpcUpgradePortal(float upgradeTime)
		{
			_upgradeTime = upgradeTime;
			_readyToUpgrade = true;
		}

		[ClientRpc] 
		protected void RpcSellPortal(float sellTime)
		{
			_sellTime = sellTime;
			_readyToSell = true;
		}

		/// <summary>
		/// Waits one full interval before the first spawn, then spawns at most once per interval
		/// until the portal is destroyed, skipping a spawn whenever the controller refuses.
		/// </summary>
		protected IEnumerator Summon()
		{
			yield return new WaitForSeconds (_summonRate);

			while (!_isDestroyed) 
			{
				if (_myController.CanSpawnAMagicalGirl () == true)
				{
					// Spawn point is 10 percent of the way from the portal toward its crystal
					// tree.
					Vector3 tempPosition = Vector3.Lerp (_myTransform.position, _myCrystalTreeTransform.position, 0.1f);
					GameObject magicalGirlGO = Instantiate (magicalGirl, tempPosition, Quaternion.identity);

					// The integer Random.Range excludes its upper bound, so the offset is between
					// -10 and 10 inclusive. The current level is passed, so units spawned after an
					// upgrade use the new level.
					magicalGirlGO.GetComponent<BaseCharacter> ().SetUpSyncVars (_myCrystalTreeScript.netId, (int)_owner,  Random.Range (-10, 11), _myLevel, _summonRate);

					NetworkServer.Spawn (magicalGirlGO);

					RpcPlayCharacterSpawnClip ();
				}

				yield return new WaitForSeconds (_summonRate);	
			}
		}

		[ClientRpc]
		protected void RpcPlayCharacterSpawnClip()
		{
			characterSpawnAudioSource.volume = Random.Range (0.15f, 0.2f);
			characterSpawnAudioSource.Play ();
		}
		#endregion

		#region Server
		/// <summary>
		/// Starts the tween for the current level before incrementing it; from level 3 or any other
		/// value it logs and returns without changing the level.
		/// </summary>
		protected void UpgradePortal()
		{
			if (_myChangePortalSpriteCoroutine != null)
			{
				StopCoroutine (_myChangePortalSpriteCoroutine);
			}

			switch (_myLevel) {
				case 1:
					_myChangePortalSpriteCoroutine = StartCoroutine (ChangePortalSprite (1.0f, 0.9f, new Color (0.0f, 0.53f, 0.53f, 1.0f), new Color (0.0f, 0.5f, 0.5f, 1.0f)));
					break;
				case 2:
					_myChangePortalSpriteCoroutine = StartCoroutine (ChangePortalSprite (1.1f, 1.0f, new Color (0.0f, 0.56f, 0.56f, 1.0f), new Color (0.0f, 0.53f, 0.53f, 1.0f)));
					break;
				 default:
					Debug.LogError ("Level is wrong!");
					return;
			}

			_myLevel++;

			if (isServer) 
			{
				// The string form matches the string-started Summon coroutine; restarting it
				// resets the spawn wait after an upgrade.
				StopCoroutine ("Summon");
				StartCoroutine ("Summon");
			}
		}

		/// <summary>
		/// tempTimer counts down from TIME_DELAY, so the ratio falls from 1 to 0 and each Lerp
		/// moves from the start value to the end value: halfway through the level 1 tween, the
		/// ratio is 0.5 and the x scale is 0.95. The loop stops once the timer is no longer
		/// positive, so the last frame's values can stop slightly short of the end values.
		/// </summary>
		protected IEnumerator ChangePortalSprite(float endX, float startX, Color endColor, Color startColor)
		{
			float tempTimer = TIME_DELAY;

			while (tempTimer > 0) 
			{
				_mySpritesTransform.localScale = new Vector3 (Mathf.Lerp (endX, startX, tempTimer / TIME_DELAY), 1, 1);

				_myInnerVortexSpriteRenderer.color = Color.Lerp (endColor, startColor, tempTimer / TIME_DELAY);
				_myOuterVortexSpriteRenderer.color = Color.Lerp (endColor, startColor, tempTimer / TIME_DELAY);

				tempTimer -= Time.deltaTime;

				yield return null;
			}
		}
		#endregion

		protected void SellPortal()
		{
			_myCrystalTreeScript.myPortals.Remove (this);
			// Returns the spawn point to the controller's list so another portal can use it.
			_myController.myPortalSpawnPoints.Add (_myPortalSpawnPoint);

			DestroyMe ();
		}
			
		protected void DestroyMe()
		{
			_myController.APortalIsRemoved ();

			// Setting this flag stops the Summon loop and makes later taps do nothing.
			_isDestroyed = true;

			Messenger.RemoveListener ("Game Over", OnGameOver);

			_animator.SetTrigger ("Destroy");

			// Cancelling before the Invoke below keeps the delayed network destroy from being
			// cancelled here.
			CancelInvoke();
			StopAllCoroutines();

			if (isServer) 
			{
				Invoke ("DestroyOnNetwork", 2.0f);
			}
		}

		[Server]
		protected void DestroyOnNetwork()
		{
			NetworkServer.Destroy (gameObject);
		}

		/// <summary>
		/// Stops coroutines and pending invokes, including a scheduled DestroyOnNetwork, and
		/// disabling the component also stops FixedUpdate from applying scheduled actions.
		/// </summary>
		protected void OnGameOver()
		{
			CancelInvoke();
			StopAllCoroutines();

			this.enabled = false;
		}
	}
}
