/*
 * Debug and cheat actions grouped in a never-ending event. Begin sets GC.ShowRiotAndRaid, Step
 * does nothing, and the public methods carry the actions. They change game state in bulk:
 * resources, technologies, population, exploration, turn count and buildings. The building cheats
 * switch Global.SilentBuildingMode on for their run. They build by creating an effect,
 * initializing it with a CellSource for the target cell and resolving it at once. BuildAllRandom
 * relies on GetImprovements to choose what each cell may get next, one level per pass.
 */
namespace Events
{
	using System.Collections.Generic;
	using System.Linq;
	using UnityEngine;

	public class Cheats : GameEvent
	{
		#region CultsSwithcher
		/// <summary>
		/// Static, so the last-seen selection of the three cults is shared by all Cheats instances.
		/// ChangeSelectedMainCult refreshes it from GC.Bonuses before each use.
		/// </summary>
		private static Dictionary<string, bool> _cults = new Dictionary<string, bool>
		{
			{ "start_spirits_frendly", false },
			{ "start_spirits_evil", false },
			{ "start_spirits_neutral", false }
		};
		#endregion

		/// <summary>
		/// Improvements that GetImprovements never offers. "garden" can still be built by
		/// BuildAllRandom, which swaps it in for "pasture" on some landscapes.
		/// </summary>
		private readonly string[] _ignoredImprovements = new string[]
		{
			"garden",
			"advanced_planning",
			"jewellery_workshop",
			"advanced_barraks",
			"cemetery"
		};

		public override void Begin()
		{
			UnlockAll();
		}

		public override void Step()
		{
		}

		/// <summary>
		/// "AnimalGroupRandom" is replaced by one of five animal events picked at random; any other
		/// ID is used as given. If the event cannot start, a red notification names the ID instead.
		/// </summary>
		public void RunEvent(string eventId)
		{
			string evID = eventId;
			if (eventId == "AnimalGroupRandom")
				evID = RandomElementExtension.RandomElement(new[] { "RandomAntelopeMagration", "RandomCrocodileAttack", "RandomHippo", "RandomHyenas", "RandomLionsAttacks" });

			if (GC.Events[evID].CanWeStart())
			{
				GC.RunEvent(evID);
			}
			else
			{
				UI.AddNotification(this, "icon_quest", "menu_red", string.Empty, LM.Get("cheat_cannot_run_event", evID));
			}
		}

		public override bool IsEnded() { return false; }

		/// <summary>
		/// Adds 10 to each of six resources, then notifies subscribers once, after all the changes.
		/// </summary>
		public void AddResources()
		{
			GC.ResourcesContext["food"].Count += 10;
			GC.ResourcesContext["production"].Count += 10;
			GC.ResourcesContext["army"].Count += 10;
			GC.ResourcesContext["authority"].Count += 10;
			GC.ResourcesContext["luxury"].Count += 10;
			GC.ResourcesContext["culture"].Count += 10;

			GC.NotifySubscribers();
		}

		/// <summary>
		/// The filter is materialized with ToArray before the loop, so setting Explored does not
		/// change the sequence being iterated.
		/// </summary>
		public void ExploreAllTechs()
		{
			var techs = GC.Techs.Values.Where(x => x.Explored == false).ToArray();
			for (var i = 0; i < techs.Length; i++)
				techs[i].Explored = true;
		}

		/// <summary>
		/// Moves the turn counter back by one; the forward cheat below jumps ten turns ahead.
		/// </summary>
		public void RewindTurnBack()
		{
			GC.AddTurn(-1);
		}

		public void RewindTurnForward()
		{
			GC.AddTurn(10);
		}

		public void SwitchBuildingMode()
		{
			Global.InstantBuildingModeEnabled = !Global.InstantBuildingModeEnabled;
		}

		/// <summary>
		/// The cells that have a society are captured before any removal, so RemoveSociety changing
		/// them does not disturb the loop.
		/// </summary>
		public void RemoveSocietiesFromCity()
		{
			var cells = GC.City.GetAllCells().Where(x => !string.IsNullOrEmpty(x.SocietyId)).ToArray();
			foreach (var cell in cells)
			{
				SocietyController.Instance.RemoveSociety(cell);
			}
		}

