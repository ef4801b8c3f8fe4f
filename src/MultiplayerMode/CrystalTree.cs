/*
 * A networked, capturable tower keeps its own health and regenerates it on a schedule set by the
 * GameMaster's realGameTime. Once owned, it periodically attacks the earliest-recorded attacker
 * still in range. FixedUpdate drives both schedules, and it does nothing until Init supplies the
 * GameMaster. TakeDamage records attackers as targets. When health falls below a quarter, the
 * server calls the RpcOnOwnerChange client RPC, which moves the tree between controllers, resets
 * health, recolors it, and notifies its portals and spawn points. A neutral tree can only be
 * captured by the player who reserved it within a rolling five-second window.
 */
using UnityEngine;
using UnityEngine.Networking;
using System.Collections;
using System.Collections.Generic;

namespace MultiplayerMode
{
  public class CrystalTree : NetworkBehaviour
  {
    #region variables

    /// <summary>
    /// Health is clamped by CurHealth to the range 0 to this value; Awake starts it at half, 5000.
    /// </summary>
    private int _maxHealth = 10000;
    private int _healthRegeneration = 35;
    private float _nextHealthRegenerate = 2.0f;

    /// <summary>
    /// Squared range compared against squared x/y distance, so 784 means a radius of 28 units.
    /// </summary>
    private int _attackRangeSqr = 784;
    private int _attackDamage = 500;
    private float _attackSpeed = 1.0f;
    /// <summary>
    /// First attack is allowed at game time 10, then one attack every _attackSpeed seconds of game
    /// time.
    /// </summary>
    private float _nextAttack = 10f;

    private float _endHeight = 13f;

    /// <summary>
    /// Player currently holding the capture reservation on a neutral tree; Neutral means no
    /// reservation.
    /// </summary>
    private PlayerList _potentialFirstOwner = PlayerList.Neutral;
    private float _firstOwnerMaxReserveTime = 5f;

    private Transform _myTransform;
    private GameObject _myGameObject;
    private int _curHealth;
    private Transform _healthBar;
    private Animator _animator;
    private List<BaseCharacter> _targets;
    /// <summary>
    /// Set by Target on each attack; DealDamageToFirstTarget compares it with the cache to detect a
    /// target switch.
    /// </summary>
    private BaseCharacter _firstTarget;
    /// <summary>
    /// Target and position snapshotted when an attack starts, so the effect and delayed damage use
    /// the same target.
    /// </summary>
    private BaseCharacter _firstTargetCache;
    private Vector3 _firstTargetPositionCache;
    private CrystalTreeAttackFX _myAttackFX;
    private float _startHeight;
    private GameMaster _gm;
    private PortalSpawnPoint[] _myPortalSpawnPoints;
    private PlayerController _myCurrentPlayerController;
    private CrystalTreePanelDisplay _myCrystalTreePanelDisplay;

    private HeroBlinkControlDisplay _myHeroBlinkControlDisplay;

    /// <summary>
    /// Game time before which BoardcastAlert stays silent, limiting alerts to one per
    /// ALERT_FREQUENCY seconds.
    /// </summary>
    private float _nextAlert;
    private const float ALERT_FREQUENCY = 2.0f;

    #endregion

    [HideInInspector]
    public PlayerList owner;

    public AudioSource onCrystalTreeChangeOwnerAudioSource;

    public AudioSource crystalTreeAttackAudioSource;
    public float attackAudioDelay;

    [HideInInspector]
    public GameObject targetCrystalTree;

    [HideInInspector]
    public List<BasePortal> myPortals;

    public CrystalTree[] targetCrystalTrees = new CrystalTree[8];

    public int CurHealth
    {
      get
      {
        return this._curHealth;
      }
      set
      {
        // Out-of-range values clamp instead of being rejected, e.g. 10500 becomes 10000 and -200
        // becomes 0.
        if (value <= this._maxHealth && value >= 0)
        {
          this._curHealth = value;
        }
        else if (value < 0)
        {
          this._curHealth = 0;
        }
        else
        {
          this._curHealth = this._maxHealth;
        }
      }
    }

    public float EndHeight
    {
      get
      {
        return this._endHeight;
      }
    }

    public CrystalTreePanelDisplay myCrystalTreePanelDisplay
    {
      get
      {
        return this._myCrystalTreePanelDisplay;
      }
    }

    public CrystalTreeAttackFX myAttackFX;
    private TBPanPinchZoom _myTBPanPinchZoom;



