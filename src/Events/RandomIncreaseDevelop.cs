/*
 * Picks one explored strategic resource on the expedition's cell and raises its development level
 * on every Egypt cell that has that task. It also pays the normal expedition result. Whether it
 * can start depends only on the "start_spirits_neutral" bonus being selected, not on the cell. The
 * dialog lists the chosen resource's bonuses.
 */
using System.Linq;

namespace Events
{
    public class RandomIncreaseDevelop : ExpeditionEvent
    {
        private string _resourceName;
        private string _bonusText;

        public RandomIncreaseDevelop()
        {
        }

        public override bool Good()
        {
            return true;
        }

        public override bool CanBeStarted(CellContext cell)
        {
            return GC.Bonuses["start_spirits_neutral"].Selected;
        }

        public override void Begin()
        {
            // Filters to explored strategic tasks before choosing one at random, so the cell must
            // hold at least one.
            var task = CurrentCell.AssignedTasks.Where(x => x.IsStrategicResource && x.StrategicResourceExplored).ToArray()
                    .RandomElement();
            var strategicResource = GC.StrategicResources[task.StrategicResourceId];
            _resourceName = strategicResource.ToLocalizedNameContext();
            var duplicates = GC.GetResultForExpedition(CurrentCell);

            var resourceBonusText = string.Join(" ", duplicates.Select(x =>
                    string.Format("+{0} <icon={1}/>", x.Value.ToString("0.#"),
                        Consts.Resource.ResourceToIcon[x.Key])
                ).ToArray()
            );

            foreach (var dup in duplicates)
            {
                GC.ResourcesContext[dup.Key].Count += dup.Value;
            }

            // Scans all of GC.Egypt, not just the current cell, so each cell carrying the same
            // resource id gains a level.
            var cells = GC.Egypt.Cells.Where(x => x.Value.HasTask(task.StrategicResourceId))
                .Select(x => x.Value).ToArray();

            foreach (var cell in cells)
            {
                cell.FindTask(task.StrategicResourceId).DevelopmentLevel++;
            }

            // Each bonus entry needs a distinct ResourceId, because ToDictionary throws on a
            // repeated key.
            duplicates = strategicResource.Bonus.ToDictionary(x => x.ResourceId, y => y.Amount);
            _bonusText = string.Join(" ", duplicates.Select(x =>
                    string.Format("+{0} <icon={1}/>", x.Value.ToString("0.#"),
                        Consts.Resource.ResourceToIcon[x.Key])
                ).ToArray()
            );

            UI.AddNotification(this, "icon_djed", "menu_green", "MoveCamera", LM.Get("strategic_resource_expedition_notification", LM.GetRegionName(CurrentCell.ID), resourceBonusText), true);
            PlaySoundInQueue(EventSoundType.Positive, true);
            ShowEffect();
        }

        public void ShowEffect()
        {
            UI.CreateDialog(this, LM.Get("random_increase_develop_title"), LM.Get("random_increase_develop_text", _resourceName, _bonusText), Global.GetFrescoByLand(CurrentCell),
                "top", "expedition_happy");

            UI.AddButton(LM.Get("button_move_text"), LM.Get("button_move_tooltip"), () => { UI.MoveCameraTo(CurrentCell); });
            UI.AddCloseButton();

            UI.ShowDialog(false);
        }
    }
}
