/*
 * Builds and shows the achievement grid: `AddAchievements` creates one item per id in the fixed
 * list under `AchievementsRoot`, and each time the panel is enabled every item's unlocked state is
 * re-read from `PlayerPrefs`. Hovering or clicking an item calls back into
 * `ShowAchievementDescription`, which fills the shared tooltip with localized text and moves it
 * onto that item. `Awake` must run before any tooltip call, because it caches the tooltip's
 * `RectTransform`.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementsView : MonoBehaviour
{
    public RectTransform AchievementsRoot;
    public AchievementItemView AchievementsPrefab;
    public TooltipView Tooltip;
    public ScrollRect ScrollRect;
    public Material Grayscale;
    /// <summary>
    /// Filled by `AddAchievements` and walked by `OnEnable`, so items only refresh if they were
    /// registered here.
    /// </summary>
    public List<AchievementItemView> Achievements;

    private RectTransform _tooltipRect;
    /// <summary>
    /// Each id is used in three ways: as the `PlayerPrefs` key that marks it unlocked, as the key
    /// for `AchievementIconsProvider`, and, lowercased, as the prefix of its localization keys. The
    /// array order is also the order in which items are created under the root.
    /// </summary>
    private static readonly string[] _allAchievements = new[] {
        "STNDRT_BATTLE",
        "STNDRT_WEALTH",
        "STNDRT_CARNIVORE",
        "STNDRT_EXPEDITION",
        "STNDRT_MIRRA",
        "STNDRT_TRADE",
        "STNDRT_DOMINATE",
        "EXPLORE_GERMANY",
        "EXPLORE_EGYPT",
        "STNDRT_LIVAN",
        "STNDRT_WRITING_BULL",
        "EVENT_ANNIVERS",
        "EVENT_PLAGUE",
        "EVENT_DAM",
        "EVENT_WAR",
        "EVENT_MARRIAGE",
        "EVENT_CARAVAN",
        "EVENT_RIVERGOD",
        "EVENT_DETECTIVE",
        "TECH_ALL",
        "TECH_STEP",
        "FINAL_NULL",
        "FINAL_GOD_ABJURER",
        "FINAL_GOD_NOUSE",
        "FINAL_WORKERS_MAX",
        "FINAL_WORKERS_LIMIT",
        "FINAL_ANIMAL_GRINDER",
        "FINAL_ANIMAL_ARK",
        "FINAL_ANIMAL_LOVER",
        "FINAL_BATTLE_ROYAL",
        "BUILD_GIZA_MASTABA",
        "BUILD_ALLTYPE",
        "BUILD_BEST",
        "BUILD_ONETYPE",
        "BUILD_SPEEDUP",
        "BUILD_KHASEKHEMWY",
        "BUILD_2_DYNASTY",
        "QUIZ_10",
        "QUIZ_5",
        "QUIZ_0",
        "QUEST_9",
        "QUEST_8_2",
        "QUEST_8_1",
        "QUEST_7",
        "QUEST_6",
        "QUEST_5",
        "QUEST_4_2",
        "QUEST_4_1",
        "QUEST_3",
        "QUEST_2",
        "QUEST_1",
        "WIN_SETH",
        "WIN_HORUS",
        "WIN_PTAH",
        "WIN_9",
        "WIN_8",
        "WIN_7",
        "WIN_6",
        "WIN_5",
        "WIN_4",
        "WIN_3",
        "WIN_2",
        "WIN_1",
        "WIN_ANY",
        "TRIAL_8_3",
        "TRIAL_8_2",
        "TRIAL_8_1",
        "TRIAL_7_3",
        "TRIAL_7_2",
        "TRIAL_7_1",
        "TRIAL_6_3",
        "TRIAL_6_2",
        "TRIAL_6_1",
        "TRIAL_5_4",
        "TRIAL_5_3",
        "TRIAL_5_2",
        "TRIAL_5_1",
        "TRIAL_4_3",
        "TRIAL_4_2",
        "TRIAL_4_1",
        "TRIAL_3_3",
        "TRIAL_3_2",
        "TRIAL_3_1",
        "TRIAL_2_3",
        "TRIAL_2_2",
        "TRIAL_2_1",
        "TRIAL_1_3",
        "TRIAL_1_2",
        "TRIAL_1_1"
    };
    /// <summary>
    /// Set in `Awake`, so the most recently woken instance wins.
    /// </summary>
    public static AchievementsView Instance;

    private void Awake()
    {
        Instance = this;

        _tooltipRect = Tooltip.transform as RectTransform;
    }

    private void OnEnable()
    {
        // Unlocked state is never set in `AddAchievements`; this loop is what keeps `Unlocked` and
        // the icon's look in step with saved progress each time the panel opens.
        foreach (var view in Achievements)
        {
            var hasAchievement = PlayerPrefs.HasKey(view.AchievementId);

            // A null material draws the icon with the default UI material, in full colour. Locked
            // items use the grayscale material.
            view.Icon.material = hasAchievement
                ? null
                : Grayscale;

            view.Unlocked = hasAchievement;
        }
    }

    public void ShowAchievementDescription(AchievementItemView view)
    {
        var color = view.Unlocked ? "green" : "red";
        var status = LocalizationManager.Get(view.Unlocked ? "ui_achievements_unlocked" : "ui_achievements_locked");
        // For id "QUIZ_10" this reads keys "ui_achievements_unlocked" or "ui_achievements_locked"
        // and "quiz_10_name", giving a coloured status line above a blue name line.
        var name = string.Format("<color={0}>{1}</color>\n<color=blue>{2}</color>",
            color,
            status,
            LocalizationManager.Get(view.AchievementId.ToLower() + "_name")
        );
        var desc = LocalizationManager.Get(view.AchievementId.ToLower() + "_desc");

        Tooltip.text = string.Format("{0}\n{1}", name, desc);

        var parentRect = view.transform as RectTransform;

        // The tooltip is placed at the item's world position, so it follows the item as the scroll
        // view moves.
        _tooltipRect.position = parentRect.position;
        Tooltip.Show();
    }

    public void AddAchievements()
    {
        // Children are removed from the last index down. `DestroyImmediate` detaches each one at
        // once, so counting upward would skip every other child.
        for (var i = AchievementsRoot.childCount - 1; i >= 0; i--)
        {
            DestroyImmediate(AchievementsRoot.GetChild(i).gameObject);
        }

        Achievements = new List<AchievementItemView>();

        foreach (var id in _allAchievements)
        {
            var achievementView = Instantiate(AchievementsPrefab, AchievementsRoot);

            achievementView.Icon.sprite = AchievementIconsProvider.Get(id);
            // The GameObject name and the id are set to the same string, so items can be found by
            // id in the hierarchy.
            achievementView.name = achievementView.AchievementId = id;
            achievementView.AchievementsView = this;
            achievementView.ParentScrollRect = ScrollRect;

            Achievements.Add(achievementView);
        }
    }
}
