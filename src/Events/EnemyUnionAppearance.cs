/*
 * Forms a hostile union of societies and announces it, but only once the Egypt map is unlocked and
 * no union exists yet. CanWeStart checks these preconditions. Begin calls CreateNewUnion, which
 * marks the members through their EnemyUnion property. It then caches the union's total Army,
 * member count and leader id, creates an EnemyUnionTaskTemplate task on every cell of every
 * member, and opens the dialog. ShowDialog reads only those cached fields, so reopening it later
 * shows the numbers taken in Begin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Events {
    public class EnemyUnionAppearance : GameEvent {
        private string _enemyUnionLeader;
        private int _unionArmy;
        private int _unionSocitiesCount;

        public EnemyUnionAppearance() {
        }

        public override bool Good() {
            return false;
        }

        /// <summary>
        /// At least two societies must pass CanBeAddedToUnion, which matches the two-member minimum
        /// in CreateNewUnion. The FindSocietyWeakerThanPlayer result only gates the start and is
        /// not used afterwards.
        /// </summary>
        public override bool CanWeStart() {
            if (!Global.EgyptMapUnlocked) {
                return false;
            }
            SocietyController controller = SocietyController.Instance;
            if (controller.IsEnemyUnionExist()) {
                return false;
            }
            SocietyContext playerStrongestSociety = controller.FindSocietyWeakerThanPlayer();
            if (playerStrongestSociety == null) {
                return false;
            }
            return GC.Societies.Values.Count(s => s.CanBeAddedToUnion()) > 1;
        }

        public override void Begin() {
            // Duration is set before the union attempt, so it is already 1 when Begin returns
            // early after a failed union.
            Duration = 1;
            if (!CreateNewUnion()) {
                Debug.LogWarning("Failed to find enough societies for union");
                return;
            }
            SocietyController controller = SocietyController.Instance;
            List<SocietyContext> enemyUnion = controller.GetEnemyUnion();
            // The totals are cached here and not recomputed later, because ShowDialog only reads
            // these fields.
            _unionArmy = enemyUnion.Sum(s => s.Army);
            _unionSocitiesCount = enemyUnion.Count;
            // The leader is kept as its SocietyId string, and ShowDialog looks it up again in
            // GC.Societies.
            _enemyUnionLeader = controller.GetEnemyUnionLeader().SocietyId;
            foreach(SocietyContext societyContext in enemyUnion) {
                List<CellContext> societyCells = societyContext.GetSocietyCells();
                foreach (CellContext societyCell in societyCells) {
                    TaskTemplate.CreateTaskFrom<EnemyUnionTaskTemplate>(societyCell, null, false);
                }
            }
            UI.AddEffect(this, "icon_weapons", "menu_red", "ShowDialog",
                         LM.Get("random_event_enemy_union_appear_header"));
            PlaySoundInQueue(EventSoundType.Negative, forceStart: true);
            ShowDialog();
        }

        public override void Step() {
            Duration--;
        }

        /// <summary>
        /// Takes societies off the end of the GetSocietiesForUnion list until their summed Army
        /// reaches GC.Army or the list runs out. Example: armies [40, 30, 50] with GC.Army 70 takes
        /// 50 (sum 50), then 30 (sum 80), and stops with two members. If the first society taken
        /// already reaches GC.Army alone, the union has one member and the method fails. If the
        /// list runs out first, every listed society joins.
        /// </summary>
        private bool CreateNewUnion() {
            SocietyController controller = SocietyController.Instance;
            List<SocietyContext> enemyUnion = controller.GetSocietiesForUnion();
            if (enemyUnion.Count < 2) {
                return false;
            }
            List<SocietyContext> newUnion = new List<SocietyContext>();
            bool reachTargetArmy = false;
            while (enemyUnion.Count > 0) {
                newUnion.Add(enemyUnion.Last());
                enemyUnion.RemoveAt(enemyUnion.Count - 1);
                reachTargetArmy = newUnion.Sum(s => s.Army) >= GC.Army;
                if (reachTargetArmy) {
                    break;
                }
            }
            if (newUnion.Count <= 1) {
                return false;
            }
            // Members are flagged only after the size check, so a failed attempt leaves no society
            // marked.
            foreach (SocietyContext societyContext in newUnion) {
                societyContext.EnemyUnion = true;
            }
            return true;
        }

        /// <summary>
        /// ShowDialog is public, and its name is the string passed to UI.AddEffect in Begin. Both
        /// dialog texts use the cached fields and the leader found by id.
        /// </summary>
        public void ShowDialog() {
            SocietyContext leader = GC.Societies[_enemyUnionLeader];
            EventDialogController.CreateDialog(this, LM.Get("random_event_enemy_union_appear_header"),
                                               LM.Get("random_event_enemy_union_appear_text", leader.CultOnlyName,
                                                      _unionSocitiesCount,
                                                      LM.Get("enemy_union_army_text", _unionArmy),
                                                      Global.GetTurnsLeftString(1)), "courier_egypt");
            EventDialogController.AddButton(LM.Get("random_event_enemy_union_appear_button_text"),
                                            LM.Get("random_event_enemy_union_appear_button_tooltip",
                                                   leader.CultOnlyName), () => { MoveCameraTo(leader.GetSocietyOriginCell()); },
                                            true);
            EventDialogController.AddCloseButton();
            EventDialogController.DisplayCurrent(this);
        }

        private void MoveCameraTo(CellContext cell) {
            // The camera moves only to explored cells, so for an unexplored origin cell the button
            // does nothing.
            if (cell.IsExplored) {
                UI.MoveCameraTo(cell);
            }
        }
    }
}
