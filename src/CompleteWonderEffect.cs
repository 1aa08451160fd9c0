/*
 * Finishes a wonder on the source cell. It hides the cell's last wonder-base object and any
 * wonders listed as overlapping it, creates a bonus task scaled by completion level and the global
 * wonder bonus, adds the Osiris bonus, and ensures the wonder group task exists. It then reveals
 * the wonder's object on the city map and on the Egypt map, passing size, form, material and step
 * count where customization applies. Sandbox games stop after that. Otherwise two specific wonders
 * run their final event, and an error is logged when neither map object was found.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;

public class CompleteWonderEffect : Effect
{
    private readonly Wonder _wonder;
	/// <summary>
	/// Fraction of full completion, default 1; it scales the bonus prices, the bonus modifier and
	/// the pyramid step counts.
	/// </summary>
	private readonly float _completeLevel;
    public CompleteWonderEffect(Wonder wonder, float completeLevel = 1)
    {
        _wonder = wonder;
		_completeLevel = completeLevel;
    }

	/// <summary>
	/// Maps a wonder id to default wonders that occupy the same city-map spot. Completing the key
	/// wonder hides their objects and clears their BuildedWonder.
	/// </summary>
	private readonly Dictionary<string, string[]> _intersected = new Dictionary<string, string[]> {
		{"joser", new string[]{"Tomb_Raneb", "Tomb_Senedj"} },
		{"Tomb_Unas", new string[]{"Tomb_Hotepsekhemwy", "Tomb_Nynetjer"} }
	};

	protected void ResolveEffect(IQueueLocker locker)
	{
        sortingOrder = -1;

        var lastWonderBase = Source.Cell.GetLastImprovement();
	    if (lastWonderBase != null)
	    {
	        var map = GameContext.Current.GetMapForCell(Source.Cell.ID);

			// Base object key is the lower-cased cell id, then "_obj_", then the object id; for
			// example cell "C05" with object "b2" gives "c05_obj_b2". A missing key is logged only
			// when the base actually names an object.
			var wonderBaseId = Source.Cell.ID.ToLowerInvariant() + "_obj_" + lastWonderBase.MapObjectId;

	        if (map.MapObjects.ContainsKey(wonderBaseId))
	        {
				map.MapObjects[wonderBaseId].HideImmediately(locker);
	        }
	        else if (!string.IsNullOrEmpty(lastWonderBase.MapObjectId))
	        {
	            UnityEngine.Debug.LogError("Map object not found: " + wonderBaseId + " for " + lastWonderBase.Name);
	        }
	    }

		//Kludges for overlaped wonders
		if (_intersected.ContainsKey (_wonder.Id)) {
			var cityMap = GameContext.Current.City;
			var items = _intersected [_wonder.Id];
			foreach (var item in items) {
				// The DefaultWonders indexer requires each listed id to be present.
				var intersectWonder = GameContext.Current.DefaultWonders [item];					
                if (cityMap.MapObjects.ContainsKey(intersectWonder.MapObjectId))
                {
                    cityMap.MapObjects[intersectWonder.MapObjectId].HideImmediately();
                    intersectWonder.BuildedWonder = null;
                }
			}
		}


        if (_wonder.SizeId == "colossal")
            GameContext.Current.Events["globals"].Set("HasColossalPyramid", true);

        var wonderBonusTemplate = new WonderCompletedTaskTemplate(_wonder);
        TaskTemplate.CreateTaskFrom<WonderCompletedTaskTemplate>(wonderBonusTemplate, Source.Cell, task =>
        {
			// For Sneferu houses the configuration callback returns before setting the source
			// type, the prices or the bonus modifier.
			if(_wonder.Id.StartsWith("Sneferu_House_")){
				return;
			}
            task.SourceTypeId = "builds";

            var bonus = _wonder.GetBonus();
            foreach (var resourceAmount in bonus)
            {
                // Example: a bonus of 10 gold with completion level 0.5 and WonderBonus 1.2 yields
                // a price of 6.
                task.Prices.Add(resourceAmount.ResourceId, _completeLevel * resourceAmount.Amount * GameContext.Current.WonderBonus);
            }

			task.BonusModifier = _completeLevel * GameContext.Current.WonderBonus;
        });

		Global.AddOsirisPowerBonus(_wonder.GetOsirisBonus());

        // The group task is created only once per cell, checked by its name.
        if (!Source.Cell.HasTask("task_wonder_group_name"))
        {
            TaskTemplate.CreateTaskFrom<WonderGroupTaskTemplate>(Source.Cell);
        }

        if (Source.Cell.CityCell)
        {
            var terrainId = string.IsNullOrEmpty(_wonder.TerrainId) ? "Base" : _wonder.TerrainId;
            // The terrain switch is queued and runs after a short delay inside ActivateTerrain.
            EffectQueue.Add(() => ActivateTerrain(Source.Cell.ID, terrainId));
        }

	    // Without a map object id, nothing is shown, and the sandbox check, the final events and
	    // the not-found error are all skipped.
	    if (string.IsNullOrEmpty(_wonder.MapObjectId))
	    {
	        UnityEngine.Debug.LogWarning("MapObject not defined for " + _wonder.Id);
	        return;
	    }

        var cityWonderId = _wonder.MapObjectId;
	    var isCullObjectFound = false;
	    var isCityObjectFound = false;
        var city = GameContext.Current.City;
	    if (city.MapObjects.ContainsKey(cityWonderId))
	    {
	        // Records that the city-map copy exists; it later decides how the Egypt-map copy is
	        // shown and whether the final error is logged.
	        isCullObjectFound = true;

			// Tomb_Ibi is customized on the city map even when CanCustomize is false.
			var customizeThis = _wonder.CanCustomize || _wonder.Id == "Tomb_Ibi";

			// The upgrade click sound is set only for plain wonders whose object has not yet
			// played its sound.
			if( !customizeThis && !city.MapObjects[cityWonderId].SoundPlayed ) {
				MapViewController.SoundToPlay = "order_upgrade_click";
			}

            var showEffect = new ShowMapObjectEffect(cityWonderId, false, customizeThis);
            showEffect.Initialize(new EffectParameters{Source = Source});
            showEffect.Resolve();

			if (customizeThis) {
				var originalWonderObject = city.MapObjects[cityWonderId];
				var wonderSettings = new System.Collections.Hashtable ();
				wonderSettings.Add("size", _wonder.SizeId);
				wonderSettings.Add("form", _wonder.FormId);
				wonderSettings.Add("material", _wonder.FinishId);
				wonderSettings.Add("source", locker);
				wonderSettings.Add("cell", Source.Cell);
				if (_wonder.FormId == "step_pyramid") {
					// Example: completion 0.5 with StepCount 6 gives floor(3) = 3 steps;
					// completion 0.1 gives floor(0.6) = 0, which is raised to the minimum of 1.
					var stepCount = Mathf.Max(1, Mathf.FloorToInt (_completeLevel * GameContext.Current.WonderSizes [_wonder.SizeId].StepCount));
					wonderSettings.Add ("stepCount", stepCount);
				}
				if (_wonder.FormId == "mastaba") {
					var stepCount = Mathf.Max(1, Mathf.FloorToInt (_completeLevel * GameContext.Current.WonderSizes [_wonder.SizeId].MastabaSteps));
					wonderSettings.Add ("stepCount", stepCount);
				}

				_wonder.BuildedWonder = new WonderSettings (wonderSettings);
				originalWonderObject.OnWonderApplied.Invoke (wonderSettings, true, Source.Cell.CityCell, true);
			} else {
				MapDragController.Instance.LookTo (locker, Source.Cell);
            }
	    }

		// On the Egypt map the object key is the map object id prefixed with ED03_, except for
		// Sneferu houses, which use the id unchanged.
		cityWonderId = "ED03_" + _wonder.MapObjectId;
		if(_wonder.Id.StartsWith("Sneferu_House_")){
			cityWonderId = _wonder.MapObjectId;
		}
		var egypt = GameContext.Current.Egypt;
		if (egypt.MapObjects.ContainsKey(cityWonderId)) {			

			isCityObjectFound = true;
			// When the city-map copy was already shown, the Egypt copy is shown without
			// customization and with cell ED03 as its source instead of the source cell.
			var customizeThis = _wonder.CanCustomize && !isCullObjectFound;
			var showEffect = new ShowMapObjectEffect(cityWonderId, false, customizeThis);
			if( isCullObjectFound ) {
				showEffect.Initialize(new EffectParameters{Source = new Events.CellSource() { Cell = GameContext.Current.Egypt.Cells ["ED03"]}});
			} else {
				showEffect.Initialize(new EffectParameters{Source = Source});
			}
            showEffect.Resolve();

			if (_wonder.CanCustomize) {
				var originalWonderObject = egypt.MapObjects[cityWonderId];
				var wonderSettings = new System.Collections.Hashtable ();
				wonderSettings.Add("size", _wonder.SizeId);
				wonderSettings.Add("form", _wonder.FormId);
				wonderSettings.Add("material", _wonder.FinishId);
				wonderSettings.Add("source", locker);
				wonderSettings.Add("cell", Source.Cell);
				if (_wonder.FormId == "step_pyramid") {
					var stepCount = Mathf.Max(1, Mathf.FloorToInt (_completeLevel * GameContext.Current.WonderSizes [_wonder.SizeId].StepCount));
					wonderSettings.Add ("stepCount", stepCount);
				}
				if (_wonder.FormId == "mastaba") {
					var stepCount = Mathf.Max(1, Mathf.FloorToInt (_completeLevel * GameContext.Current.WonderSizes [_wonder.SizeId].MastabaSteps));
					wonderSettings.Add ("stepCount", stepCount);
				}

				_wonder.BuildedWonder = new WonderSettings (wonderSettings);
				// Settings are still applied when CanCustomize is set. The second and third flags
				// swap depending on whether the city-map copy was found.
				originalWonderObject.OnWonderApplied.Invoke (wonderSettings, !isCullObjectFound, isCullObjectFound, true);
			}
        }

        // Sandbox games skip the final events and the missing-object error.
        if (Global.GameParamSelected("company_sandbox"))
	        return;

        if (_wonder.Id == "white_wall" || _wonder.Id == "main_temple")
        {
            GameContext.Current.RunEvent(_wonder.FinalEventId);
        }

		
		// The error is logged only when neither map held the object.
		if (!isCullObjectFound && !isCityObjectFound) {
            UnityEngine.Debug.LogErrorFormat("MapObject not found: {0} for wonder {1}", _wonder.MapObjectId, _wonder.Id);
		}
	}

    protected override void ResolveEffect()
    {
        // The effect passes itself as the queue locker.
        this.ResolveEffect (this);
    }

	/// <summary>
	/// Lets a caller supply its own locker, so hiding, camera moves and the applied settings use
	/// the caller's queue.
	/// </summary>
	public void ResolveInQueue(IQueueLocker locker)
	{
		this.ResolveEffect (locker);
	}

	private IEnumerator ActivateTerrain (string cellId, string terrainId)
	{
		// Waits 0.01 seconds before switching the cell's terrain and showing building smoke on it.
		yield return new WaitForSeconds (0.01f);

		MapViewController.GetCurrent ().ActivateTerrain (cellId, terrainId);
	    MapViewController mvc = MapViewController.GetCurrent();
	    mvc.ShowBuildingSmoke( GameContext.Current.GetCell( cellId ) );

		yield return null;
	}
}
