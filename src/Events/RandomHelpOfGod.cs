/*
 * Rewards an expedition to a friendly, uncontrolled society's cell (relationship above 33). Begin
 * adds the expedition's normal resource result to the stockpile and raises by one the development
 * level of every explored strategic-resource task on that cell. It then builds a text of those
 * resources' summed bonuses for the dialog. A notification and a dialog, each able to move the
 * camera to the cell, show the results.
 */
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
    public class RandomHelpOfGod : ExpeditionEvent
    {
        private string _regionName;
        private string _cultName;
        private string _bonusText;
        private string _targetSocietyId;

        public RandomHelpOfGod()
        {
        }

        /// <summary>
        /// Reads and writes through _targetSocietyId, so only the id is kept; assigning null clears
        /// it. JsonIgnore stops Newtonsoft from serializing the property itself.
        /// </summary>
        [JsonIgnore]
        private SocietyContext _targetSociety
        {
            get { return GC.Societies[_targetSocietyId]; }
            set { _targetSocietyId = value == null ? null : value.SocietyId; }
        }


        public override bool Good()
        {
            return true;
        }

        public override bool CanBeStarted(CellContext cell)
        {
            return cell.HasSociety && cell.SocietyContext.ControlType != SocietyControlType.Controlled && cell.SocietyContext.PlayerRelationship().Level > 33;
        }

        public override void Begin()
        {
            _regionName = LM.Get(GC.Regions[CurrentCell.ID].Title);
            _cultName = CurrentCell.SocietyContext.CultOnlyName;

            var duplicates = GC.GetResultForExpedition(CurrentCell);

            // Formats each amount with "0.#": 2.5 prints as "2.5" and 3.0 as "3".
            var resourceBonusText = string.Join(" ", duplicates.Select(x =>
                    string.Format("+{0} <icon={1}/>", x.Value.ToString("0.#"),
                        Consts.Resource.ResourceToIcon[x.Key])
                ).ToArray()
            );

            foreach (var dup in duplicates)
            {
                // Adds each resource to the stockpile at its unscaled amount.
                GC.ResourcesContext[dup.Key].Count += dup.Value;
            }


            var tasksToImprove = CurrentCell.AssignedTasks.Where(x => x.IsStrategicResource && x.StrategicResourceExplored).ToArray();

            for (var i = 0; i < tasksToImprove.Length; ++i)
            {
                tasksToImprove[i].DevelopmentLevel++;
            }

            // Groups the bonuses of the explored resources by resource id and sums them; e.g. two
            // tasks whose resources each give 1 food yield one "+2" food entry.
            var soc = CurrentCell.AssignedTasks.Where(x => x.IsStrategicResource && x.StrategicResourceExplored)
                .SelectMany(x => GC.StrategicResources[x.StrategicResourceId].Bonus).GroupBy(x => x.ResourceId).ToDictionary(key => key.Key,
                    value => value.Sum(x => x.Amount));

            _bonusText = string.Join(" ", soc.Select(x =>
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
            UI.CreateDialog(this, LM.Get("random_help_of_god_title"),
                LM.Get("random_help_of_god_text", _cultName, _regionName, _bonusText), Global.GetFrescoByLand(CurrentCell), "top",
                "expedition_happy");

            UI.AddButton(LM.Get("button_move_text"), LM.Get("button_move_tooltip"), () => { UI.MoveCameraTo(CurrentCell); });
            UI.AddCloseButton();

            UI.ShowDialog(false);
        }
    }
}
