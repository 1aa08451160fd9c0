/*
 * Per-resource price modifiers for one improvement, kept in separate tables for cost, rent and
 * bonus.
 */
using System.Collections.Generic;

public class ImprovementModifiers
{
    public Dictionary<string, TaskPriceModifiers> CostModifiers = new Dictionary<string, TaskPriceModifiers>();
    public Dictionary<string, TaskPriceModifiers> RentModifiers = new Dictionary<string, TaskPriceModifiers>();
    public Dictionary<string, TaskPriceModifiers> BonusModifiers = new Dictionary<string, TaskPriceModifiers>();

    /// <summary>
    /// Any type other than Cost or Rent falls to BonusModifiers; an unknown resource ID gets a new
    /// default entry stored in the table, so callers can change it in place.
    /// </summary>
    public TaskPriceModifiers GetResourceModifierFor(string resourceId, ImprovementModifiersType modifierType) {
        Dictionary<string, TaskPriceModifiers> dict = BonusModifiers;

        if (modifierType == ImprovementModifiersType.Cost)
            dict = CostModifiers;
        else if (modifierType == ImprovementModifiersType.Rent) {
            dict = RentModifiers;
        }

        if (!dict.ContainsKey(resourceId))
            dict.Add(resourceId, new TaskPriceModifiers());

        return dict[resourceId];
    }

}
