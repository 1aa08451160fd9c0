/*
 * Picks an independent society to raid one of the player's cells and turns the raid into an attack
 * task with a dialog. CanWeStart either takes the attacker and target handed over by a running
 * WarEvent, or chooses a random eligible society and the cell it picks for attack. It stores both
 * as ids that the JsonIgnore properties resolve on each read. Begin rechecks the attacker, may
 * drop Egypt raids outside a war, and creates the CellUnderSocietyAttack task. The event lasts
 * until its duration runs out or the task disappears, and End clears both ids, which the 'already
 * set' check in CanWeStart relies on.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Events
{
    public class SocietyRaidPlayer : GameEvent
    {
        /// <summary>
        /// Serialized id. AttackingSociety resolves it only among live societies, so a removed
        /// attacker reads as null.
        /// </summary>
        public string AttackingSocietyId;

        [JsonIgnore]
        public SocietyContext AttackingSociety
        {
            get
            {
                return string.IsNullOrEmpty(AttackingSocietyId) ||
                       !GC.Societies.ContainsKey(AttackingSocietyId) ? null : GC.Societies[AttackingSocietyId];
            }
            set { AttackingSocietyId = value != null ? value.SocietyId : null; }
        }

        public string TargetCellId;

        [JsonIgnore]
        public CellContext TargetCell
        {
            get { return GC.GetCell(TargetCellId); }
            set { TargetCellId = value != null ? value.ID : null; }
        }

        /// <summary>
        /// The number of turns the event stays active. Begin sets Duration to it, and the dialog
        /// shows the turns left.
        /// </summary>
        public const int DialogDuration = 5;

        public override bool CanWeStart()
        {
            // Если запрещены быстрые атаки, то выходим.
            if (SocietyController.Instance.SocietiesDeniedSimpleAttacks())
            {
                return false;
            }

            // No raids are allowed for ten turns after first contact. Example: first contact on
            // turn 3 allows raids from turn 13.
            if (GC.SocietyFirstContactedTurn + 10 > GC.Turn)
            {
                return false;
            }

            WarEvent warEvent = GC.Events["WarEvent"] as WarEvent;
            if (warEvent.IsRun)
            {
                if (string.IsNullOrEmpty(warEvent.SocietyIdToAttack) || CurrentCell == null)
                {
                    return false;
                }

                // A running war hands over its pending attacker. Clearing SocietyIdToAttack below
                // means each hand-over is used only once.
                TargetCell = CurrentCell;
                AttackingSocietyId = warEvent.SocietyIdToAttack;

                warEvent.SocietyIdToAttack = string.Empty;
            }

            // Если уже задано, то выходим. Это произошло из-за события завершения ивента войны.
            if (TargetCell != null && AttackingSociety != null)
            {
                return true;
            }

            CultureUnion ai = GC.Events["CultureUnion"] as CultureUnion;

            bool isUnion = ai.IsRun;
            string unitedSocietyId = isUnion ? ai._targetSociety.SocietyId : string.Empty;

            // Выбираем случайный NPC, который может атаковать игрока.
            Dictionary<string, CellContext> variants = new Dictionary<string, CellContext>();

            // Skips the player's own society and societies that are not independent, have no
            // explored cells or are non-colonized. It also skips any society whose army is under
            // 10% of the player's army; for example, a player army of 200 requires at least 20.
            // Egypt societies are skipped while that map is locked, as are uncontacted city
            // societies, friendly ones and the current culture union target.
            foreach (SocietyContext society in GC.Societies.Values)
            {
                if (society.PlayerSociety || society.ControlType != SocietyControlType.Independent ||
                    !society.HasExploredCells() ||
                    society.NonColonized || society.Army < GC.ResourcesContext["army"].Count * 0.1f ||
                    !Global.EgyptMapUnlocked && !(society.IsOnCityMap) ||
                    (society.IsOnCityMap &&
                     !GC.SocietyFirstContacted.Contains(society.SocietyId)) ||
                    society.PlayerRelationship().RelationshipId == "friendly" || isUnion && society.SocietyId == unitedSocietyId)
                {
                    continue;
                }

                CellContext target = society.FindCellForAttack(true);
                // A target that already carries task_despoile_name is not offered.
                if (target != null && !target.HasTask("task_despoile_name"))
                {
                    variants.Add(society.SocietyId, target);
                }
            }

            if (variants.Count == 0)
            {
                return false;
            }

            // Each eligible society has an equal chance, whatever its target.
            string randomSocietyId = RandomElementExtension.RandomElement(new List<string>(variants.Keys));
            CellContext randomTarget = variants[randomSocietyId];

            if (randomTarget != null)
            {
                AttackingSociety = GC.Societies[randomSocietyId];
                TargetCell = randomTarget;
            }

            // Ни кто не должен набегать пока не начнется прохождения событий с миносом
            if (!AttackingSociety.IsOnCityMap && !GC.Events["MenesProjects"].IsEnd)
            {
                // Clearing both ids here keeps the 'already set' check from accepting this choice
                // on a later call.
                AttackingSociety = null;
                TargetCell = null;
                return false;
            }
            
            return randomTarget != null;
        }

        public override void Begin()
        {
            SocietyContext society = AttackingSociety;
            CellContext targetCell = TargetCell;

            // случилось во время ожидания начала атаки, отменяем.
            if (society.ControlType == SocietyControlType.Controlled ||
                society.ControlType == SocietyControlType.Dependent ||
                SocietyController.ShouldSocietyCancelAttack(society, "raid", targetCell))
            {
                // Begin returns before setting Duration, so no task, sound or dialog is produced.
                Debug.LogWarning("Society became not independent and tried to attack");
                return;
            }

            // Outside a war, an Egypt society's raid goes ahead only about half the time, and a
            // skipped raid leaves Duration unchanged.
            if (!GC.Events["WarEvent"].IsRun && !society.IsOnCityMap && Random.value > 0.5f)
            {
                return;
            }

            Duration = DialogDuration;
            PlaySoundInQueue(EventSoundType.Negative, forceStart: true);

            // A union attacker gets the union description, and GetCultName receives the negated
            // union flag.
            bool isUnion = AttackingSociety.EnemyUnion;
            string descriptionKey = isUnion ? "task_cell_under_society_union_raid_description" : "task_cell_under_society_raid_description";
            string attackerName = AttackingSociety.GetCultName(!isUnion, CultNameContext.Map);

            string localizedDescription = LocalizationManager.Get(descriptionKey, attackerName);

            // ReSharper disable once SuggestVarOrType_Elsewhere
            CellUnderSocietyAttack taskContext = new CellUnderSocietyAttack(
                society,
                targetCell,
                AiAbilities.SocietyRaidPlayer,
                GetRaidLosts(),
                "raid",
                "icon_fist",
                localizedDescription);

            // The task is created on the target with complexity 5. The same raid-losses text
            // appears in both the task and the dialog.
            TaskTemplate.CreateTaskFrom(taskContext, targetCell, (ct) => { ct.Complexity = 5; }, false);
            // The notification is tied to the current cell when there is one, and otherwise to the
            // target.
            CellContext uiCell = CurrentCell ?? targetCell;

            string cellId = uiCell.ID;

            UI.AddEffect(this, "icon_fist", "menu_red", "ShowDialog",
                LM.Get("task_cell_under_society_attack_dialog_header"), cellId);
            ShowDialog();
        }

        public override bool IsEnded()
        {
            CellContext cell = TargetCell;

            // Ends early once the attack task is gone from the target. A null target ends the
            // event only by duration.
            return Duration <= 0 || (cell != null && !cell.HasTask(CellUnderSocietyAttack.TaskName));
        }

        public override void End()
        {
            // Clearing the ids lets the next CanWeStart choose a new attacker instead of returning
            // true on the old ones.
            TargetCell = null;
            AttackingSociety = null;

            UI.DeleteEffect(this);
        }

        public void MoveCameraToTarget()
        {
            // The camera moves only to explored cells.
            if (TargetCell == null || !TargetCell.IsExplored)
            {
                return;
            }

            UI.MoveCameraTo(TargetCell);
        }

        public void MoveCameraToOrigin()
        {
            if (AttackingSociety == null)
            {
                return;
            }

            CellContext originCell = AttackingSociety.GetSocietyOriginCell();

            if (originCell == null || !originCell.IsExplored)
            {
                return;
            }

            UI.MoveCameraTo(originCell);
        }

        public override void Step()
        {
            Duration--;
        }

        public void ShowDialog()
        {
            SocietyContext society = AttackingSociety;
            CellContext target = TargetCell;

            // Logs an error and shows nothing when either id no longer resolves, for example after
            // End.
            if (society == null || target == null)
            {
                Debug.LogErrorFormat("SocietyRaidPlayer. Show dialog: Cell {0} or society {1} missing.", target, society);
                return;
            }

            string header = LM.Get("task_cell_under_society_attack_dialog_header");

            string raidDescription = LM.Get("task_cell_under_society_attack_dialog_raid_description",
                society.CultOnlyName,
                GetRaidLosts());

            string description = LM.Get("task_cell_under_society_attack_dialog_template",
                raidDescription,
                LM.Get("task_cell_under_society_attack_dialog_attack_force", society.GetAttackArmyCount(false, "raid", target)),
                Global.GetTurnsLeftString(Duration));


            string leftFresco = "player_warriors";
            string attackType = "raid";
            string rightFresco = Global.GetFrescoByLand(target);
            // The right-side figure is chosen by the attacker's race id.
            string enemyUnionBodyKey = "enemy_" + society.RaceId;

            EventDialogController.CreateDialog(this, header, description, leftFresco, attackType, false, rightFresco);

            EventDialogController.DialogController.SetRightCalsatro(enemyUnionBodyKey);
            CellContext originCell = society.GetSocietyOriginCell();
            // Each camera button is offered only when its cell is explored, matching the checks in
            // the button handlers.
            if (originCell.IsExplored)
            {
                EventDialogController.AddButton(LM.Get("random_event_enemy_union_appear_button_text"),
                    LM.Get("dialogue_ai_union_raid_player_find_enemy_tooltip", society.CultOnlyName),
                    "MoveCameraToOrigin", true);
            }

            if (target.IsExplored)
            {
                EventDialogController.AddButton(LM.Get("ability_raid_society_success_button_watch"), LM.Get("ability_raid_society_success_button_watch_tooltip"),
                    "MoveCameraToTarget", true);
            }

            EventDialogController.AddCloseButton();
            EventDialogController.DisplayCurrent(this);
        }

        string GetRaidLosts()
        {
            // Localized text for the resources a raid takes, as reported by
            // AiAbilities.GetRaidResourcesLost.
            return LM.Get("task_cell_under_society_attack_raid_text",
                AiAbilities.GetRaidResourcesLost());
        }
    }
}
