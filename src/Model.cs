/*
 * Base class that gives every model a fresh GUID at construction and records it in a static
 * GUID-to-model registry, so any model can be found by ID. Every registry access takes the same
 * lock. Flush sets each registered model's ID to Guid.Empty and empties the registry.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Newtonsoft.Json;

public class Model
{
    private Guid _modelId;
    private static Dictionary<Guid, Model> guidToModelMap = null;
    private static readonly object mapLock = new object();
    
    public Model()
    {
        lock (mapLock) {
            if (guidToModelMap == null) {
                guidToModelMap = new Dictionary<Guid, Model> ();
            }
            _modelId = Guid.NewGuid();
            guidToModelMap.Add(_modelId, this);
        }
    }


    public static void Flush() {
        lock (mapLock) {
            if (guidToModelMap == null) {
                return;
            }
            foreach (Model model in new List<Model>(guidToModelMap.Values)) {
                model.ModelID = Guid.Empty;
            }
            guidToModelMap.Clear();
        }
    }


    /// <summary>
    /// Returns a snapshot of the registered models that are Cell instances.
    /// </summary>
    public static List<Model> getCells()
    {
        lock (mapLock) {
            return new List<Model>(guidToModelMap.Values).FindAll(m => m is Cell);
        }
    }

    public static Model GetByID(Guid id)
    {
        Model model = null;

        lock (mapLock) {
            if (!guidToModelMap.TryGetValue(id, out model)) return null;
        }
        return model;
    }

    /// <summary>
    /// Setting the ID moves the registry entry; Guid.Empty, or an ID another model already holds,
    /// leaves this model out of the registry.
    /// </summary>
    public Guid ModelID
    {
        get
        {
            return _modelId;
        }
        set
        {
            lock (mapLock) {
                guidToModelMap.Remove(_modelId);
                _modelId = value;
                if(_modelId != Guid.Empty && !guidToModelMap.ContainsKey(_modelId)) {
                    guidToModelMap.Add(_modelId, this);
                }
            }
        }
    }

    ~Model() {
        lock (mapLock) {
            guidToModelMap.Remove(ModelID);
            ModelID = Guid.Empty;
        }
    }
}
