/*
 * Makes the decentralization resource a standing event. Unlock marks the resource once and hands
 * two of this class's dialog methods, by name, plus a tutorial run, to UI.ExecuteInQueue. Once the
 * resource is unlocked, each LaterStep call may start a free strategic resources expedition on a
 * random eligible cell. Every Show method builds the same kind of dialog with a close button,
 * filling its text with a value formatted "0.#", so 12.345 shows as 12.3.
 */
using System.Linq;

namespace Events
{
    public class Decentralization : GameEvent
    {
        public const float FreeImprLevel = 10f;
        public const float FreeExpeditionLevel = 1;
        public const float ArmyBuffLevel = 1;

        /// <summary>
        /// Always returns false, so this class gives the event no end condition of its own.
        /// </summary>
        public override bool IsEnded()
        {
            return false;
        }

        public void Unlock()
        {
            // The IsUnlocked guard makes repeat calls do nothing, so Count rises by one only on
            // the first unlock.
            if (!GC.ResourcesContext["decentralization"].IsUnlocked)
            {
                GC.ResourcesContext["decentralization"].Count++;
                GC.ResourcesContext["decentralization"].IsUnlocked = true;

                UI.ExecuteInQueue("ShowFreeExpedition");
                UI.ExecuteInQueue("ShowArmyBuff");
                UI.ExecuteInQueue(() => GC.RunEvent("TutorialUnlockDecentralization"));
            }
        }

        public void ShowUnlockedState()
        {
            PlaySoundInQueue(EventSoundType.Positive);
            UI.CreateDialog(this, LM.Get("decentralization_unlocked_title"), LM.Get("decentralization_unlocked_text", GC.GetImprovementCostFromDecentralization().ToString("0.#"), LM.Get("decentralization_hint")), "nobility", "top");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowFreeImprovement()
        {
            PlaySoundInQueue(EventSoundType.Positive);
            UI.CreateDialog(this, LM.Get("decentralization_free_improvement_title"), LM.Get("decentralization_free_improvement_text", GC.GetFreeImprovementChanceFromDecentralization().ToString("0.#"), LM.Get("decentralization_hint")), "nobility", "top");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowFreeExpedition()
        {
            PlaySoundInQueue(EventSoundType.Positive);
            UI.CreateDialog(this, LM.Get("decentralization_free_expedition_title"), LM.Get("decentralization_free_expedition_text", GC.GetFreeExpeditionChanceFromDecentralization().ToString("0.#"), LM.Get("decentralization_hint")), "nobility", "top");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public void ShowArmyBuff()
        {
            PlaySoundInQueue(EventSoundType.Positive);
            UI.CreateDialog(this, LM.Get("decentralization_army_buff_title"), LM.Get("decentralization_army_buff_text", GC.GetArmyBuffFromDecentralization().ToString("0.#"), LM.Get("decentralization_hint")), "nobility", "top");
            UI.AddCloseButton();
            UI.ShowDialog(false);
        }

        public override void LaterStep()
        {
            if (!GC.ResourcesContext["decentralization"].IsUnlocked)
                return;

            // The chance is a percentage scaled to 0..1. For example, 25 becomes 0.25, and the
            // expedition starts when UnityEngine.Random.value, which can return both 0 and 1, is
            // at most 0.25. The chance > 0 test keeps a zero chance from firing on a roll of
            // exactly 0.
            var chance = GC.GetFreeExpeditionChanceFromDecentralization() * 0.01f;

            if (chance > 0.0f && chance >= UnityEngine.Random.value)
            {
                // A cell qualifies when it is explored, holds a society that is not independent,
                // and has an assigned strategic resource task whose resource is explored. A cell
                // that already has an expedition task is skipped.
                var availableCells = GC.Egypt.Cells.Values
                    .Where(x => x.IsExplored && x.HasSociety && x.SocietyContext.ControlType != SocietyControlType.Independent)
                    .Where(x => x.AssignedTasks.Any(y => y.IsStrategicResource && y.StrategicResourceExplored))
                    .Where(x => !x.HasTask("StrategicResourcesExpedition"))
                    .ToArray();

                if (availableCells.Length > 0)
                {
                    var cell = availableCells.RandomElement();
                    // FreeMode is set on the expedition event just before running it; with no
                    // eligible cell, neither happens.
                    GC.Events["StrategicResourcesExpedition"].Set("FreeMode", true);
                    GC.RunEvent("StrategicResourcesExpedition", cell);
                }
            }
        }
    }
}
