/*
 * Records game achievements locally in PlayerPrefs and reports them to Google Play Games.
 * SetAchievement calls HasAchievement. If the Unity social user is signed in and the name,
 * upper-cased, is a _remap key, HasAchievement sends an unlock for the mapped id. It then marks
 * the name in PlayerPrefs and returns whether it was already marked, and the popup appears only on
 * that first marking. SyncAchievementsToGPGS later checks the locally set flags against an
 * achievement list loaded from the service and unlocks any that the service does not show as
 * completed.
 */
using UnityEngine;
using UnityEngine.SocialPlatforms;
using System.Collections.Generic;

using GooglePlayGames;

public class SteamWrapper
{
	/// <summary>
	/// Keys are the upper-case internal names that HasAchievement looks up after ToUpper and that
	/// SyncAchievementsToGPGS reads as PlayerPrefs keys; values are GPGSIds constants sent to
	/// UnlockAchievement. Keys must be unique, because the collection initializer throws on a
	/// duplicate when the class is first used.
	/// </summary>
	static Dictionary<string, string> _remap = new Dictionary<string, string>
	{
		{"STNDRT_BATTLE", GPGSIds.achievement_their_finest_hour},
		{"STNDRT_WEALTH", GPGSIds.achievement_herdsman},
		{"STNDRT_CARNIVORE", GPGSIds.achievement_beastmaster},
		{"STNDRT_EXPEDITION", GPGSIds.achievement_prosperity},
		{"STNDRT_MIRRA", GPGSIds.achievement_not_enough_incense},

		{"STNDRT_TRADE", GPGSIds.achievement_capitalist},
		{"STNDRT_DOMINATE", GPGSIds.achievement_suzerain},
		{"EXPLORE_GERMANY", GPGSIds.achievement_distant_lands},
		{"EXPLORE_EGYPT", GPGSIds.achievement_falcon_eye},
		{"STNDRT_LIVAN", GPGSIds.achievement_this_land_is_mine},
		{"STNDRT_WRITING_BULL", GPGSIds.achievement_writing_bull},
		{"EVENT_ANNIVERS", GPGSIds.achievement_sporting_chance},
		{"EVENT_PLAGUE", GPGSIds.achievement_plague},
		{"EVENT_DAM", GPGSIds.achievement_dam},
		{"EVENT_WAR", GPGSIds.achievement_implacable},
		{"EVENT_MARRIAGE", GPGSIds.achievement_lavish_dowry},
		{"EVENT_CARAVAN", GPGSIds.achievement_caravan_robber},
		{"EVENT_RIVERGOD", GPGSIds.achievement_river_god},
		{"EVENT_DETECTIVE", GPGSIds.achievement_crime_and_punishment},
		{"TECH_ALL", GPGSIds.achievement_embodiment_of_thoth},
		{"TECH_STEP", GPGSIds.achievement_rapid_development},
		{"FINAL_NULL", GPGSIds.achievement_apostate},
		{"FINAL_GOD_ABJURER", GPGSIds.achievement_sinner},
		{"FINAL_GOD_NOUSE", GPGSIds.achievement_embodiment_of_osiris},
		{"FINAL_WORKERS_MAX", GPGSIds.achievement_megapolis},
		{"FINAL_WORKERS_LIMIT", GPGSIds.achievement_city_of_heroes},
		{"FINAL_ANIMAL_GRINDER", GPGSIds.achievement_great_hunter},
		{"FINAL_ANIMAL_ARK", GPGSIds.achievement_the_ark},
		{"FINAL_ANIMAL_LOVER", GPGSIds.achievement_friend_to_all_living_things},
		{"FINAL_BATTLE_ROYAL", GPGSIds.achievement_brilliant_strategist},
		{"BUILD_GIZA_MASTABA", GPGSIds.achievement_pink_giza},
		{"BUILD_ALLTYPE", GPGSIds.achievement_miser},
		{"BUILD_BEST", GPGSIds.achievement_colossal_construction},
		{"BUILD_ONETYPE", GPGSIds.achievement_a_city_of_temples},
		{"BUILD_SPEEDUP", GPGSIds.achievement_at_any_cost},
		{"BUILD_KHASEKHEMWY", GPGSIds.achievement_monument_of_unity},
		{"BUILD_2_DYNASTY", GPGSIds.achievement_ahead_of_its_time},
		{"QUIZ_10", GPGSIds.achievement_master_of_egyptology},
		{"QUIZ_5", GPGSIds.achievement_a_spark_of_knowledge},
		{"QUIZ_0", GPGSIds.achievement_you_tried},
		{"QUEST_9", GPGSIds.achievement_kingdom_of_horus},
		{"QUEST_8_2", GPGSIds.achievement_gambit},
		{"QUEST_8_1", GPGSIds.achievement_big_nubian_family},
		{"QUEST_7", GPGSIds.achievement_copper_must_flow},
		{"QUEST_6", GPGSIds.achievement_resources_of_memphis},
		{"QUEST_5", GPGSIds.achievement_in_a_single_bound},
		{"QUEST_4_2", GPGSIds.achievement_lower_egypt},
		{"QUEST_4_1", GPGSIds.achievement_peaceful_chiefdom},
		{"QUEST_3", GPGSIds.achievement_true_demiurge},
		{"QUEST_2", GPGSIds.achievement_peaceful_assimilation},
		{"QUEST_1", GPGSIds.achievement_migration_center},
		{"TRIAL_8_3", GPGSIds.achievement_saviour_of_the_people},
		{"TRIAL_8_2", GPGSIds.achievement_hero_of_the_people},
		{"TRIAL_8_1", GPGSIds.achievement_hardened_by_history},
		{"TRIAL_7_3", GPGSIds.achievement_a_perfect_state},
		{"TRIAL_7_2", GPGSIds.achievement_wisdom_of_djedkara},
		{"TRIAL_7_1", GPGSIds.achievement_maxims_of_ptahhotep},
		{"TRIAL_6_3", GPGSIds.achievement_great_architect},
		{"TRIAL_6_2", GPGSIds.achievement_pious_architect},
		{"TRIAL_6_1", GPGSIds.achievement_glorious_architect},
		{"TRIAL_5_4", GPGSIds.achievement_powers_of_persuasion},
		{"TRIAL_5_3", GPGSIds.achievement_desperate_measures},
		{"TRIAL_5_2", GPGSIds.achievement_house_united},
		{"TRIAL_5_1", GPGSIds.achievement_preventive_measures},
		{"TRIAL_4_3", GPGSIds.achievement_unquestionable_authority},
		{"TRIAL_4_2", GPGSIds.achievement_divine_authority},
		{"TRIAL_4_1", GPGSIds.achievement_great_authority},        
		{"TRIAL_3_3", GPGSIds.achievement_commander},
		{"TRIAL_3_2", GPGSIds.achievement_aggressor},
		{"TRIAL_3_1", GPGSIds.achievement_protector},
		{"TRIAL_2_3", GPGSIds.achievement_scorpion_king},
		{"TRIAL_2_2", GPGSIds.achievement_scorpion_sage},
		{"TRIAL_2_1", GPGSIds.achievement_scorpion_warrior},
		{"TRIAL_1_3", GPGSIds.achievement_cultural_blitzkrieg},
		{"TRIAL_1_2", GPGSIds.achievement_cultural_subjugation},
		{"TRIAL_1_1", GPGSIds.achievement_cultural_assimilation},
		{"WIN_SETH", GPGSIds.achievement_embodiment_of_seth},
		{"WIN_HORUS", GPGSIds.achievement_embodiment_of_horus},
		{"WIN_PTAH", GPGSIds.achievement_embodiment_of_ptah},
		{"WIN_9", GPGSIds.achievement_wise_as_horus_himself},
		{"WIN_8", GPGSIds.achievement_wise_as_an_embodiment_of_horus},
		{"WIN_7", GPGSIds.achievement_wise_as_a_hand_of_horus},   
		{"WIN_6", GPGSIds.achievement_wise_as_a_nobleman},     
		{"WIN_5", GPGSIds.achievement_wise_as_a_priest},           
		{"WIN_4", GPGSIds.achievement_wise_as_a_merchant},                
		{"WIN_3", GPGSIds.achievement_wise_as_a_craftsman},            
		{"WIN_2", GPGSIds.achievement_wise_as_a_warrior},              
		{"WIN_1", GPGSIds.achievement_wise_as_a_peasant},   
		{"WIN_ANY", GPGSIds.achievement_game_victory},        
	};
 
