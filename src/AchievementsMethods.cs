/*
 * Records one-time achievements. Each public method checks one boolean flag on the shared
 * SaveLoad.savedSettings object. If that flag is still false and awarding is enabled, the method
 * sets it to true, calls SaveSettingsAndAchievementsIntoSteam on the settings with the given
 * SteamStatsAndAchievements, then passes the same settings object to SaveLoad.SaveSettings. All
 * methods share that settings object and the two static switches, and none reads or changes any
 * flag but its own. A call for an achievement already set returns without saving or logging, so
 * SaveLoad.savedSettings must be non-null before any call.
 */
using UnityEngine;
using RewiredConsts;

namespace Assets.Scripts
{
    /// <summary>
    /// Holds no achievement state of its own; the flags live on SaveLoad.savedSettings, so a
    /// different settings object put there changes which achievements count as already earned.
    /// </summary>
    public static class AchievementsMethods {
        /// <summary>
        /// When true, each newly awarded achievement writes its flag name to the Unity console;
        /// repeat calls for an already-set flag log nothing because the log sits inside the award
        /// branch.
        /// </summary>
        public static bool debugLogAchievements = false;
        /// <summary>
        /// Master switch, tested after the per-achievement flag; while false every method leaves
        /// its flag false and saves nothing, so the same achievement can still be awarded by a
        /// later call once this is true again. It is public and mutable, so a change affects all
        /// callers at once.
        /// </summary>
        public static bool activateAchievements = true;

        /// <summary>
        /// Worked trace of the pattern every method here follows: with ACH_A_HOLE_NEW_WORLD false
        /// and activateAchievements true, the first call sets the flag, runs both save calls and
        /// may log; a second call finds the flag true and returns at once, so the saves happen once
        /// per achievement.
        /// </summary>
        public static void OtherWorldAchievementObtained (SteamStatsAndAchievements steam) {
            // The && short-circuits, so once the flag is true activateAchievements is not even
            // read. A null SaveLoad.savedSettings throws NullReferenceException here before
            // anything changes.
            if (!SaveLoad.savedSettings.ACH_A_HOLE_NEW_WORLD && activateAchievements) {
                // The flag is set before either save call so both receive a settings object that
                // already records this achievement; moving this below them would hand them the old
                // false value.
                SaveLoad.savedSettings.ACH_A_HOLE_NEW_WORLD = true;
                // The steam argument is only forwarded here; this class never reads it, so any
                // requirement on it comes from SaveSettingsAndAchievementsIntoSteam.
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                // Runs after the Steam call on the same savedSettings instance; if that call
                // throws, this save is skipped while the in-memory flag stays true, so a retry
                // returns at the guard.
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                // The logged text equals the field name, so a console line can be matched directly
                // to the flag it reports.
                if (debugLogAchievements) {
                    Debug.Log ("ACH_A_HOLE_NEW_WORLD");
                }
            }
        }