		public void BuildAllRandom()
		{
			// Set for the whole run and cleared at the end of the method.
			Global.SilentBuildingMode = true;

			Debug.LogFormat("<color=orange>Started to generate buildings...</color>");

			var cells = GC.City.GetAllCells().ToArray();
			foreach (var cell in cells)
			{
				// Wild land types are first converted with a ChangeLandEffect, before any
				// improvement is chosen for the cell.
				if (cell.CellLandType.ID == "e_thicket" || cell.CellLandType.ID == "e_wildgrove" ||
					cell.CellLandType.ID == "e_swamp_gathering" || cell.CellLandType.ID == "e_swamp_hunting")
				{
					var change = new ChangeLandEffect(string.Empty, "menu_gray");

					change.Initialize(new EffectParameters { Source = new CellSource { Cell = cell } });

					change.Resolve();
				}

				// Allows at most 10 improvements per cell. GetImprovements is called again on each
				// pass, so its candidates reflect the improvement just completed. The loop stops
				// when nothing is offered or the budget reaches 0.
				var nn = 10;

				while (true)
				{
					var improvements = GetImprovements(cell);
					if (improvements.Length == 0 || nn == 0)
						break;

					--nn;

					var i = improvements.RandomElement();

					// "pasture" becomes "garden" on "h_floodplain" and "h_shore". This is the only
					// way a garden is chosen here, because the filter excludes it.
					if (i.Id == "pasture")
					{
						if (cell.CellLandscape.ID == "h_floodplain" || cell.CellLandscape.ID == "h_shore")
							i = GameContext.Current.Improvements["garden"];
					}

					var complete = new CompleteImprovementEffect(i);

					complete.Initialize(new EffectParameters { Source = new CellSource { Cell = cell } });

					complete.Resolve();
				}

				Debug.LogFormat("<color=orange>Generated for {0}</color>", cell.ID);
			}

			Debug.LogFormat("<color=green>Process completed</color>");

			Global.SilentBuildingMode = false;
		}

		/// <summary>
		/// Lists the improvements a cell may take next. Each must not be ignored, must be allowed
		/// on the cell's landscape (an empty Landscapes list means any), must be exactly one level
		/// above the cell's current max, must not already be a task on the cell, and from level 2
		/// up must be listed in OpenImprovements of the last improvement. Example: at max level 0,
		/// every allowed level 1 improvement qualifies; at max level 1, only level 2 ones opened by
		/// the last improvement do.
		/// </summary>
		private Improvement[] GetImprovements(CellContext cell)
		{
			var maxImprovementLevel = cell.GetMaxImprovementLevel();

			// Stays empty when the cell has no improvement yet, which then admits only levels
			// below 2.
			var openedImprovements = new string[0];
			var last = cell.GetLastImprovement();
			if (last != null)
			{
				openedImprovements = GameContext.Current.Improvements[last.Name].OpenImprovements;
			}

			var result = GameContext.Current.Improvements.Values
				.Where(x => _ignoredImprovements.Contains(x.Id) == false)
				.Where(x => x.Landscapes.Length == 0 || x.Landscapes.Any(land => land == cell.CellLandscape.ID))
				.Where(x => x.Level == maxImprovementLevel + 1).Where(x => cell.HasTask(x.Id) == false)
				.Where(x => x.Level < 2 || openedImprovements.Contains(x.Id)).ToArray();

			return result;
		}

