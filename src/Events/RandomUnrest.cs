/*
 * Runs a random unrest event on either city or Egypt cells: it marks an origin cell and some
 * neighbours with an unrest task and lets the player Agree, Yield or Crush through dialogs. Each
 * Step rolls percentage chances, so a riot may complete on its own or escalate into a rebellion
 * that takes workers and army, and a rebellion may complete or turn into a rebel society. The
 * choices, the step rolls and the combat callback only set outcome flags; IsEnded reads them and
 * End applies the consequences of whichever flags are set. CanWeStart must run before Begin
 * because it fills the target cell list that Begin draws from.
 */
namespace Events
{
	using System.Linq;
	using System.Collections;
	using System.Collections.Generic;
	using Newtonsoft.Json;
	using UnityEngine;

	public class RandomUnrest : GameEvent
	{
		/// <summary>
		/// Filled by CanWeStart with cells from one side only, city or Egypt; Begin reads its first
		/// element and picks the origin from it, so it must be non-empty by then.
		/// </summary>
		private string[] _targetCells;
		/// <summary>
		/// Origin cell first, then any adjacent target cells; task placement and removal, worker
		/// removal at escalation and every outcome in End walk this list.
		/// </summary>
		private List<string> _effectedCells;

		/// <summary>
		/// One-shot override of the unrest kind: Begin uses it when non-empty and then sets it back
		/// to null, so it affects a single run.
		/// </summary>
		public string UnrestType;
		private string _unrestType;

		private float _riotDebuff = 0.2f;
		/// <summary>
		/// Riot and rebellion chances are percentages compared with Global.Random(0, 101) in Step;
		/// Begin resets them, so Agree bonuses never carry over between runs.
		/// </summary>
		private int _riotExtendedChances = 10;
		private int _riotCompletedChances = 3;
		private int _riotCompletedBonusFromAgree = 3;
		/// <summary>
		/// Luxury price of Agree, set in Begin to half the worker food cost, floored.
		/// </summary>
		private float _agreeRiotCost;
		/// <summary>
		/// Size of the Yield penalty, set in Begin; End reads it as a productivity modifier, a
		/// culture or authority consumption, or an authority price, depending on the unrest kind.
		/// </summary>
		private float _yieldRiotDebuff;
		private bool _riotCompleted = false;
		private bool _riotYielded = false;
		private bool _riotCrushed = false;
		/// <summary>
		/// Begin recomputes it as max(floor(0.1 * Population), 2); with a population of 57 that is
		/// 5 workers.
		/// </summary>
		private int _crushRiotWorkerCost = 2;
		/// <summary>
		/// Percentage of each affected Egypt cell's population lost when the unrest is crushed.
		/// </summary>
		private int _crushRiotPopulationCost = 30;
		private bool _rebellionCompleted = false;
		private bool _rebellionCrushed = false;
		private bool _societyCreated = false;
		private bool _isEgypt;

		/// <summary>
		/// Once true, Agree, Crush, Step and the shown dialog all take their rebellion branch.
		/// </summary>
		private bool _rebellionState = false;
		private float _rebellionDebuff = 0.9f;
		/// <summary>
		/// Both costs are percentages: of the population for rebel workers, and of the army
		/// resource for the rebel army.
		/// </summary>
		private int _rebellionBeginWorkerCost = 10;
		private float _rebellionBeginArmyCost = 30;
		private int _rebellionWorkers;
		private float _rebellionArmy;
		private int _rebellionExtendedChances = 10;
		private int _rebellionCompletedChances = 3;
		private int _rebellionCompletedBonusFromAgree = 3;
		private float _agreeRebellionCost;

		/// <summary>
		/// Only _originId is kept for serialization; the property looks the cell up through
		/// GC.GetCell on each read, and assigning null clears the id.
		/// </summary>
		[JsonIgnore]
		private CellContext _origin
		{
			get { return GC.GetCell(_originId); }
			set { _originId = value == null ? null : value.ID; }
		}
		private string _originId;

