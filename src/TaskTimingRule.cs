/// <summary>
/// Timing rules answer three expiry questions, all false in the base. DefaultExpiredOnAssign and
/// DefaultExpiredOnSourceChanged each turn one of them on. DefaultExpiredEveryTurn's getter has
/// side effects: it records the turn on its first read and moves its marker forward whenever it
/// returns true.
/// </summary>
public abstract class TaskTimingRule
{
    public virtual bool ExpiredEveryTurn
    {
        get
        {
            return false;
        }
    }

    public virtual bool ExpiredOnAssign
    {
        get
        {
            return false;
        }
    }

    public virtual bool ExpiredOnSourceChanged
    {
        get
        {
            return false;
        }
    }
}

public class DefaultExpiredOnAssign : TaskTimingRule
{
    public override bool ExpiredOnAssign
    {
        get
        {
            return true;
        }
    }
}

public class DefaultExpiredOnSourceChanged : TaskTimingRule
{
    public override bool ExpiredOnSourceChanged
    {
        get
        {
            return true;
        }
    }
}

public class DefaultExpiredEveryTurn : TaskTimingRule
{
    int _currentTurn;
    int _turnInterval;

    public DefaultExpiredEveryTurn()
    {

    }

    public DefaultExpiredEveryTurn(int interval)
    {
        _turnInterval = interval;
    }

    public override bool ExpiredEveryTurn
    {
        get
        {
            // Example with interval 3: the first read on turn 5 stores 5 and tests 6 >= 8, which
            // is false. On turn 7 the test 8 >= 8 is true and the marker becomes 8, so a second
            // read that turn is false and the next true comes on turn 10. Interval 0, as set by
            // the parameterless constructor, gives true on every read.
            if (_currentTurn == 0)
                _currentTurn = GameContext.Current.Turn;

            // If in this turn action should be triggered
            if (GameContext.Current.Turn + 1 >= _currentTurn + _turnInterval)
            {
                _currentTurn = GameContext.Current.Turn + 1;
                return true;
            }

            // if action should be done every turn, return true otherwise false
            return _turnInterval == 0;
        }
    }
}
