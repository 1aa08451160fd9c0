/*
 * Static registry of source types keyed by ID. The table is created on first access and
 * Config.LoadSourceTypes then runs; Add writes straight into the table, so it throws on a
 * duplicate ID or when called before the table exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

public class SourceType : IComparable<SourceType>
{
    private SourceType() { }

    private static Dictionary<string, SourceType> _map = null;
    private static Dictionary<string, SourceType> map
    {
        get
        {
            if (_map == null)
            {
                Init();
            }
            return _map;
        }
    }

    private static void Init()
    {
        _map = new Dictionary<string, SourceType>();
        Config.LoadSourceTypes();
    }

    /// <summary>
    /// Null, empty or unknown IDs return null rather than throwing.
    /// </summary>
    public static SourceType GetByID(string id)
    {
        if (String.IsNullOrEmpty(id))
            return null;

        if (!map.ContainsKey(id))
            return null;

        return map[id];
    }

    /// <summary>
    /// Returns a copy sorted by OrderId ascending; for example, orders 3, 1, 2 come back as 1, 2,
    /// 3.
    /// </summary>
    public static List<SourceType> GetAll()
    {
        var res = new List<SourceType>(map.Values);
        res.Sort();

        return res;
    }

    /// <summary>
    /// Unsorted, and excludes types whose ID is listed in ignore.
    /// </summary>
    public static List<SourceType> GetAll(string[] ignore)
    {
        return map.Values.Where(s => !ignore.Contains(s.ID)).ToList();
    }

    public static void Add(string id, string description, int orderId)
    {
        _map.Add(id, new SourceType() { ID = id, Description = description, OrderId = orderId });
    }
    

    public string ID { get; private set; }
    public int OrderId { get; private set; }
    public string Description { get; private set; }

    /// <summary>
    /// A null other sorts first, because any instance compares greater than it.
    /// </summary>
    public int CompareTo(SourceType other)
    {
        if (other == null) return 1;

        return OrderId.CompareTo(other.OrderId);
    }
}
