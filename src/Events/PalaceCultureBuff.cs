/*
 * Registers a culture source and, on each Update, scales its production by the number of palace
 * cells in the city. The palace's first bonus amount is read once in Begin.
 */
using System.Linq;

namespace Events {
  public class PalaceCultureBuff : GameEvent {
    private float buff;

    public override void Begin() {
      GC.ResourcesContext["culture"].AddSource(new Source(this, "builds"));

      buff = GC.Improvements["palace"].Bonus[0].Amount;
    }

    public override bool IsEnded() {
      return false;
    }

    public override void Update() {
      int count = GC.City.Cells.Values.Count(x => x.HasTask("palace"));

      ImprovementModifiers palaceModifiers = GameContext.Current.GetImprovementModifiers("palace");
      TaskPriceModifiers bonusModifier = palaceModifiers.GetResourceModifierFor("culture", ImprovementModifiersType.Bonus);
      SourceContext culture = GC.ResourcesContext["culture"].GetSourceById(ModelID);
      // Example: buff 10 with no add modifier, multiplier 1, two palaces and temple modifier 1
      // gives 1 + 0.01 × 10 × 2 = 1.2.
      culture.GlobalProdBuff = 1f + 0.01f * (buff + bonusModifier.AddModifier) * bonusModifier.MultiplyModifier * count * GameContext.Current.TempleBonusModifier;
    }
  }
}
