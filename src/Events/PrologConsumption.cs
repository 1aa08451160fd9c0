/*
 * Unless the hell start land is chosen, Begin adds a production source for every resource in
 * IconToResource. Each source gets a multiplier of 1 plus a modifier set by the start land and
 * game mode. The event reports itself ended as soon as _saveFixed is set, which Begin does as its
 * last step.
 */
using System.Linq;

namespace Events {
  public class PrologConsumption : GameEvent {
    private string[] _sourcesId;
    private string[] _resources;
    private float _modifier;
    private bool _paradise;
    private bool _saveFixed;

    public override bool CanWeStart() {
      return !GC.Bonuses["start_land_hell"].Selected;
    }

    public override void Begin() {
      _paradise = GC.Bonuses["start_land_paradise"].Selected;
      if (_paradise) {
        _modifier = 0.2f;
      }
      if (GC.Bonuses["start_land_order"].Selected) {
        // Checked after paradise, so order wins if both are selected.
        _modifier = 0.1f;
      }

      if (Global.GameParamSelected("no_gods")) {
        _modifier += 0.14f;
      }
      if (Global.GameParamSelected("almighty_gods")) {
        _modifier -= 0.099999994f;
      }

      _sourcesId = new string[Consts.Resource.IconToResource.Count];
      _resources = Consts.Resource.IconToResource.Values.ToArray();

      for (int j = 0; j < _resources.Length; j++) {
        _sourcesId[j] = _resources[j];
        Source source = new Source(ModelID, "prolog");
        GC.ResourcesContext[_resources[j]].AddSource(source);
        // Example: paradise with no_gods gives 1 + 0.34 = 1.34.
        source.GlobalProdBuff = 1 + _modifier;
      }

      _saveFixed = true;
    }

    public override void Update() {
      // Work happens only while _saveFixed is false. In that case, each source's production is
      // reset to 0 and its multiplier is reapplied, once.
      if (_saveFixed) {
        return;
      }

      _saveFixed = true;
      for (int j = 0; j < _resources.Length; j++) {
        SourceContext source = GC.ResourcesContext[_sourcesId[j]].GetSourceById(ModelID);
        source.Production = 0;
        source.GlobalProdBuff = 1 + _modifier;
      }
    }

    public override bool IsEnded() {
      return _saveFixed;
    }
  }
}