		/// <summary>
		/// Same pattern as the origin: only the society id is stored, and the society is looked up
		/// by id on each read.
		/// </summary>
		[JsonIgnore]
		private SocietyContext _rebelSociety
		{
			get { return GC.FindSociety(_rebelSocietyId); }
			set { _rebelSocietyId = value == null ? null : value.SocietyId; }
		}
		private string _rebelSocietyId;

		/// <summary>
		/// Per kind: [0] dialog text key, [1] default Yield penalty parsed in Begin, [2] penalty
		/// text key formatted with that penalty, [3] rebellion text key.
		/// </summary>
		private readonly Dictionary<string, string[]> _unrestTypes = new Dictionary<string, string[]>()
		{
			{"high_taxes", new string[] {"high_taxes_text", "10", "high_taxes_debuff", "high_taxes_rebellion_text"}},
			{"pretender", new string[] {"unrest_pretender_text", "2", "unrest_pretender_debuff", "unrest_pretender_rebellion_text"}},
			{"race_abruption", new string[] {"unrest_race_abruption_text", "0.5", "unrest_race_abruption_debuff", "unrest_race_abruption_rebellion_text"}},
			{"false_prophet", new string[] {"unrest_false_prophet_text", "2", "unrest_false_prophet_debuff", "unrest_false_prophet_rebellion_text"}},
			{"bad_king", new string[] {"unrest_false_prophet_text", "3", "unrest_false_prophet_debuff", "unrest_false_prophet_rebellion_text"}},
		};

		public RandomUnrest()
		{ }

		/// <summary>
		/// City candidates need workers and no society or a controlled one; Egypt candidates need a
		/// controlled society; both skip the home cell, unexplored cells, water cells and cells
		/// that already carry an unrest task. When both sides have candidates, one side is chosen
		/// by a coin flip.
		/// </summary>
		public override bool CanWeStart()
		{
			//*0 - city cells
			var cityTargetCells = GC.City.Cells.Values
				.Where(x => x.ID != Global.StartCell && x.IsExplored
					&& (!x.HasSociety || x.SocietyContext.ControlType == SocietyControlType.Controlled)
					&& x.WorkersCount > 0)
				.Where(x => x.CellLandscape.ID != "h_river")
				.Where(x => !x.HasTask(UnrestTaskTemplate.TaskName))
				.Select(c => c.ID)
				.ToArray();
			//*1 - egypt cells
			var egyptTargetCells = GC.Egypt.Cells.Values
				.Where(x => x.ID != Global.EgyptCell && x.IsExplored
					&& (x.HasSociety && x.SocietyContext.ControlType == SocietyControlType.Controlled))
				.Where(x => x.CellLandscape.ID != "landscape_sea")
				.Where(x => !x.HasTask(UnrestTaskTemplate.TaskName))
				.Select(c => c.ID)
				.ToArray();

			if (cityTargetCells.Length == 0 && egyptTargetCells.Length == 0)
				return false;

			if (cityTargetCells.Length > 0 && egyptTargetCells.Length > 0)
				_targetCells = Random.value > 0.5f ? cityTargetCells : egyptTargetCells;
			else
				_targetCells = cityTargetCells.Length > 0 ? cityTargetCells : egyptTargetCells;

			return true;
		}

