/*
 * Places a gift task on every river cell, and also on a fixed list of extra cells once the Egypt
 * map is unlocked, then keeps the event running for a randomly drawn number of turns. CanWeStart
 * collects the river cells and draws the duration. Begin creates the tasks and queues RunDialog,
 * which adds the effect icon and starts a coroutine that shows the dialog after half a second.
 * Step counts the duration down, and End posts a closing notification.
 */
using System.Collections;
using System.Linq;
using UnityEngine;

namespace Events
{
    public class RandomHapiGifts : GameEvent
    {
        /// <summary>
        /// The two arrays are parallel: one index selects both the turn count and the year count
        /// shown to the player; for example, index 1 gives 10 turns and 40 years.
        /// </summary>
        private int[] _hapiTaskComplexities = new int[3] { 5, 10, 20 };
        private int[] _turnsToYears = new int[3] { 20, 40, 80 };
        private static readonly string[] _egyptCells = new string[10] { "ED01", "ED02", "ED03", "ED04", "ED05", "ED06", "ED07", "ED08", "ED09", "ED10" };

        private System.Collections.Generic.List<string> _riverCells, _shoreCells;
        private string _riverText, _shoreText;
        private int _riverAmount, _shoreAmount;

        private string[] _needCells;
        private int _currentHapiDurationInTurns;
        private int _currentHapiDurationInYears;

        public RandomHapiGifts()
        {
        }

        public override bool Good()
        {
            return true;
        }

        public override bool CanWeStart()
        {
            // The event needs at least one river cell, and at least one of those cells must be
            // explored.
            _needCells =
                GC.City.Cells.Values.Where(c => c.CellLandscape.ID == "h_river").Select(c => c.ID).ToArray();
            if (_needCells.Length == 0)
            {
                return false;
            }

            if (_needCells.All(x => !GC.GetCell(x).IsExplored))
            {
                return false;
            }

            // Range with int arguments excludes the upper bound, so every drawn index is valid for
            // both arrays.
            int index = UnityEngine.Random.Range(0, _hapiTaskComplexities.Length);
            _currentHapiDurationInTurns = _hapiTaskComplexities[index];
            _currentHapiDurationInYears = _turnsToYears[index];

            return true;
        }

        public override void Step()
        {
            --Duration;
        }

        public override void End()
        {
            UI.AddNotification(this, "icon_offering", "menu_red", string.Empty, LM.Get("random_hapi_gifts_end_text"));
        }

        public override void Begin()
        {
            Duration = _currentHapiDurationInTurns;

            var egyptMapUnlocked = Global.EgyptMapUnlocked;
            if (egyptMapUnlocked)
            {
                // Union drops duplicates, so a cell that appears in both lists is handled once.
                _needCells = _needCells.Union(_egyptCells).ToArray();
            }

            for (int i = 0; i < _needCells.Length; i++)
            {
                var cellId = _needCells[i];
                var cell = GC.GetCell(cellId);
                // Cells that already carry the gift task are skipped.
                if (!cell.HasTask("task_hapi_present_name"))
                {
                    // The camera move and the fade-in happen only for explored cells, and only
                    // while the Egypt map is locked; otherwise the task is created without them.
                    if (cell.IsExplored && !egyptMapUnlocked)
                    {
                        UI.MoveCameraTo(cell, 1f);
                    }

                    // Добавляем задачу на клетку
                    TaskTemplate.CreateTaskFrom<HapiTaskTemplate>(cell, taskPar =>
                    {
                        // Task complexity equals the event duration in turns.
                        taskPar.Complexity = _currentHapiDurationInTurns;

                        if (cell.IsExplored && !egyptMapUnlocked)
                        {
                            taskPar.Visible = false;
                            taskPar.Activated = false;

                            PlaySoundInQueue(EventSoundType.TaskPositive);
                            UI.FadeInTaskIcon(cell, taskPar);
                        }
                    }, false);
                }
            }

            // The dialog step runs through the UI queue, called by method name, rather than
            // immediately.
            UI.ExecuteInQueue("RunDialog");
        }

        public void RunDialog()
        {
            UI.AddEffect(this, "icon_offering", "menu_green", "ShowDialog", LM.Get("random_hapi_gifts_title"));

            UI.ExecuteInQueue(() =>
            {
                CoroutineHelper.Instance.StartCoroutine(Run());
            });
        }

        IEnumerator Run()
        {
            yield return new WaitForSeconds(0.5f);

            PlaySoundInQueue(EventSoundType.Positive);
            ShowDialog();
            yield return null;
        }

        public void ShowDialog()
        {
            // The text shows the year count, not the turn count.
            UI.ShowDialog(LM.Get("random_hapi_gifts_title"), LM.Get("random_hapi_gifts_text", _currentHapiDurationInYears), "hapi_present", "top");
        }
    }
}
