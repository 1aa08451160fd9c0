using System.Linq;
using UnityEngine;

namespace Events
{
    /// <summary>
    /// Пожар: команда пожарных по устранению пожара.
    /// Длится 20-30 шагов или пока не потушены все горящие клетки.
    /// По завершении снимает оставшиеся пожары.
    /// Запускается из RandomFire
    /// </summary>
    public class RandomFireFighter : GameEvent
    {
        public override void Begin()
        {
            // 20 to 30 turns; the upper bound is excluded.
            Duration = Random.Range(20, 31);
        }

        public override void Step()
        {
            Duration--;
        }

        public override bool IsEnded()
        {
            // Also ends early once no city cell is burning.
            return Duration == 0 || !GC.City.Cells.Values.Any(c => c.FindTask("task_fire_name") != null);
        }

        public override void End()
        {
            bool fireCompleted = false;

            // Fires still burning at the end are cancelled, so none outlive the firefighting
            // period.
            foreach (CellContext cell in GC.City.Cells.Values)
            {
                CellTaskContext fire = cell.FindTask("task_fire_name");
                if (fire == null)
                    continue;
                cell.CancelTask(fire);
                fireCompleted = true;
            }

            if (fireCompleted)
                UI.AddNotification(this, "icon_fire", "menu_green", string.Empty, LM.Get("task_fire_fight_completed"), true);
        }
    }
}
