using UnityEngine;

namespace SinglePlayerMode
{
    /// <summary>
    /// Local player's controller: ties the base economy to the HUD, panels, sound and camera, and
    /// handles clicks.
    /// </summary>
    public class PlayerController : BaseController
    {
        private TBPanPinchZoom _cameraControl;
        private CharacterSelectionPanelDisplay _myCharacterSelectionPanelDisplay;
        private HeadUpDisplay _myHeadUpDisplay;
        private PortalPanelDisplay _myPortalPanelDisplay;
        private HeroBlinkControlDisplay _myHeroBlinkControlDisplay;
        private UISFXManager _myUISFXManager;

        protected override void Awake()
        {
            // Base setup runs first so the portal cache and the owned lists exist before the UI
            // can call back into this controller.
            base.Awake();

            // Get a reference to the TBPanPinchZoom
            _cameraControl = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<TBPanPinchZoom>();

            // Get a reference to local CharacterSelectionPanelDisplay script
            _myCharacterSelectionPanelDisplay = GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<CharacterSelectionPanelDisplay>();
            // Each display found on the canvas gets a back-reference here, so these UI objects
            // must exist with their tags before this Awake runs.
            _myCharacterSelectionPanelDisplay.myPlayerController = this;

            // Get a reference to local HeadUpDisplay script
            _myHeadUpDisplay = GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<HeadUpDisplay>();
            _myHeadUpDisplay.myPlayerController = this;

            // Update magical crystal
            UpdateMagicalCrystalHUD();

            // Get a reference to local PortalPanelDisplay script
            _myPortalPanelDisplay = GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<PortalPanelDisplay>();
            _myPortalPanelDisplay.myPlayerController = this;

            // Get a reference to local HeroBlinkControlDisplay script
            _myHeroBlinkControlDisplay = GameObject.FindGameObjectWithTag("HeroBlinkControlCanvas").GetComponent<HeroBlinkControlDisplay>();
            _myHeroBlinkControlDisplay.myPlayerController = this;

            // Get a reference to UISFXManager script
            _myUISFXManager = UISFXManager.singleton;

            // Get a reference to local OptionPanelDisplay script
            GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<OptionPanelDisplay>().myPlayerController = this;

            // Get a reference to local GameOverPanelDisplay script
            GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<GameOverPanelDisplay>().myPlayerController = this;
            
            // Get Hero random weights
            _heroRandomWeights = GameDataManager.singleton.currentPlayerProfile.heroRandomWeights;
        }

        /// <summary>
        /// Update magical Crystal
        /// </summary>
        protected void UpdateMagicalCrystalHUD()
        {
            if (_myHeadUpDisplay != null)
            {
                _myHeadUpDisplay.UpdateMagicalCrystalText(_magicalCrystal.ToString());
            }
        }

        protected void CloseSelectedCrystalTreePanel()
        {
            if(selectedCrystalTree != null)
            {
                selectedCrystalTree.CloseCrystalTreePanel();
            }
            selectedCrystalTree = null;
        }

        protected void CloseSelectedPortalUpgradePanel()
        {
            if (selectedPortal != null)
            {
                selectedPortal.ClosePortalUpgradePanel();
            }
            selectedPortal = null;
        }

        /// <summary>
        /// Calculate and get income
        /// </summary>
        public override void GetIncome()
        {
            // Crystals are updated before the panels refresh, so their buttons reflect the new
            // amount.
            base.GetIncome();
            
            // Update UI panel
            UpdateMagicalCrystalHUD();

            // Play the magical crystal collect sound
            if(_myHeadUpDisplay != null)
            {
                _myHeadUpDisplay.PlayMagicalCrystalCollectSound();
            }

            // Update portal button panel if it exists
            if (_myPortalPanelDisplay != null)
            {
                _myPortalPanelDisplay.UpdatePortalButtons();
            }

            // Update portal upgrade panel if it exists
            if (selectedPortal != null)
            {
                selectedPortal.myPortalUpgradePanelDisplay.UpdatePortalUpgradeButtonPanel();
            }

            // Update cystal tree panel if it exists
            if (selectedCrystalTree != null)
            {
                selectedCrystalTree.myCrystalTreePanelDisplay.UpdatePortalUpgradeButtonPanel();
            }
        }

