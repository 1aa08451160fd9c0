/*
 * Connects a MapObject model to its Unity view, passing visibility changes through events that a
 * MapObjectView subscribes to. ShowImmediately looks up an existing view by name in the current
 * MapViewController; if there is none, it creates one from the prefab sources and binds the view's
 * handlers to this context's events. InstantiateMapObject2 is a static variant that creates an
 * instance with no context binding and its particle systems switched off.
 */
using System;
using System.Linq;
using System.Collections;
using UnityEngine;
using UnityEngine.Events;
using Object = UnityEngine.Object;

public class MapObjectContext : Context {
    public event UnityAction OnShow;
    public event UnityAction<IQueueLocker> OnHide;
    public event UnityAction<bool> OnShowIm;
    public event UnityAction<bool> OnHideIm;
    /// <summary>
    /// This starts as an empty lambda so it can be invoked without a null check;
    /// InstantiateMapObject replaces it by assignment, so only the handler of the last view created
    /// remains.
    /// </summary>
    public Action<Hashtable, bool, bool, bool> OnWonderApplied = (args, withEffect, cityMap, playSound) => { };

    private MapObject mapObject;
	
	public MapObjectContext(MapObject mo, string map_name)
	{
		mapObject = mo;
	}
	
	public override Guid ModelID(){
		return mapObject.ModelID;
	}
	
	public string ID { get { return mapObject.ID; } }
	
	public bool IsVisible
	{
		get => mapObject.IsVisible;
        set
        {
            // The setter raises OnShowIm or OnHideIm with false before writing the model, then
            // notifies subscribers.
            if (value && OnShowIm != null)
            {
				OnShowIm(false);
            }
            else if (!value && OnHideIm != null)
            {
				OnHideIm(false);
            }

            mapObject.IsVisible = value;
            NotifySubscribers();
        }
	}

	/// <summary>
	/// Unlike the IsVisible setter, Hide and Show write the model flag directly and do not call
	/// NotifySubscribers; the view learns of the change only through OnHide or OnShow.
	/// </summary>
	public void Hide(IQueueLocker locker) {
		mapObject.IsVisible = false;
        if (OnHide != null) { OnHide(locker); }
    }

	public void Show() {
		mapObject.IsVisible = true;
		if (OnShow != null)
		    OnShow();
	}

	public void HideImmediately(IQueueLocker locker = null)
    {
        mapObject.IsVisible = false;
        if (OnHide != null) { OnHide(locker); }
    }

    public bool SoundPlayed;
	public void ShowImmediately(string onlyChild = null, bool withDelay = false, bool wonder = false, bool instantly = false) {
		var mapViewController = MapViewController.GetCurrent();

        MapObjectView mapObjectView = null;
        // Both lookups compare the view's GameObject name with ID case-insensitively, since a
        // component's name is its GameObject's name.
        if (mapViewController.mapObjects.Any(x => x.name.Equals(ID, StringComparison.OrdinalIgnoreCase)))
        {
            mapObjectView = mapViewController.mapObjects.First(x => x.gameObject.name.Equals(ID, StringComparison.OrdinalIgnoreCase));
            // On a view that already exists, an empty value or "all" leaves the children as they
            // are; otherwise only the matching child is switched on, and other children are left
            // unchanged.
            if (!string.IsNullOrEmpty(onlyChild) && !onlyChild.Equals("all", StringComparison.OrdinalIgnoreCase)) {
                for (int i = 0; i < mapObjectView.transform.childCount; i++) {
                    var child = mapObjectView.transform.GetChild(i);
                    if (child.name.Equals(onlyChild, StringComparison.OrdinalIgnoreCase))
                    {
                        child.gameObject.SetActive(true);
                    }
                }
            }
        }
        else
        {
            mapObjectView = InstantiateMapObject(onlyChild, wonder, mapViewController);
        }

        mapObject.IsVisible = true;
		// With withDelay the model still becomes visible, but the view is not told now.
		if (OnShowIm != null && !withDelay)
		    OnShowIm(instantly);
	}

	private MapObjectView InstantiateMapObject(string onlyChild, bool wonder, MapViewController mapController)
	{
		var mapObjectPrefabs = mapController.MapObjectSources;
		
		var instOriginal = mapObjectPrefabs.FindByName(ID);
		if (null == instOriginal) {
			Debug.LogError ("Failed to find object " + ID);
			return null;
		}

		var instance = Object.Instantiate(instOriginal);
        // Instantiate appends "(Clone)" to the name, and resetting it keeps the name equal to ID,
        // so a later ShowImmediately finds this view instead of creating another.
        instance.name = instOriginal.name;

        var instanceView = instance.AddComponent<MapObjectView>();
        // Registering the view in mapObjects is what lets later lookups reuse it.
        mapController.mapObjects.Add(instanceView);
		instance.transform.SetParent(mapController.MapObjects.transform);
		instance.transform.localScale = Vector3.one;

		instanceView.mapController = mapController;
		instanceView.BindWith(this);
		OnShow += instanceView.OnShow;
		OnHide += instanceView.OnHide;
		OnShowIm += instanceView.OnShowIm;
		OnHideIm += instanceView.OnHideIm;
		OnWonderApplied = instanceView.OnWonderApplied;

		// Here each non-matching child is deactivated and the comparison is case-sensitive, unlike
		// the lookup path in ShowImmediately.
		if (!string.IsNullOrEmpty(onlyChild) && onlyChild != "all") {
			for (int i = 0; i < instance.transform.childCount; i++) {
				var child = instance.transform.GetChild(i);
				child.gameObject.SetActive(child.name == onlyChild);
			}
		}

	    // A match only counts after the first character: "RiverCanal" gives 5 and counts as a
	    // canal, while a name starting with "Canal" gives 0 and does not.
	    bool isCanal = instance.name.IndexOf("Canal", StringComparison.OrdinalIgnoreCase) > 0;

        if (!wonder && !isCanal)
            BatchGameObject(instance);
        else if (isCanal)
        {
            // Canal instances are raised by one unit on their local y axis instead of being
            // batched.
            var pos = instance.transform.localPosition;
            pos.y +=1 ; // HACKHACK!!! 
            instance.transform.localPosition = pos;
        }

        return instanceView;
	}

	public static void InstantiateMapObject2(string ID) {
        var mapViewController = MapViewController.GetCurrent();



        var mapObjectPrefabs = mapViewController.MapObjectSources;
		
		var instOriginal = mapObjectPrefabs.FindByName(ID);
		if (null == instOriginal) {
			Debug.LogError ("Failed to find object " + ID);
			return;
		}

		var instance = Object.Instantiate(instOriginal);
        instance.name = instOriginal.name;
        
		instance.transform.SetParent(mapViewController.MapObjects.transform);
		instance.transform.localScale = Vector3.one;

        // Passing true includes inactive objects, so every particle system in the prefab copy is
        // switched off before the root is activated.
        var children = instance.GetComponentsInChildren<ParticleSystem>(true);
        foreach (var child in children)
        {
                child.gameObject.SetActive(false);
        }

        bool isCanal = instance.name.IndexOf("Canal", StringComparison.OrdinalIgnoreCase) > 0;

        if (!isCanal)
            BatchGameObject(instance);
        else if (isCanal)
        {
            var pos = instance.transform.localPosition;
            pos.y += 1; // HACKHACK!!! 
            instance.transform.localPosition = pos;
        }
        instance.SetActive(true);
    }

    public static void BatchGameObject(GameObject obj)
    {
        return;
    }

}
