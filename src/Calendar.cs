/// <summary>
/// Builds a map from turn number to year the first time Current is read, then always returns that
/// same instance. The start turn maps to the start year, and each later turn up to EndTurn counts
/// back from the turn before it.
/// </summary>
public class Calendar : Model
{
    private static Calendar _calendar;

    private System.Collections.Generic.Dictionary<int, int> map;

    private Calendar()
    {
        map = new System.Collections.Generic.Dictionary<int, int>();
        map[GlobalConfig.Instance.StartTurn] = GlobalConfig.Instance.StartYear;
        for (var i = GlobalConfig.Instance.StartTurn + 1;
            i <= GlobalConfig.Instance.EndTurn;
            i++)
        {
            // Years count down. Each turn subtracts StepYear, and turns after 252 subtract twice
            // that. For example, with StepYear 5, turn 252 to 253 drops the year by 10 instead of
            // 5.
            map[i] = map[i - 1] - (i > 252 ? GlobalConfig.Instance.StepYear * 2 : GlobalConfig.Instance.StepYear);
        }
    }

    public static System.Collections.Generic.Dictionary<int, int> Current
    {
        get
        {
            // The map is built from GlobalConfig on first use, so the config must be loaded before
            // then, and later config changes are not reflected.
            if (_calendar == null)
            {
                _calendar = new Calendar();
            }
            return _calendar.map;
        }
    }
}

public class CalendarTurn
{
    public int Turn;
    public int Year;
}
