/*
 * Stores price modifiers per resource for a set of source types and folds several tasks' modifiers
 * into one value. Each task contributes an additive part and a product of multipliers.
 * ApplyModifyModifiers sums the additions, multiplies the products and applies both to the base
 * value.
 */
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Represents change to resource calculation.
/// </summary>
public class ModifierModifiers
{
    public List<string> SourceTypeIds = new List<string>();
    public Dictionary<string, ModifierModifiersValue> Modifiers = new Dictionary<string, ModifierModifiersValue>();

    public ModifierModifiersValue GetModifier(string resourceId, string sourceTypeId)
    {
        // An empty id or an unlisted source type yields null, which the loop below treats as no
        // modifier. For a listed type, a missing resource entry is created empty, so this lookup
        // can grow Modifiers.
        if (string.IsNullOrEmpty(resourceId) || string.IsNullOrEmpty(sourceTypeId) || !SourceTypeIds.Contains(sourceTypeId))
            return null;

        if (!Modifiers.ContainsKey(resourceId))
            Modifiers.Add(resourceId, new ModifierModifiersValue());

        return Modifiers[resourceId];
    }

    public static float ApplyModifyModifiers(float value, string resourceId, string sourceTypeId, IList<CellTaskContext> modifierModifiers)
    {
        // Negative values pass through untouched. Example: value 10 with two tasks adding 2 and 3,
        // whose totals are 1.5 and 2, gives (10 + 5) * 3 = 45.
        if (value < 0)
            return value;

        var add = 0f;
        var multiply = 1f;

        foreach (var task in modifierModifiers) // this also needs to be performant for several iterations per frame
        {
            var val = task.GetModifierModifiers(resourceId, sourceTypeId);

            if (val == null)
                continue;

            add += val.AddModifier;
            multiply *= val.TotalMultiplyModifier;
        }

        value = (value + add) * multiply;
        return value;
    }
}

public class ModifierModifiersValue
{
    public float AddModifier;
    public List<float> MultiplyModifier = new List<float>();

    public float TotalMultiplyModifier
    {
        get
        {
            // An empty list gives 1; [2, 0.5] also gives 1.
            float multiplier = 1;
            for (int i = 0; i < MultiplyModifier.Count; i++)
            {
                multiplier *= MultiplyModifier[i];
            }
            return multiplier;
        }
    }
}
