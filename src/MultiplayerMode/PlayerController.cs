/*
 * Local-player side of the multiplayer controller built on BaseController. On local start it finds
 * the in-game canvases by tag and hands itself to each UI display, which then call back into it
 * for clicks, selections, purchases and sales. selectedCrystalTree and selectedPortal keep at most
 * one tree or upgrade panel open, and both are closed before any new selection. Crystal changes
 * made here or in the base overrides are mirrored to the HUD, while actions that affect the shared
 * game go to the server as commands. The portal selection array filled by the character selection
 * panel is counted here, can be forced to the required size, and is then reported through
 * CmdCharacterSelectionDone.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

namespace MultiplayerMode{
    public class PlayerController : BaseController{
        TBPanPinchZoom _cameraControl;

        CharacterSelectionPanelDisplay _myCharacterSelectionPanelDisplay;
        HeadUpDisplay _myHeadUpDisplay;
        PortalPanelDisplay _myPortalPanelDisplay;
        HeroBlinkControlDisplay _myHeroBlinkControlDisplay;
        UISFXManager _myUISFXManager;

        /// <summary>
        /// Runs only on the instance owned by this client, so on every other player's instance the
        /// UI references below stay null. This is why later methods test them before use. Each
        /// display receives this controller as its myPlayerController.
        /// </summary>
        public override void OnStartLocalPlayer(){
            base.OnStartLocalPlayer();
            _cameraControl = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<TBPanPinchZoom>();

            _myCharacterSelectionPanelDisplay = GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<CharacterSelectionPanelDisplay>();
            _myCharacterSelectionPanelDisplay.myPlayerController = this;

            _myHeadUpDisplay = GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<HeadUpDisplay>();
            _myHeadUpDisplay.myPlayerController = this;

            UpdateMagicalCrystalHUD();

            _myPortalPanelDisplay = GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<PortalPanelDisplay>();
            _myPortalPanelDisplay.myPlayerController = this;

            _myHeroBlinkControlDisplay = GameObject.FindGameObjectWithTag("HeroBlinkControlCanvas").GetComponent<HeroBlinkControlDisplay>();
            _myHeroBlinkControlDisplay.myPlayerController = this;

            _myUISFXManager = UISFXManager.singleton;

            GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<OptionPanelDisplay>().myPlayerController = this;
            GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<GameOverPanelDisplay>().myPlayerController = this;
        }

        //Magical Crystal HUD
        protected void UpdateMagicalCrystalHUD(){
            // Guard for instances where OnStartLocalPlayer never ran.
            if(_myHeadUpDisplay!=null){
                _myHeadUpDisplay.UpdateMagicalCrystalText(_magicalCrystal.ToString());
            }
        }

        //CrystalTreePanel Control
        protected void CloseSelectedCrystalTreePanel(){
            // The selection is cleared even when nothing was open, so the field is null
            // afterwards.
            if(selectedCrystalTree!=null){
                selectedCrystalTree.CloseCrystalTreePanel();
            }
            selectedCrystalTree = null;
        }

        //PortalUpgradePanel Control
        protected void CloseSelectedPortalUpgradePanel(){
            if(selectedPortal!=null){
                selectedPortal.ClosePortalUpgradePanel();
            }
            selectedPortal = null;
        }

        //Income
        public override void GetIncome(){
            // After the base handling, every view that shows or depends on the crystal count is
            // refreshed: the HUD text and sound, the portal build buttons, and whichever upgrade
            // panel is currently open.
            base.GetIncome();

            UpdateMagicalCrystalHUD();

            if(_myHeadUpDisplay!=null){
                _myHeadUpDisplay.PlayMagicalCrystalCollectSound();
            }

            if(_myPortalPanelDisplay!=null){
                _myPortalPanelDisplay.UpdatePortalButtons();
            }

            if(selectedPortal!=null){
                selectedPortal.myPortalUpgradePanelDisplay.UpdatePortalUpgradeButtonPanel();
            }

            if(selectedCrystalTree!=null){
                selectedCrystalTree.myCrystalTreePanelDisplay.UpdatePortalUpgradeButtonPanel();
            }
        }

        //PortalSpawnPoint Click Methods
        public void APortalSpawnPointIsClicked(PortalSpawnPoint newPortalSpawnPoint){
            // Ignores spawn points owned by another player and clicks handled on non-local
            // instances.
            if(myPortalSpawnPoints.Contains(newPortalSpawnPoint)&&isLocalPlayer){
                CloseSelectedCrystalTreePanel();

                CloseSelectedPortalUpgradePanel();

                selectedPortalSpawnPoint = newPortalSpawnPoint;

                _myPortalPanelDisplay.OpenPortalPanel();

                _myUISFXManager.AButtonIsClicked();
            }
        }

        //Construction
        public override void ConstructPortal(int portalIndex){
            // The HUD is refreshed after the base call, so the displayed crystal count follows
            // whatever that call changed.
            base.ConstructPortal(portalIndex);
            UpdateMagicalCrystalHUD();
        }

        //CrystalTree Click Methods
        public void ACrystalTreeIsClicked(CrystalTree newCrystalTree){
            if(isLocalPlayer){
                CloseSelectedCrystalTreePanel();

                CloseSelectedPortalUpgradePanel();

                selectedCrystalTree = newCrystalTree;
                selectedCrystalTree.OpenCrystalTreePanel();

                _myUISFXManager.AButtonIsClicked();
            }
        }
        public void ATargetCrystalTreeButtonIsClicked(int targetCrystalTreeIndex){
            // Requires a tree to be selected. The change is scheduled CHANGE_TARGET_CRYSTAL_TREE_TIME_DELAY
            // seconds ahead on the game time, passed on with the command.
            CmdChangeTargetCrystalTree(selectedCrystalTree.netId,targetCrystalTreeIndex,_gm.realGameTime+CHANGE_TARGET_CRYSTAL_TREE_TIME_DELAY);
            _myUISFXManager.AButtonIsClicked();
        }

        //PortalButtonPanel Control
        public void SetUpPortalButtonPanel(){
            // Passes the character selection result so the build panel offers the chosen portals.
            _myPortalPanelDisplay.SetUpPortalButtons(portalSelectionToggleArray);
        }

        //Portal Click Methods
        public void APortalIsClicked(BasePortal newPortal){
            if(isLocalPlayer){
                CloseSelectedCrystalTreePanel();

                CloseSelectedPortalUpgradePanel();
                
                selectedPortal = newPortal;

                selectedPortal.OpenPortalUpgradePanel();

                _myUISFXManager.AButtonIsClicked();
            }
        }

        //Upgrade
        public override void UpgradePortal(){
            base.UpgradePortal();
            UpdateMagicalCrystalHUD();
        }
        /// <summary>
        /// The whole cost is charged locally at once. A single level-up sound plays from the first
        /// portal after 0.3 seconds, so the selected tree must own at least one portal. Commands go
        /// only to portals below level 3: with levels 1, 3 and 2, two upgrade commands are sent.
        /// </summary>
        public void UpgradeAllPortalsAroundTheSelectedCrystalTree(int upgradeAllPortalCost){
            _magicalCrystal -= upgradeAllPortalCost;
            UpdateMagicalCrystalHUD();

            selectedCrystalTree.myPortals[0].portalLevelUpAudioSource.PlayDelayed(0.3f);
            for(int x=0, y=selectedCrystalTree.myPortals.Count; x<y; x++){
                if(selectedCrystalTree.myPortals[x].myLevel<3){
                    CmdSetUpForUpgradePortal(selectedCrystalTree.myPortals[x].netId);
                }
            }
        }

        //Sell
        public void SellPortal(int refundMagicCrystal){
            // Requires a selected portal; the refund is added and shown locally before the server
            // is asked to sell.
            _magicalCrystal += refundMagicCrystal;
            UpdateMagicalCrystalHUD();

            selectedPortal.portalSellAudioSource.PlayDelayed(0.3f);

            CmdSetUpForSellPortal(selectedPortal.netId);
        }
        public void SellAllPortalsAroundTheSelectedCrystalTree(int refundMagicCrystal){
            // The refund is applied locally in one step, and a sell command is then sent for every
            // portal of the tree regardless of level; the sound line needs at least one portal.
            _magicalCrystal += refundMagicCrystal;
            UpdateMagicalCrystalHUD();

            selectedCrystalTree.myPortals[0].portalSellAudioSource.PlayDelayed(0.3f);
            for(int x=0, y=selectedCrystalTree.myPortals.Count; x<y; x++){
                CmdSetUpForSellPortal(selectedCrystalTree.myPortals[x].netId);
            }
        }

        //Surrender
        public bool CheckValidityToSurrender(){
            return _gm.CheckValidityToSurrender();
        }

        //Character Select
        public bool CheckSelectedPortalsNumber(int specifiedPortalButtonCount){
            // Counts the true entries: [T,F,T] returns true when 2 are required and false when 1
            // or 3 are required.
            int count = 0;
            for(int x=0, y=portalSelectionToggleArray.Length; x<y; x++){
                if(portalSelectionToggleArray[x]){
                    ++count;
                }
            }

            if(count==specifiedPortalButtonCount){
                return true;
            }

            return false;
        }
        /// <summary>
        /// The first pass keeps the earliest selections up to the required count and clears every
        /// later entry, so [T,F,T,T,F] with 2 required becomes [T,F,T,F,F]. If still short, the
        /// second pass turns on unlocked, unselected entries in index order, so [F,T,F,…] with 3
        /// required and the first three unlocked becomes [T,T,T,…]. With too few unlocked portals,
        /// the result stays below the count. The unlock array must be at least as long as the
        /// selection array.
        /// </summary>
        public void ForceSelectedPortalsNumberToSpecified(int specifiedPortalButtonCount){
            int count = 0;

            bool[] unlockHeroList = GameDataManager.singleton.currentPlayerProfile.charactersUnlocked;

            for(int x=0, y=portalSelectionToggleArray.Length; x<y; x++){
                if(count<specifiedPortalButtonCount){
                    if(portalSelectionToggleArray[x]){
                        ++count;    
                    }
                }else{
                    portalSelectionToggleArray[x] = false;
                }
            }

            if(count<specifiedPortalButtonCount){
                for(int x=0, y=portalSelectionToggleArray.Length; x<y; x++){
                    if(unlockHeroList[x]&&!portalSelectionToggleArray[x]){
                        portalSelectionToggleArray[x] = true;
                        ++count;
                    }
                    if(count==specifiedPortalButtonCount){
                        break;
                    }
                }
            }
        }

        //Hero Blink
        public void HeroToggleIsClicked(bool newBool){
            // Opening the blink panel first closes any crystal tree or portal upgrade panel;
            // turning the toggle off only closes the blink panel.
            if(newBool){
                CloseSelectedCrystalTreePanel();

                CloseSelectedPortalUpgradePanel();

                _myHeroBlinkControlDisplay.OpenHeroBlinkControlPanel();
            }else{
                _myHeroBlinkControlDisplay.CloseHeroBlinkControlPanel();
            }
        }
        public void AHeroBlinkButtonIsClicked(CrystalTree ctScript){
            myHero.HeroBlinkTo(ctScript);
            _myUISFXManager.AButtonIsClicked();
        }

        /// <summary>
        /// Invoked by the server on every client; only the owning client refreshes its HUD.
        /// </summary>
        [ClientRpc]
        public void RpcSetUpPlayerController(){
            if(isLocalPlayer){
                UpdateMagicalCrystalHUD();
            }
        }

        #region character select
        /// <summary>
        /// Runs on the server and marks this player's slot in the shared flags. The call that finds
        /// CheckSceneLoadedFlags returning true finishes character selection.
        /// </summary>
        [Command]
        public void CmdCharacterSelectionDone(){
            _gm.sceneLoadedFlags[slot] = true;
            if(_gm.CheckSceneLoadedFlags()){
                _gm.FinishCharacterSelection();
            }
        }

        /// <summary>
        /// Only the owning client moves its camera, to its first crystal tree. _cameraControl is
        /// assigned only on that instance, and myCrystalTrees must not be empty.
        /// </summary>
        [ClientRpc]
        public void RpcStartCameraSetup(){
            if(isLocalPlayer){
                _cameraControl.TeleportTo(myCrystalTrees[0].transform.position);
            }
        }
        #endregion

        /// <summary>
        /// Executed on the server, where it starts the game manager's game-over handling.
        /// </summary>
        [Command]
        public void CmdSurrender(){
            _gm.PreGameOver();
        }
    }
}
