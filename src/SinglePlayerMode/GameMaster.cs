/*
 * Runs one single-player match between a human controller in slot 0 and an AI controller in slot
 * 1, in either story mode or challenge mode. Awake loads mode data, creates both controllers and
 * starts an initialisation coroutine. After a network delay that coroutine finds the crystal
 * trees, assigns heroes and opens character selection, which is either timed or read from stage
 * data. StartGameCoroutine then assigns starting trees and starts a once-a-second countdown that
 * pays income and ends the match. RpcGameOver scores the result, stores rewards or stage progress
 * and disables the component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SinglePlayerMode
{
    public class GameMaster : MonoBehaviour
    {
        /// <summary>
        /// Its fade-out reveals the scene when selection starts, and its fade-in covers the scene
        /// before the menu scene is loaded.
        /// </summary>
        private SceneLoadingCanvasDisplay _mySceneLoadingCanvasDisplay;

        //when using controller script
        public int specifiedPortalButtonCount;

        /// <summary>
        /// Inspector value used in challenge mode; in story mode SetUpMasterData overwrites it from
        /// the difficulty config. It sets the countdown start and is the divisor in the challenge
        /// loss-penalty formula.
        /// </summary>
        public int maxGameTimeInSecond;
        public int maxCharacterSelectionTimeInSecond;
        /// <summary>
        /// Seconds that must pass in a challenge match before CheckValidityToSurrender can return
        /// true.
        /// </summary>
        public int minGameTime;
        /// <summary>
        /// Player starting crystals, used only in challenge mode; story mode reads its value from
        /// the difficulty config.
        /// </summary>
        public int startMagicalCrystal;
        public int crystalTreeProductRate;
        public int portalConsumeRate;

        public int maxNumberOfMagicalGirls;
        /// <summary>
        /// Fixed at 2 in Awake; every per-player array and loop is sized by it, with slot 0 for the
        /// player and slot 1 for the AI.
        /// </summary>
        private int _maxPlayersNumber;

        [HideInInspector]
        public BaseController[] baseControllers;

        [HideInInspector]
        public BaseController localPlayerBaseController;

        //setup these variables when instantiate heroes
        public Sprite[] heroIconSprites;
        /// <summary>
        /// Hero per controller slot, filled by SetUpHeroIndices; -1 means no hero, and RpcStartGame
        /// skips summoning for that slot.
        /// </summary>
        [HideInInspector]
        public int[] heroIndices;

        //referenced via index
        private CrystalTree[] _crystalTreeScripts;

        private HeadUpDisplay _myHeadUpDisplay;
        private CharacterSelectionPanelDisplay _myCharacterSelectionPanelDisplay;
        private GameOverPanelDisplay _myGameOverPanelDisplay;
        private HeroBlinkControlDisplay _myHeroBlinkControlDisplay;

        /// <summary>
        /// Seconds since RpcStartGame reset it to 0, advanced in FixedUpdate and compared against
        /// _nextSendMessageTime.
        /// </summary>
        private float _realGameTime;
        /// <summary>
        /// Shared by both countdowns: it holds selection seconds during character selection and
        /// match seconds after RpcStartGame. Scoring and surrender checks read the match value.
        /// </summary>
        private int _secondsLeft;

        /// <summary>
        /// Income is paid on every countdown tick where the remaining seconds are a multiple of
        /// this value.
        /// </summary>
        private const int MAGICAL_CRYSTAL_DELIVERY_RATE = 15;
        /// <summary>
        /// Seconds between rounds of main-target broadcasts.
        /// </summary>
        private const float CRYSTAL_TREE_MESSAGE_RATE = 5f;

        /// <summary>
        /// While true, CheckCrystalTreeCount ignores empty tree lists, so trees changing hands
        /// during setup cannot end the match.
        /// </summary>
        [HideInInspector]
        public bool gameInitializing = true;
        /// <summary>
        /// The large start value keeps FixedUpdate from broadcasting before RpcStartGame sets it to
        /// CRYSTAL_TREE_MESSAGE_RATE.
        /// </summary>
        private float _nextSendMessageTime = 100000f;

        //if we want a random layout of start cite, just need a crystal tree list!
        public List<CrystalTree> startCrystalTrees;
        /// <summary>
        /// Indexed directly by the story config's start tree indices, so its order must match that
        /// data.
        /// </summary>
        public CrystalTree[] mapCrystalTrees;

        //NetWork things!
        public BaseController AIControllerPrefab;
        /// <summary>
        /// Spawned into slot 0; later code casts slot 0 to PlayerController, so this prefab must
        /// carry that type.
        /// </summary>
        public BaseController playerControllerPrefab;

        //single player mode things
        private SinglePlayerDataManager _mySinglePlayerDataManager;
        private GameDataManager _myGameDataManager;
        private GameDifficulty _myGameDifficulty;

        private HelpPanelDisplay _myHelpPanelDisplay;

        /// <summary>
        /// Every branch tests only for story; any other value takes the challenge path.
        /// </summary>
        public GameMode gameMode;

        //if we are playing story mode 
        private StoryModeManager _myStoryModeManager;
        /// <summary>
        /// Stage index read from StoryModeManager; it selects the stage data, gates the help panel
        /// and the stage-4 unlock.
        /// </summary>
        private int _stageInt;
        private StoryModeData _myStoryModeData;
        private StoryModeDifficultyConfig _myStoryModeDifficultyConfig;
        /// <summary>
        /// Feature flags set by SetUpMasterData: taken from stage data in story mode and all true
        /// in challenge mode.
        /// </summary>
        private bool _useHero;

        //use character select, otherwise use fixed selection
        private bool _useCharacterSelect;

        private bool _usePortalUpgradeSell;
        private bool _useQuickPortalUpgradeSell;

        /// <summary>
        /// Set only by PlayerSurrender; in story mode it forces a loss result.
        /// </summary>
        private bool _isPlayerSurrender;

        //if we are playing challenge model
        private ChallengeModeManager _myChallengeModeManager;

        private ChallengeModeData _myChallengeModeData;

        public float realGameTime
        {
            get
            {
                return _realGameTime;
            }
        }

        public HeadUpDisplay myHeadUpDisplay
        {
            get
            {
                return _myHeadUpDisplay;
            }
        }

        public bool useHero
        {
            get
            {
                return _useHero;
            }
        }

        public bool usePortalUpgradeSell
        {
            get
            {
                return _usePortalUpgradeSell;
            }
        }

        public bool useQuickPortalUpgradeSell
        {
            get
            {
                return _useQuickPortalUpgradeSell;
            }
        }

        // Use this for initialization
        void Awake()
        {
            //set up array
            _maxPlayersNumber = 2;
            // Sized before InstantiateControllers writes both slots.
            baseControllers = new BaseController[_maxPlayersNumber];

            //setup all local variables
            _mySceneLoadingCanvasDisplay = SceneLoadingCanvasDisplay.singleton;
            // All four panels are components of the one tagged canvas. In challenge mode
            // ComputeGameResult casts the game-over panel to GameOverPanelDisplayForChallenge, so
            // that canvas must carry that subtype.
            _myHeadUpDisplay = GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<HeadUpDisplay>();
            _myCharacterSelectionPanelDisplay = GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<CharacterSelectionPanelDisplay>();
            _myGameOverPanelDisplay = GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<GameOverPanelDisplay>();
            _myHeroBlinkControlDisplay = GameObject.FindGameObjectWithTag("HeroBlinkControlCanvas").GetComponent<HeroBlinkControlDisplay>();

            gameInitializing = true;

            _mySinglePlayerDataManager = SinglePlayerDataManager.singleton;
            _myGameDataManager = GameDataManager.singleton;
            // The profile difficulty selects the story config and sets the AI start and income
            // bonuses in challenge mode.
            _myGameDifficulty = _myGameDataManager.currentPlayerProfile.gameDifficulty;

            // The help panel is only looked up in story mode, which is also the only mode in which
            // RpcStartGame opens it.
            if (gameMode == GameMode.story)
            {
                _myHelpPanelDisplay = GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<HelpPanelDisplay>();
            }

            // The order matters: the start-value getters used by InitGameCoroutine read the config
            // or challenge data that SetUpMasterData stores, and that coroutine needs the
            // controllers to exist.
            SetUpMasterData();
            InstantiateControllers();
            InitGame();
        }

        void FixedUpdate()
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed timestep. For example, once the
            // clock reaches 5.0 the broadcast round runs and the next is due at 10.0.
            _realGameTime += Time.deltaTime;
            if (_nextSendMessageTime <= _realGameTime)
            {
                //reduce number of messages
                MainTargetAssign();
                _nextSendMessageTime = _realGameTime + CRYSTAL_TREE_MESSAGE_RATE;
            }
        }

        /// <summary>
        /// Configures each controller by slot, waits for the network delay, then finds trees,
        /// assigns heroes and starts selection. Hero indices must exist before selection because
        /// the selection panel indexes heroIconSprites with them.
        /// </summary>
        IEnumerator InitGameCoroutine()
        {
            for (int i = 0; i < baseControllers.Length; i++)
            {
                if (baseControllers[i])
                {
                    baseControllers[i].RpcSetUpBaseController(i);

                    // The GetType comparison matches only the exact class, not subclasses.
                    if (baseControllers[i].GetType().Equals(typeof(PlayerController)))
                    {
                        //whether it is the first player or the second player
                        ((PlayerController)baseControllers[i]).RpcSetUpPlayerController(GetPlayerStartMagicalCrystal());
                    }
                    else if (baseControllers[i].GetType().Equals(typeof(AIController)))
                    {
                        //for AI
                        ((AIController)baseControllers[i]).RpcSetUpAIController(GetAIStartMagicalCrystal(), GetAIIncomeAdjustRate(), GetAIHeroRandomWeights());
                    }
                }
            }

            //network need time to setup
            yield return new WaitForSeconds(StaticVariables.networkDelayTime);
            RpcReferencesSetup();
            SetUpHeroIndices();
            RpcStartCharacterSelection();
        }

        /// <summary>
        /// Story mode takes fixed heroes from stage data, or -1 for both slots when heroes are off.
        /// Challenge mode lets each controller draw a random index. Each value is mirrored into the
        /// controller's myHeroIndex.
        /// </summary>
        void SetUpHeroIndices()
        {
            heroIndices = new int[_maxPlayersNumber];

            if (gameMode == GameMode.story)
            {
                if (_myStoryModeData.useHero)
                {
                    heroIndices[0] = _myStoryModeData.playerHeroIndex;
                    baseControllers[0].myHeroIndex = heroIndices[0];

                    heroIndices[1] = _myStoryModeData.aiHeroIndex;
                    baseControllers[1].myHeroIndex = heroIndices[1];
                }
                else
                {
                    heroIndices[0] = -1;
                    baseControllers[0].myHeroIndex = -1;

                    heroIndices[1] = -1;
                    baseControllers[1].myHeroIndex = -1;
                }
            }
            else
            {
                heroIndices[0] = baseControllers[0].GetARandomHeroIndex();
                baseControllers[0].myHeroIndex = heroIndices[0];

                heroIndices[1] = baseControllers[1].GetARandomHeroIndex();
                baseControllers[1].myHeroIndex = heroIndices[1];
            }
        }

        /// <summary>
        /// Slot 0 is always the human, so the local player is that controller.
        /// </summary>
        void GetLocalPlayerReference()
        {
            localPlayerBaseController = baseControllers[0];
        }

        /// <summary>
        /// Runs once a second during timed selection. When it reaches 0 it starts the game and
        /// stops its own repeat.
        /// </summary>
        void TimeCountDownForCharacterSelection()
        {
            _secondsLeft--;
            _myCharacterSelectionPanelDisplay.UpdateCountDownTimerText(_secondsLeft);

            if (_secondsLeft <= 0)
            {
                FinishCharacterSelection();
                CancelInvoke("TimeCountDownForCharacterSelection");
            }
        }

        /// <summary>
        /// Order matters: selection is closed and AI portals are set before start trees are
        /// assigned, and trees are owned before the camera setup and the match clock begin.
        /// </summary>
        IEnumerator StartGameCoroutine()
        {
            RpcCharacterSelectionFinished();
            SetUpStartCrystalTrees();
            ((PlayerController)localPlayerBaseController).RpcStartCameraSetup();
            RpcStartGame();
            yield return null;
        }

        /// <summary>
        /// Each tick lowers the clock. With a 300 second match, income is paid at 285, 270 and so
        /// on down to 15. At 1 second GameOver is queued via PreGameOver, 1.1 seconds in total, and
        /// at 0 the repeat stops.
        /// </summary>
        void TimeCountDown()
        {
            _secondsLeft--;
            _myHeadUpDisplay.UpdateCountDownTimerText(_secondsLeft);

            if (_secondsLeft > 1)
            {
                if (_secondsLeft % MAGICAL_CRYSTAL_DELIVERY_RATE == 0)
                {
                    RpcSendIncome();
                }
            }
            else if (_secondsLeft == 1)
            {
                Invoke("PreGameOver", 0.5f);
            }
            else
            {
                CancelInvoke("TimeCountDown");
            }
        }

        /// <summary>
        /// Broadcasts each tree's main target under an event name built from the tree's name,
        /// waiting 0.2 seconds after each broadcast to spread the messages out. Trees with no
        /// target, or targeting themselves, are skipped with no wait.
        /// </summary>
        IEnumerator MainTargetAssignCoroutine()
        {
            int cnt = 0;
            while (cnt < _crystalTreeScripts.Length)
            {
                if (_crystalTreeScripts[cnt].targetCrystalTree != null 
                    && _crystalTreeScripts[cnt].targetCrystalTree != _crystalTreeScripts[cnt].gameObject)
                {
                    Messenger.Broadcast<GameObject, PlayerList>(_crystalTreeScripts[cnt].name + " main target assign", 
                        _crystalTreeScripts[cnt].targetCrystalTree, _crystalTreeScripts[cnt].owner);
                    yield return new WaitForSeconds(0.2f);
                }
                cnt++;
            }
        }

        void GameOver()
        {
            RpcGameOver();
        }

        /// <summary>
        /// The third ShowGameResult argument is 1 for a win and -1 for a loss. Story mode reports
        /// progress to StoryModeManager only on a win. Challenge mode builds a moonlightstone award
        /// and reports win, tie or loss.
        /// </summary>
        void ComputeGameResult()
        {
            if (gameMode == GameMode.story)
            {
                if (_isPlayerSurrender)
                {
                    // A story surrender is always reported as a loss, whatever the tree counts
                    // are.
                    _myGameOverPanelDisplay.ShowGameResult(baseControllers[0].myCrystalTrees.Count,
                        baseControllers[1].myCrystalTrees.Count, -1);
                }
                else
                {
                    switch (_myStoryModeData.storyModeWinCondition)
                    {
                        case StoryModeWinCondition.occupyAllCrystalTrees:
                            if (baseControllers[1].myCrystalTrees.Count == 0)
                            {
                                //win!
                                _myStoryModeManager.WinAStage();
                                _myGameOverPanelDisplay.ShowGameResult(baseControllers[0].myCrystalTrees.Count,
                                    baseControllers[1].myCrystalTrees.Count, 1);

                            }
                            else
                            {
                                //lose!
                                _myGameOverPanelDisplay.ShowGameResult(baseControllers[0].myCrystalTrees.Count,
                                    baseControllers[1].myCrystalTrees.Count, -1);
                            }
                            break;
                        case StoryModeWinCondition.occupyMoreThanHalfCrystalTrees:
                            if (baseControllers[0].myCrystalTrees.Count > baseControllers[1].myCrystalTrees.Count)
                            {
                                //win!
                                _myStoryModeManager.WinAStage();
                                _myGameOverPanelDisplay.ShowGameResult(baseControllers[0].myCrystalTrees.Count,
                                    baseControllers[1].myCrystalTrees.Count, 1);

                            }
                            else
                            {
                                //lose!
                                _myGameOverPanelDisplay.ShowGameResult(baseControllers[0].myCrystalTrees.Count,
                                    baseControllers[1].myCrystalTrees.Count, -1);
                            }
                            break;
                        case StoryModeWinCondition.occupyAtLeastOneCrystalTree:
                            if (baseControllers[0].myCrystalTrees.Count == 0)
                            {
                                //lose!
                                _myGameOverPanelDisplay.ShowGameResult(baseControllers[0].myCrystalTrees.Count,
                                    baseControllers[1].myCrystalTrees.Count, -1);
                            }
                            else
                            {
                                //win!
                                _myStoryModeManager.WinAStage();
                                _myGameOverPanelDisplay.ShowGameResult(baseControllers[0].myCrystalTrees.Count,
                                    baseControllers[1].myCrystalTrees.Count, 1);
                            }

                            // Checked after the win or loss branch, and only under this win
                            // condition. It needs strictly more trees than the AI, not just one
                            // tree.
                            if (_stageInt == 4 &&
                                baseControllers[0].myCrystalTrees.Count > baseControllers[1].myCrystalTrees.Count)
                            {
                                _myGameDataManager.currentPlayerProfile.UnlockFireMinionAndLavaGolem();
                            }

                            break;
                        default:
                            Debug.LogError("There is something wrong!");
                            break;
                    }
                }
            }
            else
            {
                //challenge mode!
                int winnerInt = 0;
                int consumeMoonlightStoneCount = 0;
                bool isPerfectWin = false;

                // Challenge award steps are applied in a fixed order: base, outcome change, hero
                // change (wins only), bonus entry, badge doubling. For example, base 10 with a
                // perfect win gives 15; hero index 4 makes 45; an Add bonus of 2 makes 47; the
                // badge makes 94.
                BonusEntry challengeBonusEntry = _mySinglePlayerDataManager.GetABonusEntry();
                // Uses the AI slot's hero, not the player's.
                int challengeHeroIndex = heroIndices[1];
                bool doubleAwardBadge = ShopDataManager.singleton.myShopData.doubleAwardBadge;

                int challengeAwardMoonlightStone = _myChallengeModeData.moonlightStoneBaseAward;

                if (baseControllers[0].myCrystalTrees.Count > baseControllers[1].myCrystalTrees.Count)
                {
                    winnerInt = 1;
                    if (baseControllers[1].myCrystalTrees.Count == 0)
                    {
                        isPerfectWin = true;
                        challengeAwardMoonlightStone += 5;
                    }
                }
                else if (baseControllers[0].myCrystalTrees.Count == baseControllers[1].myCrystalTrees.Count)
                {
                    winnerInt = 0;
                    // A tie halves the base, rounding up: 7 becomes 4.
                    challengeAwardMoonlightStone = (challengeAwardMoonlightStone + 1) / 2;
                }
                else
                {
                    winnerInt = -1;
                    // The penalty is integer division applied from left to right. With base 9, max
                    // 300 and 0 seconds left: 9*(200+0)/300 = 6, so the award is 3. With 150
                    // seconds left: 9*(200+50)/300 = 7, so the award is 2.
                    consumeMoonlightStoneCount = _myChallengeModeData.moonlightStoneBaseAward
                        * (maxGameTimeInSecond * 2 / 3 + _secondsLeft / 3) / maxGameTimeInSecond;
                    challengeAwardMoonlightStone -= consumeMoonlightStoneCount;
                }

                if (winnerInt == 1)
                {
                    switch (challengeHeroIndex)
                    {
                        case 0:
                            challengeAwardMoonlightStone++;
                            break;
                        case 1:
                            challengeAwardMoonlightStone++;
                            break;
                        case 2:
                            challengeAwardMoonlightStone += 3;
                            break;
                        case 3:
                            challengeAwardMoonlightStone += 5;
                            break;
                        case 4:
                            challengeAwardMoonlightStone *= 3;
                            break;
                        default:
                            Debug.LogError("There is something wrong!");
                            break;
                    }
                }

                if (challengeBonusEntry.bonusType == BonusType.Add)
                {
                    challengeAwardMoonlightStone += challengeBonusEntry.bonusInt;
                }
                else
                {
                    // Any bonus type other than Add multiplies the running award.
                    challengeAwardMoonlightStone *= challengeBonusEntry.bonusInt;
                }

                if (doubleAwardBadge)
                {
                    challengeAwardMoonlightStone *= 2;
                }

                ((GameOverPanelDisplayForChallenge)_myGameOverPanelDisplay).SetUpGameOverPanel(baseControllers[0].myCrystalTrees.Count,
                    baseControllers[1].myCrystalTrees.Count, winnerInt, _myChallengeModeData.difficultyLevel, _myChallengeModeData.moonlightStoneBaseAward,
                    consumeMoonlightStoneCount, isPerfectWin, challengeHeroIndex, challengeBonusEntry, doubleAwardBadge,
                    challengeAwardMoonlightStone);

                // Stage and daily records are updated after the panel is built; the award is
                // credited to game data in every outcome, including a loss.
                if (winnerInt == 1)
                {
                    _myChallengeModeManager.WinAChallenge(isPerfectWin);
                    DailyAwardManager.singleton.myDailyAwardData.WinAChallenge(challengeAwardMoonlightStone);
                }
                else if (winnerInt == 0)
                {
                    _myChallengeModeManager.TieAChallenge();
                }
                else
                {
                    _myChallengeModeManager.LoseAChallenge();
                }

                _myGameDataManager.myGameData.GetMoonlightStoneFromChallenge(challengeAwardMoonlightStone);
            }
        }

        void FadeInSceneLoadingScreen()
        {
            _mySceneLoadingCanvasDisplay.FadeIn();
        }

        //public method

        public void InitGame()
        {
            StartCoroutine(InitGameCoroutine());
        }

        public void FinishCharacterSelection()
        {
            StartCoroutine(StartGameCoroutine());
        }

        /// <summary>
        /// check crystal tree count for all players
        /// if there is any player whose crystal tree count is 0
        /// call GameOver
        /// </summary>
        public void CheckCrystalTreeCount()
        {
            // Trees can change hands during setup without ending the match.
            if (gameInitializing)
            {
                return;
            }

            // The break ensures one check queues at most one PreGameOver.
            for (int bci = 0; bci < _maxPlayersNumber; bci++)
            {
                if (baseControllers[bci])
                {
                    if (baseControllers[bci].myCrystalTrees.Count == 0)
                    {
                        PreGameOver();
                        break;
                    }
                }
            }
        }

        public void MainTargetAssign()
        {
            StartCoroutine(MainTargetAssignCoroutine());
        }

        public void PlayerSurrender()
        {
            // The flag is set before the delayed GameOver so ComputeGameResult can see it.
            _isPlayerSurrender = true;
            PreGameOver();
        }

        void PreGameOver()
        {
            //wait for the last UI to fade in
            Invoke("GameOver", 0.6f);
        }

        /// <summary>
        /// Story mode always allows surrender. In challenge mode, enough time must have passed:
        /// with max 300, min 60 and 250 seconds left, 50 elapsed is too few. The local player must
        /// also hold strictly fewer trees than the top count, so a leader or a tied leader cannot
        /// surrender.
        /// </summary>
        public bool CheckValidityToSurrender()
        {
            if (gameMode == GameMode.story)
            {
                return true;
            }

            if (maxGameTimeInSecond - _secondsLeft < minGameTime)
            {
                return false;
            }

            int maxCrystalTreeCount = baseControllers[0].myCrystalTrees.Count;

            for (int i = 0; i < _maxPlayersNumber; i++)
            {
                if (baseControllers[i]
                    && baseControllers[i].myCrystalTrees.Count > maxCrystalTreeCount)
                {
                    maxCrystalTreeCount = baseControllers[i].myCrystalTrees.Count;
                }
            }

            if (localPlayerBaseController.myCrystalTrees.Count == maxCrystalTreeCount)
            {
                return false;
            }

            return true;
        }

        public void UpdateCrystalTreeCountsTexts()
        {
            // Assumes both slots are filled, player count first.
            _myHeadUpDisplay.UpdatePlayerCrystalTreeCountTexts(baseControllers[0].myCrystalTrees.Count, baseControllers[1].myCrystalTrees.Count);
        }

        //rpc methods

        void RpcReferencesSetup()
        {
            // Every tagged tree is given this GameMaster via Init before any tree script is used
            // through _crystalTreeScripts.
            GameObject[] gameObjects = GameObject.FindGameObjectsWithTag("CrystalTree");
            _crystalTreeScripts = new CrystalTree[gameObjects.Length];

            for (int index = 0; index < gameObjects.Length; index++)
            {
                _crystalTreeScripts[index] = gameObjects[index].GetComponent<CrystalTree>();
                _crystalTreeScripts[index].Init(this);
            }
        }

        void RpcStartCharacterSelection()
        {
            // Both flags must be true for the timed selection screen; otherwise portal choices
            // come from stage data.
            if (_useHero && _useCharacterSelect)
            {
                CharacterSelectionByPlayer();
            }
            else
            {
                CharacterSelectionFromXml();
            }
        }

        /// <summary>
        /// Ends whichever selection path ran, then sets AI portals and opens the HUD.
        /// </summary>
        void RpcCharacterSelectionFinished()
        {
            if (_useHero && _useCharacterSelect)
            {
                FinishCharacterSelectionByPlayer();
            }
            else
            {
                FinishCharacterSelectionFromXml();
            }

            SetUpAIPortals();
            OpenHUDPanel();
        }

        void RpcStartGame()
        {
            // Clearing gameInitializing here lets CheckCrystalTreeCount end the match from now on,
            // and scheduling the first broadcast 5 seconds out arms the FixedUpdate timer.
            _realGameTime = 0;
            gameInitializing = false;
            _nextSendMessageTime = CRYSTAL_TREE_MESSAGE_RATE;

            _secondsLeft = maxGameTimeInSecond;
            _myHeadUpDisplay.UpdateCountDownTimerText(_secondsLeft);
            // The first tick comes one second after the timer text shows the full time.
            InvokeRepeating("TimeCountDown", 1f, 1);

            if(_useHero)
            {
                for (int i = 0; i < _maxPlayersNumber; i++)
                {
                    if (heroIndices[i] != -1)
                    {
                        baseControllers[i].CmdSummonHero();
                    }
                }
            }
            
            //we let AI make the first move of portal!
            ((AIController)baseControllers[1]).GameJustStarted();

            if (gameMode == GameMode.story)
            {
                // Progress at or below the current stage index is treated as a first play, so the
                // help panel opens.
                if (_myGameDataManager.currentPlayerProfile.singlePlayerProgress <= _stageInt)
                {
                    //first time to play this stage
                    _myHelpPanelDisplay.OpenHelpPanel();
                }
            }
        }

        /// <summary>
        /// Every slot is called without a null check, so both controllers must exist.
        /// </summary>
        void RpcSendIncome()
        {
            for (int i = 0; i < _maxPlayersNumber; i++)
            {
                baseControllers[i].GetIncome();
            }
        }
        
        /// <summary>
        /// The "Game Over" broadcast lets listeners stop their own timers before scoring.
        /// CancelInvoke then drops all pending timers, including a second queued GameOver, and
        /// disabling the component stops FixedUpdate.
        /// </summary>
        void RpcGameOver()
        {
            Messenger.Broadcast("Game Over");
            ComputeGameResult();

            CancelInvoke();
            StopAllCoroutines();

            enabled = false;
        }

        /// <summary>
        /// Must run before anything that reads the stage config, challenge data or feature flags.
        /// An unknown difficulty logs an error and falls back to the normal config.
        /// </summary>
        void SetUpMasterData()
        {
            if (gameMode == GameMode.story)
            {
                _myStoryModeManager = StoryModeManager.singleton;
                _stageInt = _myStoryModeManager.stageInt;

                _myStoryModeData = _mySinglePlayerDataManager.storyModeDataArray[_stageInt];
                switch (_myGameDifficulty)
                {
                    case GameDifficulty.easy:
                        _myStoryModeDifficultyConfig = _myStoryModeData.easyConfig;
                        break;
                    case GameDifficulty.normal:
                        _myStoryModeDifficultyConfig = _myStoryModeData.normalConfig;
                        break;
                    case GameDifficulty.hard:
                        _myStoryModeDifficultyConfig = _myStoryModeData.hardConfig;
                        break;
                    default:
                        Debug.LogError("There is something wrong!");
                        _myStoryModeDifficultyConfig = _myStoryModeData.normalConfig;
                        break;
                }

                maxGameTimeInSecond = _myStoryModeDifficultyConfig.maxGameTimeInSecond;

                _useHero = _myStoryModeData.useHero;
                _useCharacterSelect = _myStoryModeData.useCharacterSelect;
                _usePortalUpgradeSell = _myStoryModeData.usePortalUpgradeSell;
                _useQuickPortalUpgradeSell = _myStoryModeData.useQuickPortalUpgradeSell;
            }
            else
            {
                _myChallengeModeManager = ChallengeModeManager.singleton;
                // Challenge data is chosen by ChallengeModeManager's difficultyLevel, not by the
                // profile difficulty used for AI bonuses.
                _myChallengeModeData = _mySinglePlayerDataManager.challengeModeDataArray[_myChallengeModeManager.difficultyLevel];

                _useHero = true;
                _useCharacterSelect = true;
                _usePortalUpgradeSell = true;
                _useQuickPortalUpgradeSell = true;
            }
        }

        /// <summary>
        /// Both controllers are spawned at the origin; slot order fixes who is player and who is AI
        /// everywhere else.
        /// </summary>
        void InstantiateControllers()
        {
            baseControllers[0] = Instantiate(playerControllerPrefab, Vector3.zero, Quaternion.identity);
            baseControllers[1] = Instantiate(AIControllerPrefab, Vector3.zero, Quaternion.identity);
        }

        int GetPlayerStartMagicalCrystal()
        {
            if (gameMode == GameMode.story)
            {
                return _myStoryModeDifficultyConfig.playerStartMagicalCrystal;
            }
            else
            {
                return startMagicalCrystal;
            }
        }

        int GetAIStartMagicalCrystal()
        {
            if (gameMode == GameMode.story)
            {
                return _myStoryModeDifficultyConfig.aiStartMagicalCrystal;
            }
            else
            {
                switch (_myGameDifficulty)
                {
                    case GameDifficulty.easy:
                        return _myChallengeModeData.aiStartMagicalCrystal;
                    case GameDifficulty.normal:
                        // In challenge mode the profile difficulty adds 0, 50 or 100 to the AI
                        // start crystals.
                        return _myChallengeModeData.aiStartMagicalCrystal + 50;
                    case GameDifficulty.hard:
                        return _myChallengeModeData.aiStartMagicalCrystal + 100;
                    default:
                        Debug.LogError("There is something wrong!");
                        return _myChallengeModeData.aiStartMagicalCrystal;
                }
            }
        }

        int GetAIIncomeAdjustRate()
        {
            if (gameMode == GameMode.story)
            {
                return _myStoryModeDifficultyConfig.aiIncomeAdjustRate;
            }
            else
            {
                switch (_myGameDifficulty)
                {
                    case GameDifficulty.easy:
                        return _myChallengeModeData.aiIncomeAdjustRate;
                    case GameDifficulty.normal:
                        // In challenge mode the profile difficulty adds 0, 5 or 10 to the AI
                        // income adjust rate.
                        return _myChallengeModeData.aiIncomeAdjustRate + 5;
                    case GameDifficulty.hard:
                        return _myChallengeModeData.aiIncomeAdjustRate + 10;
                    default:
                        Debug.LogError("There is something wrong!");
                        return _myChallengeModeData.aiIncomeAdjustRate;
                }
            }
        }

        /// <summary>
        /// only used for challenge mode AI
        /// </summary>
        /// <returns></returns>
        int[] GetAIHeroRandomWeights()
        {
            if (gameMode == GameMode.story)
            {
                return null;
            }
            else
            {
                return _myChallengeModeData.aiHeroRandomWeights;
            }
        }

        /// <summary>
        /// Shows both hero icons and the blink buttons, then starts a one-second countdown from
        /// maxCharacterSelectionTimeInSecond. The game starts when that countdown hits 0, or
        /// earlier if FinishCharacterSelection is called.
        /// </summary>
        void CharacterSelectionByPlayer()
        {
            _mySceneLoadingCanvasDisplay.FadeOut();

            GetLocalPlayerReference();

            //although _maxPlayerNumber is hardcoded to 2
            _myCharacterSelectionPanelDisplay.SetUpCharacterSelectionPanel(heroIconSprites[heroIndices[0]],
                heroIconSprites[heroIndices[1]], localPlayerBaseController.player, specifiedPortalButtonCount);

            //set up blink button
            _myHeroBlinkControlDisplay.SetUpHeroBlinkButtons(localPlayerBaseController.player);

            //show extra panel
            _secondsLeft = maxCharacterSelectionTimeInSecond;
            _myCharacterSelectionPanelDisplay.UpdateCountDownTimerText(_secondsLeft);
            InvokeRepeating("TimeCountDownForCharacterSelection", 1f, 1);
            _myCharacterSelectionPanelDisplay.OpenCharacterSelectionPanel();
        }

        void CharacterSelectionFromXml()
        {
            _mySceneLoadingCanvasDisplay.FadeOut();

            GetLocalPlayerReference();

            // Copies exactly the stage data's length of portal toggles, so the controller's array
            // must be at least that long.
            System.Array.Copy(_myStoryModeData.playerPortalSelection,
                baseControllers[0].portalSelectionToggleArray, _myStoryModeData.playerPortalSelection.Length);

            if (_myStoryModeData.useHero)
            {
                _myHeroBlinkControlDisplay.SetUpHeroBlinkButtons(localPlayerBaseController.player);
            }
            else
            {
                _myHeroBlinkControlDisplay.CloseHeroBlinkControlPanel();
            }

            // There is no timer on this path: the game starts straight away.
            StartCoroutine(StartGameCoroutine());
        }

        /// <summary>
        /// Cancelling the countdown here lets an early FinishCharacterSelection stop the timer
        /// before it calls FinishCharacterSelection a second time.
        /// </summary>
        void FinishCharacterSelectionByPlayer()
        {
            //regulate players' decision
            if (localPlayerBaseController.GetType().Equals(typeof(PlayerController)))
            {
                (localPlayerBaseController as PlayerController).ForceSelectedPortalsNumberToSpecified(specifiedPortalButtonCount);
                (localPlayerBaseController as PlayerController).SetUpPortalButtonPanel();
            }

            CancelInvoke("TimeCountDownForCharacterSelection");

            _myCharacterSelectionPanelDisplay.CloseCharacterSelectionPanel();
        }

        void FinishCharacterSelectionFromXml()
        {
            if (localPlayerBaseController.GetType().Equals(typeof(PlayerController)))
            {
                (localPlayerBaseController as PlayerController).SetUpPortalButtonPanel();
            }
        }

        /// <summary>
        /// In story mode the AI portal toggles are copied from stage data and turned into indices.
        /// In challenge mode the AI draws a random portal set of the configured size from the
        /// candidate list.
        /// </summary>
        void SetUpAIPortals()
        {
            if (gameMode == GameMode.story)
            {
                System.Array.Copy(_myStoryModeData.aiPortalSelection,
                    baseControllers[1].portalSelectionToggleArray, _myStoryModeData.aiPortalSelection.Length);
                ((AIController)baseControllers[1]).InitPortalIndices();
            }
            else
            {
                //set up random ai!
                ((AIController)baseControllers[1]).GenerateRandomPortalIndices(_myChallengeModeData.aiCharacterCount,
                    _myChallengeModeData.aiCharacterCandidateIndices);
            }
        }

        void OpenHUDPanel()
        {
            if (_useHero)
            {
                _myHeadUpDisplay.EnableHeroToggle();
            }
            else
            {
                _myHeadUpDisplay.DisableHeroToggle();
            }

            _myHeadUpDisplay.OpenHUDPanel();
        }

        /// <summary>
        /// set up start crystal trees based on game mode (story or challenge)
        /// </summary>
        void SetUpStartCrystalTrees()
        {
            // Story mode assigns fixed tree indices from the difficulty config into
            // mapCrystalTrees, player trees first, then AI trees.
            if (gameMode == GameMode.story)
            {
                int tempLength = _myStoryModeDifficultyConfig.playerStartCrystalTreeIndices.Length;

                for (int i = 0; i < tempLength; i++)
                {
                    mapCrystalTrees[_myStoryModeDifficultyConfig.playerStartCrystalTreeIndices[i]].RpcOnOwnerChange((int)PlayerList.Player);
                }

                tempLength = _myStoryModeDifficultyConfig.aiStartCrystalTreeIndices.Length;

                for (int i = 0; i < tempLength; i++)
                {
                    mapCrystalTrees[_myStoryModeDifficultyConfig.aiStartCrystalTreeIndices[i]].RpcOnOwnerChange((int)PlayerList.AI);
                }
            }
            else
            {
                //random set up start positions for challenge mode
                CrystalTree tempCrystalTree;

                //player start position
                int randIndex = UnityEngine.Random.Range(0, startCrystalTrees.Count);
                tempCrystalTree = startCrystalTrees[randIndex];
                tempCrystalTree.RpcOnOwnerChange((int)PlayerList.Player);

                for (int i = 0; i < 8; i++)
                {
                    if (tempCrystalTree.targetCrystalTrees[i])
                    {
                        startCrystalTrees.Remove(tempCrystalTree.targetCrystalTrees[i]);
                    }
                }

                startCrystalTrees.Remove(tempCrystalTree);

                //AI start position
                int aiStartCrystalTreeCount = Mathf.Min(_myChallengeModeData.aiStartCrystalTreeCount, startCrystalTrees.Count);
                for(int i = 0; i < aiStartCrystalTreeCount; i++)
                {
                    randIndex = UnityEngine.Random.Range(0, startCrystalTrees.Count);
                    tempCrystalTree = startCrystalTrees[randIndex];
                    tempCrystalTree.RpcOnOwnerChange((int)PlayerList.AI);

                    startCrystalTrees.Remove(tempCrystalTree);
                }
            }
        }

        void BackToSinglePlayerMenuScene()
        {
            SceneManager.LoadScene("Menu_Single_Player");
        }

        //button response
        public void GameOverConfirmed()
        {
            FadeInSceneLoadingScreen();
            // Waits out the fade-in so the scene switch happens behind the loading screen.
            Invoke("BackToSinglePlayerMenuScene", _mySceneLoadingCanvasDisplay.fadeInDuration);
        }
    }
}
