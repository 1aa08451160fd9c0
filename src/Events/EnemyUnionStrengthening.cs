/*
 * Grows an existing enemy union and announces how many societies joined. CanWeStart needs a union
 * and at least one society passing CanBeAddedToUnion. Begin adds societies in escalating rounds
 * for as long as IsEnemyUnionWeakerThanPlayer holds, and collects every society each round
 * returns. It creates EnemyUnionTaskTemplate tasks only on the cells of those added societies. It
 * then caches the added count, the whole union's Army and the leader id for ShowDialog. The event
 * lasts one Step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Events {
    public class EnemyUnionStrengthening : GameEvent {
        private string _enemyUnionLeader;
        private int _unionArmy;
        private int _addedSocitiesCount;

        public EnemyUnionStrengthening() {
        }

        public override bool Good() {
            return false;
        }

        public override bool CanWeStart() {
            SocietyController controller = SocietyController.Instance;
            if (!controller.IsEnemyUnionExist()) {
                return false;
            }
            return GC.Societies.Values.Any(s => s.CanBeAddedToUnion());
        }

        public override void Begin() {
            Duration = 1;
            SocietyController controller = SocietyController.Instance;
            List<SocietyContext> changedSocieties = new List<SocietyContext>();
            // The first round always runs, even if the union is already stronger.
            changedSocieties.AddRange(controller.AddSocietiesToUnion());
            // Five further checks follow, and each adds a round only while the union is still
            // weaker, so zero to five extra rounds run.
            for (int i = 0; i < 5; i++) {
                if (controller.IsEnemyUnionWeakerThanPlayer()) {
                    changedSocieties.AddRange(controller.AddSocietiesToUnion());
                }
            }
            if (controller.IsEnemyUnionWeakerThanPlayer()) {
                // If the union is still weaker, one more round runs with false passed to
                // AddSocietiesToUnion.
                changedSocieties.AddRange(controller.AddSocietiesToUnion(false));
            }
            // As a last step, every society passing CanBeAddedToUnion is flagged directly, without
            // going through AddSocietiesToUnion.
            if (controller.IsEnemyUnionWeakerThanPlayer()) {
                List<SocietyContext> allSocieties =
                        GC.Societies.Values.Where(s => s.CanBeAddedToUnion()).ToList();
                foreach (SocietyContext societyContext in allSocieties) {
                    societyContext.EnemyUnion = true;
                }
                changedSocieties.AddRange(allSocieties);
            }
            List<SocietyContext> enemyUnion = controller.GetEnemyUnion();
            // The count is the number of entries collected across all rounds. The army is summed
            // over the whole union after every addition, and the leader is read only after the
            // union has grown.
            _addedSocitiesCount = changedSocieties.Count;
            _unionArmy = enemyUnion.Sum(s => s.Army);
            _enemyUnionLeader = controller.GetEnemyUnionLeader().SocietyId;
            // Only the newly added societies get tasks, and the cells of existing members are left
            // alone.
            foreach(SocietyContext societyContext in changedSocieties) {
                List<CellContext> societyCells = societyContext.GetSocietyCells();
                foreach (CellContext societyCell in societyCells) {
                    TaskTemplate.CreateTaskFrom<EnemyUnionTaskTemplate>(societyCell, null, false);
                }
            }
            UI.AddEffect(this, "icon_weapons", "menu_red", "ShowDialog",
                         LM.Get("random_event_enemy_union_strengthening_header"));
            PlaySoundInQueue(EventSoundType.Negative, forceStart: true);
            ShowDialog();
        }

        public override void Step() {
            Duration--;
        }

        public void ShowDialog() {
            SocietyContext leader = GC.Societies[_enemyUnionLeader];
            EventDialogController.CreateDialog(this,
                                               LM.Get("random_event_enemy_union_strengthening_header"),
                                               LM.Get("random_event_enemy_union_strengthening_text",
                                                      leader.CultOnlyName,
                                                      _addedSocitiesCount,
                                                      LM.Get("enemy_union_army_text", _unionArmy),
                                                      Global.GetTurnsLeftString(1)), "courier_egypt");
            EventDialogController.AddButton(LM.Get("random_event_enemy_union_appear_button_text"),
                                            LM.Get("random_event_enemy_union_appear_button_tooltip",
                                                   leader.CultOnlyName), () => { MoveCameraTo(leader.GetSocietyOriginCell()); },
                                            true);
            EventDialogController.AddCloseButton();
            EventDialogController.DisplayCurrent(this);
        }

        /// <summary>
        /// This uses MapDragController.LookTo instead of UI.MoveCameraTo, and it still skips
        /// unexplored cells.
        /// </summary>
        private void MoveCameraTo(CellContext cell) {
            if (cell.IsExplored) {
                MapDragController.Instance.LookTo(null, cell);
            }
        }
    }
}