    void Awake()
    {
      this._myTransform = this.transform;
      // Copies the y coordinate into z so depth follows vertical position.
      this._myTransform.position = new Vector3(this._myTransform.position.x,this._myTransform.position.y,this._myTransform.position.y);
      this._myGameObject = this.gameObject;

      this._curHealth = this._maxHealth / 2;
      this._healthBar = this._myTransform.Find("CrystalTreeHealthBar");
      UpdateHealthBar();
      this._animator = this.GetComponent<Animator>();
      this._targets = new List<BaseCharacter> ();

      // The inspector prefab is only a template; the live instance is parked at y 1000 and linked
      // back to this tree.
      this._myAttackFX = Instantiate (myAttackFX, new Vector3(0f,1000f,0f), Quaternion.identity);
      this._myAttackFX.myCrystalTree = this;

      // Local height of the launch child, later passed to the attack effect as its start height.
      this._startHeight = this._myTransform.Find("AttackFXLaunchSpot").localPosition.y;

      this._myTBPanPinchZoom = Camera.main.GetComponent<TBPanPinchZoom>();

      this._myCrystalTreePanelDisplay = this._myTransform.GetComponentInChildren<CrystalTreePanelDisplay>();

      this._myHeroBlinkControlDisplay = GameObject.FindGameObjectWithTag("HeroBlinkControlCanvas").GetComponent<HeroBlinkControlDisplay>();

      this.owner = PlayerList.Neutral;
      this.targetCrystalTree = this._myGameObject;
      this.myPortals = new List<BasePortal> (8);
    }

    void Start()
    {
      Messenger.AddListener("Game Over", OnGameOver);
    }

    void FixedUpdate()
    {
      if (!this._gm)
      {
        return;
      }

      if (this._nextAttack <= this._gm.realGameTime)
      {
        this.Attack();
        // Advancing from the scheduled time rather than the current time means missed slots catch
        // up, one per fixed step.
        this._nextAttack += this._attackSpeed;
      }

      if (this._nextHealthRegenerate <= this._gm.realGameTime)
      {
        this.HealthRegeneration();
        // The interval equals the multiplier used in HealthRegeneration, so the net gain is 35
        // health per second. For example, a rate of 2 gives +70 every 2 seconds.
        this._nextHealthRegenerate += StaticVariables.healthRegenerationRate;
      }
    }

    void InitPortalSpawnPoints()
    {
      // Spawn points are searched under the parent, so they may be siblings of the tree rather
      // than its children.
      this._myPortalSpawnPoints = this._myTransform.parent.GetComponentsInChildren<PortalSpawnPoint>();

      for (int i = 0; i < this._myPortalSpawnPoints.Length; ++i)
      {
        this._myPortalSpawnPoints[i].Init(this, this._gm);
      }
    }

    void HealthRegeneration()
    {
      this.CurHealth += this._healthRegeneration * StaticVariables.healthRegenerationRate;
      UpdateHealthBar();
    }

    protected void UpdateHealthBar()
    {
      // Bar width is the health fraction; 2500 of 10000 gives an x-scale of 0.25.
      this._healthBar.localScale = new Vector3((float)this._curHealth / this._maxHealth, 1, 1);
    }

    void Attack()
    {
      // Damage is not applied here: this starts the animation and caches the target, and
      // DealDamageToFirstTarget applies the hit later.
      if (this.owner == PlayerList.Neutral)
      {
        return;
      }

      if (this._targets.Count == 0)
      {
        return;
      }

      this.Target();

      if (this._firstTarget == null)
      {
        return;
      }

      this._firstTargetCache = this._firstTarget;
      this._firstTargetPositionCache = this._firstTarget.transform.position;

      this._animator.SetTrigger("ReadyToAttack");

      this.BoardcastAlert(_firstTargetCache.gameObject, this._firstTargetCache.GetComponent<BaseCharacter>());

      this.crystalTreeAttackAudioSource.volume = Random.Range(0.2f,0.3f);
      this.crystalTreeAttackAudioSource.PlayDelayed(this.attackAudioDelay);
    }

    void Target()
    {
      // Walks backward so RemoveAt does not skip the element that shifts into the removed slot.
      for (int i = this._targets.Count - 1; i > -1; --i)
      {
        if (this._targets[i] == null || this._targets[i].myState == BaseCharacter.CharacterState.Retreat)
        {
          this._targets.RemoveAt(i);
        }
        else if (((Vector2)(this._targets[i].Position - this._myTransform.position)).sqrMagnitude > this._attackRangeSqr)
        {
          this._targets.RemoveAt(i);
        }
      }

      if (this._targets.Count > 0)
      {
        // Targets keep the order in which they first damaged the tree, so the earliest surviving
        // attacker is chosen.
        this._firstTarget = this._targets[0];
      }
      else
      {
        this._firstTarget = null;
      }
    }

