using System.Linq;
using UnityEngine;

namespace Events
{
    /// <summary>
    /// On end, grants tech_step_pyramids if not yet explored, or else adds its first price value as
    /// culture and awards an achievement; a dialog with a close button then describes whichever
    /// bonus applied.
    /// </summary>
    public class HistoryImhotep : GameEvent
    {
        public HistoryImhotep()
        {
        }

        public override void End()
        {
            string bonusString;
            if (GC.Techs["tech_step_pyramids"].Explored)
            {
                // First takes the first price entry's value; an empty Prices throws
                // InvalidOperationException.
                var culture = GC.Techs["tech_step_pyramids"].Prices.First().Value;
                GC.ResourcesContext["culture"].Count += culture;
                bonusString = LM.Get("history_event_imhotep_bonus_culture", culture);
                RewardAchieve("TECH_STEP");
            }
            else
            {
                bonusString = LM.Get("history_event_imhotep_bonus_tech", GC.Techs["tech_step_pyramids"].Name);
                // Explored is set inside a queued action rather than at once, while the bonus text
                // is composed immediately.
                UI.ExecuteInQueue(() =>
                {
                    GC.Techs["tech_step_pyramids"].Explored = true;
                });
                EffectQueue.AddAction(GC.NotifySubscribers); //чтобы обновить невозможные технологии
            }

            PlaySoundInQueue(EventSoundType.Positive);
            UI.CreateDialog(this, LM.Get("history_event_imhotep_title"), LM.Get("history_event_imhotep_text", bonusString), "nobles_man", "left");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }
    }
}
