/*
 * Launches the civil war's last attack, in which the upper_egypt society tries to annex the fixed
 * cell ED03 through a CellUnderSocietyAttack task built with the CivilWarAnnexationAiVsPlayer
 * ability. Begin sets a two-step duration, creates the task and adds an effect that reopens
 * ShowDialog. That dialog's buttons move the camera to the attacker's origin or to the target. The
 * event ends when Duration drops below 1 or CivilWarTrial has ended.
 */
using System.Linq;
using Newtonsoft.Json;

namespace Events
{
    /// <summary>
    /// Run attack on target cell by predefined cult
    /// </summary>
    public class CivilWarFinalBattle : GameEvent
    {
        private const int DialogDuration = 2;
        [JsonIgnore]
        private SocietyContext _upperEgypt;
        
        [JsonIgnore]
        public SocietyContext AttackingSociety
        {
            // Lazily cached; stays null while no society has the upper_egypt origin cult, which
            // MoveCameraToOrigin checks.
            get { return _upperEgypt ?? (_upperEgypt = GameContext.Current.Societies.Values.FirstOrDefault(s => s.OriginCultId == "upper_egypt" )); }
        }

        [JsonIgnore]
        public CellContext TargetCell
        {
            // Fixed to ED03; unlike the raid event, no target ID is stored.
            get { return GC.Egypt.Cells["ED03"]; }
        }

        public override void Begin()
        {
            Duration = DialogDuration;

            // Play sound
            PlaySoundInQueue(EventSoundType.Negative, true);

            // Create task
            var taskBody = new CellUnderSocietyAttack(AttackingSociety, TargetCell, AiAbilities.CivilWarAnnexationAiVsPlayer, LM.Get("task_cell_under_society_attack_annexation_text"), "civilWarAnnexation", "icon_fist", string.Empty);
            // The created task's complexity is set to 2, as in the raid.
            TaskTemplate.CreateTaskFrom(taskBody, TargetCell, ((ct) => { ct.Complexity = 2; }));

            UI.AddEffect(this, "icon_fist", "menu_red", nameof(ShowDialog), LM.Get("task_cell_under_society_attack_dialog_header"));
            ShowDialog();
        }

        public override void Step() { Duration--; }

        /// <summary>
        /// Two Step calls take Duration from 2 to 0, which ends the event.
        /// </summary>
        public override bool IsEnded() { return Duration < 1 || GC.Events["CivilWarTrial"].IsEnd; }

        public void MoveCameraToTarget()
        {
            if (TargetCell == null || !TargetCell.IsExplored) 
                return;

            UI.MoveCameraTo(TargetCell);
        }

        public void MoveCameraToOrigin()
        {
            // Both camera methods return early on a missing or unexplored cell instead of moving.
            if (AttackingSociety == null) return;

            var originCell = AttackingSociety.GetSocietyOriginCell();
            if (originCell == null || !originCell.IsExplored) 
                return;

            UI.MoveCameraTo(originCell);
        }

        public void ShowDialog()
        {
            var header = LM.Get("task_cell_under_society_attack_dialog_header");
            // CaptureWholeSociety picks the wording: true selects the whole-society annexation
            // text, false the land annexation text.
            var desc = AnnexationSocietyTaskTemplate.CaptureWholeSociety(TargetCell, false) 
                ? LM.Get("task_cell_under_society_attack_dialog_annexation_society_description", AttackingSociety.CultOnlyName) 
                : LM.Get("task_cell_under_society_attack_dialog_annexation_land_description", AttackingSociety.CultOnlyName);
            var text = LM.Get("task_cell_under_society_attack_dialog_template",
                desc,
                LM.Get("task_cell_under_society_attack_dialog_attack_force", AttackingSociety.GetAttackArmyCount(false, "civilWarAnnexation", TargetCell)),
                Global.GetTurnsLeftString(Duration));

            var spriteLeft = "player_warriors";
            var spriteRight = Global.GetFrescoByLand(TargetCell);
            // Built as "enemy_" plus the attacker's RaceId and passed to SetRightCalsatro.
            var spriteLeftCaption = "enemy_"+AttackingSociety.RaceId;

            EventDialogController.CreateDialog(this, header, text, spriteLeft, "raid", false, spriteRight);
            EventDialogController.DialogController.SetRightCalsatro(spriteLeftCaption);

            var originCell = AttackingSociety.GetSocietyOriginCell();
            // Each camera button appears only when its cell is explored.
            if (originCell.IsExplored)
                EventDialogController.AddButton(
                    LM.Get("random_event_enemy_union_appear_button_text"),
                    LM.Get("dialogue_ai_union_raid_player_find_enemy_tooltip", AttackingSociety.CultOnlyName),
                    nameof(MoveCameraToOrigin));

            if (TargetCell.IsExplored)
                EventDialogController.AddButton(
                    LM.Get("ability_raid_society_success_button_watch"),
                    LM.Get("ability_raid_society_success_button_watch_tooltip"),
                    nameof(MoveCameraToTarget));

            EventDialogController.AddCloseButton();
            EventDialogController.DisplayCurrent(null, false);
        }
    }
}