    void InitAttackFX()
    {
      // Relies on Attack having filled both caches first; the cached target supplies the effect's
      // end height.
      this._myAttackFX.InitForCrystalTree(this._myTransform.position, this._firstTargetPositionCache, this._startHeight, this._firstTargetCache.EndHeight);
    }

    protected bool CanChangeOwner()
    {
      // Capture threshold: health below 2500.
      return (this._curHealth < (this._maxHealth/4));
    }

    IEnumerator ChangeSpriteColor(float blendParameter) {
      // Damps the animator's Owner blend toward the target over about one second, shrinking the
      // damp time each frame, then sets it exactly so it lands on the value.
      float tempTimer = 1f;

      while (tempTimer > 0)
      {
        this._animator.SetFloat("Owner", blendParameter, tempTimer, Time.deltaTime);
        tempTimer -= Time.deltaTime;
        yield return null;
      }

      this._animator.SetFloat("Owner", blendParameter);
    }

    #region Handle Messages

    void OnGameOver()
    {
      // Also cancels any pending ResetFirstOwner.
      CancelInvoke();
      StopAllCoroutines();
    }

    #endregion

    void SetFirstOwner(PlayerList newOwner)
    {
      // The first damager reserves the tree. The same player hitting again restarts the
      // five-second window, and other players are ignored while the reservation holds.
      if (this._potentialFirstOwner == PlayerList.Neutral)
      {
        this._potentialFirstOwner = newOwner;
        Invoke("ResetFirstOwner", this._firstOwnerMaxReserveTime);
      }
      else if (this._potentialFirstOwner == newOwner)
      {
        CancelInvoke("ResetFirstOwner");
        Invoke("ResetFirstOwner", this._firstOwnerMaxReserveTime);
      }
    }

    void ResetFirstOwner()
    {
      this._potentialFirstOwner = PlayerList.Neutral;
    }

    #region Public Interfaces
    
    public void Init(GameMaster gmScript)
    {
      this._gm = gmScript;
      this.InitPortalSpawnPoints();
    }

    public bool IsEnemy(PlayerList ownerOfCollidedCharacter)
    {
      // A neutral tree treats every non-neutral owner as an enemy.
      return this.owner != ownerOfCollidedCharacter;
    }

    public void TakeDamage(GameObject damageSource, BaseCharacter bcScript, PlayerList damageSourceOwner, int damage)
    {
      if (this.isServer && this.owner == PlayerList.Neutral)
      {
        this.SetFirstOwner(damageSourceOwner);
      }
      
      // Each hit removes at most 300 health.
      this.CurHealth -= Mathf.Min(damage, 300);

      this.BoardcastAlert(damageSource, bcScript);

      // Attackers are added once, so their first hit fixes their place in the target order.
      if (!this._targets.Contains(bcScript))
      {
        this._targets.Add(bcScript);
      }

      // Below a quarter, only the server transfers ownership. A neutral tree goes only to its
      // reserver, and any other damage is added back, e.g. 2600 minus 300 drops to 2300, then
      // returns to 2600. Clients always add the damage back and wait for the RPC to set the new
      // state.
      if (this.CanChangeOwner())
      {
        if (this.isServer)
        {
          if (this.owner == PlayerList.Neutral)
          {
            if (damageSourceOwner == this._potentialFirstOwner)
            {
              this.RpcOnOwnerChange((int)damageSourceOwner);
            }
            else
            {
              this.CurHealth += Mathf.Min(damage, 300);
            }
          }
          else
          {
            // An owned tree passes to whoever delivered the damage that crossed the threshold.
            this.RpcOnOwnerChange((int)damageSourceOwner);
          }
        }
        else
        {
          this.CurHealth += Mathf.Min(damage, 300);
        }
      }

      UpdateHealthBar();
    }

    public void BoardcastAlert(GameObject damageSource, BaseCharacter bcScript)
    {
      if (this._nextAlert < this._gm.realGameTime && damageSource != null && bcScript.myState != BaseCharacter.CharacterState.Retreat)
      {
        // The message name is built from this object's name, so listeners subscribe per tree.
        Messenger.Broadcast<GameObject, PlayerList>(base.name + " is under attack", damageSource, this.owner);
        this._nextAlert = this._gm.realGameTime + CrystalTree.ALERT_FREQUENCY;
      }
    }

    public void DealDamageToFirstTarget()
    {
      // Skips the hit if the target vanished, a different target was picked after the attack
      // started, or the target is retreating.
      if (this._firstTargetCache == null || this._firstTargetCache != this._firstTarget || this._firstTargetCache.myState == BaseCharacter.CharacterState.Retreat)
      {
        return;
      }

      this._firstTargetCache.TakeDamage(this._myGameObject, TypeName.Normal, this._attackDamage, false);
    }

