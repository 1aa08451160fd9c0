/*
 * Adds a culture source under this event's id. On each Update it sets that source's production to
 * the culture from idle population, but only once culture is unlocked; before that, the value is
 * left as it is.
 */
using Newtonsoft.Json;

namespace Events {
  public class PopCulture : GameEvent {
    [JsonIgnore]
    private SourceContext popCulture {
      get { return GC.ResourcesContext["culture"].GetSourceById(ModelID); }
    }

    public override void Begin() {
      GC.ResourcesContext["culture"].AddSource(new Source(ModelID, "pop"));
    }

    public override void Update() {
      if (GC.ResourcesContext["culture"].IsUnlocked)
        popCulture.Production = GC.CultureFromIdlers;
    }

    public override bool IsEnded() {
      return false;
    }
  }
}
