/*
 * Lowers the player's relationship with an uncontrolled society by 10, then pays half the normal
 * expedition result from its cell. A notification lists the amounts, and a dialog names the cult
 * and region and can move the camera to the cell.
 */
using System.Linq;
using UnityEngine;

namespace Events
{
    public class RandomWrathOfGod : ExpeditionEvent
    {
        private string _regionName;
        private string _cultName;
        /// <summary>
        /// The same 10 is both subtracted in Begin and quoted in the dialog.
        /// </summary>
        private const int _societyDebuff = 10;

        public RandomWrathOfGod()
        {
        }

        public override bool CanBeStarted(CellContext cell)
        {
            return cell.HasSociety && cell.SocietyContext.ControlType != SocietyControlType.Controlled;
        }

        public override void Begin()
        {
            _regionName = LM.Get(GC.Regions[CurrentCell.ID].Title);
            _cultName = CurrentCell.SocietyContext.CultOnlyName;
            
            
            // The relationship is lowered before any resources are added; the subtraction is
            // unbounded here.
            CurrentCell.SocietyContext.PlayerRelationship().Level -= _societyDebuff;
            // Halves and floors each amount, e.g. 5 becomes 2.
            var duplicates = GC.GetResultForExpedition(CurrentCell)
                .ToDictionary(x => x.Key, y => Mathf.FloorToInt(y.Value / 2));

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
            PlaySoundInQueue(EventSoundType.Negative, true);
            ShowEffect();
        }

        public void ShowEffect()
        {
            UI.CreateDialog(this, LM.Get("random_wrath_of_god_title"),
                LM.Get("random_wrath_of_god_text", _cultName, _regionName, _societyDebuff), Global.GetFrescoByLand(CurrentCell), "top",
                "expedition_unhappy");
            
            UI.AddButton(LM.Get("button_move_text"), LM.Get("button_move_tooltip"), () => { UI.MoveCameraTo(CurrentCell); });
            UI.AddCloseButton();

            UI.ShowDialog(false);
        }
    }
}