		/// <summary>
		/// Resets every per-run flag and chance first, so a finished run leaves nothing behind for
		/// the next one on the same instance.
		/// </summary>
		public override void Begin()
		{
			_riotCompleted = false;
			_riotYielded = false;
			_riotCrushed = false;
			_riotExtendedChances = 10;
			_riotCompletedChances = 3;
			_rebellionExtendedChances = 10;
			_rebellionCompletedChances = 3;

			_rebellionState = false;
			_rebellionCompleted = false;
			_rebellionCrushed = false;

			// Floored before storing, so with a worker food cost of 7 both Agree prices become 3.
			_agreeRebellionCost = Mathf.FloorToInt(0.5f * GC.WorkerFoodCost);
			_agreeRiotCost = Mathf.FloorToInt(0.5f * GC.WorkerFoodCost);

			_societyCreated = false;
			_crushRiotWorkerCost = Mathf.Max(Mathf.FloorToInt(0.1f * GC.Population), 2);
			_unrestType = string.IsNullOrEmpty(UnrestType) ? _unrestTypes.Keys.ToArray().RandomElement() : UnrestType;
			// While either of these crisis events runs, the kind is forced to bad_king, even over
			// a set UnrestType.
			if (GC.Events["RoyalCrisisTrial"].IsRun || GC.Events["FirstIntermediatePeriod"].IsRun)
				_unrestType = "bad_king";
			UnrestType = null;
			// The side is read from the id prefix of the first target, which works because every
			// target comes from the same side.
			_isEgypt = _targetCells.First().StartsWith("E");

			int cellCount = _isEgypt
					? GC.Egypt.Cells.Values.Count(x => x.IsExplored && (x.HasSociety && x.SocietyContext.ControlType == SocietyControlType.Controlled))
					: GC.City.Cells.Values.Count(x => x.IsExplored && x.WorkersCount > 0);
			// Ten percent of the eligible cells, floored, but at least 1; 25 eligible cells give
			// 2, so the origin plus at most one neighbour.
			cellCount = Mathf.Max(1, Mathf.FloorToInt(0.1f * cellCount));

			_effectedCells = new List<string>();
			_originId = _targetCells.RandomElement();
			_effectedCells.Add(_originId);
			// Racial unrest in Egypt stays on the origin cell alone.
			if (_isEgypt && _unrestType == "race_abruption")
			{ }
			else
			{
				// Only neighbours at distance 1 that are themselves targets qualify, so every
				// affected cell meets the CanWeStart filters.
				var adjacentCells = GC.GetConnectedCells(_origin.ID, 1)
					.Where(x => _targetCells.Any(cell => cell == x.Key))
					.Select(x => GC.FindCell(x.Key))
					.Select(c => c.ID)
					.ToArray();

				if (cellCount > 1 && adjacentCells.Length > 0)
				{
					int count = Mathf.Min(adjacentCells.Length, cellCount - 1);
					_effectedCells.AddRange(adjacentCells.Take(count));
				}
			}

			AddUnrestToCells("task_unrest_text", _riotDebuff, "work_orange");

			// Starts from the table value, which high_taxes keeps; the other kinds replace it.
			// With a max Maat cult cost of 25, race_abruption gets max(1, 2) = 2, false_prophet 5
			// and bad_king 7.
			_yieldRiotDebuff = MathUtility.Parse(_unrestTypes[_unrestType][1]);
			if (_unrestType == "pretender")
				_yieldRiotDebuff = Global.GetCultureProductionByTurn();
			if (_unrestType == "race_abruption")
				_yieldRiotDebuff = Mathf.Max(1, Mathf.FloorToInt(0.1f * GC.GetMaxMaatCultCost()));
			if (_unrestType == "false_prophet")
				_yieldRiotDebuff = Mathf.FloorToInt(0.2f * GC.GetMaxMaatCultCost());
			if (_unrestType == "bad_king")
				_yieldRiotDebuff = Mathf.FloorToInt(0.3f * GC.GetMaxMaatCultCost());

			UI.ExecuteInQueue("RunDialog");
		}

		/// <summary>
		/// With moveCamera, each new task starts hidden and inactive, and is faded in with a sound
		/// after the camera pans to it; the rebellion call passes false, so its tasks are placed
		/// without any of that.
		/// </summary>
		private void AddUnrestToCells(string text, float debuff, string iconBackground, bool moveCamera = true)
		{
			foreach (var cell in _effectedCells)
			{
				CellContext target = GC.GetCell(cell);
				if (moveCamera)
					UI.MoveCameraTo(target, 1f, null);
				UnrestTaskTemplate template = new UnrestTaskTemplate(text, debuff, iconBackground);
				TaskTemplate.CreateTaskFrom(template, target, (CellTask task) => {
					if (moveCamera)
					{
						task.Visible = false;
						task.Activated = false;
						PlaySoundInQueue(EventSoundType.TaskNegative, true);
						UI.FadeInTaskIcon(target, task);
					}
				}, false);
			}
		}

		/// <summary>
		/// Adds an effect icon that reopens ShowDialog later, then starts the delayed coroutine
		/// from the UI queue so the first dialog opens after the queued camera moves.
		/// </summary>
		public void RunDialog()
		{
			UI.AddEffect(this, "icon_fist", "menu_orange", "ShowDialog", LM.Get("random_unrest_riot_title"), null);
			UI.ExecuteInQueue(() =>
			{
				CoroutineHelper.Instance.StartCoroutine(Run());
			});
		}

