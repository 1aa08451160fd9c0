/*
 * Data for a cult: availability, display texts, a position, prices keyed by id, and a worship
 * discount. A new cult has ActivationTurn -1, empty Prices, and a discount that adds 0 and
 * multiplies by 1.
 */
using System.Collections.Generic;

public class Cult : Model
{
    public bool Available;
    public int ActivationTurn = -1;
    public string EventId;
    public string ID;
    public string ImageId;
    public string Name;
    public int Position;
    public Dictionary<string, float> Prices;
    public string Requirement;
    public string ShortDescription;
    public string LongDescription;
    public string IconId;
    public TaskPriceModifiers WorshipDiscount;

    public Cult()
    {
        Prices = new Dictionary<string, float>();
        WorshipDiscount = new TaskPriceModifiers();
    }
}
