/*
 * Holds typed characteristics whose values fall into named bands. The collection keeps them in a
 * list and finds each by type with a linear scan; reads of a missing type return -1, writes to one
 * are ignored, and writes clamp to 0..100. Each characteristic keeps an original and a current
 * value and maps the current value to the first state whose range contains it. A static factory
 * builds characteristics by type, with random starting values for four types and 0 for the other
 * two.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

/// <summary>
/// JsonObject makes Json.NET serialize this as an object rather than as an array, even though it
/// implements IEnumerable.
/// </summary>
[JsonObject]
public class CharacteristicCollection : IEnumerable<Characteristic>, ICharacteristicCollection
{
    private readonly List<Characteristic> _characteristics;

    [JsonConstructor]
    public CharacteristicCollection()
    {
        _characteristics = new List<Characteristic>();
    }

    public void Add(Characteristic c)
    {
        _characteristics.Add(c);
    }

    public void AddRange(params Characteristic[] values)
    {
        foreach (var c in values)
            _characteristics.Add(c);
    }

    public float this[CharacteristicType type]
    {
        get
        {
            // Only the first characteristic of a type is found, so duplicates added through Add
            // are never read or written here. A missing type reads as -1, which lies outside the
            // 0..100 range that writes allow.
            var c = _characteristics.FirstOrDefault(x => x.Type == type);
            return c != null ? c.Value : -1;
        }
        set
        {
            var c = _characteristics.FirstOrDefault(x => x.Type == type);
            if (c != null)
            {
                // Example: setting 130 stores 100 and setting -5 stores 0; setting a type that is
                // absent does nothing.
                c.Value = Mathf.Clamp(value, 0f, 100f);
            }
        }
    }

    /// <summary>
    /// Localizes the key built from the prefix characteristic_ and the current state's name; an
    /// absent type yields the unlocalized enum name.
    /// </summary>
    public string GetStateName(CharacteristicType type)
    {
        var c= _characteristics.FirstOrDefault(x => x.Type == type);
        if (c != null)
        {
            return LocalizationManager.Get("characteristic_" + c.CurrentState.Name);
        }
        return type.ToString();
    }
    
    /// <summary>
    /// Passes the value with a percent sign into the current state's mark localization; an absent
    /// type falls back to the enum name.
    /// </summary>
    public string GetStateAmount(CharacteristicType type)
    {
        var c= _characteristics.FirstOrDefault(x => x.Type == type);
        if (c != null)
        {
            return LocalizationManager.Get(c.CurrentState.Mark, c.Value + "%");
        }
        return type.ToString();
    }

    public IEnumerator<Characteristic> GetEnumerator()
    {
        return _characteristics.GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    public bool Relationship { get { return Has(CharacteristicType.Relationship); } }
    /// <summary>
    /// Each presence-plus-StateIn pair checks presence first, so the lookup that follows always
    /// finds an entry; the state argument is compared with names such as the constants on the
    /// characteristic subclasses.
    /// </summary>
    public bool RelationshipStateIn(string state)
    {
        if (!Relationship)
            return false;
        var c = _characteristics.FirstOrDefault(x => x.Type == CharacteristicType.Relationship);
        return c.CurrentState.Name == state;
    }

    public bool Danger { get { return Has(CharacteristicType.Danger); }}
    public bool DangerStateIn(string state)
    {
        if (!Danger)
            return false;
        var c = _characteristics.FirstOrDefault(x => x.Type == CharacteristicType.Danger);
        return c.CurrentState.Name == state;
    }

    public bool Infectiousness { get { return Has(CharacteristicType.Infectiousness); } }
    public bool InfectiousnessStateIn(string state)
    {
        if (!Infectiousness)
            return false;
        var c = _characteristics.FirstOrDefault(x => x.Type == CharacteristicType.Infectiousness);
        return c.CurrentState.Name == state;
    }
    
    public bool Lethality { get { return Has(CharacteristicType.Lethality); } }
    public bool LethalityStateIn(string state)
    {
        if (!Lethality)
            return false;
        var c = _characteristics.FirstOrDefault(x => x.Type == CharacteristicType.Lethality);
        return c.CurrentState.Name == state;
    }
    
    public bool Domesticated { get { return Has(CharacteristicType.Domesticated); } }
    public bool DomesticatedStateIn(string state)
    {
        if (!Domesticated)
            return false;
        var c = _characteristics.FirstOrDefault(x => x.Type == CharacteristicType.Domesticated);
        return c.CurrentState.Name == state;
    }
    
    public bool CityBinded { get { return Has(CharacteristicType.CityBinded); } }
    public bool CityBindedStateIn(string state)
    {
        if (!CityBinded)
            return false;
        var c = _characteristics.FirstOrDefault(x => x.Type == CharacteristicType.CityBinded);
        return c.CurrentState.Name == state;
    }
    
    public bool Has(CharacteristicType type)
    {
        return _characteristics.Any(x => x.Type == type);
    }
}

public abstract class Characteristic
{
    /// <summary>
    /// Factory table keyed by the enum's integer value. Each Create call runs a lambda, so every
    /// result is a new instance; the four randomized types draw a fresh value from Global.Random,
    /// while Domesticated and CityBinded always start at 0.
    /// </summary>
    private static readonly Dictionary<int, Func<Characteristic>> _map = new Dictionary<int, Func<Characteristic>>
    {
        {(int) CharacteristicType.Relationship, () => new RelationshipCharacteristic(Global.Random(1, 101))},
        {(int) CharacteristicType.Danger, () => new DangerCharacteristic(Global.Random(1, 101))},
        {(int) CharacteristicType.Infectiousness, () => new InfectiousnessCharacteristic(Global.Random(1, 101))},
        {(int) CharacteristicType.Lethality, () => new LethalityCharacteristic(Global.Random(1, 101))},
        {(int) CharacteristicType.Domesticated, () => new DomesticatedCharacteristic(0)},
        {(int) CharacteristicType.CityBinded, () => new CityBindedCharacteristic(0)},
    };

    private float _originalValue;
    private float _currentValue;

    private CharacteristicState[] _states;

    protected Characteristic()
    {
    }

    protected Characteristic(CharacteristicType type, float value, params CharacteristicState[] states)
    {
        _originalValue = value;
        _currentValue = value;
        _states = states;
        Type = type;
    }

    public CharacteristicType Type { get; private set; }

    /// <summary>
    /// Returns null for types with no factory entry, so callers must check the result.
    /// </summary>
    public static Characteristic Create(CharacteristicType type)
    {
        var t = (int) type;

        if (_map.ContainsKey(t))
            return _map[t]();

        return null;
    }

    public CharacteristicState CurrentState
    {
        // Picks the first state whose inclusive range holds the current value; with
        // DangerCharacteristic's bands, a value of 50 gives the strong state.
        get { return _states.FirstOrDefault(x => x.Contains(Value)); }
    }

    /// <summary>
    /// Virtual so subclasses can override reads and writes; the base setter stores the value
    /// unclamped, unlike the collection indexer.
    /// </summary>
    public virtual float Value
    {
        get
        {
            return _currentValue;
        }

        set
        {
            _currentValue = value;

        }
    }

    /// <summary>
    /// Holds the value given to the constructor unless ChangeOriginalValue replaces it.
    /// </summary>
    public float Original
    {
        get { return _originalValue; }
    }

    public void ChangeOriginalValue(float value)
    {
        _originalValue = value;
        UpdateValue();
    }

    private void UpdateValue()
    {
        
    }
}
