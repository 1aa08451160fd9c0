/*
 * Runs the quest in which the player unites every other society on the city map plus a few
 * generated ones into a chiefdom, offering one candidate at a time. Begin fixes the real and
 * generated targets, then GenerateNextSociety picks the next candidate, which is either a real map
 * society or one built by SocietyController. ShowDialog offers annexation by combat, integration
 * for luxury, and spirit-specific actions that weaken the candidate or cut its price. Combat
 * results come back through callbacks that advance the count and generate the next candidate. On
 * end the quest grants permanent food, production and authority bonuses, and it ends early at turn
 * 124.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Events
{
	public class QuestNewChiefdom : GameEvent
	{
		public const string Name = nameof(QuestNewChiefdom);
		/// <summary>
		/// Combat type passed to CombatController when a generated society is annexed.
		/// </summary>
		public const string BattleEvent = Consts.SocietyAttackType.ChiefdomFormation;
		/// <summary>
		/// Sum of _targetsReal and _targetsFake; IsEnded compares the combined progress against it.
		/// </summary>
		private int _targetsTotal;

		private int _targetsReal;

		private int _targetsFake;

		private string _raceId;

		private string _cultId;

		/// <summary>
		/// Candidate societies are stored by id, and the JsonIgnore properties below resolve them,
		/// so only strings are serialized.
		/// </summary>
		private string _fakeSocietyId;

		private string _realSocietyId;

		/// <summary>
		/// Chooses which of the two ids is the current candidate; GetCurrentSociety and every
		/// action branch on it.
		/// </summary>
		private bool _currentSocietyReal;

		/// <summary>
		/// Army figure last put in the annex tooltip, so Update can tell when it changed.
		/// </summary>
		private int _currentRealSocietyArmyShown;

		/// <summary>
		/// Together with _prevDebufTurn, records which candidate and turn the sandstorm debuff was
		/// last applied to.
		/// </summary>
		private string _prevDebufedSociety;

		private int _prevDebufTurn;

		private string _frescoId;

		/// <summary>
		/// Luxury price of integrating the current candidate, drawn from _costs for each new
		/// candidate and then cut by Horus and Ptah.
		/// </summary>
		private int _luxuryCost;

		/// <summary>
		/// Derived from how many counted societies are left on the map; see UpdateCurrentReal.
		/// </summary>
		private int _currentReal;

		private int _currentFake;

		private string _extraRewardText;

		/// <summary>
		/// Set by any annex attempt, win or lose; End grants QUEST_4_1 only while it stays false.
		/// </summary>
		private bool _societyAnnexed;

		/// <summary>
		/// Cults already offered, excluded when choosing a cult for a generated society so none is
		/// offered twice.
		/// </summary>
		private List<string> _usedCults = new List<string>();

		/// <summary>
		/// Food, production and authority bonuses applied permanently in AfterEnd and shown in
		/// every dialog.
		/// </summary>
		private float _foodBonus = 3f;

		private float _productionBonus = 1f;

		private float _maatBonus = 0.5f;

		private int _annexyBonus = 1;

		private int _integrateBonus = 1;

		/// <summary>
		/// Each spirit action pairs a resource cost with a percentage cut: Seth cuts army, Horus
		/// cuts luxury price, Ptah cuts both.
		/// </summary>
		private int _sethCost = 4;

		private int _sethBonus = 40;

		private int _horusCost = 4;

		private int _horusBonus = 40;

		private int _ptahCost = 10;

		private int _ptahArmyBonus = 20;

		private int _ptahCostBonus = 20;

		private readonly int[] _costs = new int[4] { 15, 20, 25, 30 };

		private readonly string[] _races = new string[3] { "egyptians", "libyan", "asian" };

		private readonly string[] _frescos = new string[3] { "village_egyptian", "village_libyan_farmers", "village_asian" };

		/// <summary>
		/// Luxury granted in End unless the quest ended by reaching turn 124.
		/// </summary>
		private int _extraReward = 60;

		[JsonIgnore]
		private SocietyContext _fakeSociety
		{
			get
			{
				// Generated societies live in GC.FakeSocieties rather than GC.Societies, so they
				// are looked up there.
				return (string.IsNullOrEmpty(_fakeSocietyId) ? null : GC.FakeSocieties[_fakeSocietyId]);
			}
			set
			{
				_fakeSocietyId = ((value != null) ? value.SocietyId : null);
			}
		}

		[JsonIgnore]
		private SocietyContext RealSociety
		{
			get
			{
				// Returns null when no real candidate is set, which GenerateFakeSociety causes by
				// clearing the id.
				return (string.IsNullOrEmpty(_realSocietyId) ? null : GC.FindSociety(_realSocietyId));
			}
			set
			{
				_realSocietyId = ((value != null) ? value.SocietyId : null);
			}
		}

		[JsonIgnore]
		private int Army
		{
			get
			{
				// Reads and writes the generated candidate, so it must not be used while the
				// current candidate is real.
				return _fakeSociety.Army;
			}
			set
			{
				_fakeSociety.Army = value;
			}
		}

		public QuestNewChiefdom()
		{
		}

		public override void Begin()
		{
			// Counts every non-removed society on the city map, the player's own excluded. The
			// filter has to match UpdateCurrentReal so that _currentReal
			// starts at zero.
			_targetsReal = GC.Societies.Values.Count((SocietyContext x) => x.IsOnCityMap && !x.PlayerSociety && !x.Remove);
			_targetsFake = UnityEngine.Random.Range(3, 4);
			// Land-difficulty bonuses add generated societies: 2 more for order, 4 more for hell.
			if (GC.Bonuses["start_land_order"].Selected)
			{
				_targetsFake += 2;
			}
			if (GC.Bonuses["start_land_hell"].Selected)
			{
				_targetsFake += 4;
			}
			_targetsTotal = _targetsReal + _targetsFake;
			// Targets must be set first, because GenerateNextSociety compares _currentReal with
			// _targetsReal and uses LastFakeLeft.
			UpdateCurrentReal();
			GenerateNextSociety();
			UI.AddEffect(this, "icon_falcon", "menu_gold", "ShowDialog", LM.Get("quest_new_chiefdom_title"), null);
			PlaySoundInQueue(EventSoundType.Popup);
			ShowDialog();
		}

		public void ShowDialog()
		{
			// IsEnded also refreshes _currentReal, so the counts shown below are current.
			if (IsEnded())
			{
				return;
			}
			// Runs before the army figure is read, so the tooltip shows the army after any
			// sandstorm debuff.
			ApplySethDebuf();
			string cultName = LocalizationManager.Get(GC.SocietyCults[_cultId].Name);
			string targetText = string.Empty;
			// The extra target line is shown only while generated societies remain to be won.
			if (_currentFake < _targetsFake)
			{
				targetText = LM.Get("quest_new_chiefdom_text_target", cultName);
			}
			UI.CreateDialog(this, LM.Get("quest_new_chiefdom_title"), LM.Get("quest_new_chiefdom_text", GC.Techs["tech_chiefdoms"].Name, _currentReal + _currentFake, _targetsTotal, _foodBonus.ToString("0.#"), _productionBonus.ToString("0.#"), _maatBonus.ToString("0.#"), targetText), _frescoId);
			UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
			string lockedHint = string.Empty;
			if (!GC.Techs["tech_chiefdoms"].Explored)
			{
				lockedHint = "\n" + LM.Get("ui_tech_requirements", LM.Get(GC.Techs["tech_chiefdoms"].Name));
			}
			if (_currentSocietyReal)
			{
				// The figure is cached so Update can refresh the tooltip only when the real
				// society's strength changes.
				_currentRealSocietyArmyShown = RealSociety.GetAttackArmyCount(true, "annexation", RealSociety.GetSocietyOriginCell());
			}
			// The annex button is disabled only while the chiefdom tech is unexplored. Real
			// candidates defend their own origin cell, while generated ones are fought at cell
			// ED03.
			UI.AddButton(LM.Get("quest_new_chiefdom_button_annexy_text"), LM.Get("quest_new_chiefdom_button_annexy_tooltip", cultName, GC.ResourcesContext["army"].Count, (!_currentSocietyReal) ? _fakeSociety.GetAttackArmyCount(true, "chiefdomFormation", GC.Egypt.Cells["ED03"]) : _currentRealSocietyArmyShown, _annexyBonus, lockedHint), "Annexy", true, !string.IsNullOrEmpty(lockedHint));
			// Integration is disabled when luxury is below the current price or the tech is
			// locked; the other spirit buttons follow the same pattern with their own cost.
			UI.AddButton2(LM.Get("quest_new_chiefdom_button_integrate_text"), LM.Get("quest_new_chiefdom_button_integrate_tooltip", cultName, _luxuryCost, _integrateBonus, lockedHint), "Integrate", true, () => GC.ResourcesContext["luxury"].Count < _luxuryCost || !string.IsNullOrEmpty(lockedHint));
			// At most one spirit action is offered, chosen by the start-spirit bonus the player
			// picked.
			if (GC.Bonuses["start_spirits_frendly"].Selected)
			{
				UI.AddButton2(LM.Get("quest_new_chiefdom_button_horus_text"), LM.Get("quest_new_chiefdom_button_horus_tooltip", _horusBonus, _horusCost, lockedHint), "Horus", true, () => GC.ResourcesContext["luxury"].Count < _horusCost || !string.IsNullOrEmpty(lockedHint));
			}
			if (GC.Bonuses["start_spirits_neutral"].Selected)
			{
				UI.AddButton2(LM.Get("quest_new_chiefdom_button_ptah_text"), LM.Get("quest_new_chiefdom_button_ptah_tooltip", _ptahArmyBonus, _ptahCostBonus, _ptahCost, lockedHint), "Ptah", true, () => GC.ResourcesContext["production"].Count < _ptahCost || !string.IsNullOrEmpty(lockedHint));
			}
			if (GC.Bonuses["start_spirits_evil"].Selected)
			{
				UI.AddButton2(LM.Get("quest_new_chiefdom_button_seth_text"), LM.Get("quest_new_chiefdom_button_seth_tooltip", _sethBonus, _sethCost, lockedHint), "Seth", true, () => GC.ResourcesContext["luxury"].Count < _sethCost || !string.IsNullOrEmpty(lockedHint));
			}
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public void ShowHelp()
		{
			UI.CreateDialog(this, LM.Get("quest_new_chiefdom_help_title"), LM.Get("quest_new_chiefdom_help_text"), _frescoId);
			UI.AddButton(LM.Get("quest_meaning_text"), LM.Get("quest_meaning_tooltip"), "ShowMeaning");
			UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public void ShowMeaning()
		{
			UI.CreateDialog(this, LM.Get("quest_new_chiefdom_info_title"), LM.Get("quest_new_chiefdom_info_text"), _frescoId);
			UI.AddButton(LM.Get("quest_button_help_text"), LM.Get("quest_button_help_tooltip"), "ShowHelp");
			UI.AddButton(LM.Get("quest_new_society_button_back_text"), LM.Get("quest_new_society_button_back_tooltip"), "ShowDialog");
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public void Seth()
		{
			GC.ResourcesContext["luxury"].Count -= _sethCost;
			SocietyContext currentSociety = GetCurrentSociety();
			// Example: army 50 with _sethBonus 40 loses floor(50 * 0.4) = 20, leaving 30. Repeated
			// use compounds, since each cut is taken from the reduced army.
			currentSociety.Army -= Mathf.FloorToInt((float)currentSociety.Army * 0.01f * (float)_sethBonus);
			ShowDialog();
		}

		public void Horus()
		{
			GC.ResourcesContext["luxury"].Count -= _horusCost;
			// Example: a price of 25 loses floor(25 * 0.4) = 10, leaving 15.
			_luxuryCost -= Mathf.FloorToInt((float)_luxuryCost * 0.01f * (float)_horusBonus);
			ShowDialog();
		}

		public void Ptah()
		{
			GC.ResourcesContext["production"].Count -= _ptahCost;
			// Example: price 25 loses floor(25 * 0.2) = 5, becoming 20, and army 50 loses 10,
			// becoming 40.
			_luxuryCost -= Mathf.FloorToInt((float)_luxuryCost * 0.01f * (float)_ptahCostBonus);
			SocietyContext currentSociety = GetCurrentSociety();
			currentSociety.Army -= Mathf.FloorToInt((float)currentSociety.Army * 0.01f * (float)_ptahArmyBonus);
			ShowDialog();
		}

		public void Annexy()
		{
			// Set before the fight is known, so even a lost annexation forfeits the QUEST_4_1
			// achievement.
			_societyAnnexed = true;
			if (_currentSocietyReal)
			{
				QuestNewChiefdom locker = this;
				// The society and its cell are read now, so the queued combat fights the candidate
				// current when the button was pressed.
				SocietyContext realSociety = RealSociety;
				CellContext cell = realSociety.GetSocietyOriginCell();
				EffectQueue.Add(locker, delegate
				{
					CombatController.Instance.Initialize(locker, realSociety, cell, "annexation", delegate(CombatResult res)
					{
						OnRealSocietyCombatComplete(res, cell);
					});
				});
				return;
			}
			_fakeSociety.Army = Army;
			QuestNewChiefdom fakeLocker = this;
			CellContext formationCell = GC.Egypt.Cells["ED03"];
			// Combat is queued on EffectQueue rather than started at once; progress only moves
			// when the callback reports a result.
			EffectQueue.Add(fakeLocker, delegate
			{
				CombatController.Instance.Initialize(fakeLocker, _fakeSociety, formationCell, "chiefdomFormation", OnFakeSocietyCombatComplete, true);
			});
		}

		private void OnFakeSocietyCombatComplete(CombatResult result)
		{
			// Any result other than Victory changes nothing, so the same candidate remains and can
			// be tried again.
			if (result == CombatResult.Victory)
			{
				_currentFake += _annexyBonus;
				GenerateNextSociety();
				UI.ExecuteInQueue(ShowDialog);
			}
		}

		private void OnRealSocietyCombatComplete(CombatResult result, CellContext cell)
		{
			SocietyContext realSociety = RealSociety;
			if (result == CombatResult.Victory)
			{
				// This increment is replaced by the next UpdateCurrentReal call, which
				// GenerateNextSociety makes first. The Remove flag set below is what really counts
				// the society.
				_currentReal += _annexyBonus;
				realSociety.Remove = true;
				realSociety.JoinedByNewChiefdom = true;
				// SocietyJoined receives the society's origin cell.
				GC.RunEvent("SocietyJoined", realSociety.GetSocietyOriginCell());
				GenerateNextSociety();
				UI.ExecuteInQueue(ShowDialog);
			}
		}

		private void ApplySethDebuf()
		{
			// Applies the sandstorm debuff at most once per stored id and turn, so reopening the
			// dialog in one turn does not stack it.
			if (!(_prevDebufedSociety == _fakeSocietyId) || _prevDebufTurn != GC.Turn)
			{
				CultActionCallSandstorm cultActionCallSandstorm = GC.Events["CultActionCallSandstorm"] as CultActionCallSandstorm;
				if (cultActionCallSandstorm.IsRun)
				{
					// Only while the CultActionCallSandstorm event is running.
					cultActionCallSandstorm.DebufArmy(GetCurrentSociety());
					_prevDebufedSociety = _fakeSocietyId;
					_prevDebufTurn = GC.Turn;
				}
			}
		}

		public void Integrate()
		{
			// Pays the price shown, as reduced by any Horus or Ptah use.
			GC.ResourcesContext["luxury"].Count -= _luxuryCost;
			if (_currentSocietyReal)
			{
				_currentReal += _integrateBonus;
				SocietyContext realSociety = RealSociety;
				realSociety.Remove = true;
				realSociety.JoinedByNewChiefdom = true;
				GC.RunEvent("SocietyJoined", realSociety.GetSocietyOriginCell());
			}
			else
			{
				_currentFake += _integrateBonus;
			}
			GenerateNextSociety();
			// Queued so the next dialog appears after the current one is closed.
			UI.ExecuteInQueue(ShowDialog);
		}

		public override void Update()
		{
			if (_currentSocietyReal && !IsEnded())
			{
				// If the real candidate vanished from GC.Societies through other means, a new
				// candidate is chosen.
				if (string.IsNullOrEmpty(_realSocietyId) || !GC.Societies.ContainsKey(_realSocietyId))
				{
					GenerateNextSociety();
				}
				else if (UI.IsShowedLayoutShown(this))
				{
					int socArmyCount = RealSociety.GetAttackArmyCount(true, "annexation", RealSociety.GetSocietyOriginCell());
					if (socArmyCount != _currentRealSocietyArmyShown)
					{
						string cultName = LocalizationManager.Get(GC.SocietyCults[_cultId].Name);
						string annexTooltip = LM.Get("quest_new_chiefdom_button_annexy_tooltip", cultName, GC.ResourcesContext["army"].Count, socArmyCount, _annexyBonus, string.Empty);
						// Index 1 is the annex button, added right after the help button in
						// ShowDialog. Unlike ShowDialog, this text carries no tech hint.
						UI.SetButtonTooltip(1, annexTooltip);
					}
				}
			}
		}

		public override bool IsEnded()
		{
			UpdateCurrentReal();
			// Turn 124 ends the quest whatever the progress; End and AfterEnd check the same turn
			// to choose the forced outcome.
			return _currentReal + _currentFake >= _targetsTotal || GC.Turn == 124;
		}

		public override void End()
		{
			if (!_societyAnnexed)
			{
				// QUEST_4_1 is granted when no annexation was ever tried, QUEST_4_2 when the
				// EgyptUnionTrial event never ran.
				RewardAchieve("QUEST_4_1");
			}
			if (!GC.Events["EgyptUnionTrial"].WasRun)
			{
				RewardAchieve("QUEST_4_2");
			}
			_extraRewardText = string.Empty;
			if (GC.Turn == 124)
			{
				// In the forced ending the remaining societies are removed instead of joined, and
				// no extra luxury is given.
				RemoveAllSocietiesFromCityMap();
				PlaySoundInQueue(EventSoundType.Popup);
				UI.ShowDialog(LM.Get("quest_new_capital_prepare_title"), LM.Get("quest_new_capital_prepare_text"), "pharaoh_speak");
			}
			else
			{
				GC.ResourcesContext["luxury"].Count += _extraReward;
				_extraRewardText = LM.Get("quest_new_chiefdom_extra_reward", _extraReward);
			}
			// AfterEnd runs through the queue, after the dialogs above.
			UI.ExecuteInQueue("AfterEnd");
		}

		private void RemoveAllSocietiesFromCityMap()
		{
			// The list is built first so that RemoveSociety does not alter GC.Societies while it
			// is being enumerated.
			List<SocietyContext> societiesToRemove = (from s in GC.Societies.Values
				where s.IsOnCityMap && !s.PlayerSociety
				select s).ToList();
			foreach (SocietyContext society in societiesToRemove)
			{
				SocietyController.Instance.RemoveSociety(society.SocietyId);
			}
		}

		public void AfterEnd()
		{
			// Bonuses are registered under this quest, and apply whichever way it ended.
			Global.AbsolutBonusSet(this, "food", _foodBonus);
			Global.AbsolutBonusSet(this, "production", _productionBonus);
			Global.AbsolutBonusSet(this, "authority", _maatBonus);
			string resultText;
			if (GC.Turn == 124)
			{
				resultText = LM.Get("quest_new_chiefdom_result_text_auto", _foodBonus.ToString("0.#"), _productionBonus.ToString("0.#"), _maatBonus.ToString("0.#"));
			}
			else
			{
				resultText = LM.Get("quest_new_chiefdom_result_text", _foodBonus.ToString("0.#"), _productionBonus.ToString("0.#"), _maatBonus.ToString("0.#"), _extraRewardText);
			}
			PlaySoundInQueue(EventSoundType.Positive);
			UI.CreateDialog(this, LM.Get("quest_new_chiefdom_result_title"), resultText, "happy-4");
			UI.AddCloseButton();
			UI.ShowDialog();
			// Reveals the rest of the city map only if some cell is still unexplored, so the
			// dialog in ExploreAll is skipped otherwise.
			if (GC.City.Cells.Values.Any((CellContext x) => !x.IsExplored))
			{
				UI.ExecuteInQueue("ExploreAll");
			}
			GC.RunEvent("UniteHierakonpolis");
			// With the no-trials game setting, the NewKingdom event is started right away and
			// marked as triggered by cheat.
			if (Global.GameParamSelected("company_no_trials"))
			{
				(GC.Events["NewKingdom"] as NewKingdom).ByCheat = true;
				GC.RunEvent("NewKingdom");
			}
		}

		public void ExploreAll()
		{
			CellContext[] unexploredCells = GC.City.Cells.Values.Where((CellContext x) => !x.IsExplored).ToArray();
			foreach (CellContext cellContext in unexploredCells)
			{
				cellContext.IsExplored = true;
				cellContext.IsVisible = true;
				// Any pending explore task on the cell is cancelled, since the cell is now
				// explored.
				cellContext.CancelTask(cellContext.FindTask("task_explore"));
				cellContext.UpdateProductivity();
				cellContext.NotifySubscribers();
			}
			PlaySoundInQueue(EventSoundType.Positive);
			UI.CreateDialog(this, LM.Get("quest_new_chiefdom_explored_title"), LM.Get("quest_new_chiefdom_explored_text"), "exploring");
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		private void GenerateNextSociety()
		{
			UpdateCurrentReal();
			// Once all real societies are counted, only generated ones remain to be offered.
			if (_currentReal == _targetsReal)
			{
				GenerateFakeSociety();
			}
			else if (LastFakeLeft() || UnityEngine.Random.value > 0.5f)
			{
				GenerateRealSociety();
			}
			else
			{
				GenerateFakeSociety();
			}
		}

		private void GenerateRealSociety()
		{
			SocietyContext societyContext = (from x in GC.Societies.Values
				where x.IsOnCityMap && !x.PlayerSociety && !x.Remove
				select x).ToList().RandomElement();
			RealSociety = societyContext;
			_luxuryCost = _costs.RandomElement();
			CellContext societyOriginCell = societyContext.GetSocietyOriginCell();
			if (!societyOriginCell.IsExplored)
			{
				// The candidate's origin cell is revealed so the player can see it.
				societyOriginCell.Explore();
			}
			_cultId = societyContext.CultId;
			_frescoId = societyContext.FrescoId;
			_usedCults.Add(_cultId);
			_currentSocietyReal = true;
		}

		private void GenerateFakeSociety()
		{
			int raceIndex = UnityEngine.Random.Range(0, 3);
			_raceId = _races[raceIndex];
			_frescoId = _frescos[raceIndex];
			string[] excludedCults = (from x in GC.Societies.Values
				where x.IsOnCityMap
				select x.CultId).Union(_usedCults).ToArray();
			_cultId = SocietyController.Instance.GetRandomCult(excludedCults).Cult.ID;
			_usedCults.Add(_cultId);
			// The last generated society gets a 1.25 to 1.5 times army multiplier.
			float armyMultiplier = ((!LastFakeLeft()) ? 1f : UnityEngine.Random.Range(1.25f, 1.5f));
			// Integer Random.Range excludes its upper bound, so the base army is 36 to 84.
			// Example: base 60 with multiplier 1.4 gives floor(84) = 84.
			int army = Mathf.FloorToInt((float)UnityEngine.Random.Range(36, 85) * armyMultiplier);
			_luxuryCost = _costs.RandomElement();
			_fakeSociety = SocietyController.Instance.GenerateFakeSociety(_raceId, _cultId, army);
			_currentSocietyReal = false;
			// Clearing the real id keeps GetCurrentSociety and Update from acting on the old real
			// candidate.
			RealSociety = null;
		}

		private bool LastFakeLeft()
		{
			// True only when exactly one generated society remains to be won.
			return _targetsFake - _currentFake == 1;
		}

		public SocietyContext GetCurrentFakeSociety()
		{
			return _fakeSociety;
		}

		private void UpdateCurrentReal()
		{
			// Progress is counted as how many originally counted societies are no longer on the
			// map, whether removed by this quest or otherwise. Example: 4 targets with 3 left
			// gives 1.
			_currentReal = _targetsReal - GC.Societies.Values.Count((SocietyContext x) => x.IsOnCityMap && !x.PlayerSociety && !x.Remove);
		}

		public SocietyContext GetCurrentSociety()
		{
			return (!_currentSocietyReal) ? _fakeSociety : RealSociety;
		}
	}
}
