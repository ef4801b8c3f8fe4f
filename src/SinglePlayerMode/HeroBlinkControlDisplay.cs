/*
 * Shows a panel with one button per crystal tree, tinted for the local player and visible only for
 * trees that player owns. Presses are counted across pointers and timed, and a release counts as a
 * click only if the last pointer lifts within 0.25 seconds. A click either forwards the chosen
 * tree to the player controller and closes the panel, or, for index -1, pops up a localized
 * message.
 */
using SinglePlayerMode;
using UnityEngine.Events;
using UnityEngine;
using UnityEngine.UI;

namespace SinglePlayerMode
{
    public class HeroBlinkControlDisplay : MonoBehaviour {
        /// <summary>
        /// Index-aligned with crystalTreesArray: button i belongs to tree i, and both arrays are
        /// read with the same index.
        /// </summary>
        public CrystalTree[] crystalTreesArray;
        public GameObject[] crystalTreeButtonGameObjectsArray;

        public GameObject HeroBlinkControlPanelGameObject;

        private ModalPanelDisplay _myModalPanelDisplay;

#region Input Control
        /// <summary>
        /// Pointer state shared by the down and up handlers; _timer grows only while _isPressing is
        /// set.
        /// </summary>
        bool _isPressing;
        int _pointerCount;
        float _timer;

        void Update()
        {
            if (_isPressing)
            {
                _timer += Time.deltaTime;
            }
        }
#endregion

        [HideInInspector]
        public PlayerController myPlayerController;

        /// <summary>
        /// Tints every button with one colour per player at alpha 150, and an unknown player leaves
        /// the tints unchanged. The panel always ends up closed.
        /// </summary>
        public void SetUpHeroBlinkButtons(PlayerList player)
        {
            _myModalPanelDisplay = ModalPanelDisplay.singleton;


            switch (player)
            {
                case PlayerList.Player1:
                    for (int i = 0, maxLength = crystalTreeButtonGameObjectsArray.Length; i < maxLength;i++)
                    {
                        crystalTreeButtonGameObjectsArray[i].GetComponentInChildren<Image>().color = new Color32(255, 106, 138, 150);
                    }                    
                    break;
                case PlayerList.Player2:
                    for (int i = 0, maxLength = crystalTreeButtonGameObjectsArray.Length; i < maxLength; i++)
                    {
                        crystalTreeButtonGameObjectsArray[i].GetComponentInChildren<Image>().color = new Color32(76, 188, 255, 150);
                    }
                    break;
                case PlayerList.Player3:
                    for (int i = 0, maxLength = crystalTreeButtonGameObjectsArray.Length; i < maxLength; i++)
                    {
                        crystalTreeButtonGameObjectsArray[i].GetComponentInChildren<Image>().color = new Color32(255, 167, 71, 150);
                    }
                    break;
                case PlayerList.Player4:
                    for (int i = 0, maxLength = crystalTreeButtonGameObjectsArray.Length; i < maxLength; i++)
                    {
                        crystalTreeButtonGameObjectsArray[i].GetComponentInChildren<Image>().color = new Color32(56, 246, 217, 150);
                    }
                    break;
                default:

                    break;
            }


            CloseHeroBlinkControlPanel();
        }

        public void OpenHeroBlinkControlPanel()
        {
            HeroBlinkControlPanelGameObject.SetActive(true);
            UpdateHeroBlinkButtons();
        }

        public void CloseHeroBlinkControlPanel()
        {
            HeroBlinkControlPanelGameObject.SetActive(false); 
        }

        /// <summary>
        /// Shows the button for each tree the local player owns and hides the rest;
        /// myPlayerController must be set first.
        /// </summary>
        public void UpdateHeroBlinkButtons()
        {
            for (int i = 0, maxLength = crystalTreesArray.Length; i < maxLength;i++)
            {
                if(crystalTreesArray[i].owner == myPlayerController.player)
                {
                    crystalTreeButtonGameObjectsArray[i].SetActive(true);
                }
                else
                {
                    crystalTreeButtonGameObjectsArray[i].SetActive(false);
                }
            }
        }

        public void APointerIsDown()
        {
            _isPressing = true;
            _pointerCount++;
        }

        /// <summary>
        /// Only the release of the last held pointer decides, and it uses the index passed with
        /// that release. For example, one press released after 0.1 seconds counts as a click, while
        /// a 0.4-second hold only resets the timer. With two fingers down, the first release only
        /// lowers the count.
        /// </summary>
        public void APointerIsUp(int index)
        {
            _pointerCount--;

            if (_pointerCount == 0)
            {
                if (_timer < 0.25f)
                {
                    AHeroBlinkButtonIsClicked(index);
                }
  
                _isPressing = false;
                _timer = 0;
            }        
        }

        public void AHeroBlinkButtonIsClicked(int index)
        {
            // Index -1 shows the information pop-up instead of choosing a tree, and its confirm
            // action just closes the modal.
            if(index == -1)
            {
                _myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails { question = LanguageManager.singleton.GetString("HeroBlinkControl_001"), confirmAction = CloseModalPanel });
            }            
            else
            {
                myPlayerController.AHeroBlinkButtonIsClicked(crystalTreesArray[index]);
                CloseHeroBlinkControlPanel();
            }            
        }

        private void CloseModalPanel()
        {
            _myModalPanelDisplay.modalPanelController.ClosePanel();
        }
    }
}
