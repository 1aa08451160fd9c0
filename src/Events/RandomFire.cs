/*
 * Starts a fire either in an improved city cell or in wild thicket or grove land, weighted by how
 * many candidates of each kind exist. Begin also starts RandomFireFighter, places a hidden fire
 * task on the target cell and shows the matching dialog, with an effect icon that reopens it. A
 * cursed place can force the target cell through StartedByCursedLand, which CanWeStart consumes
 * once.
 */
using System.Linq;
using UnityEngine;

namespace Events
{
    /// <summary>
    /// Pожар: случайное событие.
    /// Запускает RandomFireFighter и выбирает первую клетку
    /// </summary>
    public class RandomFire : GameEvent
    {
        /// <summary>
        /// Set by StartedByCursedLand and cleared on the next CanWeStart, whether or not that start
        /// succeeds.
        /// </summary>
        private bool _startedByCursedPlace = false;
        private string _cursedPlaceCellId;

        public RandomFire()
        {
        }
        [Newtonsoft.Json.JsonIgnore]
        private CellContext _targetCell { get { return GC.GetCell(_targetCellId); } set { _targetCellId = value == null ? null : value.ID; } }
        private string _targetCellId;
        private bool _isCityFire = false;
        private bool _isWildFire = false;

        public override bool CanWeStart()
        {
            // City candidates are explored, society-free, improved cells with no wonder task and
            // no fire. Wild candidates meet the same conditions, except that they are unimproved
            // thicket or wild grove.
            CellContext[] cities = GC.City.Cells.Values.Where(x => x.IsExplored && !x.HasSociety && x.HasAnyImprovement && x.GetWonderTask() == null && !x.HasTask("task_fire_name")).ToArray();
            CellContext[] wild = GC.City.Cells.Values.Where(x => x.IsExplored && !x.HasSociety && !x.HasAnyImprovement && (x.CellLandType.ID == "e_thicket" || x.CellLandType.ID == "e_wildgrove") && !x.HasTask("task_fire_name")).ToArray();
            if (cities.Length == 0 && wild.Length == 0)
                return false;

            _isWildFire = false;
            _isCityFire = false;
            int r = Random.Range(0, 100);
            // The sum is positive after the check above. With 3 city candidates and 1 wild, p is
            // 75, and r from 0 to 99 picks a city fire 75 times in 100. With no city candidates p
            // is 0, so a wild fire is always chosen.
            int p = 100 * cities.Length / (cities.Length + wild.Length);
            if (r < p && cities.Length > 0)
            {
                _isCityFire = true;
                _targetCell = cities.RandomElement();
            }
            else
            {
                _isWildFire = true;
                _targetCell = wild.RandomElement();
            }

            // The random pick is discarded: the event starts only if the cursed cell is itself a
            // candidate, and its kind comes from the list that contains it.
            if (_startedByCursedPlace)
            {
                _startedByCursedPlace = false;
                _isCityFire = _isWildFire = false;

                if (cities.Any(c => c.ID == _cursedPlaceCellId))
                {
                    _isCityFire = true;
                    _targetCellId = _cursedPlaceCellId;
                    return true;
                }

                if (wild.Any(c => c.ID == _cursedPlaceCellId))
                {
                    _isWildFire = true;
                    _targetCellId = _cursedPlaceCellId;
                    return true;
                }

                return false;
            }

            return true;
        }

        public override void Begin()
        {
            GameContext.Current.RunEvent("RandomFireFighter", null);

            // Duration is a single turn and is also passed into the dialog text below.
            Duration = 1;
            UI.MoveCameraTo(_targetCell);

            TaskTemplate.CreateTaskFrom<FireTaskTemplate>(_targetCell, taskPar =>
            {
                taskPar.Visible = false;
                taskPar.Activated = false;
                PlaySoundInQueue(EventSoundType.TaskNegative);
                UI.FadeInTaskIcon(_targetCell, taskPar);
            }, false);

            if (_isWildFire)
            {
                UI.AddEffect(this, "icon_fire", "menu_red", "ShowWildfire", LM.Get("random_fire_title"));
                PlaySoundInQueue(EventSoundType.Negative);
                ShowWildfire();
            }

            if (_isCityFire)
            {
                UI.AddEffect(this, "icon_fire", "menu_red", "ShowCityfire", LM.Get("random_fire_title"));
                PlaySoundInQueue(EventSoundType.Negative);
                ShowCityfire();
            }
        }

        public void ShowWildfire()
        {
            // Duration is handed to LM.Get as an argument for the localized text.
            UI.CreateDialog(this, LM.Get("random_fire_title"), LM.Get("random_fire_wildfire_text", Duration), "fire_wildfire");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("button_move_tooltip"), delegate () { UI.MoveCameraTo(_targetCell); });
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowCityfire()
        {
            UI.CreateDialog(this, LM.Get("random_fire_title"), LM.Get("random_fire_cityfire_text", Duration), "fire_city");
            UI.AddButton(LM.Get("button_move_text"), LM.Get("button_move_tooltip"), delegate () { UI.MoveCameraTo(_targetCell); });
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public override void Step()
        {
            Duration--;
        }

        public void StartedByCursedLand(CellContext cell)
        {
            _startedByCursedPlace = true;
            _cursedPlaceCellId = cell.ID;
        }
    }
}
