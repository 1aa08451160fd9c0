/*
 * Runs a one-turn good flood that offers food (Save), authority (Celebration) or, for the Horus
 * start cult, a relationship gift to a non-friendly society (Gift). Begin rolls the flood size and
 * looks for that society and one of its explored cells, keeping both targets as ids. Each choice
 * sets _complete and Duration 0; if the player has not chosen when End runs, End picks one at
 * random.
 */
using Newtonsoft.Json;
using System.Linq;
using UnityEngine;

namespace Events {
	public class RandomGoodWaterflood : GameEvent {
		/// <summary>
		/// The cell is kept out of JSON; reads look it up by _targetCellId, and writes store the
		/// cell's ID, or null for a null cell.
		/// </summary>
		[JsonIgnore]
		private CellContext _targetCell {
			get => GC.GetCell(_targetCellId);
			set => _targetCellId = (value == null) ? null : value.ID;
		}
		private int _resourceAmount;
		private string _floodType;
		private bool _complete;

		private string _targetCellId;

		[JsonIgnore]
		private SocietyContext _targetSociety {
			// A null or empty id gives null without a lookup, which Gift and ShowDialog check for.
			get => string.IsNullOrEmpty(_targetSocietyId) ? null : GC.FindSociety(_targetSocietyId);
			set => _targetSocietyId = (value == null) ? null : value.SocietyId;
		}

		private string _targetSocietyId;
		private int _maatBonus;

		public override bool Good() {
			return true;
		}

		public override bool CanWeStart() {
			// Needs at least one society on the city map whose relationship to the player exists
			// and is not friendly.
			return GC.Societies.Values.Any(x => x.IsOnCityMap && x.PlayerRelationship() != null && x.PlayerRelationship().RelationshipId != "friendly");
		}

		public override void Begin() {
			_complete = false;
			var choice = Global.Random(0, 101);
			// Below 45 the flood is small (0.8x), below 90 big (1.5x), otherwise very big (2x);
			// with a worker food cost of 10 the food gain is 8, 15 or 20.
			if (choice < 45) {
				_resourceAmount = Mathf.CeilToInt(0.8F * GC.WorkerFoodCost);
				_floodType = LM.Get("good_flood_type_small");
			}
			else if (choice < 90) {
				_resourceAmount = Mathf.CeilToInt(1.5F * GC.WorkerFoodCost);
				_floodType = LM.Get("good_flood_type_big");
			}
			else {
				_resourceAmount = Mathf.CeilToInt(2F * GC.WorkerFoodCost);
				_floodType = LM.Get("good_flood_type_verybig");
			}

			_maatBonus = Mathf.CeilToInt(GC.GetMaxMaatCultCost());
			var society = string.Empty;
			if (GC.Societies.Count > 0) {
				// Connected cells around the start cell are scanned in order, and the first one
				// owned by an on-map, non-player, explored, non-friendly society sets the target.
				// The cell field is overwritten on every pass, so if nothing matches it keeps the
				// last cell scanned.
				var nearCells = GC.GetConnectedCells(Global.StartCell, 5).Select(id => id.Key).ToList();

				foreach (var cellId in nearCells) {
					_targetCell = GC.City.Cells[cellId];
					if (!_targetCell.HasSociety || _targetCell.SocietyId == "player" ||
						!GC.Societies[_targetCell.SocietyId].IsOnCityMap ||
						!GC.Societies[_targetCell.SocietyId].HasExploredCells() ||
						GC.Societies[_targetCell.SocietyId].PlayerRelationship() == null ||
						GC.Societies[_targetCell.SocietyId].PlayerRelationship().RelationshipId == "friendly") {
						continue;
					}

					society = _targetCell.SocietyId;
					// Targets the society's origin cell, or its first explored cell when the
					// origin is unexplored.
					_targetCell = GC.Societies[society].GetSocietyOriginCell();
					if (!_targetCell.IsExplored) {
						_targetCell = GC.Societies[society].GetSocietyCells().FirstOrDefault(c => c.IsExplored);
					}

					break;
				}

				// Falls back to the first qualifying society anywhere when no nearby cell matched.
				if (string.IsNullOrEmpty(society)) {
					var discoveredSociety = GC.Societies.Values.FirstOrDefault(x =>
						x.IsOnCityMap && !x.PlayerSociety && x.HasExploredCells() &&
						x.PlayerRelationship() != null &&
						x.PlayerRelationship().RelationshipId != "friendly");
					if (discoveredSociety != null) {
						society = discoveredSociety.SocietyId;
						_targetCell = GC.Societies[society].GetSocietyOriginCell();
						if (!_targetCell.IsExplored) {
							_targetCell = GC.Societies[society].GetSocietyCells().FirstOrDefault(c => c.IsExplored);
						}
					}
				}

				if (!string.IsNullOrEmpty(society)) {
					_targetSociety = GC.Societies[society];
				}
			}

			Duration = 1;
			UI.AddEffect(this, "icon_spike", "menu_green", "ShowDialog", LM.Get("random_good_flood_title"));
			PlaySoundInQueue(EventSoundType.Positive);
			ShowDialog();
		}