		private IEnumerator Run()
		{
			yield return new WaitForSeconds(0.5f);
			PlaySoundInQueue(EventSoundType.Negative, true);
			ShowDialog();
			yield return null;
		}

		/// <summary>
		/// The Agree lock is computed once when the dialog is built; Agree rebuilds the dialog, so
		/// the lock is refreshed after each spend.
		/// </summary>
		public void ShowDialog()
		{
			string unrestTypeName = LM.Get(_unrestTypes[_unrestType][0]);
			UI.CreateDialog(this, LM.Get("random_unrest_riot_title"), LM.Get("random_unrest_riot_text", unrestTypeName, _effectedCells.Count, _riotExtendedChances, _riotCompletedChances),
				"rebellion", "top", string.Empty);
			bool luxuryLock = GC.ResourcesContext["luxury"].Count < _agreeRiotCost;
			UI.AddButton(LM.Get("random_unrest_button_agree_title"), LM.Get("random_unrest_button_agree_tooltip", _riotCompletedBonusFromAgree, _agreeRiotCost), "Agree", true, luxuryLock);
			string unrestDebuffYield = LM.Get(_unrestTypes[_unrestType][2], _yieldRiotDebuff.ToString("0.#"));
			string unrestEffectYield = LM.Get("random_unrest_button_yield_riot_tooltip", unrestDebuffYield);
			UI.AddButton(LM.Get("random_unrest_button_yield_title"), LM.Get("random_unrest_button_yield_tooltip", unrestEffectYield), "Yield", true, false);
			string crushCost = _isEgypt ? LM.Get("random_unrest_button_crush_egypt_effect", _crushRiotPopulationCost) : LM.Get("random_unrest_button_crush_city_effect", _crushRiotWorkerCost);
			UI.AddButton(LM.Get("random_unrest_button_crush_title"), LM.Get("random_unrest_button_crush_tooltip", crushCost), "Crush", true, false);
			UI.AddCloseButton();
			UI.ShowDialog(false);
		}

		/// <summary>
		/// Spends luxury and raises the completion chance, then reopens the same dialog, so the
		/// player can agree again while luxury lasts.
		/// </summary>
		public void Agree()
		{
			if (_rebellionState)
			{
				GC.ResourcesContext["luxury"].Count -= _agreeRebellionCost;
				_rebellionCompletedChances += _rebellionCompletedBonusFromAgree;
				ShowRebellion();
			}
			else
			{
				GC.ResourcesContext["luxury"].Count -= _agreeRiotCost;
				_riotCompletedChances += _riotCompletedBonusFromAgree;
				ShowDialog();
			}
		}

		/// <summary>
		/// Only sets the flag; the Yield penalty is applied later in End.
		/// </summary>
		public void Yield()
		{
			_riotYielded = true;
			GC.NotifySubscribers();
		}

		/// <summary>
		/// Egypt rebels take the summed population of the affected cells, city rebels take the
		/// workers removed at escalation; the army is rounded to a whole number.
		/// </summary>
		private void CreateRebelSociety()
		{
			string templateId = _unrestType == "high_taxes" || _unrestType == "pretender" || _unrestType == "bad_king" ? "horus" : string.Empty;
			int workersCount = _isEgypt ? _effectedCells.Sum(c => GC.GetCell(c).Population) : _rebellionWorkers;
			_rebelSociety = SocietyController.Instance.CreateRebelSociety(Mathf.RoundToInt(_rebellionArmy), workersCount, _origin.ID, _isEgypt, templateId);
		}

		/// <summary>
		/// A riot is crushed at once, while a rebellion first has to be fought; the outcome then
		/// arrives through OnCombatComplete.
		/// </summary>
		public void Crush()
		{
			if (_rebellionState)
			{
				CreateRebelSociety();
				ShowCombatDialog();
			}
			else
			{
				_riotCrushed = true;
				GC.NotifySubscribers();
			}
		}

