/*
 * Modifies a float by a value read through a delegate: FloatIncrement adds it and Percetnage
 * multiplies by it. GetValue is invoked on every Apply, so each application sees the current
 * value.
 */
using System;

public abstract class PropertyModifier<T>
{
    public Func<T> GetValue { get; protected set; }
    public abstract T Apply(T beforeValue);
}

public class FloatIncrement : PropertyModifier<float>
{
    public FloatIncrement(Func<float> value)
    {
        this.GetValue = value;
    }

    public override float Apply(float beforeValue)
    {
        return beforeValue + this.GetValue();
    }
}

public class Percetnage : PropertyModifier<float>
{
    public Percetnage(Func<float> value)
    {
        this.GetValue = value;
    }

    public override float Apply(float beforeValue)
    {
        return beforeValue * this.GetValue();
    }
}
