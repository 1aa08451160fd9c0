/*
 * Data for an action linked to a cult through RelatedCultId. It holds display texts, a cost map
 * and a free-form parameter map, and both maps start empty.
 */
using System.Collections.Generic;

public class CultAction : Model
{
    public string Id;
    public string IconId;
    public string RelatedCultId;
    public string EventId;
    public string Name;
    public string Tooltip;
    public string ExtraTooltip;
    public Dictionary<string, float> Cost = new Dictionary<string, float>();
    public Dictionary<string, object> Params = new Dictionary<string, object>();
}
