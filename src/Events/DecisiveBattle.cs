/*
 * Runs a short attack by the society whose OriginCultId is "upper_egypt" against one fixed cell of
 * the Egypt map. CanWeStart checks that EgyptUnionTrial has run and finds that society. Begin puts
 * a CellUnderSocietyAttack task on the target cell and may show a dialog. Step counts Duration
 * down, and IsEnded stops the event when the countdown is over or the task has left the cell. Only
 * the society id is serialized, and the target cell is looked up again after loading.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Events
{
    public class DecisiveBattle : GameEvent
    {
        /// <summary>
        /// Passed into the losses text built by GetBattleLostsDescription.
        /// </summary>
        public const int DebuffDuration = 20;
        private const int DialogDuration = 2;
        /// <summary>
        /// The only stored link to the society. UpperEgyptSociety resolves it through GC.Societies
        /// on every read.
        /// </summary>
        private string _societyContextId;
        /// <summary>
        /// Set to GC.Turn in Begin. Being a public field, Newtonsoft serializes it.
        /// </summary>
        public int EventStartedAtTurn;
        /// <summary>
        /// Lazily filled cache. It is excluded from JSON, so it is rebuilt on first access after a
        /// load.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore] private CellContext _targetCell;

        public DecisiveBattle()
        {
        }

        /// <summary>
        /// The getter returns null when no id is stored. The setter keeps only SocietyId, so
        /// assigning null clears the link.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public SocietyContext UpperEgyptSociety
        {
            get
            {
                if (string.IsNullOrEmpty(_societyContextId))
                {
                    return null;
                }

                return GC.Societies[_societyContextId];
            }
            set { _societyContextId = value == null ? null : value.SocietyId; }
        }


        /// <summary>
        /// Looks up cell "ED03" on first access and reuses it afterwards.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public CellContext TargetCell
        {
            get
            {
                if (_targetCell == null)
                {
                    _targetCell = GC.Egypt.Cells["ED03"];
                }

                return _targetCell;
            }
        }

        /// <summary>
        /// The check has a side effect: it assigns UpperEgyptSociety, which Begin and the dialogs
        /// rely on. When no society matches, null is stored and the event does not start.
        /// </summary>
        public override bool CanWeStart()
        {
            if (GC.Events["EgyptUnionTrial"].IsRun == false)
            {
                return false;
            }

            UpperEgyptSociety = GC.Societies.Values.FirstOrDefault(s => s.OriginCultId == "upper_egypt");

            if (UpperEgyptSociety == null)
            {
                Debug.LogError("Failed to find UpperEgyptSociety");
                return false;
            }

            return true;
        }

        public override void Begin()
        {
            EventStartedAtTurn = GC.Turn;
            // Step decrements this, so the event ends after two Steps unless the task disappears
            // earlier.
            Duration = 2;

            // "NarmerFinalBattle" is also passed by ShowDialog to GetAttackArmyCount, so the two
            // must stay equal.
            var task = new CellUnderSocietyAttack(
                UpperEgyptSociety,
                TargetCell,
                AiAbilities.AnnexationNarmerVsPlayer,
                GetBattleLostsDescription(),
                "NarmerFinalBattle",
                "icon_fist",
                LM.Get("task_cell_under_society_attack_narmer_decisive_battle_description")
            );

            TaskTemplate.CreateTaskFrom(task, TargetCell, cellTask =>
            {
                cellTask.Complexity = 2;
            }, false);

            // The sound, effect and dialog appear only when the whole city map and the target cell
            // are explored. Otherwise the attack runs without any notice.
            if (IsEgyptMapAvailable() && TargetCell.IsExplored)
            {
                PlaySoundInQueue(EventSoundType.Negative, true);

                // The effect reopens the dialog by method name. nameof keeps the name correct if
                // ShowDialog is renamed.
                UI.AddEffect(
                    this,
                    "icon_fist",
                    "menu_red",
                    nameof(ShowDialog),
                    LM.Get("task_cell_under_society_attack_dialog_header"),
                    null
                );

                ShowDialog();
            }
        }

        public void CancelAttack()
        {
            UpperEgyptSociety.CancelAttack(TargetCell, "icon_weapons", false);
        }

        /// <summary>
        /// Ends after the countdown, or earlier once the target cell no longer holds the
        /// CellUnderSocietyAttack task.
        /// </summary>
        public override bool IsEnded()
        {
            return Duration <= 0 || !TargetCell.HasTask(CellUnderSocietyAttack.TaskName);
        }

        /// <summary>
        /// Called by name from a dialog button. The camera never moves to an unexplored cell.
        /// </summary>
        public void MoveCameraToTarget()
        {
            if (!TargetCell.IsExplored)
            {
                return;
            }

            UI.MoveCameraTo(TargetCell);
        }

        public void MoveCameraToOrigin()
        {
            var originCell = UpperEgyptSociety.GetSocietyOriginCell();

            if (!originCell.IsExplored)
            {
                return;
            }

            UI.MoveCameraTo(originCell);
        }

        public override void Step()
        {
            Duration--;
        }

        /// <summary>
        /// The text combines the society's cult name, its army count for this attack, and the turns
        /// left from Duration. The player's warriors appear on the left and the enemy, chosen by
        /// RaceId, on the right.
        /// </summary>
        public void ShowDialog()
        {
            var header = LM.Get("task_cell_under_society_attack_dialog_header");
            var descriptionKey = "task_cell_under_society_attack_dialog_annexation_land_description";
            var description = LM.Get(descriptionKey, UpperEgyptSociety.CultOnlyName);
            var descriptionTemplate = LM.Get("task_cell_under_society_attack_dialog_template",
                description,
                LM.Get("task_cell_under_society_attack_dialog_attack_force", UpperEgyptSociety.GetAttackArmyCount(false, "NarmerFinalBattle", TargetCell)),
                Global.GetTurnsLeftString(Duration)
            );
            var value1FrescoId = "player_warriors";
            var value2FrescoId = Global.GetFrescoByLand(TargetCell);
            var enemyFrescoId = "enemy_" + UpperEgyptSociety.RaceId;

            EventDialogController.CreateDialog(this, header, descriptionTemplate, value1FrescoId, "raid", false, value2FrescoId);
            EventDialogController.DialogController.SetRightCalsatro(enemyFrescoId);

            // The camera buttons need the full map explored, and each one also needs its own cell
            // explored. The close button is always added.
            if (IsEgyptMapAvailable())
            {
                var originCell = UpperEgyptSociety.GetSocietyOriginCell();

                if (originCell.IsExplored)
                {
                    EventDialogController.AddButton(
                        LM.Get("random_event_enemy_union_appear_button_text"),
                        LM.Get("dialogue_ai_union_raid_player_find_enemy_tooltip", UpperEgyptSociety.CultOnlyName),
                        nameof(MoveCameraToOrigin),
                        true
                    );
                }

                if (TargetCell.IsExplored)
                {
                    EventDialogController.AddButton(
                        LM.Get("ability_raid_society_success_button_watch"),
                        LM.Get("ability_raid_society_success_button_watch_tooltip"),
                        nameof(MoveCameraToTarget),
                        true
                    );
                }
            }

            EventDialogController.AddCloseButton();
            EventDialogController.DisplayCurrent(this);
        }

        /// <summary>
        /// True only when every cell from GC.City.GetAllCells() is explored. An empty list also
        /// gives true, because that is how TrueForAll behaves.
        /// </summary>
        private Boolean IsEgyptMapAvailable()
        {
            return GC.City.GetAllCells().TrueForAll(x => x.IsExplored);
        }

        /// <summary>
        /// Fills the text with a fixed 10 and DebuffDuration, which is 20.
        /// </summary>
        public string GetBattleLostsDescription()
        {
            return LM.Get("task_cell_under_society_attack_narmer_decisive_battle_losts", 10, DebuffDuration);
        }
    }
}
