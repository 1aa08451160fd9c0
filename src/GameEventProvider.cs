/*
 * Finds every exported GameEvent subclass in the loaded assemblies and creates events by ID.
 * LoadEvent fills the ID-to-type table on first use through GetAllEvents, then builds the event
 * with its parameterless constructor and calls InitEvent and RestoreContexts; any failure or
 * unknown ID is logged and yields null.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Reflection.Emit;

public class GameEventProvider {
	static Dictionary<string, System.Type> assets;

    public const string DefaultNamespace = "Events.";

	public GameEventProvider ()
	{
	}
	
	public static void InitEventSystem() {
		
	}
	
	public static GameEvent LoadEvent(string id) {	
		
		GameEvent evt = null;

		if ( assets == null ) GetAllEvents();

		if (assets.ContainsKey(id))
		{
			try {
				evt = System.Activator.CreateInstance( assets[id] ) as GameEvent;
				evt.InitEvent();
                evt.RestoreContexts();
			} catch ( System.Exception e ) {
				Debug.LogError("Error reading script "+id);
				Debug.LogError(e.Message);
				evt = null;
			}
		}
		if (evt == null) {
			Debug.LogError ("Failed to load event! ID: " + id);
		}
		return evt;
	}
	
	public static List<string> GetAllEvents() {
		InitEventSystem();
		List<string> res = new List<string>();
        // Each call replaces the table instead of adding to it.
        assets = new Dictionary<string, System.Type>(new EventNameComparer(System.StringComparer.InvariantCultureIgnoreCase));
		LoadAssets(res);
		return res;
	}

	private static void LoadAssets(List<string> res) {
		// Dynamic assemblies, whose manifest module is a ModuleBuilder, are skipped because they
		// cannot list exported types.
		var assembies = AppDomain.CurrentDomain.GetAssemblies()
							  .Where(a => !(a.ManifestModule is ModuleBuilder))
							  .ToArray();
		
		foreach (Assembly asm in assembies) {
			foreach (Type t in asm.GetExportedTypes())
            {
                if (t.IsSubclassOf(typeof(GameEvent)))
                {
                    var tName = t.ToString();
                    string resId;

                    // Example: Events.Flood gives the ID Flood, while other types keep their full
                    // name. A repeated ID overwrites the table entry but appears twice in the
                    // returned list.
                    if (tName.IndexOf(GameEventProvider.DefaultNamespace) == 0)
                        resId = tName.Substring(GameEventProvider.DefaultNamespace.Length);
                    else
                        resId = tName;

                    res.Add(resId);
                    assets[resId] = t;
                }
            }
		}
	}
	

	public static void Flush() {
	}
}
