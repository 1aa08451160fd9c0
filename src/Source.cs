/*
 * Production and consumption entry owned by a model and linked through that model's ID; buffs
 * start at 1 and amounts at 0.
 */
using System;
using Newtonsoft.Json;

public class Source: Model
{
    public Guid SourceID;    

	public string SourceTypeId;
	public float ProdBuff;
	public float ConsBuff;
	public float Consumption;
	public float Production;

    public float GlobalProdBuff;
    public float GlobalConsBuff;
    public bool Locked;

    public Source(Model model, string typeId) : this(model.ModelID, typeId) { }

    /// <summary>
    /// Json.NET calls this constructor on load; sourceId matches the SourceID field by name.
    /// </summary>
    [JsonConstructor]
    public Source(Guid sourceId, string typeId)
    {
        SourceID = sourceId;        
        SourceTypeId = typeId;

        ProdBuff = ConsBuff = 1;
        GlobalProdBuff = GlobalConsBuff = 1;
        Consumption = Production = 0;
        Locked = false;
    }

    /// <summary>
    /// Looked up by ID on each access and left out of JSON.
    /// </summary>
    [JsonIgnore]
    public SourceType SourceType {
        get {
            return global::SourceType.GetByID(SourceTypeId);
        }
    }
}
