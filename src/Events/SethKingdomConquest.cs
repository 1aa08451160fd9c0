/*
 * Quest tracked over a fixed list of cell IDs. Progress is how many of them have no society or a
 * society that is not Independent, and IsEnded turns true once that reaches Target(), 40 of the 52
 * listed cells. End grants fixed amounts of four resources plus culture and may unlock an
 * achievement. The main, target and info dialogs link to each other through method names passed to
 * UI.AddButton.
 */
using System.Linq;

namespace Events
{
    public class SethKingdomConquest : GameEvent
    {
        /// <summary>
        /// Added to food, production, luxury and authority on completion, and shown in the dialog
        /// texts.
        /// </summary>
        private readonly int _reward = 100;
        /// <summary>
        /// Culture reward, paid separately from the four resources that get _reward.
        /// </summary>
        private readonly int _rewardCulture = 10000;

        /// <summary>
        /// Array order matters: the move button pans to the first still-Independent cell in this
        /// order.
        /// </summary>
        private readonly string[] _targets = {
            "ED03", "ED01", "ED02",

            "ED04", "ED05", "ED06", "ED07", "ED08", "ED09", "ED10",
            "ED11", "ED12", "ED13", "ED14", "EV04", "EV03", "ES01",
            "ES02", "EZ02", "EZ04", "EV05", "EZ05", "EZ06", "EZ07",
            "EZ10", "EO01", "EO02", "EO03", "EO04", "EO05", "EV06",
            "EV07", "EV08", "EV09", "EZ01", "EZ03", "EV01", "EV02",
            "ES03", "ES04", "EZ08", "EZ09", "EV10", "EV12", "EV11",
            "EV13", "EZ13", "EZ12", "EO06", "EZ11", "EZ15", "EZ14"
        };

        /// <summary>
        /// Appears only in the ShowTarget text; completion uses Target() instead.
        /// </summary>
        private int _gameTarget = 100;

        public override void Begin()
        {
            UI.AddEffect(this, "icon_fist", "menu_gold", "ShowDialog", LM.Get("quest_seth_kingdom_conquest_title"));
            PlaySoundInQueue(EventSoundType.Popup);
            ShowDialog();
        }

        public void ShowDialog()
        {
            UI.CreateDialog(
                eventContext: this,
                title: LM.Get("quest_seth_kingdom_conquest_title"),
                text: LM.Get("quest_seth_kingdom_conquest_text", Progress(), Target(), _reward, _rewardCulture),
                image: "background_desert_half",
                imageAlign: "top",
                iconName: "expedition_military_3");

            // The target button appears only in the full company mode.
            if (Global.GameParamSelected("company_full"))
            {
                UI.AddButton(LM.Get("quest_new_society_button_target_text"), LM.Get("quest_new_society_button_target_tooltip"), "ShowTarget");
            }

            UI.AddButton(
                LM.Get("quest_meaning_text"),
                LM.Get("quest_meaning_tooltip"),
                "ShowInfo");

            UI.AddButton(LM.Get("button_move_text"), LM.Get("quest_new_capital_button_tooltip"), () =>
            {
                // Pans to the first target that still holds an Independent society; if none does,
                // the button does nothing.
                var targetId = _targets.FirstOrDefault(x => GC.Egypt.Cells[x].HasSociety && GC.Egypt.Cells[x].SocietyContext.ControlType == SocietyControlType.Independent);
                if (targetId != null)
                {
                    UI.MoveCameraTo(GC.Egypt.Cells[targetId], 1.5f);
                }
            });

            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowTarget()
        {
            UI.CreateDialog(this,
                LM.Get("quest_new_society_target_title"),
                LM.Get("quest_new_society_target_text", _gameTarget),
                image: "expedition_prepare");
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowInfo()
        {
            UI.CreateDialog(
                eventContext: this,
                title: LM.Get("quest_seth_kingdom_conquest_title"),
                text: LM.Get("quest_seth_kingdom_conquest_info_text"),
                image: "background_desert_half",
                imageAlign: "top",
                iconName: "expedition_military_3");

            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public override bool IsEnded()
        {
            // Rechecked on each call because Progress() reads the live cell state; with 40 of the
            // 52 cells no longer Independent the quest ends.
            return Progress() >= Target();
        }

        private int Progress()
        {
            // A cell with no society at all counts as progress, the same as a conquered one.
            return _targets.Count(x => !GC.Egypt.Cells[x].HasSociety ||
                                       GC.Egypt.Cells[x].SocietyContext.ControlType != SocietyControlType.Independent);
        }

        private int Target()
        {
            return 40;
        }

        public override void End()
        {
            GC.ResourcesContext["food"].Count += _reward;
            GC.ResourcesContext["production"].Count += _reward;
            GC.ResourcesContext["luxury"].Count += _reward;
            GC.ResourcesContext["authority"].Count += _reward;
            GC.ResourcesContext["culture"].Count += _rewardCulture;
            PlaySoundInQueue(EventSoundType.Positive);
            UI.CreateDialog(
                eventContext: this,
                title: LM.Get("quest_seth_kingdom_conquest_complete_title"),
                text: LM.Get("quest_seth_kingdom_conquest_complete_text", Target(), _reward, _rewardCulture),
                image: "background_desert_half",
                imageAlign: "top",
                iconName: "expedition_military_3");
            UI.AddCloseButton();
            UI.ShowDialog();
            // The achievement needs the Horus start cult and completion before turn 230.
            if (Global.SelectedStartBonusCult == "Horus" && GC.Turn < 230)
            {
                SteamWrapper.SetAchievement("QUEST_9");
            }
        }
    }
}
