/*
 * Pays double the normal expedition result for the current cell, floored to whole units. It then
 * shows a notification with the amounts and a single-call dialog naming the region.
 */
using System.Linq;
using UnityEngine;

namespace Events
{
    public class RandomLuckedExpedition : ExpeditionEvent
    {
        private string _regionName;

        public RandomLuckedExpedition()
        {
        }

        public override bool Good()
        {
            return true;
        }

        public override void Begin()
        {
            _regionName = LM.Get(GC.Regions[CurrentCell.ID].Title);
            // Each amount is doubled and floored, e.g. 2.7 becomes 5.4, then 5. The values become
            // ints, so "0.#" prints no decimals.
            var duplicates = GC.GetResultForExpedition(CurrentCell)
                .ToDictionary(x => x.Key, y => Mathf.FloorToInt(y.Value * 2));

            var resourceBonusText = string.Join(" ", duplicates.Select(x =>
                    string.Format("+{0} <icon={1}/>", x.Value.ToString("0.#"),
                        Consts.Resource.ResourceToIcon[x.Key])
                ).ToArray()
            );

            foreach (var dup in duplicates)
            {
                GC.ResourcesContext[dup.Key].Count += dup.Value;
            }

            UI.AddNotification(this, "icon_djed", "menu_green", "MoveCamera", LM.Get("strategic_resource_expedition_notification", LM.GetRegionName(CurrentCell.ID), resourceBonusText), true);
            PlaySoundInQueue(EventSoundType.Positive, true);
            ShowEffect();
        }

        public void ShowEffect()
        {
            // This overload builds the dialog in one call, with no camera button.
            UI.ShowDialog(LM.Get("random_lucked_expedition_title"), LM.Get("random_lucked_expedition_text", _regionName), Global.GetFrescoByLand(CurrentCell), "top",
                "expedition_happy");
        }
    }
}
