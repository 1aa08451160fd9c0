/*
 * Offers the player a choice between two randomly generated architects while a wonder quest is
 * running. The chosen architect's two traits are applied as global wonder modifiers. Begin picks
 * two different names and biographies, builds one positive and one negative trait per architect,
 * and opens the dialog. Choice0, Choice1 and ChoiceDefault then apply a trait pair or skip it. If
 * the player has not answered by the first Step, one of the three outcomes is picked at random.
 * End undoes the applied traits once IsEnded reports that the offer was rejected or that no wonder
 * quest is in progress.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Newtonsoft.Json;

namespace Events
{
	public class RandomArchitect : GameEventWithUtils
	{
		/// <summary>
		/// Starts only while a wonder quest is running with at least two turns of Duration left. It
		/// never starts while this event is active, because _started stays true from Begin until
		/// End.
		/// </summary>
		public override bool CanWeStart()
		{
			string id = Global.InProgressWonderQuestId;
			if (string.IsNullOrEmpty(id))
			{
				return false;
			}
			var quest = GC.Events[id] as WonderQuest;
			if (quest == null || quest.Duration < 2)
			{
				return false;
			}
			return !_started;
		}

		/// <summary>
		/// Separates a trait id from its rolled value in each stored trait string; for example, the
		/// trait economical rolled at 15 is stored as economical|15.
		/// </summary>
		public const char ARCHITECT_SEPARATOR = '|';

		private string _targetQuest;
		// [{Id:Value}x2]
		private Dictionary<string, string[]> _architects = new Dictionary<string, string[]>();
		/// <summary>
		/// Key of the chosen architect in _architects. It stays empty until Choice0 or Choice1
		/// runs, and End uses that to tell whether any traits must be undone.
		/// </summary>
		private string _selectedArchitect;

		private readonly string[] _architectBiography = new string[]
		{
			"architect_biography_1",
			"architect_biography_2",
			"architect_biography_3",
			"architect_biography_4"
		};

		/// <summary>
		/// Biography keys by button index: entry 0 goes with the first architect enumerated in
		/// ShowDialog, and entry 1 with the second.
		/// </summary>
		private readonly string[] _biography = new string[2];
		private bool _started;
		private bool _rejected;

		public RandomArchitect ()
		{
		}
		/// <summary>
		/// Resets all per-run state, because after End clears _started, CanWeStart can accept the
		/// same instance again.
		/// </summary>
		public override void Begin ()
		{
			_started = true;
			_rejected = false;
			// A Duration of one gives the player exactly one Step to answer: Step lowers it to 0
			// and then picks an answer.
			Duration = 0 + 1;

			var quest = GC.Events[Global.InProgressWonderQuestId] as WonderQuest;

			_targetQuest = quest.QuestName;

			_selectedArchitect = string.Empty;
			_architects = new Dictionary<string, string[]> ();

			// select architects
			var architect1 = Global.ArchitectNames.RandomElement();
			// The second name is drawn from the list without the first one, because a duplicate
			// key would make Dictionary.Add throw below.
			var architect2 = Global.ArchitectNames.Except (new string[]{ architect1 }).ToArray().RandomElement ();

			var features = GenerateAchitects (2);

			_architects.Add (architect1, features [0]);
			_architects.Add (architect2, features [1]);

			_biography [0] = _architectBiography.RandomElement ();
			// Except drops every key already held in _biography, so the second biography always
			// differs from the first.
			_biography [1] = _architectBiography.Except (_biography).ToArray ().RandomElement ();

			// show dialog
			UI.AddEffect (this, "icon_regalia", "menu_green", "ShowDialog", LM.Get("random_event_architect_title"));
			PlaySoundInQueue (EventSoundType.Popup, true);
			ShowDialog ();
		}

		public void ShowDialog ()
		{
			UI.CreateDialog (this,
				LM.Get("random_event_architect_title"),
				LM.Get("random_event_architect_text", _targetQuest, Duration),
				"nobles_men", "top", string.Empty);

			// index links each button to its handler and biography. The first enumerated architect
			// gets "Choice0" and _biography[0], which matches Keys.ToArray()[0] in Choice0,
			// because both follow the dictionary's enumeration order.
			int index = 0;
			foreach (var pair in _architects) {
				var feature1 = ToFeatureTooltip (pair.Value [0]);
				var feature2 = ToFeatureTooltip (pair.Value [1]);

				var architectName = LocalizationManager.Get (pair.Key);
				var biography = LocalizationManager.Get (_biography [index]);

				UI.AddButton (architectName, LocalizationManager.Get ("architect_description", architectName, biography, feature1, feature2), "Choice" + index);

				index++;
			}

			// default
			UI.AddButton (
				LocalizationManager.Get ("random_architect_button_reject_title"),
				LocalizationManager.Get ("random_architect_button_reject_text"),
				"ChoiceDefault");
			
			UI.AddCloseButton ();
			UI.ShowDialog ();
		}

		/// <summary>
		/// Duration reaches 0 only on the first Step after Begin. Every choice sets it to -2, so
		/// later steps only push it further negative and never trigger the automatic answer again.
		/// </summary>
		public override void Step ()
		{
			Duration--;

			// missing answer
			if (Duration == 0)
			{
				// The integer overload of Range excludes its upper bound, so choice is 0, 1 or 2,
				// and each of the three buttons is equally likely.
				int choice = UnityEngine.Random.Range (0, 3);

				if (choice == 0)
				{
					Choice0 ();
				}

				if (choice == 1)
				{
					Choice1 ();
				}

				if (choice == 2)
				{
					ChoiceDefault ();
				}
			}
		}

		/// <summary>
		/// Each trait is undone with the same value that was applied, which returns the global
		/// modifiers to their values before the choice. A rejected offer has no selected architect
		/// and skips this step.
		/// </summary>
		public override void End ()
		{
			if (!string.IsNullOrEmpty (_selectedArchitect)) {
				RemoveFeatureEffect (_architects [_selectedArchitect] [0]);
				RemoveFeatureEffect (_architects [_selectedArchitect] [1]);
			}

			_started = false;
		}

		public override bool IsEnded ()
		{
			return _rejected || string.IsNullOrEmpty (Global.InProgressWonderQuestId);
		}

		/// <summary>
		/// Applies both traits of the first architect, rescales running wonder tasks, removes the
		/// effect icon and shows the result. Choice1 does the same for the second architect.
		/// </summary>
		public void Choice0 ()
		{
			Duration = -2;
			_selectedArchitect = _architects.Keys.ToArray () [0];
			ApplyFeatureEffect (_architects[_selectedArchitect][0]);
			ApplyFeatureEffect (_architects[_selectedArchitect][1]);
			// This must come after the trait effects, because UpdateCells reads
			// Global.WonderDurationModifier, which a quick or slowly trait has just changed.
			UpdateCells ();

			UI.DeleteEffect (this);

			ShowResult ();
		}

		public void Choice1 ()
		{
			Duration = -2;
			_selectedArchitect = _architects.Keys.ToArray () [1];
			ApplyFeatureEffect (_architects[_selectedArchitect][0]);
			ApplyFeatureEffect (_architects[_selectedArchitect][1]);
			UpdateCells ();

			UI.DeleteEffect (this);

			ShowResult ();
		}

		/// <summary>
		/// Applies no trait, so _selectedArchitect stays empty and End has nothing to undo.
		/// </summary>
		public void ChoiceDefault ()
		{
			_rejected = true;
			Duration = -2;
			UI.DeleteEffect (this);
			DoEnd ();
		}

		/// <summary>
		/// Works on every cell in the city and in Egypt that has a wonder progress task. It
		/// refreshes the task's productivity and, when more than one step of work remains, scales
		/// its Complexity by the global duration modifier.
		/// </summary>
		private void UpdateCells ()
		{
			var cells = GC.City.Cells.Values.Where (x => x.AssignedTasks.Any (task => task.Name == "task_wonder_progress_name")).Union (GC.Egypt.Cells.Values.Where (x => x.AssignedTasks.Any (task => task.Name == "task_wonder_progress_name"))).ToArray();
			for (int i = 0; i < cells.Length; i++) {
				var task = cells [i].FindTask ("task_wonder_progress_name");

				task.UpdateProductivity (cells [i].WorkersCount);

				// left estimates the remaining steps: with Complexity 100, Progress 40 and
				// DurationModifier 20, it is ceil(60 / 20) = 3. A task on its last step keeps its
				// Complexity.
				var left = Mathf.CeilToInt ((task.Complexity - task.Progress) / task.DurationModifier);

				if (left > 1) {
					var newComplexity = Mathf.FloorToInt ((float)task.Complexity * Global.WonderDurationModifier);
					// The new Complexity is kept above Progress, so rescaling never completes a
					// task outright. For example, with a modifier of 0.9, Complexity 100 becomes
					// 90, and with Progress 95 that 90 becomes 96.
					if (task.Progress >= newComplexity) {
						newComplexity = task.Progress + 1;
					}
					task.Complexity = newComplexity;
				}
			}
		}

		/// <summary>
		/// Reads _selectedArchitect without checking it, so it is called only after Choice0 or
		/// Choice1 has set it.
		/// </summary>
		public void ShowResult ()
		{
			string feature1 = ToFeatureDescription (_architects [_selectedArchitect] [0]);
			string feature2 = ToFeatureDescription (_architects [_selectedArchitect] [1]);

			var architectName = LocalizationManager.Get (_selectedArchitect);
			PlaySoundInQueue (EventSoundType.Positive, true);
			UI.CreateDialog (this, LM.Get ("random_event_architect_title"), LM.Get ("random_event_architect_result", _targetQuest, architectName, feature1, feature2), "nobles_men", "top", string.Empty);
			UI.AddCloseButton ();
			UI.ShowDialog ();
		}

		/// <summary>
		/// Maps each trait id to one global modifier: discount, bonus, duration, or the chance of
		/// harmful wonder events. For that chance the value is read as a percent, so 10 changes it
		/// by 0.1. Ids come in pairs that move the same modifier in opposite directions, and an id
		/// with no branch here does nothing.
		/// </summary>
		private void ApplyFeatureEffect (string feature)
		{
			var tokens = feature.Split (ARCHITECT_SEPARATOR);
			var featureId = tokens [0];
			var featureValueString = tokens [1];

			if (featureId == "economical")
			{
				Global.AddWonderDiscountModifier (MathUtility.Parse (featureValueString));
			}

			if (featureId == "expensive")
			{
				Global.AddWonderDiscountModifier (-1 * MathUtility.Parse (featureValueString));
			}


			if (featureId == "qualitative")
			{
				Global.AddWonderBonusModifier (MathUtility.Parse (featureValueString));
			}

			if (featureId == "cobbler")
			{
				Global.AddWonderBonusModifier (-1 * MathUtility.Parse (featureValueString));
			}


			if (featureId == "careful")
			{
				Global.EvilRandomWonderEventsModifier -= 0.01f * MathUtility.Parse(featureValueString);
			}

			if (featureId == "risky")
			{
				Global.EvilRandomWonderEventsModifier += 0.01f * MathUtility.Parse(featureValueString);
			}


			if (featureId == "quick")
			{
				Global.AddWonderDurationModifier (-1 * MathUtility.Parse (featureValueString));
			}

			if (featureId == "slowly")
			{
				Global.AddWonderDurationModifier (MathUtility.Parse (featureValueString));
			}
		}

		/// <summary>
		/// Mirrors ApplyFeatureEffect: each branch passes the same signed value to the matching
		/// Remove call, or reverses the direct change, so applying and then removing a trait
		/// cancels out.
		/// </summary>
		private void RemoveFeatureEffect (string feature)
		{
			var tokens = feature.Split (ARCHITECT_SEPARATOR);
			var featureId = tokens [0];
			var featureValueString = tokens [1];

			if (featureId == "economical")
			{
				Global.RemoveWonderDiscountModifier (MathUtility.Parse (featureValueString));
			}

			if (featureId == "expensive")
			{
				Global.RemoveWonderDiscountModifier (-1 * MathUtility.Parse (featureValueString));
			}

			if (featureId == "qualitative")
			{
				Global.RemoveWonderBonusModifier (MathUtility.Parse (featureValueString));
			}

			if (featureId == "cobbler")
			{
				Global.RemoveWonderBonusModifier (-1 * MathUtility.Parse (featureValueString));
			}


			if (featureId == "careful")
			{
				Global.EvilRandomWonderEventsModifier += 0.01f * MathUtility.Parse(featureValueString);
			}

			if (featureId == "risky")
			{
				Global.EvilRandomWonderEventsModifier -= 0.01f * MathUtility.Parse(featureValueString);
			}


			if (featureId == "quick")
			{
				Global.RemoveWonderDurationModifier (-1 * MathUtility.Parse (featureValueString));
			}

			if (featureId == "slowly")
			{
				Global.RemoveWonderDurationModifier (MathUtility.Parse (featureValueString));
			}
		}

		/// <summary>
		/// The negative trait is drawn only from a Group other than the positive trait's Group.
		/// Both traits are then taken out of their pools, so no two architects share a trait.
		/// </summary>
		protected List<string[]> GenerateAchitects (int amount)
		{
			var result = new List<string[]> ();
			var featuresGoods = GC.ArchitectFeatures.Values.Where (x => x.IsPositive).ToList ();
			var featuresBads = GC.ArchitectFeatures.Values.Where (x => !x.IsPositive).ToList ();

			for (int i = 0; i < amount; i++) {
				var selectedFeature1 = featuresGoods.RandomElement();

				var selectedFeature2 = featuresBads.Where (x => x.Group != selectedFeature1.Group).ToList().RandomElement();

				// For integer bounds, the values are multiples of five within [Min, Max]. For
				// example, Min 10 and Max 30 give Range(2, 7), which yields 2 to 6, or 10 to 30
				// after the times five.
				result.Add (new [] {
					selectedFeature1.Id + ARCHITECT_SEPARATOR + UnityEngine.Random.Range (selectedFeature1.Min / 5, selectedFeature1.Max / 5 + 1) * 5,
					selectedFeature2.Id + ARCHITECT_SEPARATOR + UnityEngine.Random.Range (selectedFeature2.Min / 5, selectedFeature2.Max / 5 + 1) * 5
				});

				featuresGoods.Remove (selectedFeature1);
				featuresBads.Remove (selectedFeature2);
			}

			return result;
		}

		/// <summary>
		/// Splits an id|value string and formats the trait's localized name, plus its description
		/// with the value filled in, for the choice buttons.
		/// </summary>
		protected string ToFeatureTooltip (string feature)
		{
			var tokens = feature.Split (ARCHITECT_SEPARATOR);
			var featureId = tokens [0];
			var featureValueString = tokens [1];

			var name = LM.Get (GC.ArchitectFeatures [featureId].Name);
			var description = LM.Get (GC.ArchitectFeatures [featureId].Description, featureValueString);

			return LocalizationManager.Get ("architect_feature_tooltip", name, description);
		}

		protected string ToFeatureDescription (string feature)
		{
			var tokens = feature.Split (ARCHITECT_SEPARATOR);
			var featureId = tokens [0];
			var featureValueString = tokens [1];

			return LM.Get (GC.ArchitectFeatures [featureId].Description, featureValueString);
		}
	}
}
