/*
 * Runs a negative event that can fire at most MaxOblivionCount (3) times, counted by
 * GC.AncestorsOblivionTriggeredCounter. Begin registers an "oblivion" source under the "authority"
 * resource once. Each trigger then raises the counter, sets that source's production from the rest
 * of authority production, scales building consumption by a growing rent coefficient, and opens a
 * dialog. That dialog links to a help dialog and back. GetBonus and GetButtonTooltipText report
 * the source's current output and the figures for the next trigger.
 */
using System;
using UnityEngine;

namespace Events
{
    public class AncestorsOblivion : GameEvent
    {
        private const int MaxOblivionCount = 3;
        private const float BuildingRentModifier = 15f;

        private bool _sourceInited;

        /// <summary>
        /// Percentage rent reduction applied so far, growing by 15 on each trigger: 15, then 30,
        /// then 45.
        /// </summary>
        private float _totalRentBuff;

        /// <summary>
        /// Not serialized and looked up by ModelID on every access, so it only resolves once Begin
        /// has added the source.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        public SourceContext MaatSource
        {
            get { return GC.ResourcesContext["authority"].GetSourceById(ModelID); }
        }

        public override bool CanWeStart()
        {
            return GC.AncestorsOblivionTriggeredCounter < MaxOblivionCount;
        }

        public override void Begin()
        {
            // Repeats the CanWeStart check, so Begin never goes past the limit even when it is
            // called without that check.
            if (GC.AncestorsOblivionTriggeredCounter >= MaxOblivionCount)
            {
                return;
            }

            // The source is added only once, so later triggers reuse it instead of registering a
            // second source with the same ModelID.
            if (_sourceInited == false)
            {
                GC.ResourcesContext["authority"].AddSource(new Source(ModelID, "oblivion"));
                _sourceInited = true;
            }

            StartAncestorsOblivion();
        }

        private void StartAncestorsOblivion()
        {
            GC.AncestorsOblivionTriggeredCounter += 1;

            // Adds 2 to the cost only when neither RandomBadOmen nor GeneralWrathOfGods is
            // running.
            var additionalMaatCost = GC.Events["RandomBadOmen"].IsRun || GC.Events["GeneralWrathOfGods"].IsRun ? 0 : 2;
            // The absolute value keeps negative production from lowering the cost, e.g. production
            // of the other sources -4 with no omen gives 6.
            var maatCost = Mathf.Abs(GC.ResourcesContext["authority"].Production - MaatSource.Production) + additionalMaatCost;
            MaatSource.Production = maatCost;

            ModifyBuildingsRent();

            PlaySoundInQueue(EventSoundType.Negative, true);
            UI.AddNotification(this, "icon_maat", "menu_gray", "ShowDialog",
                               LM.Get("event_ancestors_oblivion_notification"), true);
            ShowDialog();
        }

        public void ShowDialog()
        {
            // The counter, already raised in StartAncestorsOblivion, selects the text variant,
            // from 1 to 3.
            var buffer = LM.Get("event_ancestors_oblivion_text_ancestors_group_" + GC.AncestorsOblivionTriggeredCounter);
            var modifier = GetRentModifierForText();
            UI.CreateDialog(this, LM.Get("event_ancestors_oblivion_header"),
                            LM.Get("event_ancestors_oblivion_text",
                                   buffer,
                                   GC.AncestorsOblivionTriggeredCounter,
                                   MaxOblivionCount,
                                   modifier,
                                   Global.AncestorsScoreDebuff),
                            "forefather_forgotten", "top", "");
            UI.AddButton(LM.Get("event_ancestors_oblivion_button_text"),
                         LM.Get("event_ancestors_oblivion_button_tooltip"), "ShowHelpDialog");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowHelpDialog()
        {
            UI.CreateDialog(this, LM.Get("event_ancestors_oblivion_header"), LM.Get("event_ancestors_oblivion_help_text"),
                            "chief_teaches", "top", "");
            UI.AddButton(LM.Get("event_ancestors_oblivion_help_button_text"),
                LM.Get("event_ancestors_oblivion_help_button_tooltip"), "ShowDialog");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public float GetBonus()
        {
            // Returns 0 until Begin has registered the source, so MaatSource is never read before
            // it exists.
            return _sourceInited == false ? 0f : MaatSource.Production;
        }

        public string GetButtonTooltipText()
        {
            // Shows the figures for the next trigger. With the counter at 1, it reports 2
            // remaining of 3, a 30 percent modifier and trigger number 2.
            var modifier = GetRentModifierForText() + BuildingRentModifier;
            return LM.Get("event_ancestors_oblivion_button_start_tooltip", MaxOblivionCount - GC.AncestorsOblivionTriggeredCounter, MaxOblivionCount, modifier, GC.AncestorsOblivionTriggeredCounter + 1);
        }

        private void ModifyBuildingsRent()
        {
            // Before the new total is applied, the previous coefficient is passed with false. On
            // the first trigger there is no previous coefficient, so this step is skipped.
            if (_totalRentBuff > 0)
            {
                var deltaCoef = 1f - (_totalRentBuff * 0.01f);
                GC.ChangeBuildingsConsumptions(false, deltaCoef);
            }

            _totalRentBuff += BuildingRentModifier;

            // The coefficient is 1 minus the total percent: 0.85, then 0.70, then 0.55 over three
            // triggers.
            var newCoef = 1f - (_totalRentBuff * 0.01f);
            GC.ChangeBuildingsConsumptions(true, newCoef);

            // Only the 15-point step, not the running total, is passed here on each trigger.
            Global.AddWonderRentDiscount(BuildingRentModifier);
        }

        private float GetRentModifierForText()
        {
            // Equals _totalRentBuff once each trigger has gone through ModifyBuildingsRent,
            // without reading that field.
            return BuildingRentModifier * GC.AncestorsOblivionTriggeredCounter;
        }
    }
}
