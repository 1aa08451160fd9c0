/*
 * These are concrete technology events, one class per tech. Each overrides Research, which
 * TechEvent.End runs outside info-only mode. Six of them multiply a per-tech production buff on
 * one resource. The others add an absolute resource bonus through Global or change wonder
 * discount, expedition, exploration, cult, population and decentralization values. Every Research
 * then posts an explored notification, plays the purchase sound and calls AfterTech, so
 * tech-specific follow-ups run after the bonus. The BonusN fields share their names with the keys
 * TechesInit sets.
 */
using System;
using UnityEngine;

namespace Events
{
    public class TechAdvancedAgriculture : TechEvent
    {
        /// <summary>
        /// Bonus1 is read as a percentage increase of the food production buff.
        /// </summary>
        public float Bonus1;

        public TechAdvancedAgriculture()
        {
        }

        protected override void Research()
        {
            // This is get-or-create: the first Research adds a "techs" source keyed by this
            // event's ModelID to food, and later calls reuse it.
            var sourceContext = GC.ResourcesContext["food"].GetSourceById(ModelID);
            if (sourceContext == null)
            {
                GC.ResourcesContext["food"].AddSource(new Source(ModelID, "techs"));
                sourceContext = GC.ResourcesContext["food"].GetSourceById(ModelID);
            }

            // The buff is multiplied rather than set. Bonus1 = 15 multiplies it by 1.15, and a
            // second Research would compound it to 1.3225 times the original.
            sourceContext.GlobalProdBuff *= 1f + 0.01f * Bonus1;

            // This passes an empty action name, where the absolute-bonus techs below pass
            // "ShowDialog".
            UI.AddNotification(this, "icon_ankh", "menu_gray", string.Empty,
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            // AfterTech runs last, so its follow-ups come after the bonus is applied.
            AfterTech(techId);
        }
    }

    public class TechArtOfWar : TechEvent
    {
        public float Bonus1;

        public TechArtOfWar()
        {
        }

