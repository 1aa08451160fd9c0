/*
 * Shifts the player's relationship level with a society by an amount computed from the source cell
 * at resolve time.
 */
using System;

public class AddRelationshipEffect : Effect
{
    private string _societyId;
    private readonly Func<CellContext,float> _relationshipAmount;

    public AddRelationshipEffect(string societyId, Func<CellContext,float> relationshipAmount)
    {
        _societyId = societyId;
        _relationshipAmount = relationshipAmount;
    }
    public AddRelationshipEffect(Func<CellContext, float> relationshipAmount)
    {
        _relationshipAmount = relationshipAmount;
    }

    protected override void ResolveEffect()
    {
        // A null id, as left by the one-argument constructor, falls back to the source cell's own
        // society.
        var society = GameContext.Current.Societies[_societyId ?? Source.Cell.SocietyId];
        var relationship = society.PlayerRelationship();
        relationship.Level += _relationshipAmount(Source.Cell);

    }
}
