/*
 * Picks targets for an effect: a generator produces candidates from the source cell and validators
 * filter them. By default the candidates are a snapshot of every cell in the current city, and
 * From can swap the generator. Initialize sets the cell that is handed to the generator, so it
 * should run before GenerateTargets. ForEffect adds one validator built from an
 * IsValidTargetBuilder chain.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public class TargetSelector
{
    private readonly List<TargetValidator> _validators = new List<TargetValidator>();

    private Func<CellContext, IEnumerable<ITarget>> _targetGenerator;
    private CellContext _source;
    
    public TargetSelector()
    {
        _targetGenerator = cell => GameContext.Current.City.Cells.Values.ToArray();
    }

    public void Initialize(CellContext source)
    {
        _source = source;
    }

    public void ForEffect(Func<IsValidTargetBuilder, IsValidTargetBuilder> isValid)
    {
        // The builder's predicate is read as soon as the callback returns.
        _validators.Add(new TargetValidator(isValid(new IsValidTargetBuilder()).IsValidTarget));
    }

    public TargetSelector From(Func<CellContext, IEnumerable<ITarget>> selector)
    {
        _targetGenerator = selector ?? _targetGenerator;
        return this;
    }

    public IEnumerable<ITarget> GenerateTargets()
    {
        // A target is kept if any validator accepts it, so with no validators registered nothing
        // is returned.
        return _targetGenerator(_source).Where(x => _validators.Any(v => v.IsValid(x)));
    }
}

public class TargetValidator
{
    private readonly Func<ITarget, bool> _isTargetValid;

    public TargetValidator(Func<ITarget, bool> isTargetValid)
    {
        _isTargetValid = isTargetValid;
    }

    public bool IsValid(ITarget target)
    {
        return _isTargetValid(target);
    }
}

public class IsValidTargetBuilder
{
    public Func<ITarget, bool> IsValidTarget { get; private set; }
    public IsValidTargetBuilder Has { get { return this; } }

    public IsValidTargetBuilder LandscapeAny(params string[] ids)
    {
        // Each builder method replaces the current predicate, so in a chain only the last call
        // decides; this one accepts every target.
        IsValidTarget = target => true;
        return this;
    }

    public IsValidTargetBuilder Task(string taskName)
    {
        // This check and the two below cast the target to CellContext, so targets reaching them
        // must be cells.
        IsValidTarget = target => (target as CellContext).AssignedTasks.Any(x => x.Name == taskName);
        return this;
    }

    public IsValidTargetBuilder NoTask(string taskName)
    {
        IsValidTarget = target => (target as CellContext).AssignedTasks.All(x => x.Name != taskName);
        return this;
    }

    public IsValidTargetBuilder NoTaskEndsWith(string taskNameEndsWith)
    {
        IsValidTarget = target => (target as CellContext).AssignedTasks.All(x => !x.Name.EndsWith(taskNameEndsWith));
        return this;
    }
}