        protected override void Research()
        {
            // This uses the same get-or-create source and compounding buff as
            // TechAdvancedAgriculture, applied to the army resource.
            var sourceContext = GC.ResourcesContext["army"].GetSourceById(ModelID);
            if (sourceContext == null)
            {
                GC.ResourcesContext["army"].AddSource(new Source(ModelID, "techs"));
                sourceContext = GC.ResourcesContext["army"].GetSourceById(ModelID);
            }

            // With the 15 that TechesInit gives this tech, the army buff grows by a factor of
            // 1.15.
            sourceContext.GlobalProdBuff *= 1f + 0.01f * Bonus1;

            UI.AddNotification(this, "icon_ankh", "menu_gray", string.Empty,
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechFineCulture : TechEvent
    {
        public float Bonus1;

        public TechFineCulture()
        {
        }

        protected override void Research()
        {
            // This uses the same pattern, on the luxury resource.
            var sourceContext = GC.ResourcesContext["luxury"].GetSourceById(ModelID);
            if (sourceContext == null)
            {
                GC.ResourcesContext["luxury"].AddSource(new Source(ModelID, "techs"));
                sourceContext = GC.ResourcesContext["luxury"].GetSourceById(ModelID);
            }

            sourceContext.GlobalProdBuff *= 1f + 0.01f * Bonus1;

            UI.AddNotification(this, "icon_ankh", "menu_gray", string.Empty,
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechFutureCults : TechEvent
    {
        public float Bonus1;

        public TechFutureCults()
        {
        }

        protected override void Research()
        {
            // This uses the same pattern, on the authority resource.
            var sourceContext = GC.ResourcesContext["authority"].GetSourceById(ModelID);
            if (sourceContext == null)
            {
                GC.ResourcesContext["authority"].AddSource(new Source(ModelID, "techs"));
                sourceContext = GC.ResourcesContext["authority"].GetSourceById(ModelID);
            }

            sourceContext.GlobalProdBuff *= 1f + 0.01f * Bonus1;

            UI.AddNotification(this, "icon_ankh", "menu_gray", string.Empty,
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechFutureLaws : TechEvent
    {
        public float Bonus1;

        public TechFutureLaws()
        {
        }

        protected override void Research()
        {
            // This uses the same pattern, on the culture resource.
            var sourceContext = GC.ResourcesContext["culture"].GetSourceById(ModelID);
            if (sourceContext == null)
            {
                GC.ResourcesContext["culture"].AddSource(new Source(ModelID, "techs"));
                sourceContext = GC.ResourcesContext["culture"].GetSourceById(ModelID);
            }

            sourceContext.GlobalProdBuff *= 1f + 0.01f * Bonus1;

            UI.AddNotification(this, "icon_ankh", "menu_gray", string.Empty,
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechFutureScience : TechEvent
    {
        public float Bonus1;

        public TechFutureScience()
        {
        }

        protected override void Research()
        {
            // This uses the same pattern, on the production resource.
            var sourceContext = GC.ResourcesContext["production"].GetSourceById(ModelID);
            if (sourceContext == null)
            {
                GC.ResourcesContext["production"].AddSource(new Source(ModelID, "techs"));
                sourceContext = GC.ResourcesContext["production"].GetSourceById(ModelID);
            }

            sourceContext.GlobalProdBuff *= 1f + 0.01f * Bonus1;

            UI.AddNotification(this, "icon_ankh", "menu_gray", string.Empty,
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechAdministration : TechEvent
    {
        public float Bonus1;

        public TechAdministration()
        {
        }

        protected override void Research()
        {
            // The value goes to Global's absolute-bonus helper for culture, with this event as the
            // owner, instead of a percentage multiplier. Bonus1 comes from GetCultureBonus: 5% of
            // the tech's first price, floored.
            Global.AddAbsoluteBonusFromTech(this, "culture", Bonus1);

            // The "ShowDialog" action name matches TechEvent.ShowDialog, the method that shows
            // this tech's explored dialog.
            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            // For this tech, AfterTech creates two wonder tasks in sandbox mode and starts endless
            // mode when large-scale works is selected.
            AfterTech(techId);
        }
    }

    public class TechAgriculture : TechEvent
    {
        public float Bonus1;

        public TechAgriculture()
        {
        }

        protected override void Research()
        {
            // This is an absolute food bonus, for which TechesInit gives this tech 0.8. AfterTech
            // also marks the tutorial step.
            Global.AddAbsoluteBonusFromTech(this, "food", Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechArchaicWriting : TechEvent
    {
        public float Bonus1;

        public TechArchaicWriting()
        {
        }

        protected override void Research()
        {
            // This is an absolute culture bonus through the same helper as TechAdministration,
            // with a fixed 12 from TechesInit.
            Global.AddAbsoluteBonusFromTech(this, "culture", Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechArchitecturalStandardization : TechEvent
    {
        public float Bonus1;

        public TechArchitecturalStandardization()
        {
        }

        protected override void Research()
        {
            // Bonus1 goes to the global wonder discount modifier, the same call
            // TechBoatersTechniquesForPyramidBuilding uses.
            Global.AddWonderDiscountModifier(Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechAutobiographies : TechEvent
    {
        public float Bonus1;

        public TechAutobiographies()
        {
        }

        protected override void Research()
        {
            // This is an absolute culture bonus, with TechesInit giving 22.
            Global.AddAbsoluteBonusFromTech(this, "culture", Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechBoatersTechniquesForPyramidBuilding : TechEvent
    {
        public float Bonus1;

        public TechBoatersTechniquesForPyramidBuilding()
        {
        }

        protected override void Research()
        {
            // This uses the same wonder discount call as TechArchitecturalStandardization, with
            // TechesInit giving 10.
            Global.AddWonderDiscountModifier(Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechChiefdoms : TechEvent
    {
        public float Bonus1;

        public TechChiefdoms()
        {
        }

        protected override void Research()
        {
            // This is an absolute culture bonus whose Bonus1 comes from GetCultureBonus, like
            // TechAdministration.
            Global.AddAbsoluteBonusFromTech(this, "culture", Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
            // The refresh of every society's cells runs after AfterTech.
            SocietyController.Instance.UpdateAllSocietiesCells();
            // Only in endless mode does this tech also start the RandomDynasty event.
            if (Global.EndlessModeEnabled)
            {
                GC.RunEvent("RandomDynasty");
            }
        }
    }

    public class TechColonialAdministration : TechEvent
    {
        public float Bonus1;

        public TechColonialAdministration()
        {
        }

        protected override void Research()
        {
            // This compounds the expedition modifier: Bonus1 = 30 multiplies it by 1.3, and each
            // further Research multiplies again.
            Global.GlobalsEvent.ExpeditionBonusModifier *= 1f + 0.01f * Bonus1;

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechConceptOfMultipleSouls : TechEvent
    {
        public float Bonus1;

        public TechConceptOfMultipleSouls()
        {
        }

        protected override void Research()
        {
            // This is an absolute authority bonus, with TechesInit giving 1.
            Global.AddAbsoluteBonusFromTech(this, "authority", Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechCopperSmelting : TechEvent
    {
        public float Bonus1;
        public float Bonus2;
        public float Bonus3;

        public TechCopperSmelting()
        {
        }

        protected override void Research()
        {
            // This tech has three effects: Bonus1 goes to production, Bonus2 to the army bonus of
            // "barraks" improvements, and Bonus3 to the population limit.
            Global.AddAbsoluteBonusFromTech(this, "production", Bonus1);
            GC.AddImprovementBonusModifier("barraks", "army", Bonus2);
            // The population-limit part is skipped in micromanagement-construction mode, where
            // TechesInit also passes 1 instead of 2 as Bonus2.
            if (!Global.GameParamSelected("micromanagement_construction"))
            {
                Global.AddPopulationLimitModifierFromTeches(Bonus3);
            }

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechCosmetics : TechEvent
    {
        public float Bonus1;

        public TechCosmetics()
        {
        }

        protected override void Research()
        {
            // This is an absolute culture bonus of 1.5 from TechesInit. AfterTech also marks the
            // tutorial step for this tech.
            Global.AddAbsoluteBonusFromTech(this, "culture", Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechCreationOfLiterature : TechEvent
    {
        public float Bonus1;

        public TechCreationOfLiterature()
        {
        }

        protected override void Research()
        {
            // This is an absolute culture bonus, with TechesInit giving 20.
            Global.AddAbsoluteBonusFromTech(this, "culture", Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechCultOfDeadRulers : TechEvent
    {
        public float Bonus1;

        public TechCultOfDeadRulers()
        {
        }

        protected override void Research()
        {
            // This is an absolute authority bonus, with TechesInit giving 1.
            Global.AddAbsoluteBonusFromTech(this, "authority", Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechCultOfLivingRulers : TechEvent
    {
        public float Bonus1;

        public TechCultOfLivingRulers()
        {
        }

        protected override void Research()
        {
            // This is the same authority bonus as TechCultOfDeadRulers.
            Global.AddAbsoluteBonusFromTech(this, "authority", Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechDamnatioMemoriae : TechEvent
    {
        public float Bonus1;

        public TechDamnatioMemoriae()
        {
        }

        protected override void Research()
        {
            // This subtracts Bonus1 from the additive worship-discount modifier of every cult in
            // GC.Cults, so Bonus1 = 10 lowers each one by 10.
            foreach (var cult in GC.Cults)
                cult.Value.WorshipDiscount.AddModifier -= Bonus1;

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechDistantSeaExpeditions : TechEvent
    {
        public float Bonus1;

        public TechDistantSeaExpeditions()
        {
        }

        protected override void Research()
        {
            // Bonus1 goes to the global exploration-duration modifier.
            Global.AddExploreDurationMod(Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechDomesticationOfCats : TechEvent
    {
        public float Bonus1;

        public TechDomesticationOfCats()
        {
        }

        protected override void Research()
        {
            // This is an absolute food bonus, and AfterTech also marks the tutorial step for this
            // tech.
            Global.AddAbsoluteBonusFromTech(this, "food", Bonus1);

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }

    public class TechFeudalization : TechEvent
    {
        public float Bonus1;
        public float Bonus2;

        public TechFeudalization()
        {
        }

        protected override void Research()
        {
            // Both bonuses are cast to int, dropping any fraction. Bonus2 = 5 adds 5 to
            // decentralization and Bonus1 = 10 raises PopulationLimit by 10, while 10.9 would add
            // only 10.
            GC.AddToDecentralization((int) Bonus2);
            GC.PopulationLimit += (int) Bonus1;

            UI.AddNotification(this, "icon_ankh", "menu_gray", "ShowDialog",
                LM.Get("ui_tech_explored_title") + GC.Techs[techId].Name, true);
            SS.PlayImmediately("ui_tech_buy", true);
            AfterTech(techId);
        }
    }
}