    #region Interfaces With Controller & Panel
    public void OnPlayerTap()
    {
      // Taps are forwarded only while a local PlayerController owns the tree.
      if (this._myCurrentPlayerController != null)
      {
        this._myCurrentPlayerController.ACrystalTreeIsClicked(this);
      }
    }

    public void OpenCrystalTreePanel()
    {
      this._myCrystalTreePanelDisplay.OpenCrystalTreePanel();
    }

    public void CloseCrystalTreePanel()
    {
      this._myCrystalTreePanelDisplay.CloseCrystalTreePanel();
    }

    public void ATargetCrystalTreeButtonIsClicked(int targetCrystalTreeIndex)
    {
      if (this._myCurrentPlayerController != null)
      {
        this._myCurrentPlayerController.ATargetCrystalTreeButtonIsClicked(targetCrystalTreeIndex);
      }
    }

    public void SetDirectionAnimation(int index)
    {
      this._myCrystalTreePanelDisplay.SetDirectionAnimation(index);
    }
    #endregion

    #endregion

    #region RPC

    [ClientRpc]
    public void RpcOnOwnerChange(int newOwnerInt)
    {
      PlayerList tempOwner = (PlayerList)newOwnerInt;

      if (this.owner != PlayerList.Neutral)
      {
        if (this._myCurrentPlayerController != null)
        {
          this._myCrystalTreePanelDisplay.ForceCloseCrystalTreePanel();
          this._myCrystalTreePanelDisplay.myPlayerController = null;
          this._myCurrentPlayerController = null;
        }

        // Removal happens before owner is overwritten, because owner indexes the old controller
        // here.
        this._gm.baseControllers[(int)this.owner].myCrystalTrees.Remove(this);
      }

      this.owner = tempOwner;

      this._myHeroBlinkControlDisplay.UpdateHeroBlinkButtons();

      if (this.owner != PlayerList.Neutral)
      {
        // Exact type comparison, so only a controller whose runtime type is PlayerController, not
        // a subclass, gets the panel.
        if (this._gm.baseControllers[(int)this.owner].GetType().Equals(typeof(PlayerController)))
        {
          this._myCurrentPlayerController = (PlayerController)this._gm.baseControllers[(int)this.owner];
          this._myCrystalTreePanelDisplay.myPlayerController = this._myCurrentPlayerController;
        }

        this._gm.baseControllers[(int)this.owner].myCrystalTrees.Add(this);
      }

      this._gm.UpdateCrystalTreeCountsTexts();

      this.targetCrystalTree = this._myGameObject;

      SetDirectionAnimation(8);

      // A fresh capture starts at 7500 health, written directly without the setter.
      this._curHealth = this._maxHealth * 3 / 4;
      UpdateHealthBar();

      // change some appearance
      StopCoroutine("ChangeSpriteColor");

      switch (this.owner)
      {
        case PlayerList.Player1:
          // Each owner maps to a fixed point on the Owner blend; Neutral uses the middle value
          // 0.5.
          StartCoroutine("ChangeSpriteColor", 0f);
          break;
        case PlayerList.Player2:
          StartCoroutine("ChangeSpriteColor", 1f);
          break;
        case PlayerList.Player3:
          StartCoroutine("ChangeSpriteColor", 0.25f);
          break;
        case PlayerList.Player4:
          StartCoroutine("ChangeSpriteColor", 0.75f);
          break;
        default:
          StartCoroutine("ChangeSpriteColor", 0.5f);
          break;
      }

      // Affect Portal Spawn Points
      for (int i = 0; i < this._myPortalSpawnPoints.Length; ++i)
      {
        this._myPortalSpawnPoints[i].OnOwnerChange(newOwnerInt);
      }

      // Affect Portals
      for (int i = 0; i < this.myPortals.Count; ++i)
      {
        this.myPortals[i].OnOwnerChange(newOwnerInt);
      }

      // Reset targets & myPortals
      this._targets = new List<BaseCharacter>();
      this._firstTarget = null;
      // Portals are notified above before the list is cleared, so they must register again with
      // the new owner.
      this.myPortals = new List<BasePortal> (8);

      // Trigger Game Over Check
      if (this.isServer)
      {
        // Only the server checks the tree count, so the game-over decision is made in one place.
        this._gm.CheckCrystalTreeCount();
      }

      // Captures made while the game is still initializing skip the sound and camera shake.
      if (this._gm.gameInitializing)
      {
        return;
      }

      // Play Sound
      this.onCrystalTreeChangeOwnerAudioSource.Play();

      // Camera Shake
      this._myTBPanPinchZoom.ShakeCamera();
    }

    #endregion
  }
}
