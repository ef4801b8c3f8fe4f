/*
 * Tracks which player owns a tappable spawn point tied to a crystal tree. OnOwnerChange detaches
 * the point from the old owner's list and closes its open panel, then registers it with the new
 * owner and sets the sprite for local players. Init must run first, since it supplies the
 * GameMaster used for the lookups.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace MultiplayerMode {
	public class PortalSpawnPoint : NetworkBehaviour {
        public Sprite portalSpawnPointActiveSprite;
        public Sprite portalSpawnPointInactiveSprite;
		private GameMaster _gm;
		private PortalPanelDisplay _myPortalPanelDisplay;
		private SpriteRenderer _mySpriteRenderer;
		/// <summary>
		/// Set only when the owner's controller is a PlayerController; otherwise taps do nothing.
		/// </summary>
		private PlayerController _myCurrentPlayerController;
		[HideInInspector]
		public CrystalTree myCrystalTree;
		[HideInInspector]
		public PlayerList owner;
		#region SetUp
		private void Awake() {
			_myPortalPanelDisplay = GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<PortalPanelDisplay>();
			_mySpriteRenderer = GetComponent<SpriteRenderer>();
			// Starting as Neutral makes the first OnOwnerChange skip the removal step.
			owner = PlayerList.Neutral;
		}
		private void Start() {
			Messenger.AddListener("Game Over", new Callback(OnGameOver));
		}
		#endregion
		#region PointerInteractions
        public void OnPlayerTap() {
            if(_myCurrentPlayerController != null) {
                _myCurrentPlayerController.APortalSpawnPointIsClicked(this);
            }
        }
		#endregion
		#region EventCalls
		private void OnGameOver() {
			CancelInvoke();
			StopAllCoroutines();
		}
		#endregion
		#region Init
		public void Init(CrystalTree crystalTreeScript, GameMaster gmScript) {
			_gm = gmScript;
			myCrystalTree = crystalTreeScript;
			_mySpriteRenderer.sprite = portalSpawnPointInactiveSprite;
		}
		#endregion
		#region NetworkedMethods
		public void OnOwnerChange(int newOwnerInt) {
			if(owner != PlayerList.Neutral) {
				if(_myCurrentPlayerController != null) {
					if(_myCurrentPlayerController.selectedPortalSpawnPoint == this) {
						_myPortalPanelDisplay.ForceClosePortalPanel();
					}
					_myCurrentPlayerController = null;
				}
				// Indexes baseControllers by the old owner's enum value, so the enum order must
				// match the array.
				_gm.baseControllers[(int)owner].myPortalSpawnPoints.Remove(this);
			}

			owner = (PlayerList)newOwnerInt;

			// Going Neutral leaves the sprite unchanged.
			if(owner == PlayerList.Neutral) {
				return;
			}

			// Exact type match, so a subclass of PlayerController is not treated as one.
			if(_gm.baseControllers[(int)owner].GetType().Equals(typeof(PlayerController))) {
				_myCurrentPlayerController = (PlayerController)_gm.baseControllers[(int)owner];
                if(_myCurrentPlayerController.isLocalPlayer) {
                    _mySpriteRenderer.sprite = portalSpawnPointActiveSprite;
                }
                else {
                    _mySpriteRenderer.sprite = portalSpawnPointInactiveSprite;
                }
			}

			// Every player is added; Neutral returned above.
			_gm.baseControllers[(int)owner].myPortalSpawnPoints.Add(this);
		}
		#endregion
	}
}
