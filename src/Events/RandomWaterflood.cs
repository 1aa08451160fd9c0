/*
 * A flood event that threatens houses and population. CanWeStart admits it only after turn 20,
 * with an explored h_river cell and at least one free house. It then picks a strength row from
 * _data and fixes which house cells and how many people are at risk. Begin rolls the damage
 * chance. Only players whose start cult is Ptah get a two-turn dialog, in which Build spends
 * production to lower that chance. End rolls against the chance and either reports success or
 * ruins the chosen houses and kills workers.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Events
{
    public class RandomWaterflood : GameEvent
    {
		private int _victimCount;
		private List<string> _targetCells;
		private string _powerKey;
		private float _damageChance;
		private int _damagedHouses;
		private int _damagedPopulaion;
		private int _buildCost;

		/// <summary>
		/// Each row is read by position. Position 0 is the percent of free houses hit, and 1 and 2
		/// clamp that count. Position 3 is the percent of population lost, and 4 and 5 clamp that
		/// count.
		/// </summary>
		private readonly Dictionary<string, string[]> _data = new Dictionary<string, string[]> {
			{"massive", new string[] {"10", "1", "2", "5", "1", "3"}},
			{"disastrous", new string[] {"20", "2", "4", "10", "2", "6"}}
		};

        public RandomWaterflood()
        {
        }

        public override bool CanWeStart()
        {
			if (GC.Turn < 20 || Duration > 0)
				return false;
			if (!GC.City.Cells.Values.Any(x => x.IsExplored && x.CellLandscape.ID == "h_river"))
				return false;

			// Free houses are cells with a houses task, no improvement in progress and no society.
			var freeHouses = GC.City.Cells.Values.Where(x => x.FindTask("houses") != null && !x.ImprovementInProgress() && !x.HasSociety).ToList();
			if (freeHouses.Count == 0)
				return false;

			int dataIndex = UnityEngine.Random.Range(0, _data.Count);
			_powerKey = _data.Keys.ToArray()[dataIndex];

			string[] percentages = _data[_powerKey];
			float percent = int.Parse(percentages[0]) * 0.01f;

			// For example, "massive" with 30 free houses gives floor(0.1 * 30) = 3, clamped to
			// between 1 and 2, so 2 houses. The next line still caps the result at the number of
			// free houses.
			int amount = Mathf.Clamp(Mathf.FloorToInt(percent * freeHouses.Count), int.Parse(percentages[1]), int.Parse(percentages[2]));
			if(amount > freeHouses.Count)
				amount = freeHouses.Count;

			if (GC.Bonuses["start_land_paradise"].Selected && amount > 1)
				amount = 1;

			_targetCells = new List<string>();
			// Each pick is removed from the list, so the same house is never chosen twice.
			for (int i = 0; i < amount; i++) {
				var randomHouse = freeHouses.RandomElement();
				_targetCells.Add(randomHouse.ID);
				freeHouses.Remove(randomHouse);
			}

			percent = int.Parse(percentages[3]) * 0.01f;
			_victimCount = Mathf.Clamp(Mathf.FloorToInt(percent * GC.Population), int.Parse(percentages[4]), int.Parse(percentages[5]));
			if(_victimCount > GC.Population)
				_victimCount = GC.Population;

			if (GC.Bonuses["start_land_paradise"].Selected && _victimCount > 1)
				_victimCount = 1;

			return true;
		}

		public override void Begin()
		{
			// The chance is drawn before the Ptah check, so End still has a chance to roll against
			// when no dialog was shown.
			_damageChance = Global.Random(6, 11) / 10f;
			_damagedHouses = Mathf.FloorToInt(_targetCells.Count); 
			_damagedPopulaion = Mathf.FloorToInt(_victimCount);
			_buildCost = Mathf.CeilToInt(0.3f * GC.WorkerFoodCost);

			if (Global.SelectedStartBonusCult == "Ptah") {
				Duration = 2;

				if (GC.Bonuses["start_land_paradise"].Selected)
					_damageChance -= 0.3f;

				UI.AddEffect(this, "icon_ptah", "menu_red", "ShowDialog", LM.Get("random_waterflood_ptah_title"));
				PlaySoundInQueue(EventSoundType.Popup);
				ShowDialog();
			}
        }

		public void ShowDialog()
		{
			UI.CreateDialog(this, LM.Get("random_waterflood_ptah_title"), string.Empty, "waterflood", "top", string.Empty);
			SetDialogText();
			UI.AddButton2(LM.Get("random_waterflood_ptah_button_title")
				, LM.Get("random_waterflood_ptah_button_tooltip", _buildCost.ToString(), "10")
				, "Build"
				, false
				, () => IsButtonLocked()
			);
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		private void SetDialogText(bool forShowedLayout = false)
		{
			int chance = Mathf.RoundToInt(100f * _damageChance);
			UI.SetDialogText(LM.Get("random_waterflood_ptah_text",
					LM.Get("random_waterflood_power_" + _powerKey),
					_damagedHouses.ToString(),
					_damagedPopulaion.ToString(),
					Duration.ToString(),
					chance.ToString()
				),
				forShowedLayout
			);
		}

		private bool IsButtonLocked()
		{
			// Locks the button when production is short, or when less than one full 0.1 step of
			// chance is left to remove.
			return GC.ResourcesContext["production"].Count < _buildCost || _damageChance < 0.09f;
		}

		public void Build()
		{
			// Each build lowers the chance by 0.1, never below zero, and costs _buildCost
			// production (30% of the worker food cost, rounded up). For example, 0.8 becomes 0.7.
			_damageChance = Mathf.Max(0f, _damageChance - 0.1f);
			GC.ResourcesContext["production"].Count -= _buildCost;

			SetDialogText(true);
			UI.SetButtonLocked(0, IsButtonLocked());
		}

        public override void Step()
        {
            Duration--;
        }
		
		public override void End()
        {
			// The _damageChance < 0.01 test makes a fully built dam always succeed, even if
			// Random.value rolls exactly 0. Only Ptah followers see the positive result.
			if (Random.value > _damageChance || _damageChance < 0.01f) {
				if (Global.SelectedStartBonusCult == "Ptah") {
					if (_damageChance < 0.01f)
						RewardAchieve("EVENT_DAM");
					PlaySoundInQueue(EventSoundType.Positive);
					ShowResultPositive();
				}
			} else {
				int workersToKill = _damagedPopulaion;

				// Cells that gained a society since the start are skipped, dropped from the list
				// and counted off _damagedHouses, so the final report counts only the houses
				// actually ruined.
				for (int i = _damagedHouses; i > 0; i--) {
					if (_targetCells.Count == 0) {
						Debug.LogWarning("Waterflood: _targetCells count not match _damagedHouses");
						_damagedHouses--; // hot-fix
					}
					else {
						string cellId = _targetCells.RandomElement();
						var cell = GC.GetCell(cellId);
						if (cell.HasSociety) {
							_damagedHouses--; // hot-fix
							_targetCells.Remove(cell.ID);
						} else {
							UI.MoveCameraTo(cell);
							var house = cell.GetLastImprovement();
							ImprovementRuinedTaskTemplate template = new ImprovementRuinedTaskTemplate(GC.Improvements[house.Name]);
							TaskTemplate.CreateTaskFrom<ImprovementRuinedTaskTemplate>(template, cell, delegate(CellTask task) {
								task.Visible = false;
								task.Activated = false;
								PlaySoundInQueue(EventSoundType.TaskNegative);
								UI.FadeInTaskIcon(cell, task);
								// A worker is removed for each ruined cell while workersToKill
								// lasts and the cell has workers.
								if (workersToKill > 0 && cell.WorkersCount > 0) {
									workersToKill--;
									UI.ExecuteInQueue(delegate() {
										cell.RemoveWorker();
										cell.InvokeKilled(this);
										GC.KillWorker();
									});
								}
							});
							_targetCells.Remove(cellId);
						}
					}
				}

				PlaySoundInQueue(EventSoundType.Negative);
				// This queued action kills whatever part of workersToKill is still left when it
				// runs, then shows the loss report.
				UI.ExecuteInQueue(delegate() {
					for (int i = 0; i < workersToKill; i++)
						GC.KillWorker();

					ShowResultNegative();
				});
			}
		}

		public void ShowResultPositive()
		{
			string window_text = LM.Get("random_waterflood_text_positive", LM.Get("random_waterflood_power_" + _powerKey));
			UI.CreateDialog(this, LM.Get("random_waterflood_title"), window_text, "happy-4", "top", string.Empty);
			UI.AddCloseButton();
			UI.ShowDialog();
		}

		public void ShowResultNegative()
		{
			string textHouses = string.Empty;
			if (_damagedHouses > 0){
				string povr = LM.Get("random_waterflood_damage_1", _damagedHouses.ToString());
				textHouses = povr;
			}

			string textPeople = string.Empty;
			if (_damagedPopulaion > 0){
				string povr = LM.Get("random_waterflood_damage_2", _damagedPopulaion.ToString());
				textPeople = povr;
			}

            string window_text = LM.Get("random_waterflood_text_negative",
                LM.Get("random_waterflood_power_" + _powerKey),
                textHouses, textPeople);

			UI.CreateDialog(this, LM.Get("random_waterflood_title"), window_text, "waterflood", "top", string.Empty);
			UI.AddCloseButton();
			UI.ShowDialog();
		}
    } 
}
