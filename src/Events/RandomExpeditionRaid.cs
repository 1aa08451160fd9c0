/*
 * Expedition raid on a society that is not controlled and not friendly. It spends part of the
 * army, grants half of the normal expedition yield, then posts a notification and opens a dialog
 * whose button pans to the cell.
 */
using System.Linq;
using UnityEngine;

namespace Events
{
    public class RandomExpeditionRaid : ExpeditionEvent
    {
        private string _regionName;
        private string _cultName;
        private int _army;

        /// <summary>
        /// Needs at least 10 army plus a society on the cell that is not Controlled and has a
        /// relationship level below 66.
        /// </summary>
        public override bool CanBeStarted(CellContext cell)
        {
            if (GC.ResourcesContext["army"].Count < 10)
            {
                return false;
            }
            return cell.HasSociety &&
                      cell.SocietyContext.ControlType != SocietyControlType.Controlled &&
                      cell.SocietyContext.PlayerRelationship().Level < 66;
        }

        public override void Begin()
        {
            _regionName = LM.Get(GC.Regions[CurrentCell.ID].Title);
            _cultName = CurrentCell.SocietyContext.CultName;
            // A tenth of the army, at least 10: 250 army costs 25, 60 army costs 10; CanBeStarted
            // requires 10, so the count stays non-negative if checked first.
            _army = Mathf.Max(10, Mathf.FloorToInt(0.1f * GC.ResourcesContext["army"].Count));
            GC.ResourcesContext["army"].Count -= _army;
            // Each resource of the normal expedition result is halved and rounded down, so 7
            // becomes 3.
            var dict = GC.GetResultForExpedition(CurrentCell).ToDictionary(x => x.Key, y => Mathf.FloorToInt(y.Value / 2));
            // Values are already integers, so the "0.#" format prints them without decimals.
            var addResStr = string.Join(" ", dict.Select(x => string.Format("+{0} <icon={1}/>", x.Value.ToString("0.#"), Consts.Resource.ResourceToIcon[x.Key])).ToArray());

            foreach (var item in dict)
            {
                GC.ResourcesContext[item.Key].Count += item.Value;
            }
            UI.AddNotification(this, "icon_djed", "menu_green", "MoveCamera", LM.Get("strategic_resource_expedition_notification", LM.GetRegionName(CurrentCell.ID), addResStr));
            PlaySoundInQueue(EventSoundType.Negative);
            ShowEffect();
        }

        public void ShowEffect()
        {
            UI.CreateDialog(this, LM.Get("random_expedition_raid_title"), LM.Get("random_expedition_raid_text", _cultName, _regionName, _army), "cruel_desert", "top");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("button_move_tooltip"), () => { UI.MoveCameraTo(CurrentCell); });
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
