/// <summary>
/// Links a wonder model id to the cell it stands on.
/// </summary>
public class CompletedWonder
{
    public string WonderModelId;

    public string CellId;
}