        /// <summary>
        /// Open the PortalPanel if the Portal Spawn Point is available
        /// </summary>
        /// <param name="newPortalSpawnPoint"></param>
        public void APortalSpawnPointIsClicked(PortalSpawnPoint newPortalSpawnPoint)
        {
            // Only free spawn points owned by this player open the build panel; any other click is
            // ignored.
            if(myPortalSpawnPoints.Contains(newPortalSpawnPoint))
            {
                // Any open tree or portal panel is closed first so only one selection panel is
                // open at a time.
                CloseSelectedCrystalTreePanel();
                CloseSelectedPortalUpgradePanel();
                selectedPortalSpawnPoint = newPortalSpawnPoint;
                _myPortalPanelDisplay.OpenPortalPanel();
                _myUISFXManager.AButtonIsClicked();
            }
        }

        public override void ConstructPortal(int portalIndex)
        {
            base.ConstructPortal(portalIndex);
           
            // Update UI elements
            UpdateMagicalCrystalHUD();
        }

        /// <summary>
        /// Open the Crystal Panel
        /// </summary>
        /// <param name="newCrystalTree"></param>
        public void ACrystalTreeIsClicked(CrystalTree newCrystalTree)
        {
            CloseSelectedCrystalTreePanel();
            CloseSelectedPortalUpgradePanel();
            selectedCrystalTree = newCrystalTree;
            selectedCrystalTree.OpenCrystalTreePanel();
            _myUISFXManager.AButtonIsClicked();
        }

        /// <summary>
        /// Change the target crystal tree for this directional crystal tree
        /// </summary>
        /// <param name="targetCrystalTreeIndex"></param>
        public void ATargetCrystalTreeButtonIsClicked(int targetCrystalTreeIndex)
        {
            // The change is scheduled CHANGE_TARGET_CRYSTAL_TREE_TIME_DELAY seconds ahead of
            // current game time; FixedUpdate applies it later. Needs a selected crystal tree.
            CmdChangeTargetCrystalTree(selectedCrystalTree, targetCrystalTreeIndex, _gm.realGameTime + CHANGE_TARGET_CRYSTAL_TREE_TIME_DELAY);
            _myUISFXManager.AButtonIsClicked();
        }

        /// <summary>
        /// Set up portal button panel
        /// </summary>
        public void SetUpPortalButtonPanel()
        {
            _myPortalPanelDisplay.SetUpPortalButtons(portalSelectionToggleArray);
        }

        /// <summary>
        /// Perform these actions when a portal was clicked
        /// </summary>
        /// <param name="newPortal"></param>
        public void APortalIsClicked(BasePortal newPortal)
        {
            CloseSelectedCrystalTreePanel();
            CloseSelectedPortalUpgradePanel();
            selectedPortal = newPortal;
            selectedPortal.OpenPortalUpgradePanel();
            _myUISFXManager.AButtonIsClicked();
        }

        /// <summary>
        /// Upgrade the selected Portal
        /// </summary>
        public override void UpgradePortal()
        {
            base.UpgradePortal();
            
            // Update UI elements
            UpdateMagicalCrystalHUD();
        }

        /// <summary>
        /// Upgrade all portals around the selected crystal tree
        /// </summary>
        /// <param name="upgradeAllPortalCost"></param>
        public void UpgradeAllPortalsAroundTheSelectedCrystalTree(int upgradeAllPortalCost)
        {
            // Update current Magical Crystals
            _magicalCrystal -= upgradeAllPortalCost;

            // Update UI elements
            UpdateMagicalCrystalHUD();
            
            // Play portals' level up sound
            selectedCrystalTree.myPortals[0].portalLevelUpAudioSource.PlayDelayed(0.3f);

            for (int x = 0, y = selectedCrystalTree.myPortals.Count; x < y; x++)
            {
                // Portals already at level 3 are skipped; the cost passed in should cover only the
                // rest.
                if (selectedCrystalTree.myPortals[x].myLevel < 3)
                {
                    CmdSetUpForUpgradePortal(selectedCrystalTree.myPortals[x]);
                }
            }
        }

        /// <summary>
        /// Sell the selected portal
        /// </summary>
        /// <param name="refundMagicCrystal">refund Magic Crystals</param>
        public void SellPortal(int refundMagicCrystal)
        {
            // Update magic crystals
            _magicalCrystal += refundMagicCrystal;

            // Update UI elements
            UpdateMagicalCrystalHUD();

            // Play portals' sell sound
            selectedPortal.portalSellAudioSource.PlayDelayed(0.3f);

            CmdSetUpForSellPortal(selectedPortal);
        }

