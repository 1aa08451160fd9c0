/*
 * Completes the heliopolis_temple wonder on Egypt's ED03 cell when the event ends: the effect is
 * built and initialized at once, while resolving it and showing its dialog are queued.
 */
using UnityEngine;

namespace Events
{
    public class HistoryHeliopolisTemple : GameEvent
    {
        public HistoryHeliopolisTemple()
        {
        }

        /// <summary>
        /// A start is allowed only while the registered HistoryHeliopolisTemple event is not ended.
        /// </summary>
        public override bool CanWeStart()
        {
            return !GC.Events["HistoryHeliopolisTemple"].IsEnd;
        }

        public override void End()
        {
            var wonderId = "heliopolis_temple";
            var title = LM.Get("wonder_title_" + wonderId);
            var finalText = LM.Get("wonder_completed_text_" + wonderId, 1);
            var effect = new CompleteWonderEffect(GC.DefaultWonders[wonderId], 1);
            effect.Initialize(new EffectParameters() { Source = new CellSource { Cell = GC.Egypt.Cells["ED03"] } });
            // Resolve and the dialog share one queued action, so the dialog follows the completed
            // wonder.
            UI.ExecuteInQueue(() =>
            {
                effect.Resolve();
                UI.ShowDialog(LM.Get("wonder_completed_notification", title), finalText, "priests_offering_sun", "top");
            });
        }
    }
}