		/// <summary>
		/// Completes a fixed list of wonders at named cells, in list order; several wonders share a
		/// cell, so one cell receives many completions.
		/// </summary>
		public void ShowPyramids()
		{
			Global.SilentBuildingMode = true;

			var list = new List<Tuple<string, Wonder>>
			{
				new Tuple<string, Wonder>("MH03", GC.DefaultWonders["white_wall"]),
				new Tuple<string, Wonder>("MH04", GC.DefaultWonders["main_temple"]),
				new Tuple<string, Wonder>("MS02", GC.DefaultWonders["Tomb_Aha"]),
				new Tuple<string, Wonder>("MS02", GC.DefaultWonders["Tomb_Djer"]),
				new Tuple<string, Wonder>("MS02", GC.DefaultWonders["Tomb_Djet"]),
				new Tuple<string, Wonder>("MS02", GC.DefaultWonders["Tomb_Merneith"]),
				new Tuple<string, Wonder>("MS02", GC.DefaultWonders["Tomb_Den"]),
				new Tuple<string, Wonder>("MS02", GC.DefaultWonders["Tomb_Anedjib"]),
				new Tuple<string, Wonder>("MS02", GC.DefaultWonders["Tomb_Semerkhet"]),
				new Tuple<string, Wonder>("MS02", GC.DefaultWonders["Tomb_Qaa"]),
				new Tuple<string, Wonder>("MS04", GC.DefaultWonders["Tomb_Hotepsekhemwy"]),
				new Tuple<string, Wonder>("MS04", GC.DefaultWonders["Tomb_Raneb"]),
				new Tuple<string, Wonder>("MS04", GC.DefaultWonders["Tomb_Nynetjer"]),
				new Tuple<string, Wonder>("MS04", GC.DefaultWonders["Tomb_Senedj"]),
				new Tuple<string, Wonder>("MS04", GC.DefaultWonders["Tomb_Weneg"]),
				new Tuple<string, Wonder>("MS05", GC.DefaultWonders["great_enclosure"]),
				new Tuple<string, Wonder>("MS04", GC.DefaultWonders["joser"]),
				new Tuple<string, Wonder>("MS04", GC.DefaultWonders["Tomb_Sekhemkhet"]),
				new Tuple<string, Wonder>("MS09", GC.DefaultWonders["Tomb_Shepseskaf"]),
				new Tuple<string, Wonder>("MS04", GC.DefaultWonders["Tomb_Userkaf"]),
				new Tuple<string, Wonder>("MS07", GC.DefaultWonders["Tomb_Djedkare"]),
				new Tuple<string, Wonder>("MS04", GC.DefaultWonders["Tomb_Unas"]),
				new Tuple<string, Wonder>("MS04", GC.DefaultWonders["Tomb_Teti"]),
				new Tuple<string, Wonder>("MS07", GC.DefaultWonders["Tomb_Pepi_1"]),
				new Tuple<string, Wonder>("MS07", GC.DefaultWonders["Tomb_Merenre"]),
				new Tuple<string, Wonder>("MS09", GC.DefaultWonders["Tomb_Pepi_2"]),
				new Tuple<string, Wonder>("MS09", GC.DefaultWonders["Tomb_Ibi"]),
				new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Baka"]),
				new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Cheops"]),
				new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Djedefre"]),
				new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Huni"]),
				new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Khaba"]),
				new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Khafra"]),
				new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Menkaure"]),
				new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Neferefre"]),
				new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Neferirkare"]),
				new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Nyuserre"]),
				new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Sahure"]),
				new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Sneferu_1"]),
				new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Sneferu_2"]),
				new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Tomb_Sneferu_3"]),
				new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Sphinx"]),
				new Tuple<string, Wonder>("ED03", GC.DefaultWonders["Temple_Nyuserre"]),
			};

			foreach (var element in list)
			{
				var completeWonderEffect = new CompleteWonderEffect(element.Second);
				completeWonderEffect.Initialize(new EffectParameters { Source = new CellSource { Cell = GC.FindCell(element.First) } });

				completeWonderEffect.Resolve();
			}

			Global.SilentBuildingMode = false;
		}

		/// <summary>
		/// Marks every city cell explored and visible, cancels its exploration task, recomputes
		/// productivity and notifies its views.
		/// </summary>
		public void ExploreAll()
		{
			foreach (var cell in GC.City.Cells.Values)
			{
				cell.IsExplored = true;
				cell.IsVisible = true;
				cell.CancelTask(cell.FindTask("task_explore"));
				cell.UpdateProductivity();
				cell.NotifySubscribers();
			}
		}