		private void ShowCombatDialog()
		{
			// A fresh GameEvent serves as the lock owner for the effect queue, camera move and
			// combat.
			var locker = new GameEvent();
			EffectQueue.Add(locker, () =>
			{
				MapDragController.Instance.LookTo(locker, _origin, 1f, null);
				CombatController.Instance.Initialize(locker, _rebelSociety, _origin, "suppressionOfTheUprising", OnCombatComplete, true);
			});
		}

		/// <summary>
		/// A win ends the event as crushed; any other result keeps the rebel society, which End
		/// then attaches to the origin.
		/// </summary>
		private void OnCombatComplete(CombatResult result)
		{
			_rebellionCrushed = result == CombatResult.PlayerWin;
			_societyCreated = result != CombatResult.PlayerWin;
			GC.NotifySubscribers();
		}

		public override bool IsEnded()
		{
			return _riotYielded || _riotCrushed || _riotCompleted
				|| _rebellionCompleted || _rebellionCrushed || _societyCreated;
		}

		/// <summary>
		/// Each step first rolls for completion and, only if that fails, rolls again for
		/// escalation; with riot chances of 3 and 10, a completion roll of 50 and an escalation
		/// roll of 7 start the rebellion.
		/// </summary>
		public override void Step()
		{
			if (_rebellionState)
			{
				if (Global.Random(0, 101) <= _rebellionCompletedChances)
				{
					_rebellionCompleted = true;
				}
				else if (Global.Random(0, 101) <= _rebellionExtendedChances)
				{
					CreateRebelSociety();
					_societyCreated = true;
				}
			}
			else
			{
				if (Global.Random(0, 101) <= _riotCompletedChances)
				{
					_riotCompleted = true;
				}
				else if (Global.Random(0, 101) <= _riotExtendedChances)
				{
					_rebellionState = true;
					// The riot icon and tasks are swapped for the rebellion versions before the
					// costs are taken.
					UI.DeleteEffect(this);
					RemoveUnrestFromCells();
					AddUnrestToCells("task_rebellion_text", _rebellionDebuff, "work_red", false);
					// With a population of 57 this is max(floor(5.7), 2) = 5 workers.
					_rebellionWorkers = Mathf.Max(Mathf.FloorToInt(0.01f * _rebellionBeginWorkerCost * GC.Population), 2);
					int count = _rebellionWorkers;
					// Removes at most one worker per affected cell, yet the population drops by
					// the full amount below.
					for (int i = 0; i < _effectedCells.Count; i++)
					{
						var cell = GC.GetCell(_effectedCells[i]);
						if (count > 0 && cell.WorkersCount > 0)
						{
							count--;
							cell.RemoveWorker();
						}
					}
					GC.Population -= _rebellionWorkers;
					// Thirty percent of the army, floored: 47 army gives 14 rebels.
					_rebellionArmy = Mathf.FloorToInt(0.01f * _rebellionBeginArmyCost * GC.ResourcesContext["army"].Count);
					GC.ResourcesContext["army"].Count -= _rebellionArmy;
					PlaySoundInQueue(EventSoundType.Negative, true);
					UI.ShowDialog(LM.Get("random_unrest_rebellion_begin_title"), LM.Get("random_unrest_rebellion_begin_text", _rebellionWorkers, _rebellionArmy), "rebellion_strong", "top", null);
					UI.ExecuteInQueue("BeginRebellion");
				}
			}
		}

		/// <summary>
		/// Same delayed-dialog pattern as RunDialog, with the red rebellion icon reopening
		/// ShowRebellion.
		/// </summary>
		public void BeginRebellion()
		{
			UI.AddEffect(this, "icon_fist", "menu_red", "ShowRebellion", LM.Get("random_unrest_rebellion_title"), null);
			UI.ExecuteInQueue(() =>
			{
				CoroutineHelper.Instance.StartCoroutine(RunRebellion());
			});
		}

		private IEnumerator RunRebellion()
		{
			yield return new WaitForSeconds(0.5f);
			PlaySoundInQueue(EventSoundType.Negative, true);
			ShowRebellion();
			yield return null;
		}