    public static void SetStat(string stat, int data)
    {
    }

    /// <summary>
    /// Shows the popup only when HasAchievement reports the name as new; the local flag is already
    /// stored by then, so if AchievementNotification.Instance is null at that moment the popup is
    /// never shown for that achievement later.
    /// </summary>
    public static void SetAchievement(string achievement)
    {
        if (HasAchievement(achievement))
        {
            return;
        }
        
        AchievementNotification achievementPopup = AchievementNotification.Instance;
        if (achievementPopup != null)
        {
            achievementPopup.ShowNotification(achievement);
        }
    }
    
    static System.Action<bool> gsx;
    
    /// <summary>
    /// Besides checking, this records the achievement. It reports to the service when possible,
    /// then returns true if PlayerPrefs already has a key equal to the name; otherwise it stores 1
    /// there and returns false. Example: a first call with "quiz_5" unlocks the QUIZ_5 mapping and
    /// returns false, and a second call finds the key and returns true.
    /// </summary>
    static bool HasAchievement(string achievement)
    {
        // The service is told on every call while signed in, even for achievements already flagged
        // locally; names not in _remap are only stored locally.
        if (UnityEngine.Social.localUser.authenticated)
        {
            if (_remap.ContainsKey(achievement.ToUpper()))
            {
                string id = _remap[achievement.ToUpper()];

                GooglePlayGames.PlayGamesPlatform.Instance.UnlockAchievement(id, (bool result) =>
                {
                    Debug.Log(result ? "Reported achievement" : "Failed to report achievement");
                });
            }
        }

        // Any stored value counts as already unlocked, not only 1.
        if (PlayerPrefs.HasKey(achievement))
            return true;

        int success = PlayerPrefs.GetInt(achievement, 0);
        if (success == 1)
            return true;

        // The key is the name exactly as passed, not upper-cased, and Save writes it out at once.
        PlayerPrefs.SetInt(achievement, 1);
        PlayerPrefs.Save();
        return false;
    }

