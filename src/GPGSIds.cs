/*
 * Holds the Google Play Games achievement ids as string constants, one per achievement.
 * SteamWrapper._remap maps the game's upper-case internal achievement keys to these values. Those
 * values are what SteamWrapper passes to PlayGamesPlatform.UnlockAchievement, and what it
 * compares, ignoring case, with the ids of achievements loaded from the service.
 */
using Com.Google.Android.Gms.Games.Stats;
using Com.Google.Android.Gms.Common.Api;
using UnityEngine.SocialPlatforms;
using UnityEngine;

//This file is generated.  Do not modify by hand!
public static class GPGSIds
{
    /// <summary>
    /// This constant and the next ten are the targets of the STNDRT_* and EXPLORE_* keys in
    /// SteamWrapper._remap; for example STNDRT_BATTLE maps here, EXPLORE_GERMANY maps to
    /// achievement_distant_lands and STNDRT_WRITING_BULL maps to achievement_writing_bull.
    /// </summary>
    public const string achievement_their_finest_hour = "CgkI34r-kZMUEAIQXA";

    public const string achievement_herdsman = "CgkI34r-kZMUEAIQWw";

    public const string achievement_beastmaster = "CgkI34r-kZMUEAIQWg";

    public const string achievement_prosperity = "CgkI34r-kZMUEAIQWQ";

    public const string achievement_not_enough_incense = "CgkI34r-kZMUEAIQWA";

    public const string achievement_capitalist = "CgkI34r-kZMUEAIQVw";

    public const string achievement_suzerain = "CgkI34r-kZMUEAIQVg";

    public const string achievement_distant_lands = "CgkI34r-kZMUEAIQVQ";

    public const string achievement_falcon_eye = "CgkI34r-kZMUEAIQVA";

    public const string achievement_this_land_is_mine = "CgkI34r-kZMUEAIQUw";

    public const string achievement_writing_bull = "CgkI34r-kZMUEAIQUg";

    /// <summary>
    /// This constant and the next seven are the targets of the EVENT_* keys, from EVENT_ANNIVERS
    /// here to EVENT_DETECTIVE at achievement_crime_and_punishment.
    /// </summary>
    public const string achievement_sporting_chance = "CgkI34r-kZMUEAIQUQ";

    public const string achievement_plague = "CgkI34r-kZMUEAIQUA";

    public const string achievement_dam = "CgkI34r-kZMUEAIQTw";

    public const string achievement_implacable = "CgkI34r-kZMUEAIQTQ";

    public const string achievement_lavish_dowry = "CgkI34r-kZMUEAIQTA";

    public const string achievement_caravan_robber = "CgkI34r-kZMUEAIQSw";

    public const string achievement_river_god = "CgkI34r-kZMUEAIQSg";

    public const string achievement_crime_and_punishment = "CgkI34r-kZMUEAIQSQ";

    /// <summary>
    /// TECH_ALL maps here and TECH_STEP maps to the next constant.
    /// </summary>
    public const string achievement_embodiment_of_thoth = "CgkI34r-kZMUEAIQSA";

    public const string achievement_rapid_development = "CgkI34r-kZMUEAIQRw";

    /// <summary>
    /// This constant and the next eight are the targets of the FINAL_* keys; FINAL_NULL maps here,
    /// FINAL_GOD_ABJURER to achievement_sinner and FINAL_BATTLE_ROYAL to
    /// achievement_brilliant_strategist.
    /// </summary>
    public const string achievement_apostate = "CgkI34r-kZMUEAIQRQ";

    public const string achievement_sinner = "CgkI34r-kZMUEAIQRg";

    public const string achievement_embodiment_of_osiris = "CgkI34r-kZMUEAIQRA";

    public const string achievement_megapolis = "CgkI34r-kZMUEAIQQw";

    public const string achievement_city_of_heroes = "CgkI34r-kZMUEAIQQg";

    public const string achievement_great_hunter = "CgkI34r-kZMUEAIQQQ";

    public const string achievement_the_ark = "CgkI34r-kZMUEAIQQA";

    public const string achievement_friend_to_all_living_things = "CgkI34r-kZMUEAIQPw";

    public const string achievement_brilliant_strategist = "CgkI34r-kZMUEAIQPg";

    /// <summary>
    /// This constant and the next six are the targets of the BUILD_* keys, from BUILD_GIZA_MASTABA
    /// here to BUILD_2_DYNASTY at achievement_ahead_of_its_time.
    /// </summary>
    public const string achievement_pink_giza = "CgkI34r-kZMUEAIQPQ";

    public const string achievement_miser = "CgkI34r-kZMUEAIQPA";

    public const string achievement_colossal_construction = "CgkI34r-kZMUEAIQOw";

    public const string achievement_a_city_of_temples = "CgkI34r-kZMUEAIQOg";

    public const string achievement_at_any_cost = "CgkI34r-kZMUEAIQOQ";

    public const string achievement_monument_of_unity = "CgkI34r-kZMUEAIQOA";

    public const string achievement_ahead_of_its_time = "CgkI34r-kZMUEAIQNw";

    /// <summary>
    /// QUIZ_10 maps here, QUIZ_5 to the next constant and QUIZ_0 to achievement_you_tried.
    /// </summary>
    public const string achievement_master_of_egyptology = "CgkI34r-kZMUEAIQNg";

    public const string achievement_a_spark_of_knowledge = "CgkI34r-kZMUEAIQNQ";

    public const string achievement_you_tried = "CgkI34r-kZMUEAIQNA";

