/*
 * A sea raid. Begin sizes a raiding army from the turn and wraps it in a generated fake society.
 * It also sets the bribe price and the number of workers at risk, then shows a countdown dialog.
 * Bribe trades luxury for a smaller raider army and a dearer next bribe. When the event ends, a
 * combat at cell ED03 is queued. Any result other than Win cuts stored resources by _debuff
 * percent, removes workers and adds a rob task to a controlled society cell.
 */
using Newtonsoft.Json;
using System.Linq;
using UnityEngine;
using System;

namespace Events
{
	public class SeaRaiders : GameEvent
    {
        private int _debuff = 30;
        private int _army;
        private int _bribeCost;
        private int _workers;
        private int _bribeBonus = 10;
        private int _bribeCostIncrement = 10;
        /// <summary>
        /// Only the ID is kept. FakeSociety resolves it in GC.FakeSocieties and gives null when it
        /// is missing.
        /// </summary>
        private string _fakeSocietyId;

        public SeaRaiders()
        {
        }

        [JsonIgnore]
        private SocietyContext FakeSociety
        {
            get {
                return string.IsNullOrEmpty(_fakeSocietyId) || !GC.FakeSocieties.ContainsKey(_fakeSocietyId) ?
                    null : GC.FakeSocieties[_fakeSocietyId];
            }
            set { _fakeSocietyId = (value != null) ? value.SocietyId : null; }
        }

        public override void Begin()
        {
            Global.GlobalsEvent.SeaRaidsCount++;

            // For example, at turn 400 the base is 1000 + 100 * 30 = 4000, then randomized to
            // between 3200 and 4800.
            _army = 1000 + (GC.Turn - 300) * 30;
            _army = Mathf.FloorToInt(UnityEngine.Random.Range(0.8f * _army, 1.2f * _army));

            FakeSociety = SocietyController.Instance.GenerateFakeSociety("seapeople", "sea_people", _army);

            // For the first raid with an army of 4000, the price is 10 * 1 + 4000 / 25 = 170
            // luxury.
            _bribeCost = 10 * Global.GlobalsEvent.SeaRaidsCount + _army / 25;
            // At turn 400 this is max(1, 5) plus the raids lost so far, never more than the
            // population.
            _workers = Mathf.Min(GC.Population, Mathf.Max(1, GC.Turn / 75) + Global.GlobalsEvent.SeaRaidsLost);

			UI.AddEffect(this, "icon_water", "menu_red", "ShowDialog", LM.Get("event_searaid_title"));
            PlaySoundInQueue(EventSoundType.Popup);
            ShowDialog();
        }

        public void ShowDialog()
        {
            UI.CreateDialog(this, LM.Get("event_searaid_title")
                , LM.Get("event_searaid_text", GC.ResourcesContext["army"].Count, GetAttackArmyCount(), GetDebuffText(), Duration)
                , "seapeople_sail", "top", string.Empty);

            UI.AddButton2(LM.Get("event_searaid_bribe_text")
                , LM.Get("event_searaid_bribe_tooltip", _bribeBonus, _bribeCost)
                , "Bribe", false, () => GC.ResourcesContext["luxury"].Count < _bribeCost);
            UI.AddCloseButton();
            UI.ShowDialog();
        }

        private void UpdateProgress()
        {
			UI.SetTextForShownDialog(LM.Get("event_searaid_text", GC.ResourcesContext["army"].Count, GetAttackArmyCount(), GetDebuffText(), Duration));
        	UI.SetButtonTooltip(0, LM.Get("event_searaid_bribe_tooltip", _bribeBonus, _bribeCost));
        	UI.SetButtonLocked(0, GC.ResourcesContext["luxury"].Count < _bribeCost);
        }

        public string GetDebuffText()
        {
            return LocalizationManager.Get("event_searaid_debuff_text", _debuff, _workers);
        }

        public void Bribe()
        {
            GC.ResourcesContext["luxury"].Count -= _bribeCost;
            // Each bribe raises the next price by 10% and cuts the army by 10%, both floored; for
            // example, 170 becomes 187.
            _bribeCost = Mathf.FloorToInt((1f + 0.01f * _bribeCostIncrement) * _bribeCost);
            FakeSociety.Army = Mathf.FloorToInt((1f - 0.01f * _bribeBonus) * FakeSociety.Army);
            UpdateProgress();
        }

        public override void Step()
        {
            Duration--;
        }

        public override void End()
        {
			UI.DeleteEffect(this);
            var owner = this;
            var cell = GC.Egypt.Cells["ED03"];
            // The combat starts through EffectQueue, and its callback applies the penalties.
            EffectQueue.Add(owner, delegate { CombatController.Instance.Initialize(owner, FakeSociety, cell, "seaPeopleRaid", OnCombatComplete, true); });
        }

        private void OnCombatComplete(CombatResult result)
        {
            if (result != CombatResult.Win)
            {
                // With _debuff at 30, each stock is multiplied by 0.7.
                GC.ResourcesContext["food"].Count *= 1f - 0.01f * _debuff;
                GC.ResourcesContext["production"].Count *= 1f - 0.01f * _debuff;
                GC.ResourcesContext["luxury"].Count *= 1f - 0.01f * _debuff;
                GC.Population -= _workers;
                // Only the first matching cell gets the rob task. If none matches, only the
                // resource and worker losses apply.
                var c = GC.Egypt.Cells.Values.FirstOrDefault(c1 => c1.IsExplored && c1.HasSociety && c1.SocietyContext.ControlType == SocietyControlType.Controlled && !c1.HasTask("task_despoile_name"));
                if (c != null)
                {
                    var randomCriminals = GameContext.Current.GetEvent<RandomCriminals>();
                    randomCriminals.AddRobTask(c, false, true, false);
                }
                Global.GlobalsEvent.SeaRaidsLost++;
            }
        }

        private int GetAttackArmyCount()
        {
            return FakeSociety.GetAttackArmyCount(false, "seaPeopleRaid", GC.Egypt.Cells["ED03"]);
        }
    }
}
