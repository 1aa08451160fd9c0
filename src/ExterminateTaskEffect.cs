/*
 * Chooses a follow-up task from the name it was built with and creates that task in the source
 * cell. Most cases build a template from a new task name, the original name and several display
 * ids. They pass it to TaskTemplate.CreateTaskFrom with a callback that sets Complexity and a
 * DynamicText delegate. Three cases create a fixed template type with no callback. An unknown name
 * creates nothing, but subscribers are still notified at the end.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// После выполнения задания создает в клетке задание по устранению или освоению соответствующего объекта.
/// </summary>
public class ExterminateTaskEffect : Effect
{
    /// <summary>
    /// Compared in ResolveEffect against fixed localization keys; it is also passed on to each
    /// template as the original task name.
    /// </summary>
    private readonly string _taskName;

    public ExterminateTaskEffect(string taskName)
    {
        _taskName = taskName;
    }

    protected override void ResolveEffect()
    {
        switch (_taskName)
        {
            case "task_acacia_name":
                // The one-time amount 12 goes both to the template and to the notification text,
                // and only "production" is listed as the paid resource.
                var acaciaInfoTask = new ExterminateTaskForOneTimeBonusTemplate("task_exterminate_acacia_name",
                                                                                _taskName,
                                                                                "icon_axe", "work_gold",
                                                                                "work_man_clearance", null,
                                                                                12, LocalizationManager.Get("task_exterminate_acacia_notification", 12),
                                                                                new[] { "production" });
                TaskTemplate.CreateTaskFrom(acaciaInfoTask, Source.Cell,
                                            task =>
                                            {
                                                task.Complexity = 4;
                                                // Remaining work is recomputed on every call as
                                                // Complexity minus Progress of the task found by
                                                // name in the cell. For example, after one point of
                                                // progress the text shows 4 − 1 = 3. The delegate
                                                // relies on that task still being in the cell when
                                                // the text is requested.
                                                task.DynamicText = (ctx, cell) => LocalizationManager.Get("task_exterminate_acacia_active_text", 12, cell.FindTask("task_exterminate_acacia_name").Complexity - cell.FindTask("task_exterminate_acacia_name").Progress) + LocalizationManager.Get("tooltip_stop_production_text");
                                            });
                break;

            case "task_savages_name":
                // Built from the values 1 and 0.5; the callback sets no Complexity, so whatever
                // the template provides is kept.
                var inviteSavagesTask = new AddWorkerWithChanceTaskTemplate("task_invite_savages_name",
                                                                            _taskName,
                                                                            "icon_offering", "work_gold",
                                                                            "work_man_negotiation",
                                                                            1, 0.5f);
                TaskTemplate.CreateTaskFrom(inviteSavagesTask, Source.Cell,
                                            task =>
                                            {
                                                // The numbers 50 and 1 are written directly into the
                                                // text and do not read the template's values.
                                                task.DynamicText = (ctx, cell) => LocalizationManager.Get("task_invite_savages_active_text", 50f, 1) + LocalizationManager.Get("tooltip_stop_production_text");
                                            });
                break;

            case "task_egypt_cursed_lands_name":
            // Both cursed-land names share one branch. They differ only in CancelableWhenEmpty,
            // which is true just for task_cursedplace_name.
            case "task_cursedplace_name":
                var stopText = string.Empty;
                // The stop-production hint is added to the text only when the cell is a city cell.
                if (Source.Cell.CityCell)
                {
                    stopText = LocalizationManager.Get("tooltip_stop_production_text");
                }
                var cursedLandsTask = new ExterminateTaskForEgyptBonusTemplate("task_clear_cursedplace_name",
                                                                         _taskName,
                                                                         "icon_cure", "work_gold",
                                                                         "work_man_worshiping", 0,
                                        LocalizationManager.Get("task_exterminate_cursedplace_notification"));
                TaskTemplate.CreateTaskFrom(cursedLandsTask, Source.Cell,
                                            task =>
                                            {
                                                // The comparison runs inside the callback, so it
                                                // uses this effect's name at the time the task is
                                                // created.
                                                task.CancelableWhenEmpty = _taskName == "task_cursedplace_name";
                                                // A city cell always takes 4. Elsewhere the task
                                                // takes RemoveCurseDuration plus the cell's
                                                // ThreatLevel, so a threat level of 2 adds two
                                                // points of work.
                                                task.Complexity = Source.Cell.CityCell
                                                                          ? 4
                                                                          : CursedLandsTaskTemplate.RemoveCurseDuration +
                                                                            Source.Cell.ThreatLevel;
                                                // stopText is captured once, so the hint reflects
                                                // whether the cell was a city cell when the task was
                                                // created, not when the text is shown.
                                                task.DynamicText = (ctx, cell) => LocalizationManager.Get("task_exterminate_cursedplace_active_text", cell.FindTask("task_clear_cursedplace_name").Complexity - cell.FindTask("task_clear_cursedplace_name").Progress) + stopText;
                                            });
                break;

            case "task_sand_land_name":
                // Uses the same Egypt-bonus template as the cursed lands with the value 0. Its
                // length comes from SandRegionClearingTaskTemplate.BasicDuration instead of a
                // fixed number.
                var sandLandTask = new ExterminateTaskForEgyptBonusTemplate("task_clear_sand_land_name",
                                                                            _taskName,
                                                                            "icon_axe", "work_gold",
                                                                            "work_man_clearance", 0,
                                                                            LocalizationManager.Get("task_sand_cleared"));

                TaskTemplate.CreateTaskFrom(sandLandTask, Source.Cell,
                                            task =>
                                            {
                                                task.Complexity = SandRegionClearingTaskTemplate.BasicDuration;
                                                task.DynamicText = (ctx, cell) => LocalizationManager.Get("task_egypt_sand_clearing_text",  cell.FindTask("task_clear_sand_land_name").Complexity - cell.FindTask("task_clear_sand_land_name").Progress) + LocalizationManager.Get("tooltip_stop_production_text");
                                            });
                break;

            case "task_deepquagmire_name":
                // Same template and value 0 as the sand case, but with a fixed complexity of 4 and
                // its own notification key.
                var quagmireTask = new ExterminateTaskForEgyptBonusTemplate("task_clear_deepquagmire_name",
                                                                            _taskName,
                                                                            "icon_axe", "work_gold",
                                                                            "work_man_clearance", 0,
  LocalizationManager.Get("task_clear_deepquagmire_notification"));

                TaskTemplate.CreateTaskFrom(quagmireTask, Source.Cell,
                                            task =>
                                            {
                                                task.Complexity = 4;
                                                task.DynamicText = (ctx, cell) => LocalizationManager.Get("task_clear_deepquagmire_active_text", cell.FindTask("task_clear_deepquagmire_name").Complexity - cell.FindTask("task_clear_deepquagmire_name").Progress) + LocalizationManager.Get("tooltip_stop_production_text");
                                            });
                break;

            case "task_goodclay_name":
                // All settings of this task come from ExterminateGoodClayTaskTemplate itself; no
                // callback adjusts it.
                TaskTemplate.CreateTaskFrom<ExterminateGoodClayTaskTemplate>(Source.Cell);
                break;

            case "task_papyrus_name":
                // Pays 4 to both "production" and "food". The notification text receives 4 twice,
                // one for each listed resource.
                var papyrusTask = new ExterminateTaskForOneTimeBonusTemplate("task_exterminate_papyrus_name",
                                                                             _taskName,
                                                                             "icon_harvest", "work_gold",
                                                                             "work_man_harvester_cotton", null,
                                                                             4, LocalizationManager.Get("task_exterminate_papyrus_notification", 4, 4),
                                                                             new[] { "production", "food" });
                TaskTemplate.CreateTaskFrom(papyrusTask, Source.Cell,
                                            task =>
                                            {
                                                task.Complexity = 4;
                                                task.DynamicText = (ctx, cell) => LocalizationManager.Get("task_exterminate_papyrus_active_text", 4, 4, cell.FindTask("task_exterminate_papyrus_name").Complexity - cell.FindTask("task_exterminate_papyrus_name").Progress) + LocalizationManager.Get("tooltip_stop_production_text");
                                            });
                break;

            case "task_rivergod_name":
                // A worship task with the value 1 for "authority". Only the worker animation is
                // set; Complexity is left as the template makes it.
                var riverGodTask = new WorshipForCultureTask(1f, "icon_offering", "authority");
                TaskTemplate.CreateTaskFrom(riverGodTask, Source.Cell,
                                            task =>
                                            {
                                                task.WorkerAnimationId = "work_man_worshiping";
                                                // The income string is built from the same 1 and
                                                // "authority" given to the template, so the two must
                                                // be changed together.
                                                task.DynamicText = (ctx, cell) => LocalizationManager.Get("task_worship_rivergod_active_text", Global.GetIncomePerTurnString(1f, new[] { "authority" })) + LocalizationManager.Get("tooltip_stop_production_text");
                                            });
                break;

            case "task_abandonedvillage_name":
                // One resource key is drawn at random from ResourceToIcon, so only resources that
                // have an icon can be picked.
                var resource = RandomElementExtension.RandomElement(Consts.Resource.ResourceToIcon.Keys.ToArray());

                // The integer overload of UnityEngine.Random.Range excludes its maximum. The bonus
                // is therefore 5–15 in a city cell and 10–30 elsewhere.
                var bonus = Source.Cell.CityCell ?
                    UnityEngine.Random.Range(5, 16) :
                    UnityEngine.Random.Range(10, 31);
                // Culture replaces the random roll. A city cell gets the full per-turn culture
                // bonus; other cells get 60% of it rounded down, but never less than 1. For
                // example, a per-turn bonus of 4 gives floor(2.4) = 2, and 1 gives floor(0.6) = 0,
                // raised to 1.
                if (resource == "culture")
                {
                    bonus = Source.Cell.CityCell ?
                        Global.GetCultureBonusByTurn() :
                        Mathf.Max(1, Mathf.FloorToInt(0.6f * Global.GetCultureBonusByTurn()));
                }

                var stopText1 = LocalizationManager.Get("tooltip_stop_production_text");
                var duration = AbandonedVillageTaskTemplate.BasicExploreDuration;
                // Outside a city the text has no stop hint, and exploring takes longer by the
                // cell's ThreatLevel, e.g. BasicExploreDuration + 3 at threat 3.
                if (!Source.Cell.CityCell)
                {
                    stopText1 = string.Empty;
                    duration += Source.Cell.ThreatLevel;
                }
                // The bonus is rolled once here and reused by the template, the notification and
                // the live text, so all three show the same amount.
                var abandonedTask = new ExterminateTaskForOneTimeBonusTemplate("task_exterminate_abandonedvillage_name",
                                                                               _taskName,
                                                                               "icon_wedjat_blue", "work_gold",
                                                                               "work_man_exploring", null,
                                                                               bonus, LocalizationManager.Get("task_exterminate_abandonedvillage_notification", bonus, Consts.Resource.ResourceToIcon[resource]),
                                                                               new[] { resource });
                TaskTemplate.CreateTaskFrom(abandonedTask, Source.Cell,
                                            task =>
                                            {
                                                                    task.Complexity = duration;
                                                                    task.DynamicText = (ctx, cell) => LocalizationManager.Get("task_exterminate_abandonedvillage_active_text", bonus, cell.FindTask("task_exterminate_abandonedvillage_name").Complexity - cell.FindTask("task_exterminate_abandonedvillage_name").Progress) + stopText1;
                                            });
                break;

            case "task_wildcereals_name":
                // Pays 8 food over 4 points of work. It passes "district_foodfield" in the slot
                // where the other one-time cases pass null.
                var wildCereals = new ExterminateTaskForOneTimeBonusTemplate("task_exterminate_wildcereals_name",
                                                                             _taskName,
                                                                             "icon_harvest", "work_gold",
                                                                             "work_man_harvest", "district_foodfield",
                                                                             8f, LocalizationManager.Get("task_exterminate_wildcereals_notification", 8f),
                                                                             new[] { "food" });
                TaskTemplate.CreateTaskFrom(wildCereals, Source.Cell,
                                            task =>
                                            {
                                                task.Complexity = 4;
                                                task.DynamicText = (ctx, cell) => LocalizationManager.Get("task_exterminate_wildcereals_active_text", 8f, cell.FindTask("task_exterminate_wildcereals_name").Complexity - cell.FindTask("task_exterminate_wildcereals_name").Progress) + LocalizationManager.Get("tooltip_stop_production_text");
                                            });
                break;

            case "task_fertileglade_name":
                // The amount is kept in one local so the template, the notification and the live
                // text cannot drift apart.
                var bonus1 = 8f;
                var fertileGladeTask = new ExterminateTaskForOneTimeBonusTemplate("task_exterminate_fertileglade_name",
                                                                                  _taskName,
                                                                                  "icon_harvest", "work_gold",
                                                                                  "work_man_gathering", "district_thickets",
                                                                                  bonus1, LocalizationManager.Get("task_exterminate_fertileglade_notification", bonus1),
                                                                                  new[] { "food" });
                TaskTemplate.CreateTaskFrom(fertileGladeTask, Source.Cell,
                                            task =>
                                            {
                                                // Three points of work, one less than the other
                                                // harvesting cases.
                                                task.Complexity = 3;
                                                task.DynamicText = (ctx, cell) => LocalizationManager.Get("task_exterminate_fertileglade_active_text", bonus1, cell.FindTask("task_exterminate_fertileglade_name").Complexity - cell.FindTask("task_exterminate_fertileglade_name").Progress) + LocalizationManager.Get("tooltip_stop_production_text");
                                            });
                break;

            case "task_wise_management_name":
                // Created from its own template type with no callback, like the clay and locust
                // cases.
                TaskTemplate.CreateTaskFrom<ExterminateWiseManagementTemplate>(Source.Cell);
                break;

            case "task_locust_name":
                TaskTemplate.CreateTaskFrom<ExterminateLocustTemplate>(Source.Cell);
                break;
            // An unknown name creates no task; execution still reaches the notify call below.
            default:
                break;
        }

        // Runs after every case, including default, so the UI refreshes even when nothing was
        // created.
        GameContext.Current.NotifySubscribers();
    }
}
