/*
 * Lets the player pick one of their own crystal trees as a hero blink target. Setup tints every
 * tree button with the player's colour and hides the panel. Opening shows only the buttons whose
 * tree the player owns. Presses are timed from pointer down to pointer up: a release before 0.25
 * seconds counts as a click and goes to the player controller, and a longer hold does nothing.
 * Index -1 shows a localized modal instead.
 */
using UnityEngine;
using UnityEngine.UI;

namespace MultiplayerMode
{
    public class HeroBlinkControlDisplay : MonoBehaviour
    {

        /// <summary>
        /// Parallel arrays: button i belongs to tree i, so the button array needs at least as many
        /// entries as the tree array.
        /// </summary>
        public CrystalTree[] crystalTreesArray;
        public GameObject[] crystalTreeButtonGameObjectsArray;

        public GameObject HeroBlinkControlPanelGameObject;

        ModalPanelDisplay _myModalPanelDisplay;

        bool _isPressing;

        /// <summary>
        /// Counts pointers currently down. A press ends only when this returns to zero, so several
        /// touches count as one press timed from the first down.
        /// </summary>
        int _pointerCount;

        /// <summary>
        /// Grows by frame time in Update while pressing, and is reset when the last pointer lifts.
        /// </summary>
        float _timer;

        [HideInInspector]
        public PlayerController myPlayerController;

        void Update()
        {
            if (_isPressing)
            {
                _timer += Time.deltaTime;
            }
        }

        public void SetUpHeroBlinkButtons(PlayerList player)
        {
            _myModalPanelDisplay = ModalPanelDisplay.singleton;
            switch (player)
            {
                case PlayerList.Player1:
                    for (int i = 0, l = crystalTreeButtonGameObjectsArray.Length; i < l; i++)
                    {
                        // Alpha 150 of 255 keeps the buttons partly see-through. Player values
                        // outside the four cases keep their current colours.
                        crystalTreeButtonGameObjectsArray[i].GetComponentInChildren<Image>().color = new Color32(255, 106, 138, 150);
                    }
                    break;
                case PlayerList.Player2:
                    for (int i = 0, l = crystalTreeButtonGameObjectsArray.Length; i < l; i++)
                    {
                        crystalTreeButtonGameObjectsArray[i].GetComponentInChildren<Image>().color = new Color32(76, 188, 255, 150);
                    }
                    break;
                case PlayerList.Player3:
                    for (int i = 0, l = crystalTreeButtonGameObjectsArray.Length; i < l; i++)
                    {
                        crystalTreeButtonGameObjectsArray[i].GetComponentInChildren<Image>().color = new Color32(255, 167, 71, 150);
                    }
                    break;
                case PlayerList.Player4:
                    for (int i = 0, l = crystalTreeButtonGameObjectsArray.Length; i < l; i++)
                    {
                        crystalTreeButtonGameObjectsArray[i].GetComponentInChildren<Image>().color = new Color32(56, 246, 217, 150);
                    }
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

        public void UpdateHeroBlinkButtons()
        {
            for (int i = 0, l = crystalTreesArray.Length; i < l; i++)
            {
                // Ownership is checked each time the panel opens, so the buttons follow trees won
                // or lost since then.
                if ((crystalTreesArray[i].owner) == myPlayerController.player)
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

        public void APointerIsUp(int index)
        {
            _pointerCount--;

            if (_pointerCount == 0)
            {
                //The least time for press A fully healed crystal tree is 0.25s, so AHeroBlinkButtonIsClicked if press time is less than 0.25
                //Hold Button to cancel Hero Blink.
                if (_timer < 0.25f)
                {
                    // For example, a release after 0.1 seconds selects the tree, while one after
                    // 0.4 seconds does nothing.
                    AHeroBlinkButtonIsClicked(index);
                }

                _isPressing = false;
                _timer = 0;
            }

        }

        public void AHeroBlinkButtonIsClicked(int index)
        {
            // Index -1 never touches crystalTreesArray; it shows a modal whose confirm action only
            // closes that modal.
            if (index == -1)
            {
                _myModalPanelDisplay.PopUpModalPanel(new ModalPanelDetails
                {
                    question = LanguageManager.singleton.GetString("HeroBlinkControl_001"),
                    confirmAction = CloseModalPanel
                });
            }
            else
            {
                // The panel closes only after the blink request is forwarded.
                myPlayerController.AHeroBlinkButtonIsClicked(crystalTreesArray[index]);
                CloseHeroBlinkControlPanel();
            }
        }

        void CloseModalPanel()
        {
            _myModalPanelDisplay.modalPanelController.ClosePanel();
        }
    }
}
