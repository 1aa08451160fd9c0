/*
 * Two-turn sandstorm that cuts food and production by a size-dependent percentage and spreads sand
 * tasks onto explored hills or highlands. Begin sets the modifiers, places the tasks and queues
 * the visual effect. Step turns the effect off, and End removes both modifiers and reports the
 * result. With the start_spirits_evil bonus, it also queues the SethInspiration event.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Events
{
    public class RandomSandstorm : GameEventWithUtils
    {
        private string _sandstormType;
        private float _debuff;
        private List<string> _cells;

        public RandomSandstorm() {
        }

        public override void Begin() {
            Duration = 2;
            // Index 0, 1 and 2 give 20%, 40% and 60% debuffs on 1, 2 and 3 cells. Any other value
            // leaves the debuff at 0 and the cell count at 0.
            int index = Global.Random(0, 3);
            // Candidates are explored hills or highlands without a sand task already. The list is
            // rebuilt on each Begin.
            _cells = GC.City.Cells.Values.Where(x => x.IsExplored && (x.CellLandscape.ID == "h_hills" || x.CellLandscape.ID == "h_highlands")).Where(x => !x.HasTask(SandLandTaskTemplate.TaskName)).Select(x => x.ID).ToList();
            int cellsCount = 0;
            if (index == 0) {
                _sandstormType = LM.Get("sandstorm_type_small");
                _debuff = 20.0f;
                cellsCount = 1;
            }
            if (index == 1) {
                _sandstormType = LM.Get("sandstorm_type_big");
                _debuff = 40.0f;
                cellsCount = 2;
            }
            if (index == 2) {
                _sandstormType = LM.Get("sandstorm_type_verybig");
                _debuff = 60.0f;
                cellsCount = 3;
            }
            // Both modifiers multiply by 1 - debuff/100. For example, a 40 debuff gives 0.6.
            Global.EventModBonusSet(this, "food", 1.0f - 0.01f * _debuff, "events");
            Global.EventModBonusSet(this, "production", 1.0f - 0.01f * _debuff, "events");
            // Removing each picked ID stops a cell from being chosen twice. The loop also stops
            // early when candidates run out.
            for (int j = 0; _cells.Count > 0 && j < cellsCount; j++) {
                var col = _cells.RandomElement();
                // The variable is declared inside the loop, so each task callback fades in its own
                // cell.
                var cell = GC.City.Cells[col];
                UI.MoveCameraTo(cell, 1f);
                var template = new SandLandTaskTemplate();
                TaskTemplate.CreateTaskFrom(template, cell, (task) => {
                    task.Visible = false;
                    task.Activated = false;
                    this.PlaySoundInQueue(EventSoundType.TaskNegative, true);
                    UI.FadeInTaskIcon(cell, task);
                });
                _cells.Remove(col);
            }
            UI.AddEffect(this, "icon_set_animal", "menu_red", "ShowDialog", LM.Get("random_sandstorm_title"));
            this.PlaySoundInQueue(EventSoundType.Negative, true);
            // RunEffect and RunSeth are queued by name, so their method names must stay unchanged.
            UI.ExecuteInQueue("RunEffect");
            this.ShowDialog();
            if (GC.Bonuses["start_spirits_evil"].Selected) {
                UI.ExecuteInQueue("RunSeth");
            }
        }

        public void RunEffect() {
            EF.SetSandstorm(1f);
        }

        public void RunSeth() {
            GC.RunEvent("SethInspiration");
        }

        public override void Step() {
            Duration--;
            // The sandstorm visual only runs until the first Step, while the modifiers last until
            // End.
            EF.SetSandstorm(0f);
        }

        public override void End() {
            Global.EventModifierBonusRemove(this, "food");
            Global.EventModifierBonusRemove(this, "production");
            UI.DeleteEffect(this);
            this.PlaySoundInQueue(EventSoundType.Positive, true);
            UI.CreateDialog(this, LM.Get("random_sandstorm_result_title"), LM.Get("random_sandstorm_result_text", _debuff), "happy-4", "top");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        public void ShowDialog() {
            UI.CreateDialog(this, LM.Get("random_sandstorm_title"), LM.Get("random_sandstorm_text", _sandstormType, _debuff, Duration), "sandstorm", "left");
            UI.AddCloseButton();
            UI.ShowDialog();
        }
    }
}
