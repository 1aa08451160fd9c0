/*
 * Applies Ptah worship for Global.PtahWorshipDuration, which Step lowers by one per call. Begin
 * finds a 'blessing' source keyed by ModelID on production and luxury, creating it when the lookup
 * returns null, and sets both GlobalProdBuff values from PtahProductionBonus; End resets them to
 * 1. Both Begin and End then call UpdateGlobalStats, so tasks already running on city cells
 * recompute productivity under the changed buff.
 */
using Newtonsoft.Json;
using System.Linq;

namespace Events
{
    public class PtahCult : GameEvent
    {
        [JsonIgnore]
        private CultContext _cult { get { return GC.Cults["ptah"]; } }

        public override void Begin()
        {
            Duration = Global.PtahWorshipDuration;

            var modProduction = GC.ResourcesContext["production"].GetSourceById(ModelID);

            if (modProduction == null)
            {
                modProduction = SourceContext.Create(this, "blessing");
                GameContext.Current.ResourcesContext["production"].AddSource(modProduction);
            }

            modProduction.GlobalProdBuff = 1f + 0.01f * Global.PtahProductionBonus;

            //--- изменение бонуса люкса
            var modLuxury = GC.ResourcesContext["luxury"].GetSourceById(ModelID);

            if (modLuxury == null)
            {
                modLuxury = SourceContext.Create(this, "blessing");
                GameContext.Current.ResourcesContext["luxury"].AddSource(modLuxury);
            }

            // Luxury also uses PtahProductionBonus, so a bonus of 10 gives both sources 1.1.
            modLuxury.GlobalProdBuff = 1f + 0.01f * Global.PtahProductionBonus;

            //--- обновление статов на том что используеться
            UpdateGlobalStats();

            //--- Уведомление 
            UI.AddEffect(this, _cult.IconId, "menu_green", "ShowEffect", LM.Get("cult_ptah_event_title"));

            GC.Events["globals"].Set("TutorialCultWorshipped", true);
        }

        public void ShowEffect()
        {
            var productionBonus = LM.Get("cult_ptah_bonus_event", Global.PtahProductionBonus);
            UI.ShowDialog(LM.Get("cult_ptah_event_title"), LM.Get("cult_worship_event_text", LM.Get(_cult.LongDescription), productionBonus, Duration), "cult_ptah");
        }

        public override void Step()
        {
            Duration--;
        }

        public override void End()
        {
            var modProduction = GC.ResourcesContext["production"].GetSourceById(ModelID);

            if (modProduction != null)
            {
                modProduction.GlobalProdBuff = 1f;
            }

            //--- изменение бонуса люкса
            var modLuxury = GC.ResourcesContext["luxury"].GetSourceById(ModelID);

            if (modLuxury != null)
            {
                modLuxury.GlobalProdBuff = 1f;
            }

            //--- обновление статов на том что используеться
            UpdateGlobalStats();

            // A positive Duration means End came before the count reached zero, so the effect is
            // deleted without a notification.
            if (Duration > 0)
            {
                UI.DeleteEffect(this);
            }
            else
            {
                //Уведомление 
                UI.AddNotification(this, _cult.IconId, "menu_red", string.Empty, LM.Get("cult_worship_event_ended", LM.Get("cult_ptah_event_title")));
            }
        }

        /// <summary>
        /// Scans only GC.City cells that hold an ImprovementProgressTaskTemplate.TaskName task and
        /// calls UpdateProductivity on that task with the cell's WorkersCount. Because the HasTask
        /// filter uses the same name, FindTask has a task to return for each cell in the array.
        /// </summary>
        private void UpdateGlobalStats()
        {
            var cellsWithTasks = GC.City.Cells.Values
                    .Where(x => x.HasTask(ImprovementProgressTaskTemplate.TaskName))
                    .ToArray();

            for (int i = 0; i < cellsWithTasks.Length; i++)
            {
                cellsWithTasks[i].FindTask(ImprovementProgressTaskTemplate.TaskName)
                    .UpdateProductivity(cellsWithTasks[i].WorkersCount);
            }
        }
    }
}
