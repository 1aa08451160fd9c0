/// <summary>
/// A wonder construction with a settable id and required technology id.
/// </summary>
public interface IWonderConstruction
{
    string Id
    { 
        get;
        set;
    }

    string RequiredTechnologyId
    {
        get;
        set;
    }
}
