/*
 * Gives a target cell a temple-lands selection task for one step, after which the gods' wrath may
 * follow. CanWeStart always returns false, and this class never assigns the target cell itself.
 * Begin captures the Maat debuff, places the task and queues RunDialog, which adds an effect and
 * shows the dialog after half a second. The event ends when Duration reaches zero or Selected is
 * true. Only the timeout path runs RunWrathOfGods, which shows the refusal dialog and queues
 * WrathOfGod to hand the debuff to GeneralWrathOfGods and run it.
 */
using System.Collections;
using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
    public class RandomTempleLands : GameEvent
    {
        public static readonly string[] EventRequirements = new string[]
        {
            "RandomEpidemic",
            "RandomEarthquake",
            "RandomWaterflood",
            "RandomLocust",
            "RandomDrought",
            "RandomSandstorm",
            "RandomFire"
        };

        /// <summary>
        /// Each read resolves the cell with GC.GetCell from the stored ID, and a write stores only
        /// the ID. JsonIgnore makes Newtonsoft.Json skip the cell object.
        /// </summary>
        [JsonIgnore]
        private CellContext _targetCell { get => GC.GetCell(_targetCellId); set => _targetCellId = value == null ? null : value.ID; }

        /// <summary>
        /// A true value ends the event without the wrath; nothing in this class sets it to true.
        /// </summary>
        public bool Selected;
        private string _targetCellId;
        private float _maatDebuff;

        public override bool Good() => true;

        public override bool CanWeStart()
        {
            return false;
        }

        public override void Begin()
        {
            // With Step decrementing, one step brings Duration to zero and ends the event unless
            // Selected became true first.
            Duration = 1;

            Selected = false;

            // The debuff is captured once here, so both dialogs and the wrath use the same value.
            _maatDebuff = GeneralWrathOfGods.GetMaatDebuff();

            #region UI and Sound

            UI.MoveCameraTo(_targetCell, 1f);

            #endregion


            TaskTemplate.CreateTaskFrom<SelectTempleLandsTemplate>(_targetCell, task =>
            {
                task.Visible = false;
                task.Activated = false;

                PlaySoundInQueue(EventSoundType.TaskPositive, true);

                UI.FadeInTaskIcon(_targetCell, task);
            });

            UI.ExecuteInQueue("RunDialog");
        }

        public void RunDialog()
        {
            UI.AddEffect(this, "icons_cult", "menu_green", "ShowDialog", LM.Get("random_event_temple_lands_title"));
            UI.ExecuteInQueue(() => CoroutineHelper.Instance.StartCoroutine(Run()));
        }

        IEnumerator Run()
        {
            yield return new WaitForSeconds(.5f);

            PlaySoundInQueue(EventSoundType.Positive, true);

            ShowDialog();

            yield return null;
        }

        public void ShowDialog()
        {
            // Formatted with at most one decimal, e.g. 1.5 shows as "1.5" and 2.0 as "2".
            string maatDebuff = _maatDebuff.ToString("0.#");
            int GodsWrathDuration = GeneralWrathOfGods.DebuffDuration;

            UI.CreateDialog(this, LM.Get("random_event_temple_lands_title"),
                                  LM.Get("random_event_temple_lands_text", maatDebuff, Duration, GodsWrathDuration),
                                  "priests_procession",
                                  "top");

            UI.AddButton(LM.Get("button_move_text"),
                         LM.Get("button_move_tooltip"),
                         () => UI.MoveCameraTo(_targetCell, 1f));

            UI.AddCloseButton();

            UI.ShowDialog(false);
        }

        public override bool IsEnded()
        {
            return Duration == 0 || Selected;
        }

        public override void Step()
        {
            Duration--;
        }

        public override void End()
        {
            // Duration of zero separates a timeout from a selection; if Selected ended the event
            // while Duration was still 1, End does nothing.
            if (Duration == 0)
            {
                RunWrathOfGods();
            }
        }

        public void RunWrathOfGods()
        {
            string maatDebuff = _maatDebuff.ToString("0.#");
            int GodsWrathDuration = GeneralWrathOfGods.DebuffDuration;

            PlaySoundInQueue(EventSoundType.Negative, true);

            UI.CreateDialog(this, LM.Get("random_event_temple_lands_refused_title"),
                                  LM.Get("random_event_temple_lands_refused_text", maatDebuff, GodsWrathDuration),
                                  Global.GetUnhappyFresco(),
                                  "top");

            UI.AddButton(LM.Get("button_move_text"),
                         LM.Get("button_move_tooltip"),
                         () => UI.MoveCameraTo(_targetCell, 1f));

            UI.AddCloseButton();

            UI.ShowDialog(false);

            UI.ExecuteInQueue("WrathOfGod");
        }

        public void WrathOfGod()
        {
            var gameEvent = GC.Events[nameof(GeneralWrathOfGods)];

            // The debuff is set on GeneralWrathOfGods before RunEvent so that event starts with
            // the value captured in Begin.
            gameEvent.Set("MaatDebuff", _maatDebuff);
            GC.RunEvent(nameof(GeneralWrathOfGods));
        }
    }
}