		public void ShowRebellion()
		{
			string unrestTypeName = LM.Get(_unrestTypes[_unrestType][3]);
			UI.CreateDialog(this, LM.Get("random_unrest_rebellion_title"), LM.Get("random_unrest_rebellion_text", unrestTypeName, _effectedCells.Count, _rebellionExtendedChances, _rebellionCompletedChances),
				"rebellion_strong", "top", string.Empty);
			// The lock is passed as a delegate here, so it is evaluated against the current luxury
			// amount.
			UI.AddButton2(LM.Get("random_unrest_button_agree_title"), LM.Get("random_unrest_button_agree_rebellion_tooltip", _rebellionCompletedBonusFromAgree, _agreeRebellionCost), "Agree", true, () => GC.ResourcesContext["luxury"].Count < _agreeRebellionCost);
			string unrestDebuffYield = LM.Get(_unrestTypes[_unrestType][2], _yieldRiotDebuff.ToString("0.#"));
			string rebelsGetBonus = LM.Get("unrest_rebellion_completed_bonus", _rebellionWorkers);
			string unrestEffectYield = LM.Get("random_unrest_button_yield_rebellion_tooltip", unrestDebuffYield, rebelsGetBonus);
			UI.AddButton(LM.Get("random_unrest_button_yield_title"), LM.Get("random_unrest_button_yield_tooltip", unrestEffectYield), "Yield", true, false);
			string crushCost = _isEgypt ? LM.Get("random_unrest_button_crush_egypt_rebellion_effect", _crushRiotPopulationCost) : LM.Get("random_unrest_button_crush_city_rebellion_effect", _crushRiotWorkerCost);
			UI.AddButton(LM.Get("random_unrest_button_crush_title"), LM.Get("random_unrest_button_crush_rebellion_tooltip", GC.ResourcesContext["army"].Count, _rebellionArmy, crushCost), "Crush", true, false);
			UI.AddCloseButton();
			UI.ShowDialog(false);
		}

		private void RemoveUnrestFromCells()
		{
			foreach (var item in _effectedCells)
			{
				CellContext target = GC.GetCell(item);
				CellTaskContext task = target.FindTask(UnrestTaskTemplate.TaskName);
				target.CancelTask(task, false, true);
			}
		}

