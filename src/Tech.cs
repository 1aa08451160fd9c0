/*
 * One technology node: its grid position X/Y, prerequisite ids, resource prices by id, explored
 * flag, text fields and a cost modifier that defaults to 1.
 */
using System.Collections.Generic;

public class Tech: Model
{
    public string ID;
    public int X, Y;
    public string ImageId;
    public List<string> Requirements = new List<string>();
    public Dictionary<string, float> Prices = new Dictionary<string, float>();
    public bool Explored;
    public string EventId;
    public string Name;
    public string ShortDesciption;
    public string LongDescription;
    public string BonusText;
    public int Level;
    public float CostModifier = 1f;
    public Dictionary<string, object> InitializationMap = new Dictionary<string, object>();
}