        /// <summary>
        /// Sell all portals around the selected crystal tree
        /// </summary>
        /// <param name="refundMagicCrystal">refund Magic Crystals</param>
        public void SellAllPortalsAroundTheSelectedCrystalTree(int refundMagicCrystal)
        {
            // Update magic crystals
            _magicalCrystal += refundMagicCrystal;

            // Update UI elements
            UpdateMagicalCrystalHUD();

            // Play portals' sell sound
            selectedCrystalTree.myPortals[0].portalSellAudioSource.PlayDelayed(0.3f);

            for (int x = 0, y = selectedCrystalTree.myPortals.Count; x < y; x++)
            {
                // Every portal around the tree is sold, whatever its level.
                CmdSetUpForSellPortal(selectedCrystalTree.myPortals[x]);
            }
        }

        /// <summary>
        /// Check if surrender is allowed
        /// </summary>
        /// <returns>a bool; True for allowed and False for not allowed</returns>
        public bool CheckValidityToSurrender()
        {
            return _gm.CheckValidityToSurrender();
        }

        /// <summary>
        /// Check if the selected portal button count equals to specified count
        /// </summary>
        /// <param name="specifiedPortalButtonCount"></param>
        /// <returns>ture; if the count is equal, otherwise false</returns>
        public bool CheckSelectedPortalsNumber(int specifiedPortalButtonCount)
        {
            int count = 0;

            // Counts every true entry, whether or not that portal is unlocked.
            for (int x = 0, y = portalSelectionToggleArray.Length; x < y; x++)
            {
                if (portalSelectionToggleArray[x] == true)
                {
                    count++;
                }
            }

            if (count == specifiedPortalButtonCount)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Forces the selected portal number to the specified number
        /// </summary>
        /// <param name="specifiedPortalButtonCount"></param>
        public void ForceSelectedPortalsNumberToSpecified(int specifiedPortalButtonCount)
        {
            int count = 0;
            bool[] charactersUnlocked = GameDataManager.singleton.currentPlayerProfile.charactersUnlocked;
            for (int x = 0, y = portalSelectionToggleArray.Length; x < y; x++)
            {
                // First pass keeps the earliest selected entries up to the limit and clears every
                // entry after the limit is reached. Example: with a limit of 2 and selections at
                // 1, 4 and 7, entries 1 and 4 stay.
                if (count < specifiedPortalButtonCount)
                {
                    if (portalSelectionToggleArray[x] == true)
                    {
                        count++;
                    }
                }
                else
                {
                    portalSelectionToggleArray[x] = false;
                }
            }

            if (count < specifiedPortalButtonCount)
            {
                // Second pass fills any shortfall with the lowest-index unlocked portals not yet
                // selected; charactersUnlocked must be at least as long as the toggle array. If
                // too few are unlocked, the count stays below the limit.
                for (int x = 0, y = portalSelectionToggleArray.Length; x < y; x++)
                {
                    if(charactersUnlocked[x] == true && portalSelectionToggleArray[x] == false)
                    {
                        portalSelectionToggleArray[x] = true;
                        count++;
                    }

                    if (count == specifiedPortalButtonCount)
                    {
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Handle when the Hero Toggle was clicked
        /// </summary>
        /// <param name="newBool"></param>
        public void HeroToggleIsClicked(bool newBool)
        {
            // Opening the blink panel closes the other selection panels first; closing it leaves
            // them alone.
            if (newBool == true)
            {
                CloseSelectedCrystalTreePanel();
                CloseSelectedPortalUpgradePanel();
                _myHeroBlinkControlDisplay.OpenHeroBlinkControlPanel();
            }
            else
            {
                _myHeroBlinkControlDisplay.CloseHeroBlinkControlPanel();
            }
        }

        /// <summary>
        /// Handle when the blink button is clicked
        /// </summary>
        /// <param name="ctScript"></param>
        public void AHeroBlinkButtonIsClicked(CrystalTree ctScript)
        {
            myHero.HeroBlinkTo(ctScript);
            _myUISFXManager.AButtonIsClicked();
        }

        /// <summary>
        /// Tell all clients to set up their SyncVars
        /// </summary>
        public void RpcSetUpPlayerController(int startMagicalCrystal)
        {
            _magicalCrystal = startMagicalCrystal;
            UpdateMagicalCrystalHUD();
        }

        /// <summary>
        /// Tell the server the Character Selection is done.
        /// </summary>
        public void CmdCharacterSelectionDone()
        {
            _gm.FinishCharacterSelection(); 
        }
        
        /// <summary>
        /// Tell all clients to set up camera position
        /// </summary>
        public void RpcStartCameraSetup()
        {
            _cameraControl.TeleportTo(myCrystalTrees[0].transform.position);
        }

        /// <summary>
        /// Tell the game master that this player surrenders.
        /// </summary>
        public void CmdSurrender()
        {
            _gm.PlayerSurrender();
        }
    }
}
