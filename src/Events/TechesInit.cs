/*
 * This fills in each listed technology's localized name, descriptions and bonus text, and stores
 * its bonus numbers on the tech. Each entry goes through InitializeTech, which derives the text
 * keys from the tech ID, formats the bonus values into the bonus text and writes them as Bonus1,
 * Bonus2 and so on. The mummy and micromanagement-construction game parameters change some values
 * and pick alternate text keys by postfix. GetCultureBonus derives some values from a tech's first
 * price.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Events
{
    public class TechesInit : GameEvent
    {
        public override void Begin()
        {
            bool isMummy = Global.GameParamSelected("mode_mummy");
            // The postfix is appended to the "_bonus" text key, so mummy mode reads
            // tech_tombs_bonus_mummy instead of tech_tombs_bonus.
            var modePostfix = isMummy ? "_mummy" : string.Empty;

            bool isMicromanagementConstruction = Global.GameParamSelected("micromanagement_construction");
            var macroPostfix = isMicromanagementConstruction ? "_micromanagement_construction" : string.Empty;

            InitializeTech("tech_tribe", 5.0f, 1.7f);
            InitializeTech("tech_permanent_settlements", 5.0f);
            InitializeTech("tech_agriculture", 0.8f);
            // Each ternary gives the micromanagement-construction value first and the default
            // second. Here that yields 0.5, 0.5, 0.2, 0.1 or 0.5, 0.5, 0.3, 0.2.
            InitializeTech("tech_workshops", macroPostfix,
                isMicromanagementConstruction ? 0.5f : 0.5f,
                isMicromanagementConstruction ? 0.5f : 0.5f,
                isMicromanagementConstruction ? 0.2f : 0.3f,
                isMicromanagementConstruction ? 0.1f : 0.2f);
            InitializeTech("tech_cosmetics", 1.5f);
            InitializeTech("tech_domestication_of_cats", 1.0f);
            // Mummy mode passes a second value, so this tech also gets Bonus2, and the bonus text
            // gets an extra localized tooltip formatted with 1.
            InitializeTech("tech_local_cult_development", isMummy ? new[] {1.0f, 1.0f} : new[] {1.0f});
            if (isMummy)
                GC.Techs["tech_local_cult_development"].BonusText += LM.Get("tooltip_bonus_versus_mummies", 1);
            // This is a culture-based bonus: a first price of 200 stores floor(200 × 0.05) = 10 as
            // Bonus1.
            InitializeTech("tech_multilingualism", GetCultureBonus("tech_multilingualism"));
            InitializeTech("tech_primitive_army", 1.0f, 1.0f);
            InitializeTech("tech_pig_breeding", 0.5f, 0.1f);
            InitializeTech("tech_fig_growing", macroPostfix, 0.5f, 0.1f);
            InitializeTech("tech_public_works", GetCultureBonus("tech_public_works"));

            InitializeTech("tech_copper_smelting", macroPostfix,
                isMicromanagementConstruction ? 1.0f : 1.0f,
                isMicromanagementConstruction ? 1.0f : 2.0f,
                isMicromanagementConstruction ? 1.0f : 1.0f);

            InitializeTech("tech_opulent_pottery", macroPostfix,
                isMicromanagementConstruction ? 0.5f : 0.5f,
                isMicromanagementConstruction ? 0.2f : 0.3f,
                isMicromanagementConstruction ? 0.1f : 0.2f);

            InitializeTech("tech_tombs", modePostfix,
                isMummy ? new[] {0.5f, 0.3f, 1.0f, 1.0f} : new[] {0.5f, 0.3f});
            InitializeTech("tech_proto_writing", GetCultureBonus("tech_proto_writing"));
            InitializeTech("tech_irrigation", 1.0f, 0.2f);
            InitializeTech("tech_concept_of_multiple_souls", 1.0f);
            InitializeTech("tech_chiefdoms", GetCultureBonus("tech_chiefdoms"));

            InitializeTech("tech_metalworking", macroPostfix,
                isMicromanagementConstruction ? 1.0f : 1.0f,
                isMicromanagementConstruction ? 0.2f : 0.3f,
                isMicromanagementConstruction ? 0.1f : 0.2f,
                isMicromanagementConstruction ? 1.0f : 2.0f);

            InitializeTech("tech_cult_of_dead_rulers", 1.0f);

            // The postfix argument must come before the bonus values. The int from GetCultureBonus
            // widens to float for the params array.
            InitializeTech("tech_first_laws", macroPostfix, GetCultureBonus("tech_first_laws"), 1.0f);
            InitializeTech("tech_plough", 1.0f, 0.2f);
            InitializeTech("tech_cult_of_living_rulers", 1.0f);
            InitializeTech("tech_taxes", 10.0f, 1.0f);
            InitializeTech("tech_administration", GetCultureBonus("tech_administration"));
            // Large-scale-works mode appends a line to the bonus text, matching AfterTech starting
            // endless mode for this tech.
            if (Global.GameParamSelected("micromanagement_large_scale_works"))
                GC.Techs["tech_administration"].BonusText += LM.Get("tech_administration_unlock_endless_menu_actions");
            InitializeTech("tech_mastabas", 1.0f);
            InitializeTech("tech_archaic_writing", 12.0f);
            InitializeTech("tech_slavery", 1.0f);
            InitializeTech("tech_state_cults", 1.0f);
            InitializeTech("tech_medicine", 10.0f, 10.0f);
            InitializeTech("tech_nilometer", 1.0f, 0.2f);
            InitializeTech("tech_sacred_barques", 0.2f);
            InitializeTech("tech_hieratic_writing", 16.0f);

            InitializeTech("tech_pottery_wheel", macroPostfix, isMicromanagementConstruction ? 0.2f : 0.3f,
                isMicromanagementConstruction ? 0.2f : 0.4f);
            InitializeTech("tech_state_festivals", 1.0f);

            InitializeTech("tech_glass", macroPostfix, isMicromanagementConstruction ? 0.2f : 0.3f,
                isMicromanagementConstruction ? 0.2f : 0.4f);

            InitializeTech("tech_statewide_cattle_count", 10.0f);
            InitializeTech("tech_theriocephalic_divine_images", 10.0f);
            InitializeTech("tech_nome_system", 10.0f);
            InitializeTech("tech_papyrus_paper", 18.0f);
            InitializeTech("tech_royal_statuary", 2.0f);

            // In micromanagement-construction mode, gardens store two values of 10. Their bonus
            // text is then replaced with the tech_medicine_bonus text formatted with "10", "10".
            var gardensBonusValues = isMicromanagementConstruction ? new[] {10f, 10f} : new[] {1f};
            InitializeTech("tech_gardens", gardensBonusValues);
            if (isMicromanagementConstruction)
            {
                GC.Techs["tech_gardens"].BonusText = LM.Get("tech_medicine_bonus",
                    gardensBonusValues.Select(x => x.ToString("0.#")).Cast<object>().ToArray());
            }

            InitializeTech("tech_stonework", 1.0f, 2.0f);
            InitializeTech("tech_damnatio_memoriae", 10.0f);
            InitializeTech("tech_step_pyramids", 1.0f);
            InitializeTech("tech_creation_of_literature", 20.0f);
            InitializeTech("tech_sea_trade", 50.0f);
            InitializeTech("tech_true_pyramids", 1.0f);
            InitializeTech("tech_boaters_techniques_for_pyramid_building", 10.0f);
            InitializeTech("tech_funerary_fresques", 2.0f);
            InitializeTech("tech_pyramid_builder_towns", 10.0f);
            InitializeTech("tech_autobiographies", 22.0f);
            InitializeTech("tech_mummification_procedure", 10.0f);
            InitializeTech("tech_social_elevator", 24.0f, 1.0f);
            // In sandbox or no-trials mode, this bonus text gets the endless-mode line, matching
            // AfterTech unlocking endless mode for this tech.
            if (Global.GameParamSelected("company_sandbox") || Global.GameParamSelected("company_no_trials"))
                GC.Techs["tech_social_elevator"].BonusText += LM.Get("tech_administration_unlock_endless_menu_actions");

            InitializeTech("tech_architectural_standardization", 10.0f);
            InitializeTech("tech_distant_sea_expeditions", 10.0f);
            InitializeTech("tech_hereditary_bureaucracy", 10.0f, 1.0f, 1.0f);
            InitializeTech("tech_regional_necropolises", 1.0f, 2.0f);
            InitializeTech("tech_long_distance_land_expeditions", 10.0f);
            InitializeTech("tech_magnification_of_local_authority", 10.0f, 1.0f);
            InitializeTech("tech_colonial_administration", 30.0f);
            // This uses a rate of 0.01 instead of the default 0.05, so a first price of 500 gives
            // 5.
            InitializeTech("tech_king_s_publicity", GetCultureBonus("tech_king_s_publicity", 0.01f));
            InitializeTech("tech_feudalization", 10.0f, 5.0f);
            InitializeTech("tech_genesis_of_private_property", 4.0f, 1.0f);
            // This mixes a price-derived Bonus1 with a fixed Bonus2 of 2.
            InitializeTech("tech_re_evaluation_of_life", GetCultureBonus("tech_re_evaluation_of_life", 0.01f), 2.0f);
            InitializeTech("tech_advanced_agriculture", 15.0f);
            InitializeTech("tech_future_science", 15.0f);
            InitializeTech("tech_fine_culture", 15.0f);
            InitializeTech("tech_art_of_war", 15.0f);
            InitializeTech("tech_future_laws", 15.0f);
            InitializeTech("tech_future_cults", 15.0f);
        }

        /// <summary>
        /// This is a shortcut with no text-key postfix.
        /// </summary>
        private void InitializeTech(string techId, params float[] bonuses)
        {
            InitializeTech(techId, string.Empty, bonuses);
        }

        /// <summary>
        /// The text keys are the tech ID plus _name, _short, _long, and _bonus with the postfix
        /// appended. The bonus values are passed as format arguments to the bonus text.
        /// </summary>
        private void InitializeTech(string techId, string modePostfix, params float[] bonuses)
        {
            GC.Techs[techId].Name = LM.Get(techId + "_name");
            GC.Techs[techId].ShortDescription = LM.Get(techId + "_short");
            // после того как отправили на исследование под новым тултипом - показывается "исследуется", а это важная инфа
            if (GC.Techs[techId].Level < 1)
                GC.Techs[techId].LongDescription = LM.Get(techId + "_long");
            // Each value is formatted with "0.#", so 5.0 shows as "5" and 1.7 as "1.7". The stored
            // numbers keep full precision.
            GC.Techs[techId].BonusText = LM.Get(techId + "_bonus" + modePostfix,
                bonuses.Select(x => x.ToString("0.#")).Cast<object>().ToArray());

            // These keys share their names with the public techId and Bonus1, Bonus2 fields
            // declared on the TechEvent subclasses.
            GC.Techs[techId].Set("techId", techId);

            // Array position i becomes Bonus(i+1): ("tech_tribe", 5.0, 1.7) stores Bonus1 = 5 and
            // Bonus2 = 1.7.
            for (int i = 0; i < bonuses.Length; i++)
                GC.Techs[techId].Set("Bonus" + (i + 1), bonuses[i]);
        }

        private int GetCultureBonus(string techId, float bonus = 0.05f)
        {
            // This takes the first entry of Prices, so their order decides which price counts, and
            // an empty Prices makes First throw. FloorToInt rounds down, so 199 × 0.05 = 9.95
            // gives 9.
            return Mathf.FloorToInt(GC.Techs[techId].Prices.First().Value * bonus);
        }
    }
}
