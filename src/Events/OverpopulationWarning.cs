/*
 * Shows a warning effect while the population sits exactly at its limit, with dialogs that explain
 * it and move the camera to a cell where housing can be built. Update compares the current
 * population and limit with the values saved on its previous call and starts or ends a run on the
 * edges of that condition. RunBegin adds the effect, which opens ShowEffect; that leads to
 * ShowHelp, whose FindTarget call fills _target for ShowTarget. IsEnded is always false.
 */
using System.Linq;
using UnityEngine;

namespace Events
{
    public class OverpopulationWarning : GameEvent
    {
        /// <summary>
        /// True when the previous Update saw the at-limit condition; comparing it with the new
        /// value finds the start and end edges.
        /// </summary>
        bool _inRun;
        string _target;

        /// <summary>
        /// Population and limit from the previous Update, kept so that dropping to the limit from
        /// above it is not treated as reaching it.
        /// </summary>
        int _oldPopulation;
        int _oldPopulationLimit;

        public override bool IsEnded()
        {
            return false;
        }

        // Update
        public override void Update()
        {
            // Example: last call had population 12 against limit 10, now both are 10; the old
            // population was over the limit, so inRun stays false.
            bool inRun = GC.Population == GC.PopulationLimit &&
                !(_oldPopulation > _oldPopulationLimit);

            if (_inRun)
            {
                if (!inRun)
                    RunEnd();
            }
            else
            {
                // A run starts only while GC.CurrentDynasty is below 1, yet _inRun is still set
                // below, so such a run never calls RunBegin later.
                if (inRun && GC.CurrentDynasty < 1)
                    RunBegin();
            }

            _inRun = inRun;

            _oldPopulation = GC.Population;
            _oldPopulationLimit = GC.PopulationLimit;
        }

        // Run
        void RunBegin()
        {
            UI.AddEffect(this, "icon_egyptian_man", "menu_red", "ShowEffect", LM.Get("overpopulation_warning_title"));

            // tutorial
            if (!GC.Events["globals"].Get<bool>("is_first_limit_reached") && GC.Events["globals"].Get<bool>("tutorial_mode"))
            {
                // flag
                GC.Events["globals"].Set("is_first_limit_reached", true);

                // The dialog opens by itself only the first time the limit is reached in tutorial
                // mode; otherwise the player opens it from the effect.
                ShowEffect();
            }
        }

        // Effect
        public void ShowEffect()
        {
            UI.CreateDialog(this, LM.Get("overpopulation_warning_title"), LM.Get("overpopulation_warning_text"), "village_egyptian", "top");
            UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        // Help
        public void ShowHelp()
        {
            UI.CreateDialog(this, LM.Get("overpopulation_warning_help_title"), LM.Get("overpopulation_warning_help_text"), "village_egyptian", "top");
            bool locked = !FindTarget();
            string target = (locked) ?
                LM.Get("lack_of_luxury_warning_help_target_locked") :
                LM.Get("overpopulation_warning_help_target_tooltip");
            // When FindTarget finds no cell, the target button is shown locked with the locked
            // tooltip.
            UI.AddButton(LM.Get("overpopulation_warning_help_target_text"), target, "ShowTarget", true, locked);
            UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowEffect");
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        bool FindTarget()
        {
            // First explored cell without a society whose improvements task has the houses or
            // advanced planning ability activated; null when none match.
            _target = GC.City.Cells.Values
                .FirstOrDefault(x =>
                    x.IsExplored &&
                    !x.HasSociety &&
                    x.HasTask("task_improvements_name") &&
                    x.FindTask("task_improvements_name").ActivatedAbilities.Any(y =>
                        y.Name == "ability_houses_name" ||
                        y.Name == "ability_advanced_planning_name"
                    )
                )?.ID;

            return _target != null;
        }

        public void ShowTarget()
        {
            // _target is set by the last FindTarget call in ShowHelp; when it is null the camera
            // stays put.
            if (_target != null)
                UI.MoveCameraTo(GC.GetCell(_target));
        }

        void RunEnd()
        {
            UI.DeleteEffect(this);
        }
    }
}
