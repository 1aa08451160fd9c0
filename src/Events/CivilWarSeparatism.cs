/*
 * Announces the separatist rising. Begin shows a dialog, cuts the upper_egypt army to a tenth,
 * locks its army growth and places a separatism task on each of seven cells from ED04 to ED10. The
 * society is found or created through the same lazy UpperEgypt lookup as in the division event.
 */
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
    /// <summary>
    /// Separatism event choice and what change about it. Prepear to civil war.
    /// </summary>
    public class CivilWarSeparatism : GameEvent
    {
        [JsonIgnore]
        private SocietyContext _upperEgypt;
        private string[] _separatismCells = new string[] { "ED04", "ED05", "ED06", "ED07", "ED08", "ED09", "ED10" };

        [JsonIgnore]
        public SocietyContext UpperEgypt
        {
            get
            {
                if (_upperEgypt == null)
                {
                    _upperEgypt = GC.Societies.Values.FirstOrDefault(s => s.OriginCultId == "upper_egypt");
                    if (_upperEgypt == null)
                    {
                        _upperEgypt = GC.RemovedSocieties.Values.FirstOrDefault(s => s.OriginCultId == "upper_egypt");
                    }
                    if (_upperEgypt == null)
                    {
                        var cell = GC.Egypt.Cells["ED09"];
                        if (cell.HasSociety) SocietyController.Instance.RemoveSociety(cell);
                        _upperEgypt = SocietyController.Instance.CreateSocietyAtEgyptMap("ED09", "upper_egypt");
                    }
                    _upperEgypt.PlayerRelationship().SetLevelSilent(60);
                }
                return _upperEgypt;
            }
        }

        public override void Begin()
        {
            // Play sound
            PlaySoundInQueue(EventSoundType.Negative, true);

            UI.CreateDialog(this, LM.Get("trial_civil_war_separatism_title"), 
                LM.Get("trial_civil_war_separatism_text"), 
                "rebellion", "top");

            UI.AddCloseButton();
            UI.ShowDialog(false);

            // Calculate separatists and separate them
            UpperEgypt.Army = Mathf.FloorToInt(UpperEgypt.Army * 0.1f);
            // The army line above keeps a floored tenth, so 57 becomes 5 and anything under 10
            // becomes 0; this flag then locks army growth.
            UpperEgypt.ArmyIncrementLocked = true;

            AddSeparatismTasks();
        }

        public void AddSeparatismTasks()
        {
            foreach(var cellId in _separatismCells)
            {
                var cell = GC.Egypt.Cells[cellId];

                // The camera moves once for each explored cell in list order, so it ends on the
                // last explored cell.
                if (cell.IsExplored) UI.MoveCameraTo(cell);

                TaskTemplate.CreateTaskFrom<SeparatismTaskTemplate>(cell, task =>
                {
                    // Each loop pass captures its own cell, so this check uses the cell the task
                    // was created on. For explored cells the task starts hidden and inactive, a
                    // negative task sound is queued, and the icon fades in.
                    if (cell.IsExplored)
                    {
                        task.Visible = false;
                        task.Activated = false;

                        // Play sound
                        PlaySoundInQueue(EventSoundType.TaskNegative, true);

                        UI.FadeInTaskIcon(cell, task);
                    }
                });
            }
        }
    }
}
