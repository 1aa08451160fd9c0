/*
 * For each resource amount, creates an endless upkeep task on the source cell and attaches a
 * consumption source for that task to the resource's context, then notifies that context's
 * subscribers. Amounts for known improvements are adjusted by their rent modifiers, and tasks
 * named after a default wonder are marked as wonder upkeep.
 */
using Newtonsoft.Json;

public class AddSourceToResourceEffect : Effect
{
    private readonly ResourceAmount[] _resources;

    public AddSourceToResourceEffect(ResourceAmount[] resources)
    {
        _resources = resources;
    }

    protected override void ResolveEffect()
    {
        foreach (var r in _resources)
        {
            var model = new CellTask();
            model.Name = Source.Task.Name + "_upkeep_" + r.ResourceId;
            model.Endless = true;
            model.SocietyId = Source.Cell.HasSociety ? Source.Cell.SocietyId : null;

            if (GameContext.Current.DefaultWonders.ContainsKey(Source.Task.Name))
            {
                model.UpkeepForWonder = true;
            }

            Source.Cell.AddTask(model);

            var amount = r.Amount;

            if (GameContext.Current.Improvements.ContainsKey(Source.Task.Name))
            {
                var modifier = GameContext.Current.GetImprovementModifiers(Source.Task.Name)
                    .GetResourceModifierFor(r.ResourceId, ImprovementModifiersType.Rent);
                // The additive modifier applies before the multiplier: amount 10, add 2, multiply
                // 0.5 gives 6.
                amount = (amount + modifier.AddModifier) * modifier.MultiplyModifier;
            }


            // The source category depends on the wonder flag set above, so that check must come
            // first.
            var source = new SourceContext(model, model.UpkeepForWonder ? "tombs_upkeep" : "build_upkeep");
            source.Consumption = amount;
            source.Locked = Source.Cell.HasSociety;

            var context = ResourceContext.ContextForResource(r.ResourceId);
            context.AddSource(source);
            context.NotifySubscribers();
        }
    }
}
