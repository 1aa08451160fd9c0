/*
 * Changes one characteristic of a named task on the source cell by a delta, optionally multiplied
 * by the worker count, then passes the cell and the pre-change value to an optional callback.
 */
using System;
using Newtonsoft.Json;

public class ChangeCharacteristicEffect : Effect
{
    private CharacteristicType _characteristicType;
    private float _delta;
    private bool _workerApply;
    private string _taskName;
    private string _notification;
    private string _iconId;
    private string _iconBackground;
    private Action<CellContext, float> _onCharacteristicStateChanged;

    public ChangeCharacteristicEffect(CharacteristicType target, string taskName, float delta, bool workerApply = false, 
        Action<CellContext, float> onCharacteristicStateChanged = default(Action<CellContext, float>))
    {
        _characteristicType = target;
        _delta = delta;
        _workerApply = workerApply;
        _taskName = taskName;
        _onCharacteristicStateChanged = onCharacteristicStateChanged;
    }

    protected override void ResolveEffect()
    {
        var task = this.Source.Cell.FindTask(this._taskName);

        // The value is read before the change so the callback can compare old against new.
        var old = task.GetCharacteristic(_characteristicType);
        
        if (_workerApply)
            task.ChangeCharacteristic(_characteristicType, _delta * this.Source.Cell.WorkersCount);
        else
            task.ChangeCharacteristic(_characteristicType, _delta);

        if (_onCharacteristicStateChanged != null)
            _onCharacteristicStateChanged(this.Source.Cell, old);
    }
}
