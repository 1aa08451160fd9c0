/*
 * Waits until the CultureUnion event may start, then runs it once. UpdateConditions reads the
 * QuestAssimilation event and checks whether any independent society remains on the city map. If
 * the quest has ended, or no such society exists, CultureUnion runs at once. If the quest is
 * running with a Duration of at least 8 and independents remain, a five-step countdown and a
 * notification start instead.
 */
using System;
using System.Linq;

namespace Events
{
    public class PrepareCultureUnion : GameEvent
    {
        /// <summary>
        /// This is set just before CultureUnion is run; IsEnded returns it, so the event stops
        /// after triggering once.
        /// </summary>
        bool _completed = false;
        bool _canStart = false;
        bool _autoWin;
        
        public PrepareCultureUnion() : base()
        {
        }

        public override bool IsEnded()
        {
            return _completed;
        }
        
        public override void Begin()
        {
            // A Duration of -1 means no countdown, so Step re-checks the conditions every step
            // until one of them holds.
            Duration = -1;
            UpdateConditions();
            // _autoWin is tested before _canStart, so it wins when both are true.
            if (_autoWin)
            {
                _completed = true;
                GC.RunEvent("CultureUnion");
            }
            else if (_canStart)
            {
                Duration = 5;
                UI.AddNotification(this, "icon_ankh_red", "menu_violet", string.Empty, LM.Get("event_culture_union_prepare_notification", 5), true);
            }
        }
        
        public override void Step()
        {
            // While a countdown runs, the conditions are not re-checked. For example, Duration 5
            // reaches 0 on the fifth Step, and CultureUnion runs then.
            if (Duration > 0)
            {
                Duration--;
                if (Duration == 0)
                {
                    _completed = true;
                    GC.RunEvent("CultureUnion");
                }
            }
            else
            {
                UpdateConditions();
                if (_autoWin)
                {
                    _completed = true;
                    GC.RunEvent("CultureUnion");
                }
                else if (_canStart)
                {
                    Duration = 5;
                    UI.AddNotification(this, "icon_ankh_red", "menu_violet", string.Empty, LM.Get("event_culture_union_prepare_notification", 5), true);
                }
            }
        }

        void UpdateConditions()
        {
            // Only societies on the city map count. When none is independent, the union is won
            // outright.
            var independent = GC.Societies.Values.Any( x => x.IsOnCityMap && x.ControlType == SocietyControlType.Independent);
            _canStart = GC.Events["QuestAssimilation"].IsRun && GC.Events["QuestAssimilation"].Duration >= 8 && independent;
            _autoWin = GC.Events["QuestAssimilation"].IsEnd || !independent;
        }
    }
}
