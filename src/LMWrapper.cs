/// <summary>
/// The localization that events reach through GameEvent.LM.
/// </summary>
public class LMWrapper
{
    public string Get(string key, params object[] args)
    {
        return LocalizationManager.Get(key, args);
    }

    public string GetRegionName(string cellId)
    {
        return Global.GetRegionName(cellId);
    }
}
