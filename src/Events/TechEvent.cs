/*
 * This is the base class for technology events. With ShowInfoOnly set, Begin only shows the tech
 * dialog and End does nothing more. Otherwise End calls the Research hook, whose overrides apply
 * the bonus and then call AfterTech. Depending on the tech ID and the selected game parameters,
 * AfterTech sets the tutorial flag, unlocks endless mode or queues wonder construction tasks.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Events
{
    public class TechEvent : GameEvent
    {
        // TechContext техническое название задается сюда
        public string techId;
        public int bonus;

        // показывать только информацию по ним
        public bool ShowInfoOnly;

        public TechEvent()
        {
        }

        public override void Begin()
        {
            if (ShowInfoOnly)
            {
                ShowDialog();
                UI.ShowTechDialog();
            }
        }

        public void ShowDialog()
        {
            // Without a techId there is no key to look up in GC.Techs, so the method logs an error
            // and returns.
            if (string.IsNullOrEmpty(techId))
            {
                UnityEngine.Debug.LogError("Failed to ShowDialog for null techId");
                return;
            }
            var tech = GC.Techs[techId];
            // The title is the localized prefix followed by the tech name, and the image id gets
            // the "_learnt" suffix.
            UI.ShowDialog(LM.Get("ui_tech_explored_title") + tech.Name, tech.LongDescription + "\n\n" + tech.BonusText,
                tech.ImageId + "_learnt", "tech", null);
        }


        public override void End()
        {
            if (ShowInfoOnly)
                return;

            Research();
        }

        /// <summary>
        /// The default is empty, so a TechEvent without an override changes nothing when End runs.
        /// </summary>
        protected virtual void Research()
        {
        }

        protected void AfterTech(string someTechID)
        {
            // Learning any of these six techs marks the tutorial step as done in the "globals"
            // event.
            if (someTechID == "tech_workshops" || someTechID == "tech_cosmetics" ||
                someTechID == "tech_domestication_of_cats" || someTechID == "tech_local_cult_development" ||
                someTechID == "tech_primitive_army" || someTechID == "tech_public_works")
                GC.Events["globals"].Set("tutorial_tech_learnt", true);

            // In sandbox or no-trials mode, tech_social_elevator unlocks decentralization and
            // starts endless mode. In large-scale-works mode, tech_administration starts endless
            // mode instead.
            if (Global.GameParamSelected("company_sandbox") || Global.GameParamSelected("company_no_trials"))
            {
                if (someTechID == "tech_social_elevator")
                {
                    ((Decentralization) GC.Events["decentralization"]).Unlock();
                    GC.RunEvent("ActivateEndlessMode");
                }
            }

            if (Global.GameParamSelected("company_sandbox"))
            {
                if (someTechID == "tech_mastabas")
                {
                    // Each tuple pairs a cell ID (First) with a wonder ID (Second), which
                    // CreatePyramidTasks passes on in that order.
                    CreatePyramidTasks(new List<Tuple<string, string>>
                    {
                        new Tuple<string, string>("MS02", "Tomb_Aha"),
                    });
                }

                if (someTechID == "tech_administration")
                {
                    CreatePyramidTasks(new List<Tuple<string, string>>
                    {
                        new Tuple<string, string>("MH03", "white_wall"),
                        new Tuple<string, string>("MH04", "main_temple"),
                    });
                }

                if (someTechID == "tech_stonework")
                {
                    CreatePyramidTasks(new List<Tuple<string, string>>
                    {
                        new Tuple<string, string>("MS05", "great_enclosure"),
                    });
                }
            }

            if (Global.GameParamSelected("micromanagement_large_scale_works"))
            {
                if (someTechID == "tech_administration")
                    GC.RunEvent("ActivateEndlessMode");
            }
        }

        private void CreatePyramidTasks(List<Tuple<string, string>> pyramids)
        {
            foreach (var pyramid in pyramids)
            {
                CreatePyramidTask(pyramid.Second, GC.FindCell(pyramid.First));
            }
        }

        private void CreatePyramidTask(string pyramidId, CellContext targetCell)
        {
            // The camera moves only to cells the player has already explored.
            if (targetCell.IsExplored)
            {
                UI.MoveCameraTo(targetCell);
            }

            var wonder = GC.GetUserWonder(pyramidId);

            var taskTemplate = new CreateWonderTaskTemplate(wonder);

            // For an explored cell, the new task starts hidden and inactive, then a positive sound
            // plays and its icon fades in. Unexplored cells get the task without these steps.
            TaskTemplate.CreateTaskFrom(taskTemplate, targetCell, task0 =>
                {
                    if (targetCell.IsExplored)
                    {
                        task0.Visible = false;
                        task0.Activated = false;
                        PlaySoundInQueue(EventSoundType.TaskPositive, true);
                        UI.FadeInTaskIcon(targetCell, task0);
                    }
                },
                false);
        }
    }
}
