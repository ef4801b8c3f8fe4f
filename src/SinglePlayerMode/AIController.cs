/*
 * Drives a computer-controlled player. It sorts its own crystal trees into numbered safety levels,
 * spends magical crystal on opening or upgrading portals near the highest-levelled trees, and
 * points every tree at a target. UpdateAll runs the full plan once in GameJustStarted and again
 * after each GetIncome. A timer started in GameJustStarted also re-ranks and re-targets every
 * seven seconds without spending. SpendMagicalCrystal consumes and shrinks the level maps and
 * running totals that the ranking builds, and _safetyLevelCounter doubles as the bucket key that
 * each Get method leaves for the Remove that follows it.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Networking;

namespace SinglePlayerMode
{
	public class AIController:BaseController 
	{	
		/// <summary>
		/// Portal type indices the AI may build, filled by GenerateRandomPortalIndices or
		/// InitPortalIndices; ConstructPortalForAI draws from it at random.
		/// </summary>
		protected int[] _portalIndices;
		/// <summary>
		/// Delay and interval, in seconds, of the repeating UpdateJustTargetCrytalTree call started
		/// in GameJustStarted.
		/// </summary>
		protected float _findTargetCrystalTreeRate = 7f;
		protected float _offenceAndDefenceSwitchRate = 10f;
		public float offenceAndDefenceSwitchRate{
			get
			{
				return _offenceAndDefenceSwitchRate;
			}
		}

		/// <summary>
		/// Stop flags for the SpendMagicalCrystal loop; each is reset to true at its start and
		/// cleared when a build or upgrade step fails for that reason.
		/// </summary>
		protected bool _hasEnoughMagicalCrystal;
		protected bool _hasPortalToUpgrade;
		protected bool _hasFreePortalSpawnPoint; 
		/// <summary>
		/// Chance from 0 to 1 that SpendMagicalCrystal opens a portal rather than upgrading one;
		/// set by ComputePortalOpenRate.
		/// </summary>
		protected float _portalOpenRate;
		protected float _portalOpenOrUpgradeRandomNumber;
	
		//Use a map to store all your cyrstal trees with differnt safety levels
		protected List<CrystalTree> _crystalTreesLeft;
		/// <summary>
		/// Holds the current level during ranking, and is later reused as the bucket key found by
		/// the Get methods.
		/// </summary>
		protected int _safetyLevelCounter;
		protected int _highestSafetyLevel;
		/// <summary>
		/// Keyed by safety level from 0 to _highestSafetyLevel; every level has an entry in all
		/// three maps, possibly an empty list.
		/// </summary>
		protected Dictionary<int, List<CrystalTree>> _crystalTreesMap;
		protected Dictionary<int, List<PortalSpawnPoint>> _availablePortalSpawnPointsMap;
		protected Dictionary<int, List<BasePortal>> _portalsThatCanBeUpgradedMap;
		/// <summary>
		/// Sums of all bucket sizes, decremented alongside each Remove from the maps.
		/// </summary>
		protected int _totalAvailablePortalSpawnPoints;
		protected int _totalPortalsThatCanBeUpgraded;
		/// <summary>
		/// Scratch references overwritten by each loop that uses them; they carry nothing between
		/// calls.
		/// </summary>
		protected PortalSpawnPoint[] _tempPortalSpawnPoints;
		protected List<BasePortal> _tempBasePortals;
		protected int _aBasePortalIndex;
		
		/// <summary>
		/// Draws portalCount entries without replacement: each draw removes the chosen entry from a
		/// working copy. For candidates {3, 5, 8} and portalCount 2, a first draw of slot 1 takes 5
		/// and leaves {3, 8} for the second draw.
		/// </summary>
		public void GenerateRandomPortalIndices(int portalCount, int[] portalCandidateIndices)
		{
			List<int> tempPortalIndicesList = new List<int>();
			
			for (int i = 0, count = portalCandidateIndices.Length; i < count; i++ )
			{
				tempPortalIndicesList.Add(portalCandidateIndices[i]);
			}
			
			List<int> portalIndicesList = new List<int>();
			for (int i = 0; i < portalCount; i++)
			{
				int randomIndex = Random.Range(0, tempPortalIndicesList.Count);
				portalIndicesList.Add(tempPortalIndicesList[randomIndex]);
				tempPortalIndicesList.RemoveAt(randomIndex);
			}
			
			this._portalIndices = portalIndicesList.ToArray();
		}
		
		/// <summary>
		/// Every index whose inherited toggle is true becomes a buildable portal type, so toggles
		/// {true, false, true} give {0, 2}.
		/// </summary>
		public void InitPortalIndices()
		{
			List<int> portalIndicesList = new List<int>();
			
			for(int i = 0, count = portalSelectionToggleArray.Length; i < count; i++)
			{
				if (portalSelectionToggleArray[i])
				{
					portalIndicesList.Add(i);
				}
			}
			
			this._portalIndices = portalIndicesList.ToArray();
		}
		
		/// <summary>
		/// InvokeRepeating finds the method by name, so renaming UpdateJustTargetCrytalTree stops
		/// the timer without any compile error.
		/// </summary>
		public void GameJustStarted()
		{
			UpdateAll();
			InvokeRepeating("UpdateJustTargetCrytalTree", _findTargetCrystalTreeRate, _findTargetCrystalTreeRate);
		}

		/// <summary>
		/// Ranking must run first because SpendMagicalCrystal reads the maps and totals it builds.
		/// </summary>
		protected void UpdateAll()
		{
			ComputeCrystalTreeSafetyLevelForPortalOpenAndUpgrade();
			SpendMagicalCrystal();
			ChangeTargetCrystalTreeForAllCrystalTrees();
		}

		/// <summary>
		/// Re-ranks trees without rebuilding the spending maps, so the maps from the last UpdateAll
		/// stay in place.
		/// </summary>
		protected void UpdateJustTargetCrytalTree()
		{
			ComputeCrystalTreeSafetyLevel();
			ChangeTargetCrystalTreeForAllCrystalTrees();
		}

		/// <summary>
		/// Level 0 takes every tree whose safetyLevel is not -1 after CheckNearbyEnemyCrystalTrees,
		/// and later passes resolve the rest one level at a time. Each tree placed at a level adds
		/// its qualifying spawn points and upgradeable portals to that level's buckets and to the
		/// totals.
		/// </summary>
		protected void ComputeCrystalTreeSafetyLevelForPortalOpenAndUpgrade()
		{
			// Fresh collections on each call, so nothing from the previous ranking survives.
			_crystalTreesLeft = new List<CrystalTree>();

			_crystalTreesMap = new Dictionary<int, List<CrystalTree>>();
			_availablePortalSpawnPointsMap = new Dictionary<int, List<PortalSpawnPoint>>();
			_portalsThatCanBeUpgradedMap = new Dictionary<int, List<BasePortal>>();
			_totalAvailablePortalSpawnPoints = 0;
			_totalPortalsThatCanBeUpgraded = 0;

			_safetyLevelCounter = 0;
			_highestSafetyLevel = 0;
			
			_crystalTreesMap.Add(_safetyLevelCounter, new List<CrystalTree>());
			_availablePortalSpawnPointsMap.Add(_safetyLevelCounter, new List<PortalSpawnPoint>());
			_portalsThatCanBeUpgradedMap.Add(_safetyLevelCounter, new List<BasePortal>());
			
			for (int i = 0, count = this.myCrystalTrees.Count; i < count; i++)
			{	
				myCrystalTrees[i].CheckNearbyEnemyCrystalTrees();
				
				if(myCrystalTrees[i].safetyLevel == -1)
				{
					_crystalTreesLeft.Add(myCrystalTrees[i]);
				}
				else
				{	
					_crystalTreesMap[_safetyLevelCounter].Add(myCrystalTrees[i]);

					// A spawn point counts as available only if this controller's
					// myPortalSpawnPoints also contains it.
					_tempPortalSpawnPoints = myCrystalTrees[i].myPortalSpawnPoints;
					for (int j = 0, portalSpawnPointCount = _tempPortalSpawnPoints.Length; j < portalSpawnPointCount; j++)
					{
						if(this.myPortalSpawnPoints.Contains(_tempPortalSpawnPoints[j]))
						{
							_availablePortalSpawnPointsMap[_safetyLevelCounter].Add(_tempPortalSpawnPoints[j]);
							_totalAvailablePortalSpawnPoints++;
						}
					}

					_tempBasePortals = myCrystalTrees[i].myPortals;
					for (int j = 0, portalCount = _tempBasePortals.Count; j < portalCount; j++)
					{
						// Levels 1 and 2 are the only levels CanUpgradePortal can price.
						if((_tempBasePortals[j].myLevel == 1) || (_tempBasePortals[j].myLevel == 2))
						{
							_portalsThatCanBeUpgradedMap[_safetyLevelCounter].Add(_tempBasePortals[j]);
							_totalPortalsThatCanBeUpgraded++;
						}
					}
				}
			}
			
			// Each pass tries the next level on the unresolved trees. Trees that no pass reaches
			// (no tree of this AI borders another owner's) stay unresolved at -1.
			while(_crystalTreesLeft.Count > 0 && _safetyLevelCounter < myCrystalTrees.Count)
			{
				_safetyLevelCounter++;
				_crystalTreesMap.Add(_safetyLevelCounter, new List<CrystalTree>());
				_availablePortalSpawnPointsMap.Add(_safetyLevelCounter, new List<PortalSpawnPoint>());
				_portalsThatCanBeUpgradedMap.Add(_safetyLevelCounter, new List<BasePortal>());

				// Walks backwards so that RemoveAt does not shift entries not yet visited.
				for (int i = _crystalTreesLeft.Count - 1; i >= 0; i-- )
				{
					_crystalTreesLeft[i].TryToSetSafetyLevel(_safetyLevelCounter);
					
					// A tree resolves in this pass only if TryToSetSafetyLevel gave it exactly
					// this pass's level.
					if (_crystalTreesLeft[i].safetyLevel == _safetyLevelCounter)
					{	
						_crystalTreesMap[_safetyLevelCounter].Add(_crystalTreesLeft[i]);

						_tempPortalSpawnPoints = _crystalTreesLeft[i].myPortalSpawnPoints;
						for (int j = 0, portalSpawnPointCount = _tempPortalSpawnPoints.Length; j < portalSpawnPointCount; j++)
						{
							if(this.myPortalSpawnPoints.Contains(_tempPortalSpawnPoints[j]))
							{
								_availablePortalSpawnPointsMap[_safetyLevelCounter].Add(_tempPortalSpawnPoints[j]);
								_totalAvailablePortalSpawnPoints++;
							}
						}

						_tempBasePortals = _crystalTreesLeft[i].myPortals;
						for (int j = 0, portalCount = _tempBasePortals.Count; j < portalCount; j++)
						{
							if((_tempBasePortals[j].myLevel == 1) || (_tempBasePortals[j].myLevel == 2))
							{
								_portalsThatCanBeUpgradedMap[_safetyLevelCounter].Add(_tempBasePortals[j]);
								_totalPortalsThatCanBeUpgraded++;
							}
						}
						
						_crystalTreesLeft.RemoveAt(i);
					}
				}
			}
			
			// The last pass number, so every key from 0 to this value exists in the maps.
			this._highestSafetyLevel = _safetyLevelCounter;
		}

		/// <summary>
		/// Assigns levels the same way as the method above, but changes only the trees' own
		/// safetyLevel values and leaves the maps and totals untouched.
		/// </summary>
		protected void ComputeCrystalTreeSafetyLevel()
		{
			_crystalTreesLeft = new List<CrystalTree>();
			
			_safetyLevelCounter = 0;
			_highestSafetyLevel = 0;
			
			for (int i = 0, count = this.myCrystalTrees.Count; i < count; i++)
			{	
				myCrystalTrees[i].CheckNearbyEnemyCrystalTrees();
				
				if(myCrystalTrees[i].safetyLevel == -1)
				{
					_crystalTreesLeft.Add(myCrystalTrees[i]);
				}
			}
			
			while(_crystalTreesLeft.Count > 0 && _safetyLevelCounter < myCrystalTrees.Count)
			{
				_safetyLevelCounter++;
				
				for (int i = _crystalTreesLeft.Count - 1; i >= 0; i-- )
				{
					_crystalTreesLeft[i].TryToSetSafetyLevel(_safetyLevelCounter);
					
					if (_crystalTreesLeft[i].safetyLevel == _safetyLevelCounter)
					{	
						_crystalTreesLeft.RemoveAt(i);
					}
				}
			}
			
			this._highestSafetyLevel = _safetyLevelCounter;
		}

		/// <summary>
		/// Repeats build or upgrade steps until crystal runs short or until neither a free spawn
		/// point nor an upgradeable portal is left. Each step either spends and shrinks a total or
		/// clears a flag, so the loop ends.
		/// </summary>
		protected void SpendMagicalCrystal()
		{
			_hasEnoughMagicalCrystal = true;
			_hasPortalToUpgrade = true;
			_hasFreePortalSpawnPoint = true;

			while(_hasEnoughMagicalCrystal)
			{
				// When upgrading is turned off, only building is tried.
				if (_gm.usePortalUpgradeSell)
				{
					if (_hasFreePortalSpawnPoint && _hasPortalToUpgrade)
					{
						ComputePortalOpenRate();
						_portalOpenOrUpgradeRandomNumber = Random.Range(0f, 1f);
						
						// A draw below the open rate builds; any other draw upgrades.
						if (_portalOpenOrUpgradeRandomNumber < _portalOpenRate)
						{
							ConstructPortalForAI();
						}
						else
						{
							UpgradePortalForAI();
						}
					}
					else if (_hasFreePortalSpawnPoint && !_hasPortalToUpgrade)
					{
						ConstructPortalForAI();
					}
					else if (!_hasFreePortalSpawnPoint && _hasPortalToUpgrade)
					{
						UpgradePortalForAI();
					}
					else
					{
						break;
					}
				}
				else
				{
					if (_hasFreePortalSpawnPoint)
					{
						ConstructPortalForAI();
					}
					else
					{
						break;
					}
				}
			}
		}

		/// <summary>
		/// Rate = S / (S + 5U + 1), where S is free spawn points and U is upgradeable portals. Each
		/// upgrade option weighs five times a spawn point, and the +1 keeps the divisor above zero.
		/// For S = 4 and U = 2, the rate is 4 / 15, about 0.27.
		/// </summary>
		protected void ComputePortalOpenRate()
		{
			_portalOpenRate =  this._totalAvailablePortalSpawnPoints
				/ (this._totalAvailablePortalSpawnPoints + this._totalPortalsThatCanBeUpgraded * 5f + 1f);
		}
		
		/// <summary>
		/// Cost is checked before a spawn point is sought, so one unaffordable random pick ends the
		/// whole spending round even if another type would be affordable.
		/// </summary>
		protected void ConstructPortalForAI()
		{
			_aBasePortalIndex = _portalIndices[Random.Range(0, _portalIndices.Length)];

			if (CanConstructPortal(_aBasePortalIndex))
			{
				if(GetAPortalSpawnPointForPortalOpen())
				{
					ConstructPortal(_aBasePortalIndex);
					// Removes from the bucket that GetAPortalSpawnPointForPortalOpen left in
					// _safetyLevelCounter, so nothing may change that counter between the two
					// calls.
					this._availablePortalSpawnPointsMap[_safetyLevelCounter].Remove(selectedPortalSpawnPoint);
					this._totalAvailablePortalSpawnPoints--;
				}
				else
				{
					_hasFreePortalSpawnPoint = false;
				}
			}
			else
			{
				_hasEnoughMagicalCrystal = false;
			}
		}

		/// <summary>
		/// Searches buckets from _highestSafetyLevel down to 0 and stores a random spawn point from
		/// the first non-empty one in selectedPortalSpawnPoint; on failure the counter ends at -1.
		/// </summary>
		protected bool GetAPortalSpawnPointForPortalOpen()
		{
			_safetyLevelCounter = _highestSafetyLevel;
			
			while(_safetyLevelCounter >= 0)
			{
				_tempPortalSpawnPoints = this._availablePortalSpawnPointsMap[_safetyLevelCounter].ToArray();
				
				if (_tempPortalSpawnPoints.Length > 0)
				{
					selectedPortalSpawnPoint = _tempPortalSpawnPoints[Random.Range(0, _tempPortalSpawnPoints.Length)]; 
					return true;
				}
				
				_safetyLevelCounter--;
			}
			
			return false;
		}
		/// <summary>
		/// An upgraded portal leaves its bucket, so each portal is upgraded at most once per
		/// spending round, even if it has only reached level 2.
		/// </summary>
		protected void UpgradePortalForAI()
		{
			if(GetAPortalToUpgrade())
			{
				if (CanUpgradePortal())
				{
					UpgradePortal();
					this._portalsThatCanBeUpgradedMap[_safetyLevelCounter].Remove(selectedPortal);
					this._totalPortalsThatCanBeUpgraded--;
				}
				else
				{
					_hasEnoughMagicalCrystal = false;
				}

			}
			else
			{
				_hasPortalToUpgrade = false;
			}
		}

		/// <summary>
		/// Uses the same top-down bucket search as for spawn points, setting selectedPortal and
		/// leaving _safetyLevelCounter at its bucket.
		/// </summary>
		protected bool GetAPortalToUpgrade()
		{
			_safetyLevelCounter = _highestSafetyLevel;
			
			while(_safetyLevelCounter >= 0)
			{
				_tempBasePortals = this._portalsThatCanBeUpgradedMap[_safetyLevelCounter];
				
				if (_tempBasePortals.Count > 0)
				{
					selectedPortal = _tempBasePortals[Random.Range(0, _tempBasePortals.Count)]; 
					return true;
				}
				
				_safetyLevelCounter--;
			}
			
			return false;
		}
		
		/// <summary>
		/// Crystal must exceed the cost strictly: with a cost of 100 and exactly 100 crystal, this
		/// returns false.
		/// </summary>
		protected bool CanUpgradePortal()
		{
			switch(this.selectedPortal.myLevel)
			{
			case 1:
				if (this.selectedPortal.portalUpgradeToLevelTwoCost < this._magicalCrystal)
				{
					return true;
				}
				return false;
			case 2:
				if (this.selectedPortal.portalUpgradeToLevelThreeCost < this._magicalCrystal)
				{
					return true;
				}
				return false;
			// Any other level is logged and treated as unaffordable, which also stops the spending
			// loop.
			default:
				Debug.LogError("Level is Wrong!");
				return false;
			}
		}

		/// <summary>
		/// Only the part of incomeAdjustRate above 100 adds a flat bonus of three per point: 150
		/// gives 150, while 80 gives 0.
		/// </summary>
		public void RpcSetUpAIController(int startMagicalCrystal, int incomeAdjustRate, int[] aiHeroRandomWeights)
		{
			this._magicalCrystal = startMagicalCrystal;
			this._incomeAdjustRate = incomeAdjustRate;
			this._incomeBonus = Mathf.Max(incomeAdjustRate-100, 0) * 3;
			this._heroRandomWeights = aiHeroRandomWeights;
		}

		protected int _incomeAdjustRate;
		protected int _incomeBonus;

		public override void GetIncome()
		{
			// Net income is tree production minus portal upkeep, scaled by _incomeAdjustRate
			// percent and floored at 0 before the bonus is added. For example, 3 trees at rate 10
			// and 2 portals at rate 5 give 20; scaled at 150 that is 30, plus a 150 bonus gives
			// 180.
			this._magicalCrystal += Mathf.Max(0, (myCrystalTrees.Count * _crystalTreeProductRate - this._totalProtalNumber * _portalConsumeRate) * _incomeAdjustRate / 100) + _incomeBonus;
			
			if (_magicalCrystal < 0)
			{
				_magicalCrystal = 0;
			}
			// Max magical crystal  = 99999
			else if (_magicalCrystal > 99999)
			{
				_magicalCrystal = 99999;
			}
			
			// Each income tick re-plans, so newly earned crystal is spent at once.
			UpdateAll();
		}

		protected void ChangeTargetCrystalTreeForAllCrystalTrees()
		{
			for (int i = 0, count = this.myCrystalTrees.Count; i < count; i++)
			{
				ChangeTargetCrystalTreeForAI(this.myCrystalTrees[i], this.myCrystalTrees[i].FindATargetCrystalTreeIndex());
			}
		}

		/// <summary>
		/// ChangeTargetCrystalTree takes no arguments; the tree and target index reach it through
		/// these two fields, set just before the call.
		/// </summary>
		protected void ChangeTargetCrystalTreeForAI(CrystalTree crystalTreeNID, int indexOfTargetCrystalTrees)
		{
			this._crystalTreeNID = crystalTreeNID;
			this._indexOfTargetCrystalTrees = indexOfTargetCrystalTrees;
			ChangeTargetCrystalTree();
		}
	}
}
