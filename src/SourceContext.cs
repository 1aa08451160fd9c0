/*
 * Wraps a Source, the production and consumption record attached to a model, and exposes its
 * buffs, rates and lock flag to the UI. Every setter writes to the Source and then calls
 * NotifySubscribers. The Production and Consumption setters return early when the new value is
 * approximately equal to the stored one. A context is built either from an existing Source or from
 * a model and a source type id, which creates a new Source.
 */
using System;
using UnityEngine;

public class SourceContext : Context
{
    /// <summary>
    /// Public and mutable; assigning another Source through this field calls no NotifySubscribers.
    /// </summary>
    public Source source;

    public SourceContext(Source _source)
    {
        source = _source;
    }

    /// <summary>
    /// Creates a new Source from the model's ModelID and the type id, then delegates to the
    /// constructor above.
    /// </summary>
    public SourceContext(Model model, string sourceTypeId) : this(new Source(model.ModelID, sourceTypeId)) { }

    /// <summary>
    /// Static factory that is equivalent to calling the two-argument constructor.
    /// </summary>
    public static SourceContext Create(Model model, string typeId)
    {
        return new SourceContext(model, typeId);
    }

    public SourceType SourceType
    {
        get
        {
            return source.SourceType;
        }
    }

    public override Guid ModelID()
    {
        return source.ModelID;
    }

    public Boolean Locked
    {
        get
        {
            return source.Locked;
        }
        set
        {
            source.Locked = value;
            NotifySubscribers();
        }
    }

    /// <summary>
    /// Resolves source.SourceID through Model.GetByID on every read and caches nothing.
    /// </summary>
    public Model Model
    {
        get
        {
            return global::Model.GetByID(source.SourceID);
        }
    }
    public Guid SourceID
    {
        get
        {
            return source.SourceID;
        }
    }
    /// <summary>
    /// The four buff setters always notify, even when the assigned value equals the stored one.
    /// </summary>
    public float GlobalProdBuff
    {
        get
        {
            return source.GlobalProdBuff;
        }
        set
        {
            source.GlobalProdBuff = value;
            NotifySubscribers();
        }
    }
    public float GlobalConsBuff
    {
        get
        {
            return source.GlobalConsBuff;
        }
        set
        {
            source.GlobalConsBuff = value;
            NotifySubscribers();
        }
    }
    public float ProdBuff
    {
        get
        {
            return source.ProdBuff;
        }
        set
        {
            source.ProdBuff = value;
            NotifySubscribers();
        }
    }
    public float ConsBuff
    {
        get
        {
            return source.ConsBuff;
        }
        set
        {
            source.ConsBuff = value;
            NotifySubscribers();
        }
    }
    public float Production
    {
        get
        {
            return source.Production;
        }
        set
        {
            // Mathf.Approximately treats tiny float differences as no change, so nearly equal
            // writes neither store the value nor notify subscribers.
            if (Mathf.Approximately(source.Production, value))
                return;
            source.Production = value;
            NotifySubscribers();
        }
    }
    public float Consumption
    {
        get
        {
            return source.Consumption;
        }
        set
        {
            // Uses the same early return as Production, so only real changes in consumption reach
            // subscribers.
            if (Mathf.Approximately(source.Consumption, value))
                return;
            source.Consumption = value;
            NotifySubscribers();
        }
    }
}
