/*
 * Turns its constructor arguments into an animal-attack task template and creates a task from it
 * on the source cell; the effect changes nothing else directly.
 */
using UnityEngine;
using Newtonsoft.Json;

/// <summary>
/// Has chance to attack, not return any value.
/// </summary>
public class AnimalAttackEffect : Effect
{
    private readonly string _taskName;
    private readonly string _parentTaskName;
    private readonly string _tooltipTextKey;
    private readonly string _attackCompletedText;
    private readonly string _iconId;
    private readonly string _workerAnimationId;
    /// <summary>
    /// This class never reads the chance or the bonuses itself; they are only passed on to the
    /// template.
    /// </summary>
    private readonly int _attackChance;
    private readonly float _foodBonus;
    private readonly float _productBonus;

    /// <summary>
    /// Stores the values only; nothing is validated or computed here.
    /// </summary>
    public AnimalAttackEffect(int attackChance, float foodBonus, float productBonus,
        string taskName, string parentTaskName, string tooltipTextKey, string attackCompletedText,
        string iconId, string workerAnimationId)
    {
        _taskName = taskName;
        _parentTaskName = parentTaskName;
        _tooltipTextKey = tooltipTextKey;
        _attackCompletedText = attackCompletedText;
        _iconId = iconId;
        _workerAnimationId = workerAnimationId;
        _attackChance = attackChance;
        _foodBonus = foodBonus;
        _productBonus = productBonus;
    }

    protected override void ResolveEffect()
    {
        // A new template object is built from the stored fields on each resolve.
        var taskModel = new AnimalAttackTaskTemplate(_attackChance, _foodBonus, _productBonus, _taskName, _parentTaskName,
            _tooltipTextKey, _attackCompletedText, _iconId, _workerAnimationId);
        TaskTemplate.CreateTaskFrom<AnimalAttackTaskTemplate>(taskModel, this.Source.Cell);
    }
}
