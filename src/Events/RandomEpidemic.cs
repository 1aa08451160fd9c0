/*
 * Runs one epidemic event on either the city or the Egypt map. CanWeStart picks the map and
 * collects candidate cell IDs. Begin picks one cell, rolls the disease characteristics, places a
 * hidden disease task there and queues RunDialog, which adds an effect icon and shows the dialog
 * after a short coroutine delay. Each turn Step counts Duration down and, on the Egypt map,
 * shrinks the cell's population. IsEnded stops the event when the counter reaches zero or no
 * disease task is left on the chosen map, and End then cancels the remaining disease and cure
 * tasks there.
 */
using System.Linq;

using UnityEngine;
using System.Collections.Generic;
using System.Collections;


namespace Events
{
    /// <summary>
    ///     Эпидемия: рандомное событие.
    ///     Возникает в одном случайном клетке с жителями.
    ///     При старте получает длительность и ищет клетки с землей, строениями и у которых нет эпидемии и жители есть.
    ///     При завершении удаляет задания по борьбе с эпидемиями во всех клетках, где они установлены.
    /// </summary>
    public class RandomEpidemic : GameEvent
    {
        /// <summary>
        /// True when the event runs on the Egypt map. CanWeStart decides it and
        /// StartedByCursedPlace forces it false; it selects the dialog text and enables
        /// DecreasePopulation.
        /// </summary>
        public bool EgyptEpidemic = false;
        public int QuarantineWorkersLost = 0;
        private bool _startedByCursedPlace = false;
        /// <summary>
        /// Candidate cell IDs filled by CanWeStart. Begin indexes into this array, so CanWeStart
        /// must run first unless the event was started from a cursed place.
        /// </summary>
        private string[] _needCells = null;
        private string _selectedCellId = null;
        private string _mapName = null;
        public int HealChance = 10;

        public RandomEpidemic()
        {
        }
        [Newtonsoft.Json.JsonIgnore]
        private CellContext _selectedCell { get { return GC.GetCell(_selectedCellId); } set { _selectedCellId = value == null ? null : value.ID; } }
        [Newtonsoft.Json.JsonIgnore]
        private MapContext _map { get { return (_mapName == null) ? null : ((_mapName == "egypt") ? GC.Egypt : GC.City); } }

        public override bool CanWeStart()
        {
            // A cursed-place start skips every check below, provided its stored cell still
            // resolves.
            if (_startedByCursedPlace && _selectedCell != null)
                return true;

            // Only one epidemic at a time: a disease task on either map blocks a new one.
            if (GC.City.Cells.Values.Any(cell => cell.HasTask("task_disease_name")) ||
                GC.Egypt.Cells.Values.Any(cell => cell.HasTask("task_disease_name")))
                return false;

            EgyptEpidemic = Global.EgyptMapUnlocked && Global.Random(0, 100) > 50;
            _mapName = EgyptEpidemic ? "egypt" : "city";

            // The city map also needs at least one improved cell somewhere before an epidemic may
            // start there.
            if (_mapName == "city")
            {
                if (!_map.Cells.Values.Any(c => c.HasAnyImprovement))
                    return false;
            }
            // Candidates have workers and are explored. They have no society or a controlled one,
            // and are neither river or sea landscape nor pure-water or sea land.
            _needCells = _map.Cells.Values.Where(cell => cell.WorkersCount > 0 &&
                                                            cell.IsExplored &&
                                                            (!cell.HasSociety || cell.SocietyContext.ControlType == SocietyControlType.Controlled) &&
                                                            cell.CellLandscape.ID != "h_river" && cell.CellLandscape.ID != "landscape_sea" &&
                                                            cell.CellLandType.ID != "e_purewater" && cell.CellLandType.ID != "land_sea").Select(c => c.ID).ToArray();
            if (_needCells.Length == 0)
                return false;
            return true;
        }

        public override void Begin()
        {
            // Unity's integer Range excludes the upper bound, so the event lasts 12 to 19 turns.
            Duration = UnityEngine.Random.Range(12, 20);

            // The counter is reset so End counts only this epidemic's spreads;
            // RandomEpidemicSpreaded increments it.
            Global.GlobalsEvent.EpidemicCellAmount = 0;

            if (!_startedByCursedPlace)
                _selectedCellId = _needCells[Global.Random(0, _needCells.Length)];

            UI.MoveCameraTo(_selectedCell);

            // HealChance is 10 to 40. Lethality and infectiousness are 20 to 40, widened to 1 to
            // 40 by the paradise bonus, which also lowers QuarantineWorkersLost from 2 to 1.
            HealChance = UnityEngine.Random.Range(10, 41);
            int lethality = UnityEngine.Random.Range(20, 41);
            int infectiousness = UnityEngine.Random.Range(20, 41);

            if (GC.Bonuses["start_land_paradise"].Selected)
            {
                lethality = UnityEngine.Random.Range(1, 41);
                infectiousness = UnityEngine.Random.Range(1, 41);
                QuarantineWorkersLost = 1;
            }
            else
                QuarantineWorkersLost = 2;

            TaskTemplate.CreateTaskFrom<DiseaseTaskTemplate>(_selectedCell, taskPar =>
            {
                taskPar.Visible = false;
                taskPar.Activated = false;
                PlaySoundInQueue(EventSoundType.TaskNegative);
                UI.FadeInTaskIcon(_selectedCell, taskPar);
                taskPar.Characteristics[CharacteristicType.Lethality] = lethality;
                taskPar.Characteristics[CharacteristicType.Infectiousness] = infectiousness;
            }, false);
            UI.ExecuteInQueue("RunDialog");
        }

