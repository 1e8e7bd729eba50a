/*
 * Turns gameplay counters and save-game progress into Steam achievements and stats. Initialize
 * registers three Steam callbacks. The first UpdateStatsAndAchievements call asks Steam for the
 * current stats, and nothing else happens until OnUserStatsReceived reports success, builds the
 * achievement array, loads the counters and sets statsValid. After that, each update checks every
 * achievement not yet achieved against the counters or GameSaveHandler.Save and unlocks it through
 * Unlock. The Add* methods raise counters and call RequestUpdate, which sets storeStats so that
 * the next update writes all six stats and calls StoreStats. In DebugMode the array is built
 * locally and nothing is sent to Steam.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Steamworks;
using UnityEngine;

namespace Fenrirex.Steredenn
{    
    public class AchievementSteam : AchievementService
    {
        #region Nested classes , enum

        /// <summary>
        /// Local record of one achievement. achieved starts false and is set by Unlock or read from
        /// Steam in OnUserStatsReceived; name and desc are filled only when the Steam lookup
        /// succeeds.
        /// </summary>
        class Achievement
        {
            public AchievementEnum id;
            public string name;
            public string desc;
            public bool achieved;

            public Achievement(AchievementEnum achievementID)
            {
                this.id = achievementID;
                this.achieved = false;
            }
        };

        /// <summary>
        /// Each member's ToString() is the API name used with SetAchievement, GetAchievement and
        /// GetAchievementDisplayAttribute, so renaming a member changes the ID sent to Steam.
        /// Declaration order sets the order of the achievements array.
        /// </summary>
        enum AchievementEnum
        {
            A_KILL_500_FIGHTERS,
            A_KILL_2500_FIGHTERS,
            A_KILL_10000_FIGHTERS,
            A_KILL_50_ENEMIES,
            A_KILL_250_ENEMIES,
            A_KILL_1000_ENEMIES,
            A_KILL_100_CARGOS,
            A_BURN_SPY,
            A_BOSS_BOMBER,
            A_BOSS_FRIGATE,
            A_BOSS_DESTROYER,
            A_BOSS_CRUISER,
            A_BOSS_CARRIER,
            A_BOSS_BATTLESHIP,
            A_BOSS_MOTHERSHIP,
            A_BOSS_MOTHER,
            A_WEAPON_15,
            A_WEAPON_ALL,
            A_WEAPON_LASERS,
            A_WEAPON_BULLETS,
            A_WEAPON_HEAVY,
            A_WEAPON_BOTS,
            A_WEAPON_MELEE,
            A_RUN_1,
            A_RUN_2,
            A_ARENAS,
            A_DIE_50,
            A_BOSS_MEET_MOTHERSHIP,
            A_UPGRADES_ALL,
            A_ULTRAWARRIOR,

        };

        #endregion

        /// <summary>
        /// When true, Initialize builds the achievement array itself, UpdateStatsAndAchievements
        /// skips the Steam request and never stores, and Unlock(Achievement) only logs.
        /// </summary>
        static bool DebugMode = false;

        //STEAM APP ID
        private CGameID gameID;

        /// <summary>
        /// Null until Initialize (debug only) or OnUserStatsReceived builds it; the update loop
        /// reaches it only after statsValid is set or in DebugMode.
        /// </summary>
        Achievement[] achievements;

        /// <summary>
        /// True once RequestCurrentStats has been accepted, so the request is not repeated on every
        /// update; a failed stats callback resets it so the next update asks again.
        /// </summary>
        bool statsInitialized = false;
        /// <summary>
        /// Set only by a successful stats callback; it gates both the achievement checks and
        /// RequestUpdate.
        /// </summary>
        bool statsValid = false;
        /// <summary>
        /// Pending-write flag, set by RequestUpdate and Unlock(string) and cleared only when
        /// StoreStats returns true.
        /// </summary>
        bool storeStats = false;
        //Stats
        static string ID_FIGHTERS_KILLED = "AS_FIGHTERS_KILLED";
        static string ID_ENEMIES_KILLED = "AS_ENEMIES_KILLED";
        static string ID_CARGO = "AS_CARGO";
        static string ID_DEATHS = "AS_DEATHS";
        static string ID_GAME_LAUNCHED = "AS_GAME_LAUNCHED";
        static string ID_SPIES_BURNED = "AS_SPIES_BURNED";

        /// <summary>
        /// In-memory copies of the Steam stats. They are overwritten by GetStat in
        /// OnUserStatsReceived, raised by the Add* methods and written back in
        /// UpdateStatsAndAchievements.
        /// </summary>
        int statTotalFightersKilled = 0;
        int statTotalEnemiesKilled = 0;
        int statTotalCargoKilled = 0;
        int statTotalDeaths = 0;
        int statGameLaunched = 0;

        int spiesBurned = 0;
		/// <summary>
		/// Not one of the stored stats, so it holds only what UnlockULTRAWARRIOR set during this
		/// session.
		/// </summary>
		bool ultrawarrior = false;

        /// <summary>
        /// The Callback objects are kept in fields so the registrations outlive Initialize.
        /// </summary>
        protected Callback<UserStatsReceived_t> userStatsReceivedCallback;
        protected Callback<UserStatsStored_t> userStatsStoredCallback;
        protected Callback<UserAchievementStored_t> userAchievementStoredCallback;

        public override void Initialize()
        {
		// Returning here leaves the callbacks unregistered and achievements null.
		// UpdateStatsAndAchievements also checks SteamManager.Initialized, so it never reaches the
		// loop.
		if (!SteamManager.Initialized) {
			Logger.LogError("STEAM - ACH - Steam is not initialized!", "red");
			return;
		}

		// Used by all three callbacks to ignore results that belong to another app ID.
		gameID = new CGameID(SteamUtils.GetAppID());

        userStatsReceivedCallback = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
        userStatsStoredCallback = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
        userAchievementStoredCallback = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

		// Resetting both flags makes the next update request the stats again and hold off all
		// checks until they arrive.
		statsInitialized = false;
		statsValid = false;

		if (DebugMode)
		{
            // Every entry starts unachieved. Because no stats are loaded in this mode, the
            // counters start at zero and rise only through the Add* methods.
            var ach = new List<Achievement>();
            foreach (AchievementEnum achievement in Enum.GetValues(typeof(AchievementEnum)))
            {
	            var a = new Achievement(achievement);
	            ach.Add(a);
            }
            achievements = ach.ToArray();
		}
			Logger.LogWarning("STEAM - ACH - Initialized " + (DebugMode?"DEBUG MDOE":string.Empty), "#ff5000ff");
        }

		public override void ShowAchievementsUI()
		{
			Logger.LogError("STEAM - ACH - Is it possible in Steam?", "red");
		}

        /// <summary>
        /// Before the stats arrive this does nothing. Counters raised in the meantime are replaced
        /// by the Steam values when OnUserStatsReceived runs GetStat.
        /// </summary>
        public override void RequestUpdate()
        {
            if (!statsValid) return;

            storeStats = true;
        }

		public override void UpdateStatsAndAchievements()
		{
            if (!SteamManager.Initialized)
                return;

		    if (!DebugMode)
            {
                // Asked only once: a false return leaves statsInitialized false, so the next
                // update retries.
                if (!statsInitialized)
                {
                    // Load all stats and achievements.
                    // This call is asynchronous
                    // It returns none if no data has been returned
                    bool success = SteamUserStats.RequestCurrentStats();
                    //-- Callback : OnUserStatsReceived

                    statsInitialized = success;
                }

                // Waits for OnUserStatsReceived; until then achievements is still null, so the
                // loop below must not run.
                if (!statsValid)
                {
                    return;
                }
            }
            else
            {
                // Debug mode never writes stats, even after RequestUpdate.
                storeStats = false;
            }

			foreach (var ach in achievements)
			{
                // Achieved entries are skipped, so each one is unlocked at most once until
                // OnUserStatsReceived rebuilds the array from Steam's state.
                if (ach.achieved)
                    continue;

                switch (ach.id)
			    {
			        case AchievementEnum.A_KILL_500_FIGHTERS:
			            // Thresholds are inclusive: 499 fighters does not unlock it, 500 does.
			            if (statTotalFightersKilled >= 500) Unlock(ach);
			            break;
			        case AchievementEnum.A_KILL_2500_FIGHTERS:
			            if (statTotalFightersKilled >= 2500) Unlock(ach);
			            break;
			        case AchievementEnum.A_KILL_10000_FIGHTERS:
			            if (statTotalFightersKilled >= 10000) Unlock(ach);
			            break;
			        case AchievementEnum.A_KILL_50_ENEMIES:
			            if (statTotalEnemiesKilled >= 50) Unlock(ach);
			            break;
			        case AchievementEnum.A_KILL_250_ENEMIES:
			            if (statTotalEnemiesKilled >= 250) Unlock(ach);
			            break;
			        case AchievementEnum.A_KILL_1000_ENEMIES:
			            if (statTotalEnemiesKilled >= 1000) Unlock(ach);
			            break;
			        case AchievementEnum.A_KILL_100_CARGOS:
			            if (statTotalCargoKilled >= 100) Unlock(ach);
			            break;
			        case AchievementEnum.A_BURN_SPY:
			            if (spiesBurned > 0) Unlock(ach);
			            break;
			        case AchievementEnum.A_BOSS_BOMBER:
			            if (GameSaveHandler.Save.unlocks.IsBossDefeated(ShipEnum.Bomber)) Unlock(ach);
			            break;
			        case AchievementEnum.A_BOSS_FRIGATE:
			            if (GameSaveHandler.Save.unlocks.IsBossDefeated(ShipEnum.Frigate)) Unlock(ach);
			            break;
			        case AchievementEnum.A_BOSS_DESTROYER:
			            if (GameSaveHandler.Save.unlocks.IsBossDefeated(ShipEnum.Destroyer)) Unlock(ach);
			            break;
			        case AchievementEnum.A_BOSS_CRUISER:
			            if (GameSaveHandler.Save.unlocks.IsBossDefeated(ShipEnum.Cruiser)) Unlock(ach);
			            break;
			        case AchievementEnum.A_BOSS_CARRIER:
			            if (GameSaveHandler.Save.unlocks.IsBossDefeated(ShipEnum.Carrier)) Unlock(ach);
			            break;
			        case AchievementEnum.A_BOSS_BATTLESHIP:
			            if (GameSaveHandler.Save.unlocks.IsBossDefeated(ShipEnum.Battleship)) Unlock(ach);
			            break;
			        case AchievementEnum.A_BOSS_MOTHERSHIP:
			            // Defeating either the Mothership or the MiniMother boss unlocks this one.
			            if (GameSaveHandler.Save.unlocks.IsBossDefeated(ShipEnum.Mothership) || GameSaveHandler.Save.unlocks.IsBossDefeated(ShipEnum.MiniMother)) Unlock(ach);
			            break;
			        case AchievementEnum.A_BOSS_MOTHER:
			            if (GameSaveHandler.Save.unlocks.IsBossDefeated(ShipEnum.MiniMother)) Unlock(ach);
			            break;
			        case AchievementEnum.A_WEAPON_15:
			            // Counts weapon entries in the save whose count is above zero. For
			            // example, 15 such entries unlock it even if other weapons were never
			            // picked.
			            if (GameSaveHandler.Save.unlocks.weapons.Where(w=>w.count > 0).Count() >= 15) Unlock(ach);
			            break;
			        case AchievementEnum.A_WEAPON_ALL:
			            // The target is the number of droppable weapons, recomputed on every pass,
			            // so adding a droppable weapon raises the requirement.
			            if (GameSaveHandler.Save.unlocks.weapons.Where(w=>w.count > 0).Count() >= WeaponBank.GetDroppableWeapons().Count) Unlock(ach);
			            break;
			        case AchievementEnum.A_WEAPON_LASERS:
			            // Compares the unlocked count for one class with the number of droppable
			            // weapons in that class. If a class had no droppable weapons, 0 >= 0 would
			            // unlock it at once.
			            if (GameSaveHandler.Save.unlocks.GetUnlockedWeaponCountForClass(WeaponClass.Energy) >= WeaponBank.GetDroppableWeapons().Where(w=>w.weaponClass == WeaponClass.Energy).Count()) Unlock(ach);
			            break;
			        case AchievementEnum.A_WEAPON_BULLETS:
			            if (GameSaveHandler.Save.unlocks.GetUnlockedWeaponCountForClass(WeaponClass.Bullets) >= WeaponBank.GetDroppableWeapons().Where(w=>w.weaponClass == WeaponClass.Bullets).Count()) Unlock(ach);
			            break;
			        case AchievementEnum.A_WEAPON_HEAVY:
			            if (GameSaveHandler.Save.unlocks.GetUnlockedWeaponCountForClass(WeaponClass.Heavy) >= WeaponBank.GetDroppableWeapons().Where(w=>w.weaponClass == WeaponClass.Heavy).Count()) Unlock(ach);
			            break;
			        case AchievementEnum.A_WEAPON_BOTS:
			            if (GameSaveHandler.Save.unlocks.GetUnlockedWeaponCountForClass(WeaponClass.Bots) >= WeaponBank.GetDroppableWeapons().Where(w=>w.weaponClass == WeaponClass.Bots).Count()) Unlock(ach);
			            break;
			        case AchievementEnum.A_WEAPON_MELEE:
			            if (GameSaveHandler.Save.unlocks.GetUnlockedWeaponCountForClass(WeaponClass.Contact) >= WeaponBank.GetDroppableWeapons().Where(w=>w.weaponClass == WeaponClass.Contact).Count()) Unlock(ach);
			            break;
			        case AchievementEnum.A_RUN_1:
			            // Strict comparison: A_RUN_1 needs bestRun of at least 2, and A_RUN_2
			            // needs at least 3.
			            if (GameSaveHandler.Save.game.bestRun > 1) Unlock(ach);
			            break;
			        case AchievementEnum.A_RUN_2:
			            if (GameSaveHandler.Save.game.bestRun > 2) Unlock(ach);
			            break;
			        case AchievementEnum.A_ARENAS:
			            // An arena counts when completed with either one or two weapons. All
			            // arenas returned by ChallengeBanks.GetArenas must be covered.
			            if (GameSaveHandler.Save.arenas.Where(c => c.completedOneWeapon || c.completedTwoWeapons).Count() >= ChallengeBanks.GetArenas().Count) Unlock(ach);
			            break;
			        case AchievementEnum.A_DIE_50:
			            if (statTotalDeaths >= 50) Unlock(ach);
			            break;
			        case AchievementEnum.A_BOSS_MEET_MOTHERSHIP:
			            if (GameSaveHandler.Save.unlocks.IsBossEncountered(ShipEnum.MiniMother, 1)) Unlock(ach);
			            break;
			        case AchievementEnum.A_UPGRADES_ALL:
			            // Needs one upgrade entry with a positive count for every UpgradeType
			            // value.
			            if (GameSaveHandler.Save.unlocks.upgrades.Where(u=>u.count > 0).Count() >= Enum.GetValues(typeof(UpgradeType)).Length) Unlock(ach);
			            break;
			        case AchievementEnum.A_ULTRAWARRIOR:
			            if (ultrawarrior) Unlock(ach);
			            break;
			    }
			}

            if (storeStats)
            {
                // All six stats are written on every store, whichever one changed.
                SteamUserStats.SetStat(ID_FIGHTERS_KILLED, statTotalFightersKilled);
                SteamUserStats.SetStat(ID_ENEMIES_KILLED, statTotalEnemiesKilled);
                SteamUserStats.SetStat(ID_CARGO, statTotalCargoKilled);
                SteamUserStats.SetStat(ID_DEATHS, statTotalDeaths);
                SteamUserStats.SetStat(ID_GAME_LAUNCHED, statGameLaunched);
                SteamUserStats.SetStat(ID_SPIES_BURNED, spiesBurned);
                //-- Calback : OnUserStatsStored

                bool success = SteamUserStats.StoreStats();
                // If StoreStats returns false, the flag stays set and the next update retries. The
                // upload result arrives later in OnUserStatsStored.
                storeStats = !success;
            }
		}

        public override void Unlock(string achievementId)
		{
            // Sets the achievement in Steam's local state. storeStats makes the next update call
            // StoreStats, which sends it. Any API name can be passed here, not only enum members.
            SteamUserStats.SetAchievement(achievementId);
			storeStats = true;
		}

        void OnUserStatsReceived(UserStatsReceived_t pCallback)
        {
            if (!SteamManager.Initialized)
                return;

            if ((ulong) gameID == pCallback.m_nGameID)
            {
                if (pCallback.m_eResult == EResult.k_EResultOK)
                {
                    Logger.Log("STEAM - ACH - Received stats and achievements from Steam", "default");

                    // Set first so that RequestUpdate works from now on; the array and counters
                    // below are filled in the same call.
                    statsValid = true;

                    // load achievements
                    var ach = new List<Achievement>();
                    foreach (AchievementEnum achievement in Enum.GetValues(typeof(AchievementEnum)))
                    {
                        var a = new Achievement(achievement);
                        // Steam's achieved state replaces the local flag. The entry is added even
                        // when the lookup fails, so the array always holds one entry per enum
                        // member.
                        bool ret = SteamUserStats.GetAchievement(achievement.ToString(), out a.achieved);

                        if (ret)
                        {
                            a.name = SteamUserStats.GetAchievementDisplayAttribute(a.id.ToString(), "name");
                            a.desc = SteamUserStats.GetAchievementDisplayAttribute(a.id.ToString(), "desc");
                        }
                        else
                        {
                            Logger.LogWarning("STEAM - ACH - SteamUserStats.GetAchievement failed for Achievement " + a.id + ". Is it registered in the Steam Partner site?", "#ff5000ff");
                        }

                        ach.Add(a);
                    }
					// Replaces the previous array. When this is re-run from OnUserStatsStored,
					// local achieved flags give way to Steam's.
					achievements = ach.ToArray();
					Logger.Log("STEAM - ACH - " + ach.Count + " achievements found.", "default");

					// load stats
					SteamUserStats.GetStat(ID_FIGHTERS_KILLED, out statTotalFightersKilled);
                    SteamUserStats.GetStat(ID_ENEMIES_KILLED, out statTotalEnemiesKilled);
                    SteamUserStats.GetStat(ID_CARGO, out statTotalCargoKilled);
                    SteamUserStats.GetStat(ID_DEATHS, out statTotalDeaths);
                    SteamUserStats.GetStat(ID_GAME_LAUNCHED, out statGameLaunched);
                    SteamUserStats.GetStat(ID_SPIES_BURNED, out spiesBurned);
				}
                else
                {
                    Logger.LogError("STEAM - ACH - RequestStats - failed, " + pCallback.m_eResult, "red");
					// Clearing this makes the next UpdateStatsAndAchievements call
					// RequestCurrentStats again; statsValid keeps its previous value.
					statsInitialized = false;
                }
            }
        }

        void OnUserStatsStored(UserStatsStored_t pCallback)
        {
            if ((ulong) gameID == pCallback.m_nGameID)
            {
                if (pCallback.m_eResult == EResult.k_EResultOK)
                {
                    Logger.Log("STEAM - ACH - StoreStats - success", "default");
                }
                else if (pCallback.m_eResult == EResult.k_EResultInvalidParam)
                {
                    // One or more stats we set broke a constraint. They've been reverted,
                    // and we should re-iterate the values now to keep in sync.
                    Logger.LogWarning("STEAM - ACH - StoreStats - some failed to validate", "#ff5000ff");
                    // Fake up a callback here so that we re-load the values.
                    UserStatsReceived_t callback = new UserStatsReceived_t();
                    // The fake callback needs an OK result and this app's ID to pass both checks
                    // in OnUserStatsReceived and reload achievements and stats.
                    callback.m_eResult = EResult.k_EResultOK;
                    callback.m_nGameID = (ulong) gameID;
                    OnUserStatsReceived(callback);
                }
                else
                {
                    Logger.LogError("STEAM - ACH - StoreStats - failed, " + pCallback.m_eResult, "red");
                }
            }
        }

        //-----------------------------------------------------------------------------
        // Purpose: Our achievement stats have been stored
        // 
        // From http://partner.steamgames.com/documentation/stats_achievements#storing
        //-----------------------------------------------------------------------------
        void OnAchievementStored(UserAchievementStored_t pCallback)
        {
            if ((ulong) gameID == pCallback.m_nGameID)
            {
                // Logged as an unlock only when there is no progress maximum or the progress has
                // reached it; progress notifications below the maximum are ignored.
                if (pCallback.m_nMaxProgress == 0 || pCallback.m_nCurProgress == pCallback.m_nMaxProgress)
                {
                    Logger.Log("STEAM - ACH - Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!", "default");
                }
            }
        }

        private void Unlock(Achievement a)
        {
            // Marked before anything else so that later passes of the update loop skip it.
            a.achieved = true;
			Logger.LogWarning("ACH - Unlocked " + a.id, "green");
			if (!DebugMode)
			{
				Unlock(a.id.ToString());
			}
        }

        /// <summary>
        /// Only mark 0 ships are counted. Other marks change no counter but still request a store.
        /// For example, a mark 0 Fighter adds one to both the fighter total and the enemy total.
        /// </summary>
        public void AddEnemyKilled(ShipEnum ship, int mark, WeaponEnum wpn)
        {
            if (mark == 0)
            {
                if (ship == ShipEnum.Fighter)
                    statTotalFightersKilled++;

                // Ship types not listed here, such as Cargo and CargoDouble, do not count toward
                // the enemy total.
                if (ship == ShipEnum.Fighter ||
                    ship == ShipEnum.Bomber ||
                    ship == ShipEnum.Shielder ||
                    ship == ShipEnum.Battleship ||
                    ship == ShipEnum.Carrier ||
                    ship == ShipEnum.Chabal ||
                    ship == ShipEnum.Shocker ||
                    ship == ShipEnum.HeavyBomber ||
                    ship == ShipEnum.Corvette ||
                    ship == ShipEnum.Spy ||
                    ship == ShipEnum.SentryDouble ||
                    ship == ShipEnum.Lancer ||
                    ship == ShipEnum.SentryTop ||
                    ship == ShipEnum.SentryBottom ||
                    ship == ShipEnum.Frigate ||
                    ship == ShipEnum.Cruiser ||
                    ship == ShipEnum.Blocker ||
                    ship == ShipEnum.Chainsaw ||
                    ship == ShipEnum.HeavyBomber ||
                    ship == ShipEnum.HeavyFighter ||
                    ship == ShipEnum.HeavySentry ||
                    ship == ShipEnum.HeavyBattleship ||
                    ship == ShipEnum.Shielder ||
                    ship == ShipEnum.HeavyShielder ||
                    ship == ShipEnum.Spiraler ||
                    ship == ShipEnum.Turret)
                    statTotalEnemiesKilled++;

                if (ship == ShipEnum.Cargo || ship == ShipEnum.CargoDouble)
                    statTotalCargoKilled++;
            }

            RequestUpdate();
        }

        public void AddPlayerDeath()
        {
            // Each Add* method raises one counter and requests a store. Achievements that depend
            // on it are checked on the next update.
            statTotalDeaths++;
            RequestUpdate();
        }

        public void AddSpyBurned()
        {
            spiesBurned++;
            RequestUpdate();
        }
        
        public void AddGameLaunch()
        {
            statGameLaunched++;
            RequestUpdate();
        }

		public override void UnlockULTRAWARRIOR()
		{
			// The flag is checked on the next update pass, so the achievement unlocks only once
			// stats are valid, or in DebugMode.
			ultrawarrior = true;
			RequestUpdate();
		}
	}
}