    /// <summary>
    /// This constant and the next ten are the targets of the QUEST_* keys in descending order:
    /// QUEST_9 here, QUEST_8_2 to achievement_gambit, down to QUEST_1 at
    /// achievement_migration_center.
    /// </summary>
    public const string achievement_kingdom_of_horus = "CgkI34r-kZMUEAIQMw";

    public const string achievement_gambit = "CgkI34r-kZMUEAIQBQ";

    public const string achievement_big_nubian_family = "CgkI34r-kZMUEAIQMg";

    public const string achievement_copper_must_flow = "CgkI34r-kZMUEAIQMA";

    public const string achievement_resources_of_memphis = "CgkI34r-kZMUEAIQLw";

    public const string achievement_in_a_single_bound = "CgkI34r-kZMUEAIQLg";

    public const string achievement_lower_egypt = "CgkI34r-kZMUEAIQLQ";

    public const string achievement_peaceful_chiefdom = "CgkI34r-kZMUEAIQLA";

    public const string achievement_true_demiurge = "CgkI34r-kZMUEAIQKw";

    public const string achievement_peaceful_assimilation = "CgkI34r-kZMUEAIQKg";

    public const string achievement_migration_center = "CgkI34r-kZMUEAIQKQ";

    /// <summary>
    /// This constant and the next twenty-four are the targets of the TRIAL_* keys in descending
    /// order, from TRIAL_8_3 here to TRIAL_1_1 at achievement_cultural_assimilation; TRIAL_5 has
    /// four entries, 5_4 to 5_1, while every other trial has three.
    /// </summary>
    public const string achievement_saviour_of_the_people = "CgkI34r-kZMUEAIQKA";

    public const string achievement_hero_of_the_people = "CgkI34r-kZMUEAIQJw";

    public const string achievement_hardened_by_history = "CgkI34r-kZMUEAIQJg";

    public const string achievement_a_perfect_state = "CgkI34r-kZMUEAIQJQ";

    public const string achievement_wisdom_of_djedkara = "CgkI34r-kZMUEAIQJA";

    public const string achievement_maxims_of_ptahhotep = "CgkI34r-kZMUEAIQIw";

    public const string achievement_great_architect = "CgkI34r-kZMUEAIQIg";

    public const string achievement_pious_architect = "CgkI34r-kZMUEAIQIQ";

    public const string achievement_glorious_architect = "CgkI34r-kZMUEAIQIA";

    public const string achievement_powers_of_persuasion = "CgkI34r-kZMUEAIQHw";

    public const string achievement_desperate_measures = "CgkI34r-kZMUEAIQHg";

    public const string achievement_house_united = "CgkI34r-kZMUEAIQHQ";

    public const string achievement_preventive_measures = "CgkI34r-kZMUEAIQHA";

    public const string achievement_unquestionable_authority = "CgkI34r-kZMUEAIQGw";

    public const string achievement_divine_authority = "CgkI34r-kZMUEAIQGg";

    public const string achievement_great_authority = "CgkI34r-kZMUEAIQGQ";

    public const string achievement_commander = "CgkI34r-kZMUEAIQGA";

    public const string achievement_aggressor = "CgkI34r-kZMUEAIQFw";

    public const string achievement_protector = "CgkI34r-kZMUEAIQFg";

    public const string achievement_scorpion_king = "CgkI34r-kZMUEAIQFQ";

    public const string achievement_scorpion_sage = "CgkI34r-kZMUEAIQFA";

    public const string achievement_scorpion_warrior = "CgkI34r-kZMUEAIQEw";

    public const string achievement_cultural_blitzkrieg = "CgkI34r-kZMUEAIQEg";

    public const string achievement_cultural_subjugation = "CgkI34r-kZMUEAIQEQ";

    public const string achievement_cultural_assimilation = "CgkI34r-kZMUEAIQEA";

    /// <summary>
    /// WIN_SETH maps here, WIN_HORUS to the next constant and WIN_PTAH to
    /// achievement_embodiment_of_ptah.
    /// </summary>
    public const string achievement_embodiment_of_seth = "CgkI34r-kZMUEAIQDw";

    public const string achievement_embodiment_of_horus = "CgkI34r-kZMUEAIQDg";

    public const string achievement_embodiment_of_ptah = "CgkI34r-kZMUEAIQDQ";

    /// <summary>
    /// This constant and the next eight are the targets of WIN_9 down to WIN_1; WIN_9 maps here and
    /// WIN_1 maps to achievement_wise_as_a_peasant.
    /// </summary>
    public const string achievement_wise_as_horus_himself = "CgkI34r-kZMUEAIQDA";

    public const string achievement_wise_as_an_embodiment_of_horus = "CgkI34r-kZMUEAIQCw";

    public const string achievement_wise_as_a_hand_of_horus = "CgkI34r-kZMUEAIQCg";

    public const string achievement_wise_as_a_nobleman = "CgkI34r-kZMUEAIQCQ";

    public const string achievement_wise_as_a_priest = "CgkI34r-kZMUEAIQCA";

    public const string achievement_wise_as_a_merchant = "CgkI34r-kZMUEAIQBw";

    public const string achievement_wise_as_a_craftsman = "CgkI34r-kZMUEAIQMQ";

    public const string achievement_wise_as_a_warrior = "CgkI34r-kZMUEAIQBg";

    public const string achievement_wise_as_a_peasant = "CgkI34r-kZMUEAIQAw";

    /// <summary>
    /// Target of the WIN_ANY key.
    /// </summary>
    public const string achievement_game_victory = "CgkI34r-kZMUEAIQBA";
}
