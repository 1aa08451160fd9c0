/*
 * Assigns the task's society to the source cell; if no cell of that society is marked as origin
 * yet, this cell becomes the origin with one NPC.
 */
using System.Linq;

public class CreateSocietyEffect : Effect
{
    public CreateSocietyEffect()
    {
    }

    protected override void ResolveEffect()
    {
        var societyOriginCells = GameContext.Current.FindCellsWithSociety(Source.Task.SocietyId);

        if (!societyOriginCells.Any(x => x.IsSocietyOrigin))
        {
            Source.Cell.IsSocietyOrigin = true;
            Source.Cell.NpcAmount = 1;
        }

        Source.Cell.SocietyId = Source.Task.SocietyId;
    }
}
