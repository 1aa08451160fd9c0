/*
 * Wraps a technology of the research tree. Each instance registers itself in a static id map,
 * which is used to resolve requirement ids lazily. Prices apply CostModifier and, for levelled
 * techs, round up to hundreds. Setting Explored to true for the first time fills and runs the
 * tech's event; ShowInfo runs the same event in info-only mode. Sorting is by grid Index.
 */
using System;
using System.Linq;
using System.Collections.Generic;

public class TechContext : Context, IComparable<TechContext>
{
    Tech _tech;

    [ReflectionCompare.DoNotCompare]
    private List<TechContext> _requirements;
    /// <summary>
    /// Filled by the constructor. Dictionary.Add throws on a duplicate id, so Flush must be called
    /// before contexts are built again.
    /// </summary>
    static Dictionary<string, TechContext> allTechs = new Dictionary<string, TechContext>();

    public TechContext(Tech t)
    {
        _tech = t;
        allTechs.Add(t.ID, this);
    }

    public static void Flush()
    {
        allTechs.Clear();
    }

    public override Guid ModelID()
    {
        return _tech.ModelID;
    }

    public String ID { get { return _tech.ID; } }
    public Int32 X { get { return _tech.X; } }
    public Int32 Y { get { return _tech.Y; } }
    public String ImageId { get { return _tech.ImageId; } }

    public List<TechContext> Requirements
    {
        get
        {
            // Built on first read from allTechs, so every required tech must already be
            // constructed. The list is cached and does not change after a Flush.
            if (_requirements == null)
            {
                _requirements = new List<TechContext>();
                foreach (String r in _tech.Requirements)
                {
                    _requirements.Add(allTechs[r]);
                }
            }
            return _requirements;
        }
    }

    public Int32 Level { get { return _tech.Level; } set { _tech.Level = value; NotifySubscribers(); } }
    public Single CostModifier { get { return _tech.CostModifier; } set { _tech.CostModifier = value; NotifySubscribers(); } }

    public bool AllRequirementsDone
    {
        get
        {
            // Any exception while resolving requirements is logged, and the property then falls
            // through to true.
            try
            {
                foreach (TechContext item in Requirements)
                {
                    if (!item.Explored)
                        return false;
                }
            }
            catch (Exception)
            {
                UnityEngine.Debug.LogErrorFormat("Error reading requirements for {0} technology!", ID);
            }

            return true;
        }
    }

    public Dictionary<String, float> Prices
    {
        get
        {
            // Computed anew on each read: each base price times CostModifier, passed through
            // RoundCost.
            return _tech.Prices.ToDictionary(x => x.Key, x => RoundCost(x.Value * _tech.CostModifier));
        }
    }

    /// <summary>
    /// Levelled techs round up to the next hundred after truncating to two decimals of hundreds;
    /// 1234.567 gives d = 12.34567, then 12.34, then ceil 13, so 1300. Techs at level 0 return the
    /// cost unchanged.
    /// </summary>
    private float RoundCost(float cost)
    {
        if (_tech.Level > 0)
        {
            float d = cost / 100f;
            var truncValue = (float)(Math.Truncate(d * 100d) / 100d);
            return (float)(UnityEngine.Mathf.Ceil(truncValue) * 100d);
        }
        else
        {
            return cost;
        }
    }

    /// <summary>
    /// Replaces the base prices permanently, so repeated calls compound, and CostModifier is still
    /// applied on top.
    /// </summary>
    public void ModifyBaseCost(Single modifier) { _tech.Prices = _tech.Prices.ToDictionary(x => x.Key, x => x.Value * modifier); }

    public bool Explored
    {
        get
        {
            return _tech.Explored;
        }
        set
        {
            // The event runs only on a false-to-true change, after copying InitializationMap into
            // it with ShowInfoOnly set to false.
            if (value && !_tech.Explored)
            {
                var context = GameContext.Current;

                foreach (var map in InitializationMap)
                    context.Events[EventId].Set(map.Key, map.Value);
                context.Events[EventId].Set("ShowInfoOnly", false);
                context.RunEvent(EventId);
            }

            // For levelled techs each assignment increments Level and leaves the Explored flag
            // alone.
            if(_tech.Level > 0)
            {
                _tech.Level++;
            }
            else
            {
                _tech.Explored = value;
            }

            NotifySubscribers();

            // The achievement requires every tech to be either levelled or explored.
            if (GameContext.Current.Techs.All(x => x.Value.Level > 0 || x.Value.Explored))
                SteamWrapper.SetAchievement("TECH_ALL");
        }
    }

    public void ShowInfo()
    {
        foreach (var map in InitializationMap)
            GameContext.Current.Events[EventId].Set(map.Key, map.Value);
        GameContext.Current.Events[EventId].Set("ShowInfoOnly", true);
        GameContext.Current.RunEvent(EventId);
    }

    public bool CanBeExplored { get { return !Explored && AllRequirementsDone && IsEnoughResources; } }
    public String EventId { get { return _tech.EventId; } }
    public String Name { get { return _tech.Name; } set { _tech.Name = value; NotifySubscribers(); } }
    public String ShortDescription { get { return _tech.ShortDesciption; } set { _tech.ShortDesciption = value; NotifySubscribers(); } }
    public String LongDescription { get { return _tech.LongDescription; } set { _tech.LongDescription = value; NotifySubscribers(); } }
    public String BonusText { get { return _tech.BonusText; } set { _tech.BonusText = value; NotifySubscribers(); } }

    public Boolean IsEnoughResources
    {
        get
        {
            var currentContext = GameController.CurrentGameContext();
            foreach (var p in Prices)
            {
                // Compares each rounded price against the current amount of that resource.
                if (currentContext.ResourcesContext[p.Key].Count < p.Value)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Column-major position with three rows per column; X = 2 and Y = 3 give 2 + 3 = 5, which
    /// CompareTo uses for sorting.
    /// </summary>
    public Int32 Index { get { return Y - 1 + (X - 1) * 3; } }

    public Dictionary<string, object> InitializationMap { get { return _tech.InitializationMap; } }

    /// <summary>
    /// Adds the key or overwrites it; the map is copied into the event by Explored and ShowInfo.
    /// </summary>
    public void Set(string key, object value)
    {
        if (InitializationMap.ContainsKey(key))
            InitializationMap[key] = value;
        else
            InitializationMap.Add(key, value);
    }

    public int CompareTo(TechContext other)
    {
        return Index.CompareTo(other.Index);
    }
}