        /// <summary>
        /// Awards ACH_FAY with the same guard, set, two saves and optional log; no other
        /// achievement flag is read or changed.
        /// </summary>
        public static void FairyAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_FAY && activateAchievements) {
                SaveLoad.savedSettings.ACH_FAY = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_FAY");
                }
            }
        }

        /// <summary>
        /// No count or progress is kept for ACH_LIGHTNING_CORE, so any single call with the flag
        /// false and awarding enabled is enough.
        /// </summary>
        public static void LightningCoreAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_LIGHTNING_CORE && activateAchievements) {
                SaveLoad.savedSettings.ACH_LIGHTNING_CORE = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_LIGHTNING_CORE");
                }
            }
        }

        /// <summary>
        /// Takes no argument describing what the player did, so the caller alone decides when
        /// ACH_FIRE_ICE_CORE should be awarded.
        /// </summary>
        public static void FireIceAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_FIRE_ICE_CORE && activateAchievements) {
                SaveLoad.savedSettings.ACH_FIRE_ICE_CORE = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_FIRE_ICE_CORE");
                }
            }
        }

        /// <summary>
        /// If settings are loaded with ACH_BLOOD_CORE already true, this call does nothing, and no
        /// SaveSettingsAndAchievementsIntoSteam call happens for it from here.
        /// </summary>
        public static void BloodCoreAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_BLOOD_CORE && activateAchievements) {
                SaveLoad.savedSettings.ACH_BLOOD_CORE = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_BLOOD_CORE");
                }
            }
        }

        /// <summary>
        /// Each newly earned achievement triggers its own pair of save calls; awarding several in
        /// one frame saves once per award, not once in total.
        /// </summary>
        public static void InfernoTowerAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_INFERNO_TOWER && activateAchievements) {
                SaveLoad.savedSettings.ACH_INFERNO_TOWER = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_INFERNO_TOWER");
                }
            }
        }

        /// <summary>
        /// ACH_PRIUS_DEAD is a separate field from ACH_PERFECT_PRIUS, ACH_PERFECT_PRIUS2 and
        /// ACH_FINISH_PRIUS_ENDING, so setting it marks none of them.
        /// </summary>
        public static void PriusDeadAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_PRIUS_DEAD && activateAchievements) {
                SaveLoad.savedSettings.ACH_PRIUS_DEAD = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_PRIUS_DEAD");
                }
            }
        }

        public static void DarkCoreAchievementObtained (SteamStatsAndAchievements steam) {
            // SaveLoad.savedSettings is read afresh on each access, so whichever settings object
            // is current at call time is the one checked, flagged and saved.
            if (!SaveLoad.savedSettings.ACH_DARK_CORE && activateAchievements) {
                SaveLoad.savedSettings.ACH_DARK_CORE = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_DARK_CORE");
                }
            }
        }

        /// <summary>
        /// Sets only ACH_FINISH_ANY; the other finish flags such as ACH_FINISH_GOOD or
        /// ACH_FINISH_PACIFIST each need their own method call.
        /// </summary>
        public static void FinishGameAnyAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_FINISH_ANY && activateAchievements) {
                SaveLoad.savedSettings.ACH_FINISH_ANY = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_FINISH_ANY");
                }
            }
        }

        /// <summary>
        /// The five NPC stage methods are independent: nothing requires ACH_NPC_STAGE1 before stage
        /// 2 or later, so calls in any order are accepted.
        /// </summary>
        public static void NPCStage1AchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_NPC_STAGE1 && activateAchievements) {
                SaveLoad.savedSettings.ACH_NPC_STAGE1 = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_NPC_STAGE1");
                }
            }
        }

        /// <summary>
        /// Neither checks nor sets ACH_NPC_STAGE1; a caller wanting earlier stages marked must call
        /// their methods too.
        /// </summary>
        public static void NPCStage2AchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_NPC_STAGE2 && activateAchievements) {
                SaveLoad.savedSettings.ACH_NPC_STAGE2 = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_NPC_STAGE2");
                }
            }
        }

        public static void NPCStage3AchievementObtained (SteamStatsAndAchievements steam) {
            // Calling twice in a row saves once: the second call sees ACH_NPC_STAGE3 true and
            // skips the body.
            if (!SaveLoad.savedSettings.ACH_NPC_STAGE3 && activateAchievements) {
                SaveLoad.savedSettings.ACH_NPC_STAGE3 = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_NPC_STAGE3");
                }
            }
        }

        public static void NPCStage4AchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_NPC_STAGE4 && activateAchievements) {
                SaveLoad.savedSettings.ACH_NPC_STAGE4 = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                // SaveSettings receives the whole settings object, so any other flags already
                // changed in memory are on the object passed here along with ACH_NPC_STAGE4.
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_NPC_STAGE4");
                }
            }
        }

        /// <summary>
        /// Setting ACH_NPC_STAGE5 leaves stages 1 to 4 as they were.
        /// </summary>
        public static void NPCStage5AchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_NPC_STAGE5 && activateAchievements) {
                SaveLoad.savedSettings.ACH_NPC_STAGE5 = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_NPC_STAGE5");
                }
            }
        }

        /// <summary>
        /// The method name says Oneup while the flag and log string are ACH_1UP, so searching for
        /// the method by the flag name will not find it.
        /// </summary>
        public static void OneupAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_1UP && activateAchievements) {
                SaveLoad.savedSettings.ACH_1UP = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_1UP");
                }
            }
        }

        /// <summary>
        /// ACH_PEACE_ANY_STAGE is separate from ACH_FINISH_PACIFIST, which
        /// FinishPacifistAchievementObtained sets; this method marks only its own flag.
        /// </summary>
        public static void AnyPacifistAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_PEACE_ANY_STAGE && activateAchievements) {
                SaveLoad.savedSettings.ACH_PEACE_ANY_STAGE = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_PEACE_ANY_STAGE");
                }
            }
        }

        /// <summary>
        /// The stage flag ACH_EXTERMINATE_ANY_STAGE and the finish flag ACH_FINISH_EXTERMINATE are
        /// set by separate calls; neither method sets the other.
        /// </summary>
        public static void AnyExterminationAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_EXTERMINATE_ANY_STAGE && activateAchievements) {
                SaveLoad.savedSettings.ACH_EXTERMINATE_ANY_STAGE = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_EXTERMINATE_ANY_STAGE");
                }
            }
        }

        /// <summary>
        /// Each Perfect method, this one through PerfectBadukAchievementObtained plus
        /// PerfectSuperBadukAchievementObtained, owns one ACH_PERFECT_ flag and takes no score, so
        /// whether the result was perfect is checked by the caller.
        /// </summary>
        public static void PerfectPriusAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_PERFECT_PRIUS && activateAchievements) {
                SaveLoad.savedSettings.ACH_PERFECT_PRIUS = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_PERFECT_PRIUS");
                }
            }
        }

        public static void PerfectMonkAchievementObtained (SteamStatsAndAchievements steam) {
            // With activateAchievements false the body is skipped and ACH_PERFECT_MONK stays
            // false, so nothing records that the condition was met.
            if (!SaveLoad.savedSettings.ACH_PERFECT_MONK && activateAchievements) {
                SaveLoad.savedSettings.ACH_PERFECT_MONK = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_PERFECT_MONK");
                }
            }
        }

        /// <summary>
        /// ACH_PERFECT_CLOUD goes true once and no method in this class resets it; clearing it
        /// takes code outside these methods.
        /// </summary>
        public static void PerfectCloudAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_PERFECT_CLOUD && activateAchievements) {
                SaveLoad.savedSettings.ACH_PERFECT_CLOUD = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_PERFECT_CLOUD");
                }
            }
        }

        /// <summary>
        /// Returns void, so a caller cannot tell whether this call awarded ACH_PERFECT_DRAGON or
        /// found it already set; reading the flag before the call is the only way to know.
        /// </summary>
        public static void PerfectDragonAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_PERFECT_DRAGON && activateAchievements) {
                SaveLoad.savedSettings.ACH_PERFECT_DRAGON = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_PERFECT_DRAGON");
                }
            }
        }

        /// <summary>
        /// When debugLogAchievements is false, the only effects of awarding ACH_PERFECT_DHRAZA are
        /// the flag change and the two save calls.
        /// </summary>
        public static void PerfectDhrazaAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_PERFECT_DHRAZA && activateAchievements) {
                SaveLoad.savedSettings.ACH_PERFECT_DHRAZA = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_PERFECT_DHRAZA");
                }
            }
        }

        /// <summary>
        /// ACH_PERFECT_PRIUS2 and ACH_PERFECT_PRIUS are distinct fields, so earning this still
        /// leaves PerfectPriusAchievementObtained able to award its own flag.
        /// </summary>
        public static void PerfectPrius2AchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_PERFECT_PRIUS2 && activateAchievements) {
                SaveLoad.savedSettings.ACH_PERFECT_PRIUS2 = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_PERFECT_PRIUS2");
                }
            }
        }

        /// <summary>
        /// Leaves ACH_PERFECT_SUPER_BADUK untouched; PerfectSuperBadukAchievementObtained awards
        /// that separately.
        /// </summary>
        public static void PerfectBadukAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_PERFECT_BADUK && activateAchievements) {
                SaveLoad.savedSettings.ACH_PERFECT_BADUK = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_PERFECT_BADUK");
                }
            }
        }

        /// <summary>
        /// Sets ACH_FINISH_GOOD only; FinishGameAnyAchievementObtained is not called from here, so
        /// a caller wanting both flags makes both calls.
        /// </summary>
        public static void FinishGoodAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_FINISH_GOOD && activateAchievements) {
                SaveLoad.savedSettings.ACH_FINISH_GOOD = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_FINISH_GOOD");
                }
            }
        }

        /// <summary>
        /// One flag stands for the whole condition; nothing here counts NPCs, items or gems, so the
        /// caller decides when it is met.
        /// </summary>
        public static void FinishAllNPCItemsAndGemsAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_FINISH_ALL_NPC_ITEMS_GEMS && activateAchievements) {
                SaveLoad.savedSettings.ACH_FINISH_ALL_NPC_ITEMS_GEMS = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_FINISH_ALL_NPC_ITEMS_GEMS");
                }
            }
        }

        /// <summary>
        /// No value is passed in or compared here; the caller makes whatever test precedes this
        /// award.
        /// </summary>
        public static void FinishLessThanXAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_FINISH_LESS_THAN_X && activateAchievements) {
                SaveLoad.savedSettings.ACH_FINISH_LESS_THAN_X = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_FINISH_LESS_THAN_X");
                }
            }
        }

        /// <summary>
        /// ACH_FINISH_PRIUS_ENDING is awarded only by this method and does not depend on
        /// ACH_PRIUS_DEAD or either Perfect Prius flag.
        /// </summary>
        public static void FinishPriusEndingAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_FINISH_PRIUS_ENDING && activateAchievements) {
                SaveLoad.savedSettings.ACH_FINISH_PRIUS_ENDING = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_FINISH_PRIUS_ENDING");
                }
            }
        }

        public static void FinishGamePlusAchievementObtained (SteamStatsAndAchievements steam) {
            // Once ACH_FINISH_GAME_PLUS is true, later calls to this method produce no further
            // saves or logs.
            if (!SaveLoad.savedSettings.ACH_FINISH_GAME_PLUS && activateAchievements) {
                SaveLoad.savedSettings.ACH_FINISH_GAME_PLUS = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_FINISH_GAME_PLUS");
                }
            }
        }

        /// <summary>
        /// Does not check ACH_PEACE_ANY_STAGE, so ACH_FINISH_PACIFIST can be awarded while the
        /// any-stage flag is still false.
        /// </summary>
        public static void FinishPacifistAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_FINISH_PACIFIST && activateAchievements) {
                SaveLoad.savedSettings.ACH_FINISH_PACIFIST = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_FINISH_PACIFIST");
                }
            }
        }

        /// <summary>
        /// ACH_FINISH_EXTERMINATE is its own flag; ACH_EXTERMINATE_ANY_STAGE is neither required
        /// nor set.
        /// </summary>
        public static void FinishExterminateAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_FINISH_EXTERMINATE && activateAchievements) {
                SaveLoad.savedSettings.ACH_FINISH_EXTERMINATE = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_FINISH_EXTERMINATE");
                }
            }
        }

        /// <summary>
        /// This class keeps no mode state, so the caller must confirm the run qualifies before
        /// awarding ACH_FINISH_BOSS_RUSH.
        /// </summary>
        public static void FinishBossRushAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_FINISH_BOSS_RUSH && activateAchievements) {
                SaveLoad.savedSettings.ACH_FINISH_BOSS_RUSH = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_FINISH_BOSS_RUSH");
                }
            }
        }

        /// <summary>
        /// Whether ACH_FINISH_CHALLENGE_MODE is set depends only on the guard; the steam object
        /// plays no part in that decision and is only forwarded.
        /// </summary>
        public static void FinishChallengeModeAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_FINISH_CHALLENGE_MODE && activateAchievements) {
                SaveLoad.savedSettings.ACH_FINISH_CHALLENGE_MODE = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_FINISH_CHALLENGE_MODE");
                }
            }
        }

        /// <summary>
        /// Does not set ACH_PERFECT_BADUK, so a caller that should award both must also call
        /// PerfectBadukAchievementObtained.
        /// </summary>
        public static void PerfectSuperBadukAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_PERFECT_SUPER_BADUK && activateAchievements) {
                SaveLoad.savedSettings.ACH_PERFECT_SUPER_BADUK = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_PERFECT_SUPER_BADUK");
                }
            }
        }

        /// <summary>
        /// ACH_FIND_BANANA is set on the first call that passes the guard; every later call returns
        /// there without saving.
        /// </summary>
        public static void FindBananaAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_FIND_BANANA && activateAchievements) {
                SaveLoad.savedSettings.ACH_FIND_BANANA = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_FIND_BANANA");
                }
            }
        }

        /// <summary>
        /// ACH_FIND_HEART is a separate field from ACH_FIND_LIFES, so awarding one does not mark
        /// the other.
        /// </summary>
        public static void FindHeartAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_FIND_HEART && activateAchievements) {
                SaveLoad.savedSettings.ACH_FIND_HEART = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_FIND_HEART");
                }
            }
        }

        /// <summary>
        /// The field and log string are both spelled ACH_FIND_LIFES; a rename must change the
        /// guard, the assignment and the log string together.
        /// </summary>
        public static void FindLifesAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_FIND_LIFES && activateAchievements) {
                SaveLoad.savedSettings.ACH_FIND_LIFES = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_FIND_LIFES");
                }
            }
        }

        /// <summary>
        /// Checks only ACH_FINISH_ALL_ACHIEVEMENTS, not whether the other flags are set, so the
        /// caller must verify those first; this method awards it whenever its own flag is false and
        /// awarding is enabled.
        /// </summary>
        public static void FinishAllAchievementsAchievementObtained (SteamStatsAndAchievements steam) {
            if (!SaveLoad.savedSettings.ACH_FINISH_ALL_ACHIEVEMENTS && activateAchievements) {
                SaveLoad.savedSettings.ACH_FINISH_ALL_ACHIEVEMENTS = true;
                SaveLoad.savedSettings.SaveSettingsAndAchievementsIntoSteam(steam);
                SaveLoad.SaveSettings (SaveLoad.savedSettings);

                if (debugLogAchievements) {
                    Debug.Log ("ACH_FINISH_ALL_ACHIEVEMENTS");
                }
            }
        }
    }
}