        public void RunDialog()
        {
            this.PlaySoundInQueue(EventSoundType.Negative);
            // The effect icon calls ShowEvent, so the dialog can be reopened later.
            UI.AddEffect(this, "icon_epidemic", "menu_red", "ShowEvent", LM.Get("random_epidemic_title"));
            UI.ExecuteInQueue(delegate () { CoroutineHelper.Instance.StartCoroutine(Run()); });
        }

        IEnumerator Run()
        { 
            yield return new WaitForSeconds(0.5f);
            ShowEvent();
            yield return null;
        }

        public override void Step()
        {
            Duration--;
            DecreasePopulation();
        }

        public override bool IsEnded()
        {
            return Duration == 0 || _map.Cells.Values.All(cell => !cell.HasTask("task_disease_name"));
        }

        public override void End()
        {
            foreach (CellContext cell in _map.Cells.Values)
            {
                var cureTask = cell.FindTask("task_cure_disease_name");
                if (cureTask != null)
                    cell.CancelTask(cureTask);

                var diseaseTask = cell.FindTask("task_disease_name");
                if (diseaseTask != null)
                    cell.CancelTask(diseaseTask);
            }
            // The achievement needs the epidemic to end with turns left after more than two
            // spreads. For example, three spreads all cured with 4 turns remaining award it.
            if (Duration > 0 && Global.GlobalsEvent.EpidemicCellAmount > 2) RewardAchieve("EVENT_PLAGUE");
            this.PlaySoundInQueue(EventSoundType.Positive);
            UI.ShowDialog(LM.Get("random_epidemic_result_title"), LM.Get("random_epidemic_result_text"), "happy-4", "top");
            _startedByCursedPlace = false;
        }

        public void MoveTo()
        {
            // Only the city map is searched. The camera jumps to the first infected cell, which
            // becomes the selected cell only if it has workers.
            List<CellContext> epidemicCells = GC.City.Cells.Values.Where(cel => cel.AssignedTasks.Any(task => task.Name == "task_disease_name")).ToList();
            if (epidemicCells.Count <= 0)
                return;

            var moveToCell = epidemicCells[0];
            UI.MoveCameraTo(moveToCell, 1.5f);
            if (moveToCell.WorkersCount > 0)
                GC.SelectedCell = moveToCell;
        }

        public void ShowEvent()
        {
            // If the chosen cell has lost its disease task, the dialog falls back to the first
            // infected city cell and moves _selectedCell there. If no cell is infected, no dialog
            // is shown.
            var targetTask = _selectedCell.FindTask("task_disease_name");
            if (targetTask == null)
            {
                List<CellContext> epidemicCells = GC.City.Cells.Values.Where(cell => cell.AssignedTasks.Any(t => t.Name == "task_disease_name")).ToList();
                if (epidemicCells.Count <= 0)
                    return;

                _selectedCell = epidemicCells[0];
                targetTask = epidemicCells[0].AssignedTasks.FirstOrDefault(t => t.Name == "task_disease_name");
            }

            string text = LM.Get(EgyptEpidemic ? "random_epidemic_text_Egypt" : "random_epidemic_text");
            text += Global.GetTurnsLeftString(Duration);

            UI.CreateDialog(this, LM.Get("random_epidemic_title"), text, "epidemic");
            UI.AddButton(LM.Get("button_move_text"), "", delegate ()
            {
                UI.MoveCameraTo(_selectedCell, 1.5f);
            });
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void StartedByCursedPlace(CellContext cell)
        {
            _mapName = "city";
            EgyptEpidemic = false;
            _startedByCursedPlace = true;
            _selectedCell = cell;
        }
		
        public const float PopulationDebuff = 5f;
        
        public void DecreasePopulation()
        {
            if (!EgyptEpidemic || _selectedCell == null || !_selectedCell.HasSociety)
                return;

            // The result is rounded. 200 becomes 190, but 9 gives 8.55, which rounds back to 9, so
            // small populations stop shrinking.
            _selectedCell.Population = Mathf.RoundToInt(_selectedCell.Population * (1f - PopulationDebuff / 100f));
            _selectedCell.SocietyContext.RecalculatePopulationPerCell(_selectedCell.ID);
        }
    }
}
