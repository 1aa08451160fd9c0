using UnityEngine;

namespace Events
{
    /// <summary>
    /// On end it registers an events-tagged food source whose Consumption is _bonus, notifies
    /// subscribers, plays a negative sound and shows the dialog immediately, with no notification
    /// step.
    /// </summary>
    public class HistoryLargeAnimalsExtintion : GameEvent
    {
        private float _bonus = 1;

        public HistoryLargeAnimalsExtintion()
        {
        }

        public override void End()
        {
            SourceContext foodSource = SourceContext.Create(this, "events");
            foodSource.Consumption = _bonus;
            GameContext.Current.ResourcesContext["food"].AddSource(foodSource);
            // Notifying after AddSource means listeners see the source already attached to food.
            foodSource.NotifySubscribers();
            PlaySoundInQueue(EventSoundType.Negative);
            ShowDialog();
        }

        public void ShowDialog()
        {
            UI.ShowDialog(LM.Get("history_event_large_animals_extintion_title"), LM.Get("history_event_large_animals_extintion_text", _bonus), "cult_seth", "left");
        }
    }
}
