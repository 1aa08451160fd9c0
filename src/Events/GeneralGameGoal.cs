/*
 * Shows the scenario's victory conditions in a dialog opened from a world effect icon. ShowEnd
 * builds the text from localized lines and colours each one green when its condition holds and red
 * otherwise; the first line is always red. Begin sets the targets before the icon can be clicked.
 * FindTribe moves the camera to the first region, in a fixed order, that still holds a society.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Events
{
	public class GeneralGameGoal : GameEvent
	{
		private int coquestneedTotal;
		private int cultTarget;
		private int foodTarget;
		private int prodTarget;

		public override void Begin()
		{
			// Targets read by ShowEnd. Conquest needs all 15 regions listed in
			// GetConqestedRegions. Only foodTarget is also checked against a number; the culture
			// and production targets appear only in the text.
			coquestneedTotal = 15;
			cultTarget = 45000;
			foodTarget = 5000;
			prodTarget = 9000;
			UI.AddEffect(this, "icon_world", "menu_gold", "ShowEnd", LM.Get("general_game_goal_title"));
		}
		public void ShowEnd()
		{
			string res = LM.Get("general_game_goal_descr1");

			res += @"<color=red>";
			res += LM.Get("general_game_goal_descr2");
			res += @"</color>";

			// Turns green once region EU5 no longer holds a society.
			if (!GC.Egypt.Cells["EU5"].HasSociety)
				res += @"<color=green>";
			else
				res += @"<color=red>";

			res += LM.Get("general_game_goal_descr3");
			res += @"</color>";

			if (GetConqestedRegions() >= coquestneedTotal)
				res += @"<color=green>";
			else
				res += @"<color=red>";

			res += LM.Get("general_game_goal_descr4", coquestneedTotal);
			res += @"</color>";

			if (GC.Techs["tech_religious_unification"].Explored)
				res += @"<color=green>";
			else
				res += @"<color=red>";

			res += LM.Get("general_game_goal_descr5", cultTarget);
			res += @"</color>";

			if (GC.Egypt.MapObjects["obj_memphis_el1"].IsVisible)
				res += @"<color=green>";
			else
				res += @"<color=red>";

			res += LM.Get("general_game_goal_descr6", prodTarget);
			res += @"</color>";

			// Food is compared with the target scaled by the trials_discount global and floored;
			// for example, a discount of 0.8 gives Floor(5000 * 0.8) = 4000.
			if (GC.ResourcesContext["food"].Count >= Mathf.Floor(foodTarget * GC.Events["globals"].Get<float>("trials_discount")))
				res += @"<color=green>";
			else
				res += @"<color=red>";

			res += LM.Get("general_game_goal_descr7", foodTarget);
			res += @"</color>";

			UI.CreateDialog(this, LM.Get("general_game_goal_title"), res, "events_for_techs", "top", string.Empty);
			UI.AddButton(LM.Get("general_game_goal_choice_1"), string.Empty, "ShowTribes", true, false);
			UI.ShowDialog(false);
		}
		public int GetConqestedRegions()
		{
			var region_list = new List<string>()
			{
				"EL1",
				"EL5",
				"EU20",
				"EU15",
				"EU12",
				"EU8",
				"EU7",
				"EU6",
				"EU5",
				"EU4",
				"EU3",
				"EU2",
				"EU1",
				"EN1",
				"EN2"
			};
			var RegionControled = 0;
			// A region counts as conquered when it is explored and holds no society, so the result
			// ranges from 0 to 15.
			foreach (var regID in region_list)
			{
				var cell = GC.Egypt.Cells[regID];

				if ((!cell.HasSociety) && (cell.IsExplored))
					RegionControled++;
			}
			return RegionControled;
		}
		public override bool IsEnded()
		{
			return false;
		}
		public void ShowTribes()
		{
		}
		public void FindTribe()
		{
			string playerRegionID;
			// Checks the regions in a fixed order and picks the first that still holds a society;
			// if none does, the method returns without moving the camera.
			if (GC.Egypt.Cells["EU3"].HasSociety)
			{
				playerRegionID = "EU3";
			}
			else
			if (GC.Egypt.Cells["EU2"].HasSociety)
			{
				playerRegionID = "EU2";
			}
			else
			if (GC.Egypt.Cells["EU1"].HasSociety)
			{
				playerRegionID = "EU1";
			}
			else
			if (GC.Egypt.Cells["EU4"].HasSociety)
			{
				playerRegionID = "EU4";
			}
			else
			if (GC.Egypt.Cells["EU5"].HasSociety)
			{
				playerRegionID = "EU5";
			}
			else
			if (GC.Egypt.Cells["EU6"].HasSociety)
			{
				playerRegionID = "EU6";
			}
			else
			if (GC.Egypt.Cells["EU7"].HasSociety)
			{
				playerRegionID = "EU7";
			}
			else
			if (GC.Egypt.Cells["EU8"].HasSociety)
			{
				playerRegionID = "EU8";
			}
			else
			if (GC.Egypt.Cells["EN1"].HasSociety)
			{
				playerRegionID = "EN1";
			}
			else
			if (GC.Egypt.Cells["EU12"].HasSociety)
			{
				playerRegionID = "EU12";
			}
			else
			if (GC.Egypt.Cells["EU15"].HasSociety)
			{
				playerRegionID = "EU15";
			}
			else
			if (GC.Egypt.Cells["EU20"].HasSociety)
			{
				playerRegionID = "EU20";
			}
			else
			if (GC.Egypt.Cells["EL1"].HasSociety)
			{
				playerRegionID = "EL1";
			}
			else
			if (GC.Egypt.Cells["EN2"].HasSociety)
			{
				playerRegionID = "EN2";
			}
			else
			if (GC.Egypt.Cells["EL5"].HasSociety)
			{
				playerRegionID = "EL5";
			}
			else
			{
				return;
			}

			var endPos = GC.Egypt.Cells[playerRegionID];
			UI.MoveCameraTo(endPos, 1.5f);
		}
	}
}
