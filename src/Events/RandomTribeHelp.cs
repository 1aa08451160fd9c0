/*
 * Pays one and a half times the normal expedition result, floored to whole units, on a cell whose
 * society is not controlled and whose relationship level is at most 90. A notification and dialog
 * name the region and the society's cult and can move the camera there.
 */
using System.Linq;
using UnityEngine;

namespace Events
{
    public class RandomTribeHelp : ExpeditionEvent
    {
        private string _regionName;
        private string _cultName;
        /// <summary>
        /// Only passed into the dialog text; this class changes no relationship level.
        /// </summary>
        private const int _societyDebuff = 10;

        public RandomTribeHelp()
        {
        }

        public override bool Good()
        {
            return true;
        }
        
        public override bool CanBeStarted(CellContext cell)
        {
            return cell.HasSociety && cell.SocietyContext.ControlType != SocietyControlType.Controlled && cell.SocietyContext.PlayerRelationship().Level <= 90;
        }

        public override void Begin()
        {
            _regionName = LM.Get(GC.Regions[CurrentCell.ID].Title);
            _cultName = CurrentCell.SocietyContext.CultOnlyName;
            // Amounts are scaled by 1.5 and floored, e.g. 3 becomes 4.5, then 4. The dictionary
            // values are ints, so "0.#" shows whole numbers.
            var duplicates = GC.GetResultForExpedition(CurrentCell)
                .ToDictionary(x => x.Key, y => Mathf.FloorToInt(y.Value * 1.5f));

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
            UI.CreateDialog(this, LM.Get("random_tribe_help_title"),
                LM.Get("random_tribe_help_text", _regionName, _cultName, _societyDebuff), Global.GetFrescoByLand(CurrentCell), "top",
                "expedition_happy");
            
            UI.AddButton(LM.Get("button_move_text"), LM.Get("button_move_tooltip"), () => { UI.MoveCameraTo(CurrentCell); });
            UI.AddCloseButton();

            UI.ShowDialog(false);
        }
    }
}
