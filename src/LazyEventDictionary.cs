/*
 * Maps event IDs to GameEvent objects, where a null value marks a known event that is not loaded
 * yet. The indexer loads such an event through GameEventProvider on first access and keeps it.
 * CollectDeadEvents releases finished events with no references and resets their entries to null,
 * so the next access loads them again. The parameterless constructor compares keys through
 * EventNameComparer over a case-insensitive invariant comparer, while the JSON constructor keeps
 * the dictionary it is given.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public class LazyEventDictionary
{
	public Dictionary<string, GameEvent> map;

	[JsonConstructor]
	public LazyEventDictionary(Dictionary<string, GameEvent> m)
	{
		map = m;
    }

    public LazyEventDictionary()
	{
		map = new Dictionary<string, GameEvent>(new EventNameComparer(StringComparer.InvariantCultureIgnoreCase));
	}

	[JsonIgnore]
	private List<string> toUnload = new List<string>();

	/// <summary>
	/// Every key starts as null, so each event loads only when first read.
	/// </summary>
	public LazyEventDictionary(List<String> keys) : this()
	{
		foreach (string key in keys)
		{
			map.Add(key, null);
		}
	}

	[JsonIgnore]
	public IEnumerable<GameEvent> Values{
		get{return map.Values;}
	}

	[JsonIgnore]
	public GameEvent this[string key] {
		get{
			// An unknown key logs an error and yields null instead of throwing.
			if (!map.ContainsKey (key)) {
				Debug.LogError ("Failed to find event: " + key);
				return null;
			}
			if (null == map[key]) 
                map[key] = GameEventProvider.LoadEvent(key);

			return map[key];
		}
	}

    public void CollectDeadEvents()
    {
        // Keys are collected first and cleared in a second loop, so map is not changed while its
        // Keys are being enumerated.
        toUnload.Clear();
        foreach (string s in map.Keys)
        {
            if (map[s]!=null && map[s].State == EventState.Finished && map[s].RefsCount == 0 && map[s].CanBeUnloaded())
            {
                toUnload.Add(s);
            }
        }

        foreach (string s in toUnload)
        {
            map[s].ReleaseData();
            map[s] = null;
        }

        toUnload.Clear();
    }

    internal void Clear()
    {
        map.Clear();
    }

    internal bool ContainsKey(string eId)
    {
        return map.ContainsKey(eId);
    }

    internal void Add(GameEvent ne)
    {
        // A duplicate ID is ignored and the event already stored stays.
        if (map.ContainsKey(ne.ID))
        {
            return;
        }
        map.Add(ne.ID, ne);
    }

    public void Flush()
    {
        map.Clear();
    }
}