		/// <summary>
		/// Unrest tasks come off first, then each set flag adds its own consequences and result
		/// dialog.
		/// </summary>
		public override void End()
		{
			RemoveUnrestFromCells();

			if (_riotYielded)
			{
				if (_unrestType == "high_taxes")
				{
					foreach (var item in _effectedCells)
					{
						var cell = GC.GetCell(item);
						cell.AddProductivityModifier(-_yieldRiotDebuff);
					}
				}
				if (_unrestType == "pretender")
				{
					Global.AddAbsoluteResourceConsumption(this, "culture", _yieldRiotDebuff, "events");
				}
				if (_unrestType == "false_prophet" || _unrestType == "bad_king")
				{
					Global.AddAbsoluteResourceConsumption(this, "authority", _yieldRiotDebuff, "events");
				}
				if (_unrestType == "race_abruption")
				{
					foreach (var item in _effectedCells)
					{
						var cell = GC.GetCell(item);
						float additionalAuthority = _yieldRiotDebuff;
						// Adds onto any earlier endless task of this name by folding its authority
						// price into the new one: an existing price of -2 and a penalty of 3 give
						// a single task priced -5.
						var task = cell.FindTask("maat_consumption_from_unrest");
						if (task != null)
						{
							additionalAuthority += -task.Prices["authority"];
							cell.CancelTask(task, false, true);
						}
						cell.TryAssignTask(new CellTask()
						{
							Name = "maat_consumption_from_unrest",
							Endless = true,
							SourceTypeId = "events",
							Prices = new Dictionary<string, float>()
							{
								{"authority", -additionalAuthority }
							}
						}, true);
					}
				}

				string unrestDebuffYield = LM.Get(_unrestTypes[_unrestType][2], _yieldRiotDebuff.ToString("0.#"));
				string rebelsGetBonus = string.Empty;
				if (_rebellionState)
				{
					// Workers taken at escalation come back when the player yields.
					GC.Population += _rebellionWorkers;
					rebelsGetBonus = LM.Get("unrest_rebellion_completed_bonus", _rebellionWorkers);
				}

				PlaySoundInQueue(EventSoundType.Positive, true);
				UI.ShowDialog(LM.Get("random_unrest_result_riot_yielded_title"), LM.Get("random_unrest_result_riot_yielded_text", unrestDebuffYield, rebelsGetBonus), "happy-4", "top", null);
			}

			if (_riotCrushed || _rebellionCrushed)
			{
				if (_isEgypt)
				{
					foreach (var item in _effectedCells)
					{
						var cell = GC.GetCell(item);
						// Crushing cuts each Egypt cell by the percentage: 40 people at 30 become
						// 28.
						cell.Population = Mathf.FloorToInt(cell.Population * (1.0f - 0.01f * _crushRiotPopulationCost));
						if (cell.HasSociety)
						{
							cell.SocietyContext.RecalculatePopulationPerCell(item);
							cell.NotifySubscribers();
						}
					}
				}
				else
				{
					// Kills at most one worker per affected cell until the cost is met; any
					// remainder comes off the population directly, so a cost of 5 over 3 staffed
					// cells kills 3 and subtracts 2.
					int count = _crushRiotWorkerCost;
					foreach (var item in _effectedCells)
					{
						var cell = GC.GetCell(item);
						if (cell.WorkersCount > 0)
						{
							count--;
							cell.RemoveWorker();
							cell.InvokeKilled(this);
							GC.KillWorker();
						}
						if (count == 0)
							break;
					}
					GC.Population -= count;
				}

				string crushCost = _isEgypt ? LM.Get("random_unrest_result_riot_crushed_egypt_debuff", _crushRiotPopulationCost) : LM.Get("random_unrest_result_riot_crushed_city_debuff", _crushRiotWorkerCost);
				PlaySoundInQueue(EventSoundType.Negative, true);
				UI.ShowDialog(LM.Get("random_unrest_result_riot_crushed_title"), LM.Get("random_unrest_result_riot_crushed_text", crushCost), "expedition_military_1", "top", null);
			}

			if (_riotCompleted || _rebellionCompleted)
			{
				string rebelsGetBonus = string.Empty;
				if (_rebellionState)
				{
					GC.Population += _rebellionWorkers;
					rebelsGetBonus = LM.Get("unrest_rebellion_completed_bonus", _rebellionWorkers);
				}

				PlaySoundInQueue(EventSoundType.Positive, true);
				UI.ShowDialog(LM.Get("random_unrest_result_riot_completed_title"), LM.Get("random_unrest_result_riot_completed_text", rebelsGetBonus), "happy-4", "top", null);
			}

			if (_societyCreated)
			{
				// The rebel society takes the origin only when it is free or already theirs;
				// otherwise it is just announced.
				if (!_origin.HasSociety || _origin.SocietyId == _rebelSociety.SocietyId)
				{
					SocietyController.Instance.AddSocietyTask(_origin, _rebelSociety, _isEgypt);
					_origin.NotifySubscribers();
				}
				UI.AddNotification(this, "icon_fist", "menu_red", "ShowResult", LM.Get("random_unrest_result_society_created_title"), true);
				PlaySoundInQueue(EventSoundType.Negative, true);
				ShowResult();
			}
			else
			{
				// With no surviving rebels, any society made for this run is removed by its stored
				// id.
				SocietyController.Instance.RemoveSociety(_rebelSocietyId);
			}
		}

		/// <summary>
		/// Opened by End and again from the notification; the button pans the camera to the origin
		/// cell.
		/// </summary>
		public void ShowResult()
		{
			UI.CreateDialog(this, LM.Get("random_unrest_result_society_created_title"), LM.Get("random_unrest_result_society_created_text", _rebelSociety.CultOnlyName), "rebellion_strong", "top", "");
			UI.AddButton(LM.Get("button_move_text"), LM.Get("button_move_tooltip"), () => UI.MoveCameraTo(_origin, 1f, null), true, false);
			UI.AddCloseButton();
			UI.ShowDialog(false);
		}

		public string GetRebelSocietyId()
		{
			return _rebelSocietyId;
		}
	}
}
