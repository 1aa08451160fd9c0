/*
 * Sets one characteristic to a fixed amount on every task assigned to the source cell, logging
 * once before the loop and once per task; nothing is set when the cell has no tasks.
 */
using UnityEngine;

public class SetCharacteristicEffect : Effect
{
    private CharacteristicType _characteristicType;
    private float _amount;

    public SetCharacteristicEffect(CharacteristicType target, float amount)
    {
        _characteristicType = target;
        _amount = amount;
    }

    protected override void ResolveEffect()
    {
        Debug.LogError("Set characteristic effect");

        var tasks = Source.Cell.AssignedTasks;
        foreach (var task in tasks)
        {
            Debug.LogError("Set characteristic effect applied");
            task.SetCharacteristic(_characteristicType, _amount);
        }
    }
}
