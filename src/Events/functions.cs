/*
 * Holds worker hiring and dismissal, the worker price formulas and a dynasty lookup. AddWorker
 * prices a hire with WorkerFoodCost and WorkerLuxuryCost and pays only when both food and luxury
 * cover it. The hire raises GC.Population, so the next food price rises by 0.5 per worker at
 * modifier 1. In endless mode each hire also raises EndlessModeWorkersCreated, which the food
 * formula adds in too. IsEnded always returns false.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Events
{
    public class Functions : GameEventWithUtils
    {
        public Functions()
        {
        }

        public override bool IsEnded()
        {
            return false;
        }

        /// <summary>
        /// The floor of 10 is applied after both modifiers. Outside endless mode, population 20
        /// with both modifiers at 1 gives 20 * 0.5 - 0.5 + 10 = 19.5; population 0 gives 9.5,
        /// raised to 10.
        /// </summary>
        public float WorkerFoodCost()
        {
            if (Global.EndlessModeEnabled)
            {
                // Adds the endless-mode hire count to the base before the modifiers; population 20
                // with 4 such hires gives 10 + 10 - 0.5 + 4 = 23.5 at modifier 1.
                return Mathf.Max(10f, 
                    (10f + 0.5f * GC.Population - 0.5f + 
                     Global.GlobalsEvent.EndlessModeWorkersCreated) * 
                    GC.Events["Globals"].Get<float>("workersdDiscountMod") * 
                    GC.Events["globals"].Get<float>("WorkersFoodDiscountMod"));
            }
            
            return Mathf.Max(10f, 
                (float) ((double) GC.Population * 0.5 - 0.5 + 10.0) * 
                GC.Events["Globals"].Get<float>("workersdDiscountMod") * 
                GC.Events["globals"].Get<float>("WorkersFoodDiscountMod"));
        }

        public float WorkerLuxuryCost()
        {
            // A flat 1 scaled only by workersdDiscountMod, so it does not grow with population.
            return (float) (1.0 * 
                            (double) GC.Events["Globals"].Get<float>("workersdDiscountMod"));
        }

        public void AddWorker()
        {
            // Both prices are read once up front; the population increase below only affects the
            // next call.
            var foodCost = this.WorkerFoodCost();
            var luxuryCost = this.WorkerLuxuryCost();
            
            // There is no partial payment: if either resource is short, nothing changes and no
            // sound plays.
            if ((double) GC.ResourcesContext["food"].Count >= (double) foodCost && 
                (double) GC.ResourcesContext["luxury"].Count >= (double) luxuryCost)
            {
                GC.ResourcesContext["food"].Count -= foodCost;
                GC.ResourcesContext["luxury"].Count -= luxuryCost;
                GC.Population = GC.Population + 1;
                SS.Play("order_invite_click6");
                Global.GlobalsEvent.WorkerCreated = true;
                // Each hire in endless mode raises the next price.
                if (Global.EndlessModeEnabled)
                    ++Global.GlobalsEvent.EndlessModeWorkersCreated;
            }
        }

        public void KillWorker()
        {
            // Population never goes below 0 here; at 0 the call does nothing.
            if (GC.Population <= 0)
                return;
            GC.Population = GC.Population - 1;
        }

        public void AddWarrior()
        {
        }

        public void KillWarrior()
        {
        }

        public void AutokSaveDoneNotification()
        {
        }

        public void AutokSaveDoneDialog()
        {
        }

        public void QuickSaveDoneNotification()
        {
        }

        public void QuickSaveDoneDialog()
        {
        }

        public int GetCurrentDynasty()
        {
            // Tests from EighthDynasty down and returns for the first event that is running; e.g.
            // SecondDynasty running while ThirdDynasty is not gives 3. The result is 1 if only
            // ProtoDynasty runs and 0 if none do.
            if (GC.Events["EighthDynasty"].IsRun)
                return 9;
            if (GC.Events["SeventhDynasty"].IsRun)
                return 8;
            if (GC.Events["SixthDynasty"].IsRun)
                return 7;
            if (GC.Events["FifthDynasty"].IsRun)
                return 6;
            if (GC.Events["ForthDynasty"].IsRun)
                return 5;
            if (GC.Events["ThirdDynasty"].IsRun)
                return 4;
            if (GC.Events["SecondDynasty"].IsRun)
                return 3;
            if (GC.Events["FirstDynasty"].IsRun)
                return 2;
            
            return !GC.Events["ProtoDynasty"].IsRun ? 0 : 1;
        }
    }
}