		/// <summary>
		/// Toggles the global animation flag, then notifies every cell on both the city and Egypt
		/// maps so their views pick up the new setting.
		/// </summary>
		public void DisableAnimations()
		{
			Global.AnimationDisabled = !Global.AnimationDisabled;

			var cells = GC.City.GetAllCells();
			for (var i = 0; i < cells.Count; i++)
			{
				cells[i].NotifySubscribers();
			}

			cells = GC.Egypt.GetAllCells();
			for (var i = 0; i < cells.Count; i++)
			{
				cells[i].NotifySubscribers();
			}
		}

		/// <summary>
		/// Adds 50 to both the population limit and the population, then one worker to each
		/// explored city cell without workers; the number of cells filled can differ from 50.
		/// </summary>
		public void CreateWorkers()
		{
			GC.PopulationLimit += 50;
			GC.Population += 50;

			var cells = GC.City.Cells.Values.Where(x => x.IsExplored && x.WorkersCount == 0).ToArray();
			for (var i = 0; i < cells.Length; i++)
				cells[i].AddWorker();
		}

		/// <summary>
		/// Lowers the current Maat consumption by 10 and adds 10 to the static
		/// Consumption.CheatMaatConsumBonus.
		/// </summary>
		public void DecreaseMaatConsumption()
		{
			((Consumption)GC.GetEvent<Consumption>()).MaatConsumption.Consumption -= 10;
			Consumption.CheatMaatConsumBonus += 10;
		}

		/// <summary>
		/// Runs from Begin, so the flag is set as soon as the cheat event starts.
		/// </summary>
		private void UnlockAll()
		{
			GC.ShowRiotAndRaid = true;
		}

		/// <summary>
		/// Sets absolute amounts rather than adding, so existing stock is overwritten.
		/// </summary>
		private void MakeMeRich()
		{
			GC.ResourcesContext["food"].Count = 600;
			GC.ResourcesContext["production"].Count = 1000;
			GC.ResourcesContext["army"].Count = 10;
			GC.ResourcesContext["authority"].Count = 100;
			GC.ResourcesContext["luxury"].Count = 1000;
			GC.ResourcesContext["culture"].Count = 30;
		}

		/// <summary>
		/// Adds the given value, which may be negative, to production and returns true.
		/// </summary>
		public bool AddProduction(int value)
		{
			GC.ResourcesContext["production"].Count += value;
			return true;
		}

		/// <summary>
		/// Adds a fixed 25 to decentralization, unlocks the decentralization event and returns
		/// true.
		/// </summary>
		public bool AddDecentralization(int value)
		{
			GC.AddToDecentralization(25f);
			((Decentralization)GC.Events["decentralization"]).Unlock();

			return true;
		}

		/// <summary>
		/// Moves the selected main cult to the next of the three. It records which are selected,
		/// clears them all, then picks the entry after the first selected one. Example with keys
		/// read as friendly, evil, neutral: evil (index 1) gives index 2, neutral; neutral gives 3,
		/// which wraps to 0; nothing selected also gives 0.
		/// </summary>
		public void ChangeSelectedMainCult()
		{
			var currentCults = _cults.Keys.ToArray();

			foreach (var cult in currentCults)
			{
				_cults[cult] = GC.Bonuses[cult].Selected;
			}

			foreach (var cult in currentCults)
			{
				GC.Bonuses[cult].Selected = false;
			}

			var selectedIndex = 0;

			for (var i = 0; i < currentCults.Length; ++i)
			{
				if (_cults[currentCults[i]])
				{
					selectedIndex = i + 1;
					break;
				}
			}

			// Wraps past the last cult back to the first.
			if (selectedIndex == currentCults.Length) selectedIndex = 0;

			GC.Bonuses[currentCults[selectedIndex]].Selected = true;

			Global.SetSelectedMainCult(currentCults[selectedIndex]);

			// Refreshes the cell actions view for the newly selected cult.
			GameObject.FindObjectOfType<CellActionsViewController>().InitializeSelectedCultActions(true);
		}
	}
}
