/*
 * Runs one networked match from setup to shutdown, on the server and on every client: setup, a
 * timed character selection, the timed game, then game over. The server moves between phases with
 * coroutines that wait StaticVariables.networkDelayTime between ClientRpc calls, so each client
 * has what a later call needs before that call arrives. baseControllers, indexed by lobby slot, is
 * the shared state most methods read. During play each client ticks its own countdown once a
 * second, and the server resyncs it, sends income and schedules game over. At game over each
 * client shows its result and fades in the loading screen, and the server stops the host.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Networking;

namespace MultiplayerMode
{
	public class GameMaster : NetworkBehaviour
	{
		/// <summary>
		/// Taken from NetworkManager.singleton in Awake; gives maxPlayers, lobbySlots and the two
		/// disconnect flags set in RpcGameOver.
		/// </summary>
		private NorvinixNetworkLobbyManager _myNetworkLobbyManager;
		private SceneLoadingCanvasDisplay _mySceneLoadingCanvasDisplay;

		public int specifiedPortalButtonCount;

		public int maxGameTimeInSecond;
		public int maxCharacterSelectionTimeInSecond;
		/// <summary>
		/// CheckValidityToSurrender counts elapsed time as maxGameTimeInSecond minus _secondsLeft;
		/// e.g. 300 and 250 left gives 50, so a minGameTime of 60 refuses.
		/// </summary>
		public int minGameTime; // if player GG after this time it counts.

		public int startMagicalCrystal;
		public int crystalTreeProductRate;
		public int portalConsumeRate;
		public int maxNumberOfMagicalGirls;

		/// <summary>
		/// Stays true from Awake until RpcStartGame; while true, CheckCrystalTreeCount ignores
		/// players with no trees yet.
		/// </summary>
		[HideInInspector]
		public bool gameInitializing = true;

		private int _maxPlayersNumber;
		/// <summary>
		/// Seconds from RpcGameOver until the server stops the host; the fade-in starts
		/// fadeInDuration earlier so it ends at that moment.
		/// </summary>
		private float _checkGameResultTime = 5.0f;

		/// <summary>
		/// Set so high that FixedUpdate never calls MainTargetAssign before RpcStartGame lowers it
		/// to CRYSTAL_TREE_MESSAGE_RATE.
		/// </summary>
		private float _nextSendMessageTime = 100000;
		/// <summary>
		/// TimeCountDown tests the seconds left against these two rates with modulo; e.g. 15 left
		/// is a multiple of both, so income and a timer sync are both sent.
		/// </summary>
		private const int SYNC_TIMER_RATE = 5;
		private const int MAGICAL_CRYSTAL_DELIVERY_RATE = 15;
		private const float CRYSTAL_TREE_MESSAGE_RATE = 5.0f;
		private const int CRYSTAL_TREE_DIRECTIONS = 8;

		[HideInInspector]
		public BaseController[] baseControllers;
		[HideInInspector]
		public bool[] sceneLoadedFlags;
		
		[HideInInspector]
		public BaseController localPlayerBaseController;

		public Sprite[] heroIconSprites;
		[HideInInspector]
		public int[] heroIndices;

		private CrystalTree[] _crystalTreeScripts;
		/// <summary>
		/// Pool of start trees; StartGameCoroutine takes out each chosen tree and its neighbours,
		/// so a later player can't start on them.
		/// </summary>
		public System.Collections.Generic.List<CrystalTree> startCrystalTrees;

		private HeadUpDisplay _myHeadUpDisplay;
		private CharacterSelectionPanelDisplay _myCharacterSelectionPanelDisplay;
		private GameOverPanelDisplay _myGameOverPanelDisplay;
		private HeroBlinkControlDisplay _myHeroBlinkControlDisplay;

		private float _realGameTime;
		private int _secondsLeft;

		public float realGameTime{
			get{
				return _realGameTime;
			}
		}

		public HeadUpDisplay myHeadUpDisplay{
			get{
				return _myHeadUpDisplay;
			}
		}

		void Awake ()
		{
			// Cleared here; RpcGameOver sets it, along with isNormalDisconnectFromServer, to true
			// once the match ends.
			_myNetworkLobbyManager = NetworkManager.singleton as NorvinixNetworkLobbyManager;
			_myNetworkLobbyManager.isNormalDisconnectFromClient = false;
			_maxPlayersNumber = _myNetworkLobbyManager.maxPlayers;

			baseControllers = new BaseController[_maxPlayersNumber];
			sceneLoadedFlags = new bool[_myNetworkLobbyManager.maxPlayers];

			// Needs _maxPlayersNumber and sceneLoadedFlags, so it must come after the lines above.
			InitSceneLoadedFlags();

			_mySceneLoadingCanvasDisplay = SceneLoadingCanvasDisplay.singleton;
			_myHeadUpDisplay = GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<HeadUpDisplay>();
			_myCharacterSelectionPanelDisplay = GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<CharacterSelectionPanelDisplay>();
			_myGameOverPanelDisplay = GameObject.FindGameObjectWithTag("InGameUICanvas").GetComponent<GameOverPanelDisplay>();
			_myHeroBlinkControlDisplay = GameObject.FindGameObjectWithTag("HeroBlinkControlCanvas").GetComponent<HeroBlinkControlDisplay>();

			gameInitializing = true;
		}

		[ClientRpc]
		private void RpcReferencesSetup()
		{
			// Runs on each client to gather every CrystalTree-tagged object and Init it with this
			// GameMaster; MainTargetAssignCoroutine walks this array.
			GameObject[] tempCrystalTreeGameObjects = GameObject.FindGameObjectsWithTag("CrystalTree");
			
			_crystalTreeScripts = new CrystalTree[tempCrystalTreeGameObjects.Length];
			for (int i = 0; i < tempCrystalTreeGameObjects.Length; i++)
			{
				_crystalTreeScripts[i] = tempCrystalTreeGameObjects[i].GetComponent<CrystalTree>();
				_crystalTreeScripts[i].Init(this);
			}
		}

		void FixedUpdate()
		{
			// Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so this sums physics
			// steps.
			_realGameTime += Time.deltaTime;

			if (isServer)
			{
				// Once the game runs, the server starts a new broadcast pass every
				// CRYSTAL_TREE_MESSAGE_RATE seconds.
				if (_nextSendMessageTime <= _realGameTime)
				{
					MainTargetAssign();
					_nextSendMessageTime = _realGameTime + CRYSTAL_TREE_MESSAGE_RATE;
				}
			}
		}

		/// <summary>
		/// Occupied lobby slots start false and must report loading; empty slots start true so the
		/// check won't wait on them.
		/// </summary>
		private void InitSceneLoadedFlags()
		{
			for (int i = 0; i < _maxPlayersNumber; i++)
			{
				if (_myNetworkLobbyManager.lobbySlots[i])
				{
					sceneLoadedFlags[i] = false;
				}
				else
				{
					sceneLoadedFlags[i] = true;
				}
			}
		}
		
		[Server]
		public bool CheckSceneLoadedFlags()
		{
			for (int i = 0; i < sceneLoadedFlags.Length; i++)
			{
				if (!sceneLoadedFlags[i])
				{
					return false;
				}
			}
			return true;
		}
		
		[Server]
		public void InitGame()
		{
			StartCoroutine(InitGameCoroutine());
		}
		
		/// <summary>
		/// Controller setup, then a wait, then tree references and hero indices, then a wait, then
		/// a reset of the flags and the selection panel. The waits give each group of RPCs time to
		/// arrive. The type test matches PlayerController exactly, not its subclasses.
		/// </summary>
		private IEnumerator InitGameCoroutine()
		{
			for (int i = 0; i < baseControllers.Length; i++)
			{
				if (baseControllers[i])
				{
					baseControllers[i].RpcSetUpBaseController(i);
					if(baseControllers[i].GetType().Equals(typeof(PlayerController)))
						((PlayerController)baseControllers[i]).RpcSetUpPlayerController();
				}
			}
			
			yield return new WaitForSeconds(StaticVariables.networkDelayTime);
			
			RpcReferencesSetup();
			// The server picks the indices first, and the RPC then sends the same array to
			// clients.
			SetUpHeroIndices();
			RpcSetUpHeroIndices(heroIndices);
			
			yield return new WaitForSeconds(StaticVariables.networkDelayTime);
			InitSceneLoadedFlags();
			
			RpcStartCharacterSelection();
		}

		private void SetUpHeroIndices()
		{
			heroIndices = new int[_maxPlayersNumber];

			for (int i = 0; i < _maxPlayersNumber; i++)
			{
				if (baseControllers[i])
					heroIndices[i] = baseControllers[i].GetARandomHeroIndex();
			}
		}

		[ClientRpc]
		private void RpcSetUpHeroIndices(int[] newHeroIndices)
		{
			// Uses the same i to index baseControllers, so the array sent must not be longer than
			// maxPlayers.
			heroIndices = new int[newHeroIndices.Length];
			for (int i = 0, n = newHeroIndices.Length; i < n; i++)
			{
				heroIndices[i] = newHeroIndices[i];
				if (baseControllers[i])
					baseControllers[i].myHeroIndex = newHeroIndices[i];
			}
		}
		
		/// <summary>
		/// Stores the first controller with isLocalPlayer; if none matches, the field is not
		/// changed.
		/// </summary>
		private void GetLocalPlayerReference()
		{
			for (int i = 0; i < _maxPlayersNumber; i++)
			{
				if (baseControllers[i] && baseControllers[i].isLocalPlayer)
				{
					localPlayerBaseController = baseControllers[i];
					break;
				}
			}
		}

		[ClientRpc]
		private void RpcStartCharacterSelection()
		{
			_mySceneLoadingCanvasDisplay.FadeOut();
			GetLocalPlayerReference();
			
			// Only slots 0 and 1 get hero icons, so the panel expects two players.
			_myCharacterSelectionPanelDisplay.SetUpCharacterSelectionPanel(heroIconSprites[heroIndices[0]], heroIconSprites[heroIndices[1]], localPlayerBaseController.player, specifiedPortalButtonCount);
			_myHeroBlinkControlDisplay.SetUpHeroBlinkButtons(localPlayerBaseController.player);
			
			_secondsLeft = maxCharacterSelectionTimeInSecond;
			_myCharacterSelectionPanelDisplay.UpdateCountDownTimerText(_secondsLeft);
			InvokeRepeating("TimeCountDownForCharacterSelection", 1.0f, 1.0f);
			_myCharacterSelectionPanelDisplay.OpenCharacterSelectionPanel();
		}

		/// <summary>
		/// At zero only the server finishes selection, and every client stops its own repeat.
		/// RpcCharacterSelectionFinished cancels it too, covering clients whose count lags.
		/// </summary>
		private void TimeCountDownForCharacterSelection()
		{
			_secondsLeft -= 1;
			_myCharacterSelectionPanelDisplay.UpdateCountDownTimerText(_secondsLeft);
			if (_secondsLeft <= 0)
			{
				if (isServer)
					FinishCharacterSelection();
				CancelInvoke("TimeCountDownForCharacterSelection");
			}
		}

		[Server]
		public void FinishCharacterSelection()
		{
			StartCoroutine(StartGameCoroutine());
		}
		
		/// <summary>
		/// Each present player gets a random tree from the pool through RpcOnOwnerChange(i). That
		/// tree and up to eight neighbours leave the pool. E.g. with six trees, if player 0 draws
		/// one with three neighbours in the pool, player 1 draws from the two left. After that come
		/// camera setup and the game start.
		/// </summary>
		private IEnumerator StartGameCoroutine()
		{
			RpcCharacterSelectionFinished();
			for (int i = 0; i < _maxPlayersNumber; i++)
			{
				if (baseControllers[i])
				{
					// With ints, Random.Range leaves out the upper bound, so the index runs from 0
					// to Count-1.
					int randomIndex = Random.Range(0, startCrystalTrees.Count);
					CrystalTree tempCrystalTree = startCrystalTrees[randomIndex];
					tempCrystalTree.RpcOnOwnerChange(i);
					for (int cnt = 0; cnt < CRYSTAL_TREE_DIRECTIONS; cnt++)
					{
						if (tempCrystalTree.targetCrystalTrees[cnt])
							startCrystalTrees.Remove(tempCrystalTree.targetCrystalTrees[cnt]);
					}
					startCrystalTrees.Remove(tempCrystalTree);
				}
			}
			
			yield return new WaitForSeconds(StaticVariables.networkDelayTime);
			for (int i = 0; i < _maxPlayersNumber; i++)
			{
				if (baseControllers[i] && baseControllers[i].GetType().Equals(typeof(PlayerController)))
					((PlayerController)baseControllers[i]).RpcStartCameraSetup();
			}
			
			yield return new WaitForSeconds(StaticVariables.networkDelayTime);
			RpcStartGame();
		}
		
		[ClientRpc]
		private void RpcCharacterSelectionFinished()
		{
			CancelInvoke("TimeCountDownForCharacterSelection");

			// Only an exact PlayerController has its portal count forced to
			// specifiedPortalButtonCount before its portal panel is built.
			if (localPlayerBaseController.GetType().Equals(typeof(PlayerController)))
			{
				(localPlayerBaseController as PlayerController).ForceSelectedPortalsNumberToSpecified(specifiedPortalButtonCount);
				(localPlayerBaseController as PlayerController).SetUpPortalButtonPanel();
			}

			_myCharacterSelectionPanelDisplay.CloseCharacterSelectionPanel();
			_myHeadUpDisplay.OpenHUDPanel();
		}

		[ClientRpc]
		private void RpcStartGame()
		{
			// Resetting the clock together with _nextSendMessageTime makes the first target pass
			// five seconds into the game. Clearing gameInitializing lets empty tree lists end the
			// game.
			_realGameTime = 0.0f;

			gameInitializing = false;
			
			_nextSendMessageTime = CRYSTAL_TREE_MESSAGE_RATE;

			_secondsLeft = maxGameTimeInSecond;
			_myHeadUpDisplay.UpdateCountDownTimerText(_secondsLeft);
			InvokeRepeating("TimeCountDown", 1.0f, 1.0f);
			localPlayerBaseController.CmdSummonHero();
		}

		/// <summary>
		/// The first present player with no trees schedules game over, and break stops a second
		/// schedule in the same call.
		/// </summary>
		[Server]
		public void CheckCrystalTreeCount()
		{
			if (gameInitializing) // initializing players' field
				return;
			
			for (int i = 0; i < _maxPlayersNumber; i++)
			{
				if (baseControllers[i] && baseControllers[i].myCrystalTrees.Count == 0)
				{
					PreGameOver();
					break;
				}
			}
		}

		/// <summary>
		/// At 1 second left the server calls PreGameOver after 0.5s, which calls GameOver 0.6s
		/// later. At 0 or less the repeat is cancelled.
		/// </summary>
		private void TimeCountDown()
		{
			_secondsLeft -= 1;
			_myHeadUpDisplay.UpdateCountDownTimerText(_secondsLeft);
			if (_secondsLeft > 1)
			{
				if (isServer)
				{
					if (_secondsLeft % MAGICAL_CRYSTAL_DELIVERY_RATE == 0)
						RpcSendIncome();
					if (_secondsLeft % SYNC_TIMER_RATE == 0)
						RpcSyncTimer(_secondsLeft);
				}
			}
			else if (_secondsLeft == 1)
			{
				if (isServer)
				{
					Invoke("PreGameOver", 0.5f);
				}
			}
			else
			{
				CancelInvoke("TimeCountDown");
			}				
		}
		
		[ClientRpc]
		private void RpcSendIncome()
		{
			localPlayerBaseController.GetIncome();
		}
		
		/// <summary>
		/// Takes the server's count and restarts the repeat, so the next tick comes one full second
		/// after the sync.
		/// </summary>
		[ClientRpc]
		private void RpcSyncTimer(int newSecondsLeft)
		{
			_secondsLeft = newSecondsLeft;
			_myHeadUpDisplay.UpdateCountDownTimerText(_secondsLeft);
			
			CancelInvoke("TimeCountDown");
			InvokeRepeating("TimeCountDown", 1.0f, 1.0f);
		}

		public void MainTargetAssign()
		{
			StartCoroutine(MainTargetAssignCoroutine());
		}
		/// <summary>
		/// For each tree whose target is set and is not its own GameObject, broadcasts an event
		/// named from the tree name, with target and owner. A 0.2s wait between broadcasts spreads
		/// them out: ten such trees take about two seconds.
		/// </summary>
		private IEnumerator MainTargetAssignCoroutine()
		{
			int cnt = 0;
			while (cnt < _crystalTreeScripts.Length)
			{
				if (_crystalTreeScripts[cnt].targetCrystalTree != null && _crystalTreeScripts[cnt].targetCrystalTree != _crystalTreeScripts[cnt].gameObject)
				{
					Messenger.Broadcast(_crystalTreeScripts[cnt].name + " main target assign", _crystalTreeScripts[cnt].targetCrystalTree, _crystalTreeScripts[cnt].owner);
					yield return new WaitForSeconds(0.2f);
				}
				cnt++;
			}
		}

		[Server]
		public void PreGameOver()
		{
			Invoke("GameOver", 0.6f);
		}

		[Server]
		private void GameOver()
		{
			RpcGameOver();
		}
		
		/// <summary>
		/// CancelInvoke must run before the two Invoke calls below, or it would cancel them too.
		/// Disabling the component stops FixedUpdate.
		/// </summary>
		[ClientRpc]
		private void RpcGameOver()
		{
			Messenger.Broadcast("Game Over");

			ComputeGameResult();
			
			CancelInvoke();
			StopAllCoroutines();
			enabled = false;
			
			_myNetworkLobbyManager.isNormalDisconnectFromClient = true;
			_myNetworkLobbyManager.isNormalDisconnectFromServer = true;

			// E.g. with a fadeInDuration of 1, the fade starts at 4s and has ended at 5s, when the
			// host stops.
			Invoke("FadeInSceneLoadingScreen", _checkGameResultTime - _mySceneLoadingCanvasDisplay.fadeInDuration);
			if (isServer)
				Invoke("DisconnectNetwork", _checkGameResultTime);
		}

		/// <summary>
		/// Finds the highest tree count, then counts how many players have it. Below that count is
		/// a loss (-1), sole holder is a win (1), otherwise a draw (0). E.g. counts 7 and 7 give
		/// winnerCount 2 and so a draw.
		/// </summary>
		private void ComputeGameResult()
		{
			int maxCrystalTreeCount = baseControllers[0].myCrystalTrees.Count;
			int winnerCount = 0;
			for (int i = 0; i < _maxPlayersNumber; i++)
			{
				if (baseControllers[i] && baseControllers[i].myCrystalTrees.Count > maxCrystalTreeCount)
					maxCrystalTreeCount = baseControllers[i].myCrystalTrees.Count;
			}
			
			for (int i = 0; i < _maxPlayersNumber; i++)
			{
				if (baseControllers[i] && baseControllers[i].myCrystalTrees.Count == maxCrystalTreeCount)
					winnerCount++;
			}
			
			if (localPlayerBaseController.myCrystalTrees.Count < maxCrystalTreeCount)
			{
				_myGameOverPanelDisplay.ShowGameResult(baseControllers[0].myCrystalTrees.Count, baseControllers[1].myCrystalTrees.Count, -1);
				GameDataManager.singleton.currentPlayerProfile.LoseAMultiplayerGame();
			}
			else if (winnerCount == 1)
			{
				_myGameOverPanelDisplay.ShowGameResult(baseControllers[0].myCrystalTrees.Count, baseControllers[1].myCrystalTrees.Count, 1);
				GameDataManager.singleton.currentPlayerProfile.WinAMultiplayerGame();
			}
			else
			{
				_myGameOverPanelDisplay.ShowGameResult(baseControllers[0].myCrystalTrees.Count, baseControllers[1].myCrystalTrees.Count, 0); // draw.
			}
		}
		
		private void FadeInSceneLoadingScreen()
		{
			_mySceneLoadingCanvasDisplay.FadeIn();
		}
		
		private void DisconnectNetwork ()
		{
			_myNetworkLobbyManager.StopHost();
		}
		
		/// <summary>
		/// Returns true only after minGameTime, and only if the local player has fewer trees than
		/// the leader. E.g. 3 against 5 is allowed, but a tie is not.
		/// </summary>
		public bool CheckValidityToSurrender()
		{
			if (maxGameTimeInSecond - _secondsLeft < minGameTime)
				return false;

			int maxCrystalTreeCount = baseControllers[0].myCrystalTrees.Count;
			for (int i = 0; i < _maxPlayersNumber; i++)
			{
				if (baseControllers[i] && baseControllers[i].myCrystalTrees.Count > maxCrystalTreeCount)
					maxCrystalTreeCount = baseControllers[i].myCrystalTrees.Count;
			}

			if (localPlayerBaseController.myCrystalTrees.Count == maxCrystalTreeCount)
				return false;

			return true;
		}

		public void UpdateCrystalTreeCountsTexts()
		{
			// The HUD shows only slots 0 and 1.
			_myHeadUpDisplay.UpdatePlayerCrystalTreeCountTexts(baseControllers[0].myCrystalTrees.Count, baseControllers[1].myCrystalTrees.Count);
		}

	}
}
