/*
 * Marks a spot on a crystal tree where a portal can be placed, and mirrors the tree's owner. On
 * each owner change it moves itself from the old owner's myPortalSpawnPoints list to the new
 * one's. It shows the active sprite only when the new owner is a PlayerController, and it forwards
 * taps only to that controller. Init must run before OnOwnerChange because ownership is looked up
 * through the GameMaster's controller array.
 */
using UnityEngine;

namespace SinglePlayerMode
{
    public class PortalSpawnPoint : MonoBehaviour
    {
        public Sprite portalSpawnPointActiveSprite;
        public Sprite portalSpawnPointInactiveSprite;

        private GameMaster _gm;

        private PortalPanelDisplay _myPortalPanelDisplay;
        private SpriteRenderer _mySpriteRenderer;

        private PlayerController _myCurrentPlayerController;

        [HideInInspector]
        public CrystalTree myCrystalTree;
        [HideInInspector]
        public PlayerList owner;


        // Use this for initialization
        void Awake()
        {
            _myPortalPanelDisplay = GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<PortalPanelDisplay>();
            _mySpriteRenderer = GetComponent<SpriteRenderer>();

            // Starting as Neutral means the first OnOwnerChange has no previous owner list to
            // leave.
            owner = PlayerList.Neutral;
        }

        void Start()
        {
            Messenger.AddListener("Game Over", OnGameOver);
        }

        //public methods
        public void OnPlayerTap()
        {
            // While the owner is not a PlayerController this is null, so taps are ignored.
            if (_myCurrentPlayerController != null)
            {
                _myCurrentPlayerController.APortalSpawnPointIsClicked(this);
            }
        }

        //message listeners
        void OnGameOver()
        {
            CancelInvoke();
            StopAllCoroutines();
        }

        //from gm script
        public void Init(CrystalTree crystalTreeScript, GameMaster gmScript)
        {
            _gm = gmScript;

            myCrystalTree = crystalTreeScript;

            _mySpriteRenderer.sprite = portalSpawnPointInactiveSprite;
        }

        //from crystal tree script
        public void OnOwnerChange(int newOwnerInt)
        {
            // The owner's enum value is used directly as an index into baseControllers.
            if (owner != PlayerList.Neutral)
            {
                //which means it functioned for a player before
                if (_myCurrentPlayerController != null)
                {
                    if (_myCurrentPlayerController.selectedPortalSpawnPoint == this)
                    {
                        // Closes the portal panel if the losing player has this point selected.
                        _myPortalPanelDisplay.ForceClosePortalPanel();
                    }

                    _myCurrentPlayerController = null;
                }

                _gm.baseControllers[(int)owner].myPortalSpawnPoints.Remove(this);
            }

            owner = (PlayerList)newOwnerInt;

            // Exact type check, so only a PlayerController owner gets taps and the active sprite.
            if (_gm.baseControllers[(int)owner].GetType().Equals(typeof(PlayerController)))
            {
                _myCurrentPlayerController = (PlayerController)_gm.baseControllers[(int)owner];
                _mySpriteRenderer.sprite = portalSpawnPointActiveSprite;
            }
            else
            {
                _mySpriteRenderer.sprite = portalSpawnPointInactiveSprite;
            }
            _gm.baseControllers[(int)owner].myPortalSpawnPoints.Add(this);
        }
    }
}
