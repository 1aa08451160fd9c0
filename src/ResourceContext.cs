/*
 * Tracks one resource's count and the sources that produce or consume it, turning each source's
 * amounts and buff multipliers into a net production per SourceType. Each instance registers
 * itself in a static map by resource ID, so ContextForResource can find it until Flush empties the
 * map. Figures are cached: adding a source or a change reported by a dependency clears the cache,
 * and the next read rebuilds the per-type sums and then the per-type productivity from them.
 * PreCollect sets Locked on task sources when the count would fall below zero, the cached sums
 * leave locked sources out, and ResetSources clears most of those flags again.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Utils;
using UnityEngine;

public class ResourceContext : Context
{
    private const int PRODUCTION_COLUMN = 0;
    private const int CONSUMPTION_COLUMN = 1;
    private const int PRODUCTION_BUFF_COLUMN = 2;
    private const int CONSUMPTION_BUFF_COLUMN = 3;
    private const int GLOBAL_PRODUCTION_BUFF_COLUMN = 4;
    private const int GLOBAL_CONSUMPTION_BUFF_COLUMN = 5;

    private ContextDictionary<Guid, SourceContext, Source> sources;

    /// <summary>
    /// Shared by all instances; constructing a second context for the same resource ID before Flush
    /// makes Add throw.
    /// </summary>
    private static Dictionary<string, ResourceContext> map = new Dictionary<string, ResourceContext>();
	
	private Resource resource;

    /// <summary>
    /// Starts false, so the first productivity read builds the cache.
    /// </summary>
    private bool isCacheActual;

	[ReflectionCompare.DoNotCompare]
	private Dictionary<SourceType, float[]> cachedSourceMap;
	private Dictionary<SourceType, float> cahcedProductivityForSource;
	
	public ResourceContext(Resource _resource)
	{
        cahcedProductivityForSource = new Dictionary<SourceType, float>();
        cachedSourceMap = new Dictionary<SourceType, float[]>();

        resource = _resource;

        sources = new ContextDictionary<Guid, SourceContext, Source>(resource.Sources,
            (s) => s.source);
        // Each Source gets a SourceContext keyed by its SourceID, with this context added as its
        // dependency.
        sources.Sync(s => s.SourceID, s =>
        {
            var sc = new SourceContext(s);
            sc.AddDependecy(this);
            return sc;
        });

        map.Add(resource.ID, this);
    }

    public static ResourceContext ContextForResource(string r)
    {
        if (map.ContainsKey(r))
            return map[r];
        return null;
    }

    public static void Flush()
    {
        map.Clear();
    }

    public void ClearCache()
    {
        isCacheActual = false;
        NotifySubscribers();
    }

    /// <summary>
    /// A change reported by any dependency invalidates the cached figures and notifies subscribers.
    /// </summary>
    public override void OnDependencyChanded()
    {
        ClearCache();
    }

    private void UpdateCahcedValues()
    {
        RecalculateSourceMap();
        RecalculateProductivityForSources();
        isCacheActual = true;
    }

    public override Guid ModelID(){
		return resource.ModelID;
	}

    public SourceContext GetSourceById(Guid id)
    {
        if (sources.ContainsKey(id))
            return sources[id];

        return null;
    }

    public Model ResourceLocker { get; private set; }



    public void PreCollect()
    {
        var production = Production;
        float consumption = 0f;
        ResourceLocker = null;
        // Example: Count 10 and production -15 give -5. A task source consuming 3 (buffs 1) is
        // locked and lifts the sum to -2, which is still negative. A second one consuming 4 lifts
        // it to +2, and the loop stops there. Production is read once before the loop, so each
        // lock is counted through the running consumption total.
        if (Count + production < 0)
        {
            foreach (SourceContext sContext in sources.Values)
            {
                string type = sContext.SourceType.ID;
                // Upkeep, builds, dues, trading and tombs upkeep sources are never locked here,
                // only other task sources.
                if (sContext.Model is CellTask
                    && !type.Equals("build_upkeep", StringComparison.OrdinalIgnoreCase)
                    && !type.Equals("builds", StringComparison.OrdinalIgnoreCase)
                    && !type.Equals("dues", StringComparison.OrdinalIgnoreCase)
                    && !type.Equals("tombs_upkeep", StringComparison.OrdinalIgnoreCase)
                    && !type.Equals("trading", StringComparison.OrdinalIgnoreCase))
                {
                    var t = sContext.Model as CellTask;
                    t.NotEnoughMinerals = true;
                    consumption += sContext.Consumption * GetGlobalConsBuff() * GetConsBuff(sContext.SourceType);
                    sContext.Locked = true;
                    if (Count + production + consumption >= 0)
                    {
                        if (type.Equals("building", StringComparison.OrdinalIgnoreCase))
                        {
                            // Only when the source that closes the deficit is of type "building"
                            // is its model recorded as ResourceLocker; otherwise the field stays
                            // null.
                            ResourceLocker = sContext.Model;
                        }
                        break;
                    }
                }
            }

            // The zero-level event is queued whenever the starting sum was negative, even if
            // locking covered the deficit.
            if (!string.IsNullOrEmpty(resource.ZeroLevelEventId) && GameContext.Current.Events[resource.ZeroLevelEventId].CanWeStart())
            {
                GameEventController.Instance.AddEventToQueue(resource.ZeroLevelEventId);
            }
        }
    }

    public void Collect()
    {
        // PrevCount keeps the value from before this turn's change; the authority resource passes
        // 100 to UnsignedToFloor, and every other resource passes 10.
        PrevCount = Count;
        if (ID == "authority")
        {
            Count += MathUtility.UnsignedToFloor(Production, 100);
        }
        else
        {
            Count += MathUtility.UnsignedToFloor(Production, 10);
        }
    }

    public void ResetSources()
    {
        foreach (SourceContext sContext in sources.Values)
        {
            if (sContext.Locked)
            {
                var st = sContext.SourceType.ID;
                // Locks on build_upkeep and tombs_upkeep sources survive this reset; all other
                // locks are cleared.
                if (st.Equals("build_upkeep", StringComparison.OrdinalIgnoreCase) || st.Equals("tombs_upkeep", StringComparison.OrdinalIgnoreCase)) continue;
                sContext.Locked = false;
            }
        }
    }

    public string ID{
		get { return resource.ID; }
	}

    public string IconId{
		get { return resource.IconId; }
	}

    public string IconBackgroundId
    {
        get { return resource.IconBackgroundId; }
    }

    public float Production
    {
        get
        {
            // Sums the net value of every SourceType; PositiveProduction skips negative types, so
            // food +5 and upkeep -3 give 2 here and 5 there.
            float result = 0;
            foreach (SourceType item in SourceType.GetAll())
            {
                result += GetProductivityForSource(item);
            }
            return result;
        }
    }

    public float PositiveProduction
    {
        get
        {
            float result = 0;
            foreach (SourceType item in SourceType.GetAll())
            {
                var r = GetProductivityForSource(item);
                if (r > 0)
                    result += r;
            }
            return result;
        }
    }

    public float Count
    {
		get { return resource.Count; }
        set {
            // The stored value is clamped to at least 0, but the zero-level check uses the raw
            // value, so setting -4 stores 0 and may queue the event.
            resource.Count = Mathf.Max(0f, value);
            if (value < 0f && !string.IsNullOrEmpty(resource.ZeroLevelEventId) && GameContext.Current.Events[resource.ZeroLevelEventId].CanWeStart())
            {
                GameEventController.Instance.AddEventToQueue(resource.ZeroLevelEventId);
            }
            NotifySubscribers();
        }
	}
	
	public float PrevCount{
		get { return resource.PrevCount; }
		set {	resource.PrevCount = value; }
	}
	
	public bool IsUnlocked {
		get { return resource.IsUnlocked; }
		set { 
			resource.IsUnlocked = value;
			NotifySubscribers (new string[] { "IsUnlocked" });
			// Unlocking changes productivity, so every city cell recomputes its own.
			foreach(var kvp in GameContext.Current.City.Cells)
			{
				kvp.Value.UpdateProductivity();
			}
		}
	}
	
	public bool IsPercentage{
		get { return resource.IsPercentage; }
	}

    public void AddSource(Source source)
    {
        AddSource(new SourceContext(source));
    }

    public void AddSource(SourceContext sourceContext)
    {
        // An existing entry with the same SourceID is replaced, and the cache is invalidated.
        sources[sourceContext.SourceID] = sourceContext;
        sourceContext.AddDependecy(this);

        ClearCache();
    }


    public void RemoveSource(SourceContext sourceContext)
    {
        RemoveSource(sourceContext.SourceID);
    }

    public void RemoveSource(Model model)
    {
        RemoveSource(model.ModelID);
    }

    public void RemoveSource(Guid modelId)
    {
        if (!sources.ContainsKey(modelId))
        {
            Debug.LogWarning("missing source");
            return;
        }
        // The source is notified while still linked to this context, before the link and the entry
        // are removed.
        sources[modelId].NotifySubscribers();
        sources[modelId].RemoveDependecy(this);
        sources.Remove(modelId);
        NotifySubscribers();
    }

    public string Description{
		get { return resource.Description; }
	}
	
	public string Name{
		get { return resource.Name; }
	}
	
	public string ExtraTip{ 
		get { return resource.ExtraTip; }
	}
	
	public bool IsTipLocked{
		// True only for a non-null, non-empty tip; DeleteExtraTip sets an empty string, which
		// makes this false.
		get { return null != resource.ExtraTip && !resource.ExtraTip.Equals (string.Empty); }
	}
	
	public void SetExtraTip(string msg){
        resource.ExtraTip = msg;
        NotifySubscribers();
    }
	
	public void DeleteExtraTip(){
        resource.ExtraTip = string.Empty;
        NotifySubscribers();
    }

    public float GetProductivityForSource(string type_id)
    {
        return GetProductivityForSource(SourceType.GetByID(type_id));
    }

    private Dictionary<SourceType, float[]> GetSourceMap()
    {
        if (!isCacheActual)
            UpdateCahcedValues();

        return cachedSourceMap;
    }

    private void RecalculateSourceMap()
    {
        cachedSourceMap.Clear();

        foreach (var st in SourceType.GetAll())
        {
            // Amount columns start at 0 and the four multiplier columns start at 1, so sources add
            // to the amounts and multiply the buffs.
            float[] subMap = { 0, 0, 1, 1, 1, 1 };
            cachedSourceMap.Add(st, subMap);
        }

        foreach (var s in sources)
        {
            var st = s.Value.SourceType;
            if (st == null)
            {
                continue;
            }
            // Locked sources add nothing to production or consumption, but their buffs still
            // multiply in; two sources with ProdBuff 1.2 and 1.5 leave 1.8.
            if (!s.Value.Locked)
            {
                cachedSourceMap[st][PRODUCTION_COLUMN] += s.Value.Production;
                cachedSourceMap[st][CONSUMPTION_COLUMN] += s.Value.Consumption;
            }
            cachedSourceMap[st][PRODUCTION_BUFF_COLUMN] *= s.Value.ProdBuff;
            cachedSourceMap[st][CONSUMPTION_BUFF_COLUMN] *= s.Value.ConsBuff;
            cachedSourceMap[st][GLOBAL_PRODUCTION_BUFF_COLUMN] *= s.Value.GlobalProdBuff;
            cachedSourceMap[st][GLOBAL_CONSUMPTION_BUFF_COLUMN] *= s.Value.GlobalConsBuff;
        }
    }

    public float GetProductivityForSource(SourceType sourceType)
    {
        if (!isCacheActual)
            UpdateCahcedValues();

        // A SourceType not returned by SourceType.GetAll has no entry, and the dictionary indexer
        // throws.
        return cahcedProductivityForSource[sourceType];
    }

    private void RecalculateProductivityForSources()
    {
        cahcedProductivityForSource.Clear();

        foreach (var st in SourceType.GetAll())
        {
            var dto = cachedSourceMap[st];
            // Net for this type: own amounts times local and global buffs, production minus
            // consumption.
            float scProduction = dto[PRODUCTION_COLUMN] * dto[PRODUCTION_BUFF_COLUMN] * dto[GLOBAL_PRODUCTION_BUFF_COLUMN];
            float scConsumption = dto[CONSUMPTION_COLUMN] * dto[CONSUMPTION_BUFF_COLUMN] * dto[GLOBAL_CONSUMPTION_BUFF_COLUMN];

            var result = scProduction - scConsumption;
            foreach (var s in cachedSourceMap)
            {
                if (s.Key == st)
                    continue;

                // A type's global buff also scales every other type's raw amounts, without their
                // local buffs. Example: A has production 10, buff 1 and global 1.1, and B has
                // production 20. A's result is 10·1·1.1 + 20·0.1 = 13.
                result += s.Value[PRODUCTION_COLUMN] * (dto[GLOBAL_PRODUCTION_BUFF_COLUMN] - 1);
                result -= s.Value[CONSUMPTION_COLUMN] * (dto[GLOBAL_CONSUMPTION_BUFF_COLUMN] - 1);
            }

            cahcedProductivityForSource.Add(st, result);
        }
    }

    public float GetProductivityForSourceBrutto(SourceType sourceType)
    {
        var sourceMap = GetSourceMap();

        // Brutto figures apply the local buff only, without any global multiplier.
        return sourceMap[sourceType][PRODUCTION_COLUMN] * sourceMap[sourceType][PRODUCTION_BUFF_COLUMN];
    }

    public float GetConsumptionForSourceBrutto(SourceType sourceType)
    {
        var sourceMap = GetSourceMap();

        return sourceMap[sourceType][CONSUMPTION_COLUMN] * sourceMap[sourceType][CONSUMPTION_BUFF_COLUMN];
    }

    public float GetGlobalProdBuffForSource(SourceType sourceType)
    {
        var sourceMap = GetSourceMap();

        return sourceMap[sourceType][GLOBAL_PRODUCTION_BUFF_COLUMN];
    }

    public float GetGlobalConsBuffForSource(SourceType sourceType)
    {
        var sourceMap = GetSourceMap();

        return sourceMap[sourceType][GLOBAL_CONSUMPTION_BUFF_COLUMN];
    }

    public float GetProdBuff(string sourceType)
	{
		return GetProdBuff(SourceType.GetByID(sourceType));
	}

    public float GetConsBuff(string sourceType)
    {
        return GetConsBuff(SourceType.GetByID(sourceType));
    }

	public float GetProdBuff(SourceType sourceType){
        var sourceMap = GetSourceMap();

        return sourceMap[sourceType][PRODUCTION_BUFF_COLUMN];
	}

	public float GetConsBuff(SourceType sourceType){
        var sourceMap = GetSourceMap();

        return sourceMap[sourceType][CONSUMPTION_BUFF_COLUMN];
	}

    public float GetGlobalProdBuff()
    {
        // Product of every type's global multiplier, so 1.1 and 1.2 give 1.32; PreCollect uses the
        // consumption version to estimate what a locked source frees up.
        float result = 1.0f;
        foreach (var s in GetSourceMap())
        {
            result *= s.Value[GLOBAL_PRODUCTION_BUFF_COLUMN];
        }

        return result;
    }

    public float GetGlobalConsBuff()
    {
        float result = 1.0f;
        foreach (var s in GetSourceMap())
        {
            result *= s.Value[GLOBAL_CONSUMPTION_BUFF_COLUMN];
        }

        return result;
    }

    public void LogAllItems(string sourceType="")
    {
        // An empty filter logs every source; otherwise SourceTypeId must match exactly.
        bool all = string.IsNullOrEmpty(sourceType);
        foreach (var item in sources.Values)
        {
            if(item == null)
            {
                continue;
            }
            var sourceTypeId = item.source == null ? "source null" : item.source.SourceTypeId;
            if(!all && sourceTypeId != sourceType)
            {
                continue;
            }
            var st = cachedSourceMap[item.SourceType];
            // Reads cachedSourceMap without checking isCacheActual, so the spill-over terms come
            // from the last rebuild; the total follows RecalculateProductivityForSources but uses
            // this item's own buffs.
            var total = item.Production * item.ProdBuff * item.GlobalProdBuff
                - item.Consumption * item.ConsBuff * item.GlobalConsBuff;
            foreach (var s in cachedSourceMap)
            {
                if (s.Key == item.SourceType)
                    continue;

                total += s.Value[PRODUCTION_COLUMN] * (item.GlobalProdBuff - 1);
                total -= s.Value[CONSUMPTION_COLUMN] * (item.GlobalConsBuff - 1);
            }
            var itemName = item.Model == null ? "model null" : item.Model.GetType().Name;
            if(item.Model != null && item.Model is CellTask)
            {
                var t = item.Model as CellTask;
                itemName = t.Name;
            }
            var isLocked = item.Locked ? "(Locked)" : string.Empty;
            Debug.LogFormat("{0} - {1}{9}, total:{8}\nProd {2}\nProd buff {3}\nProd glob buff {4}\nCons {5}\nCons buff {6}\nCons glob buff {7}",
                itemName, sourceTypeId, item.Production, item.ProdBuff, item.GlobalProdBuff, item.Consumption, item.ConsBuff, item.GlobalConsBuff, total, isLocked);
        }
    }
}
