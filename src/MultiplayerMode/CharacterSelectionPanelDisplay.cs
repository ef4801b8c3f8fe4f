/*
 * Drives the per-player portal selection window shown before a multiplayer match.
 * SetUpCharacterSelectionPanel fills in the hero icons, the slot glow colour, the title and which
 * toggles are visible. Each portal toggle handler writes one index of the linked
 * PlayerController's portalSelectionToggleArray. After every change, the confirm button is enabled
 * only when the number of selected entries equals the count given at setup. Confirming locks the
 * toggles, shows the waiting text and sends CmdCharacterSelectionDone to the server.
 * myPlayerController is assigned from outside, by PlayerController on local start, and must be in
 * place before any open or toggle call.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MultiplayerMode{
    public class CharacterSelectionPanelDisplay : MonoBehaviour{
        /// <summary>
        /// Pan/zoom component of the main camera; its isUsingScreenSpaceUI flag is raised while
        /// this panel is open and lowered when it closes.
        /// </summary>
        TBPanPinchZoom _cameraControl;

        public Animator myAnimator;
        public CanvasGroup myCanvasGroup;

        PanelController _myPanelController;

        [HideInInspector]
        public PlayerController myPlayerController;

        public Text TimerText;

        public Image player1HeroIconImage;
        public Image player2HeroIconImage;
        public Image windowOuterGlowImage;

        public Text windowTitleText;

        public Toggle[] portalToggles;

        public Button confirmButton;
        public GameObject waitingForOthersTextGameObject;

        /// <summary>
        /// Number of portals the player must pick. It stays 0 until SetUpCharacterSelectionPanel
        /// runs, so before that the confirm button is enabled only when nothing is selected.
        /// </summary>
        int _specifiedPortalButtonCount;
        
        UISFXManager _myUISFXManager;
        LanguageManager _myLanguageManager;

        /// <summary>
        /// Restores the unconfirmed state that ConfirmButtonIsClicked changes: toggles usable,
        /// confirm button shown, waiting text hidden. It reads LanguageManager.singleton, so that
        /// manager must already exist when this component wakes.
        /// </summary>
        void Awake(){
            _cameraControl = GameObject.FindGameObjectWithTag("MainCamera").GetComponent<TBPanPinchZoom>();

            _myPanelController = new PanelController(myAnimator,myCanvasGroup);

            for(int x=0, y=portalToggles.Length; x<y; x++){
                portalToggles[x].interactable = true;
            }
            confirmButton.gameObject.SetActive(true);
            waitingForOthersTextGameObject.SetActive(false);

            _myUISFXManager = UISFXManager.singleton;
            _myLanguageManager = LanguageManager.singleton;

            TimerText.font = _myLanguageManager.currentFont;
            windowTitleText.font = _myLanguageManager.currentFont;
        }

        public void OpenCharacterSelectionPanel(){
            // The camera flag and the confirm button refresh happen only when OpenPanel returns
            // true; ClosePanel below follows the same rule for clearing the flag.
            if(_myPanelController.OpenPanel()){
                _cameraControl.isUsingScreenSpaceUI = true;

                UpdateConfirmButton();
            }
        }
        public void CloseCharacterSelectionPanel(){
            if(_myPanelController.ClosePanel()){
                _cameraControl.isUsingScreenSpaceUI = false;
            }
        }

        public void UpdateCountDownTimerText(int secondsLeft){
            // Minutes and seconds, each padded to two digits: 125 gives "02 : 05" and 9 gives "00
            // : 09".
            TimerText.text = string.Format("{0:D2} : {1:D2}",secondsLeft/60,secondsLeft%60);

            // Above ten seconds the colour is left as it was. In the last ten seconds it
            // alternates each second, using the fixed colour on even values and white on odd ones,
            // so 10 shows the fixed colour and 9 shows white.
            if(secondsLeft>10){
                return;
            }

            if(secondsLeft%2==0){
                TimerText.color = new Color32(229,63,63,255);
            }else{
                TimerText.color = Color.white;
            }
        }

        public void SetUpCharacterSelectionPanel(Sprite player1HeroIconSprite, Sprite player2HeroIconSprite, PlayerList player, int specifiedPortalButtonCount){
            player1HeroIconImage.sprite = player1HeroIconSprite;
            player1HeroIconImage.preserveAspect = true;
            player1HeroIconImage.color = Color.white;
            player1HeroIconImage.type = Image.Type.Simple;

            player2HeroIconImage.sprite = player2HeroIconSprite;
            player2HeroIconImage.preserveAspect = true;
            player2HeroIconImage.color = Color.white;
            player2HeroIconImage.type = Image.Type.Simple;

            // The outer glow colour is fixed per player slot; any other PlayerList value leaves
            // the previous colour in place.
            switch(player){
                case PlayerList.Player1:
                    windowOuterGlowImage.color = new Color32(255,106,138,255);
                    break;
                case PlayerList.Player2:
                    windowOuterGlowImage.color = new Color32(76,188,255,255);
                    break;
                case PlayerList.Player3:
                    windowOuterGlowImage.color = new Color32(255,167,71,255);
                    break;
                case PlayerList.Player4:
                    windowOuterGlowImage.color = new Color32(56,246,217,255);
                    break;
            }

            _specifiedPortalButtonCount = specifiedPortalButtonCount;
            // The localized template receives the required count as its single format argument.
            windowTitleText.text = string.Format(_myLanguageManager.GetString("CharacterSelectionPanel_001"),_specifiedPortalButtonCount);

            // The toggle visibility is set last, after the required count is stored for the
            // confirm button checks.
            SetUpPortalToggles();
        }

        /// <summary>
        /// Each of the eleven toggle handlers below writes its own fixed index, 0 through 10, of
        /// the shared selection array. That index order must match the order of portalToggles and
        /// of the profile's unlock list. Every handler then rechecks the confirm button and plays
        /// the toggle sound.
        /// </summary>
        public void FlamePortalToggleIsClicked(bool newBool){
            myPlayerController.portalSelectionToggleArray[0] = newBool;

            UpdateConfirmButton();

            _myUISFXManager.AToggleIsClicked();
        }
        public void FelfirePortalToggleIsClicked(bool newBool){
            myPlayerController.portalSelectionToggleArray[1] = newBool;

            UpdateConfirmButton();

            _myUISFXManager.AToggleIsClicked();
        }
        public void AshPortalToggleIsClicked(bool newBool){
            myPlayerController.portalSelectionToggleArray[2] = newBool;

            UpdateConfirmButton();

            _myUISFXManager.AToggleIsClicked();
        }
        public void FrozenPortalToggleIsClicked(bool newBool){
            myPlayerController.portalSelectionToggleArray[3] = newBool;

            UpdateConfirmButton();

            _myUISFXManager.AToggleIsClicked();
        }
        public void BlizzardPortalToggleIsClicked(bool newBool){
            myPlayerController.portalSelectionToggleArray[4] = newBool;

            UpdateConfirmButton();

            _myUISFXManager.AToggleIsClicked();
        }
        public void AbsolutezeroPortalToggleIsClicked(bool newBool){
            myPlayerController.portalSelectionToggleArray[5] = newBool;

            UpdateConfirmButton();

            _myUISFXManager.AToggleIsClicked();
        }
        public void ElfPortalToggleIsClicked(bool newBool){
            myPlayerController.portalSelectionToggleArray[6] = newBool;

            UpdateConfirmButton();

            _myUISFXManager.AToggleIsClicked();
        }
        public void HurricanePortalToggleIsClicked(bool newBool){
            myPlayerController.portalSelectionToggleArray[7] = newBool;

            UpdateConfirmButton();

            _myUISFXManager.AToggleIsClicked();
        }
        public void PeacePortalToggleIsClicked(bool newBool){
            myPlayerController.portalSelectionToggleArray[8] = newBool;

            UpdateConfirmButton();

            _myUISFXManager.AToggleIsClicked();
        }
        public void FireMinionPortalToggleIsClicked(bool newBool){
            myPlayerController.portalSelectionToggleArray[9] = newBool;

            UpdateConfirmButton();

            _myUISFXManager.AToggleIsClicked();
        }
        public void LavaGolemPortalToggleIsClicked(bool newBool){
            // Last handler; index 10 is the highest slot written, so the selection array must hold
            // at least eleven entries.
            myPlayerController.portalSelectionToggleArray[10] = newBool;

            UpdateConfirmButton();

            _myUISFXManager.AToggleIsClicked();
        }

        void UpdateConfirmButton(){
            // Enabled only on an exact match: with 3 required, both 2 and 4 selected leave the
            // button disabled.
            if(myPlayerController.CheckSelectedPortalsNumber(_specifiedPortalButtonCount)){
                confirmButton.interactable = true;
            }else{
                confirmButton.interactable = false;
            }
        }
        public void ConfirmButtonIsClicked(){
            // Locks the selection so it cannot change after the server is told; only Awake makes
            // the toggles usable again.
            for(int x=0, y=portalToggles.Length; x<y; x++){
                portalToggles[x].interactable = false;
            }
            confirmButton.gameObject.SetActive(false);
            waitingForOthersTextGameObject.SetActive(true);

            // Sent after the UI is locked, so the server marks this slot done with the selection
            // shown on screen.
            myPlayerController.CmdCharacterSelectionDone();

            _myUISFXManager.AButtonIsClicked();
        }

        void SetUpPortalToggles(){
            // Each toggle's visibility follows the unlock flag at the same index, so the unlock
            // array must be at least as long as portalToggles. This only changes visibility and
            // leaves the selection array untouched.
            bool[] unlockHeroList = GameDataManager.singleton.currentPlayerProfile.charactersUnlocked;

            for(int x=0; x<portalToggles.Length; x++){
                if(unlockHeroList[x]){
                    portalToggles[x].gameObject.SetActive(true);
                }else{
                    portalToggles[x].gameObject.SetActive(false);
                }
            }
        }
    }
}