    /// <summary>
    /// Sends local flags that may not have reached the service, such as those set while signed out.
    /// Each _remap key whose PlayerPrefs value is 1, and that the given list doesn't show as
    /// completed, is unlocked with no callback. The array is read only when at least one flag is
    /// set.
    /// </summary>
    public static void SyncAchievementsToGPGS(IAchievement[] gpgsAchievements)
    {
        foreach (KeyValuePair<string, string> achievement in _remap)
        {
            // Reads the flag under the upper-case map key, so only flags stored under that exact
            // spelling are synced.
            int isUnlocked = PlayerPrefs.GetInt(achievement.Key, 0);

            if (isUnlocked == 1)
            {
                if (!GPGsHasUnlocked(achievement.Value, gpgsAchievements))
                {
                    GooglePlayGames.PlayGamesPlatform.Instance.UnlockAchievement(achievement.Value, null);
                }
            }
        }
        
    }

    /// <summary>
    /// Linear scan comparing ids ignoring case; returns the completed state of the first match, or
    /// false when the id is not in the list, which makes the caller unlock it.
    /// </summary>
    private static bool GPGsHasUnlocked(string localId, IAchievement[] gpgsAchievements)
    {
        for (int i = 0; i < gpgsAchievements.Length; i++)
        {
            if (gpgsAchievements[i].id.Equals(localId, System.StringComparison.OrdinalIgnoreCase))
            {
                return gpgsAchievements[i].completed;
            }
        }
        return false;
    }
}
