/*
 * Lowers the player's relationship with a random non-friendly independent society and puts a
 * hidden, inactive SocietyBanTaskTemplate task on each of its cells. It cancels some running tasks
 * on those cells, then announces the ban after a short delay. SocietyBanEnded posts a notification
 * when a ban ends, and it uses a static society id so that back-to-back endings for one society
 * notify only once.
 */
using System;
using System.Collections;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace Events {
    public class SocietyBan : GameEvent {
        /// <summary>
        /// Same id-backed JsonIgnore pattern as the gift event: only _cellId and _targetId hold the
        /// chosen cell and society.
        /// </summary>
        [JsonIgnore]
        protected CellContext _cell {
            get { return GC.GetCell(_cellId); }
            set { _cellId = value == null ? null : value.ID; }
        }
        
        [JsonIgnore]
        private SocietyContext _target {
            get { return string.IsNullOrEmpty(_targetId) ? null : GC.Societies[_targetId]; }
            set { _targetId = value == null ? null : value.SocietyId; }
        }

        private string _cellId;
        private string _targetId;
        private string _region;
        private int _debuffDuration;
        private int _realtionsDebuff = 10;

        public SocietyBan() {
        }
        
        public override bool CanWeStart() {
            // Cells that already carry a ban task are skipped, and friendly societies are
            // excluded.
            if (GC.Events["SocietyBan"].IsRun) return false;
            CellContext[] cells = GC.Egypt.Cells.Values
                .Where(x => x.IsExplored && x.HasSociety && !x.HasTask(SocietyBanTaskTemplate.TaskName) &&
                    ! SocietyController.IsUniqueCult(x.SocietyContext.CultId) &&
                    x.SocietyContext.ControlType == SocietyControlType.Independent &&
                    ! x.SocietyContext.NonColonized &&
                    x.SocietyContext.PlayerRelationship().RelationshipId != "friendly")
                .ToArray();
            if (cells.Length == 0) {
                return false;
            }
            _cell = cells.RandomElement();
            _target = _cell.SocietyContext;

            return true;
        }

        public override void Begin() {
            Duration = 1;
            // Clearing the shared id lets the next SocietyBanEnded notify again, even for the
            // society it notified last.
            SocietyBanEnded.SocietyId = null;
            _region = LM.Get(GC.Regions[_cell.ID].Title);
            _debuffDuration = Global.Random(20, 41);
            // The relationship penalty is applied once per ban, not once per cell.
            _target.PlayerRelationship().Level -= _realtionsDebuff;
            var societyCells = _target.GetSocietyCells();
            foreach (CellContext cell in societyCells) {
                // The camera move and task creation use the loop cell on every pass.
                UI.MoveCameraTo(cell);
                var template = new SocietyBanTaskTemplate(cell);
                TaskTemplate.CreateTaskFrom(template, cell, cellTask => {
                    // Every cell's task gets the same Complexity, the rolled _debuffDuration.
                    cellTask.Complexity = _debuffDuration;
                    cellTask.Visible = false;
                    cellTask.Activated = false;
                    PlaySoundInQueue(EventSoundType.TaskNegative, forceStart: true);
                    UI.FadeInTaskIcon(cell, cellTask);
                }, false);
                // After the ban task is added, any running relation, trade, join or
                // region-population task on that cell is cancelled.
                CellTaskContext task = cell.ActiveEffectTask;
                if (task == null) continue;
                if (task.Name == ImproveRelationWithSocietyTaskTemplate.TaskName ||
                    task.Name == TradeSocietyTaskTemplate.TaskName ||
                    task.Name == JoinSocietyTaskTemplate.TaskName ||
                    task.Name == ImproveRegionPopulation.TaskName) {
                    cell.CancelTask(task, true);
                }
            }
            
            UI.ExecuteInQueue(nameof(RunDialog));
        }

        public void RunDialog() {
            UI.AddEffect(this, _target.CultIconId, "menu_red", "ShowDialog",
                         LM.Get("event_society_ban_title"));
            UI.ExecuteInQueue(() => CoroutineHelper.Instance.StartCoroutine(Run()));
        }

        /// <summary>
        /// Waits half a second before the sound and the dialog. RunDialog starts this coroutine
        /// through CoroutineHelper.Instance.
        /// </summary>
        private IEnumerator Run() {
            yield return new WaitForSeconds(0.5f);
            PlaySoundInQueue(EventSoundType.Negative, forceStart: true);
            ShowDialog();
            yield return null;
        }

        public void ShowDialog() {
            UI.CreateDialog(this, 
                            LM.Get("event_society_ban_title"),
                            LM.Get("event_society_ban_text", _target.CultOnlyName, _region, _realtionsDebuff, _debuffDuration, Duration), _target.RelationsCalsatroId);
            UI.AddButton(LM.Get("button_move_text"), LM.Get("event_society_strengthening_button_tooltip", _target.CultOnlyName), () => UI.MoveCameraTo(_cell), true);
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public override void Step() {
            Duration--;
        }
    }

    /// <summary>
    /// Begin takes the society of CurrentCell and adds no notification when its id equals the
    /// static SocietyId. Example: three ended-ban events in a row for cells of one society produce
    /// one notification.
    /// </summary>
    public class SocietyBanEnded : GameEvent {
        /// <summary>
        /// The field is static, so every instance shares it, and SocietyBan.Begin resets it to
        /// null.
        /// </summary>
        public static string SocietyId;
        public SocietyBanEnded() {
        }
        public override void Begin() {
            SocietyContext society = CurrentCell.SocietyContext;
            if (SocietyId == society.SocietyId) return;
            SocietyId = society.SocietyId;
            UI.AddNotification(this, society.CultIconId, "menu_green", "Move", LM.Get("event_society_ban_ended", society.CultOnlyName), true);
        }

        /// <summary>
        /// Move is the method the notification names, and it moves the camera to this event's
        /// CurrentCell.
        /// </summary>
        public void Move() {
            UI.MoveCameraTo(CurrentCell);
        }
    }
}