		public override void Step() {
			Duration--;
		}

		public override void End() {
			if (_complete) {
				return;
			}

			var choiceCount = 2;
			// Gift joins the random roll only for Horus players with an explored target cell; Gift
			// itself just finishes the event when no society was found.
			if (Global.SelectedStartBonusCult == "Horus" && _targetCell.IsExplored) {
				choiceCount++;
			}

			var choice = Global.Random(0, choiceCount);
			if (choice == 0) {
				Save();
			}
			else if (choice == 1) {
				Celebration();
			}
			else {
				Gift();
			}
		}

		public void Save() {
			_complete = true;
			Duration = 0;
			GC.ResourcesContext["food"].Count += _resourceAmount;
			PlaySoundInQueue(EventSoundType.Positive);
			UI.ShowDialog(LM.Get("random_good_flood_button_title1"), LM.Get("random_good_flood_result1", _resourceAmount), "harvest", "top");
		}

		public void Celebration() {
			GC.ResourcesContext["authority"].Count += _maatBonus;
			PlaySoundInQueue(EventSoundType.Positive);
			UI.ShowDialog(LM.Get("random_good_flood_button_title2"), LM.Get("random_good_flood_result2", _maatBonus), "happy-4", "top");
			_complete = true;
			Duration = 0;
		}

		public void Gift() {
			var society = _targetSociety;
			if (society != null) {
				// Raises the society's relationship level toward the player by 30, the figure
				// shown in the tooltip.
				society.FindRelationship("player").Level += 30;
				PlaySoundInQueue(EventSoundType.Positive);
				UI.ShowDialog(LM.Get("random_good_flood_title3"), LM.Get("random_good_flood_result3", society.CultOnlyName, 30), "happy-4", "top");
			}

			_complete = true;
			Duration = 0;
		}

		public void ShowDialog() {
			UI.CreateDialog(this, LM.Get("random_good_flood_title"), LM.Get("random_good_flood_text", _floodType, Duration), "harvest", "top");
			UI.AddButton(LM.Get("random_good_flood_button_title2"), LM.Get("random_good_flood_tooltip2", _maatBonus), "Celebration");
			UI.AddButton(LM.Get("random_good_flood_button_title1"), LM.Get("random_good_flood_tooltip1", _resourceAmount), "Save");
			// The Gift button and the button that moves the camera to the target cell both need
			// Horus, a found society and an explored target cell.
			if (Global.SelectedStartBonusCult == "Horus" && _targetSociety != null && _targetCell.IsExplored) {
				UI.AddButton(LM.Get("random_good_flood_button_title3"), LM.Get("random_good_flood_tooltip3", _targetSociety.CultOnlyName, 30), "Gift");
				UI.AddButton(LM.Get("button_move_text"), LM.Get("random_good_waterflood_find_tooltip", _targetSociety.CultOnlyName), () => UI.MoveCameraTo(_targetCell));
			}

			UI.AddCloseButton();
			UI.ShowDialog(false);
		}
	}
}
