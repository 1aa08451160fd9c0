/// <summary>
/// Pairs an income resource id and float amount with a price resource id and whole-number amount.
/// </summary>
public class CultResource : Model
{
    public string ID;
    public string Description;
    public string IncomeResourceId;
    public float IncomeResourceCount;
    public string PriceResourceId;
    public int PriceResourceCount;
}
