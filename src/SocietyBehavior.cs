/*
 * AI behaviour for one SocietyContext. On the attack side, FindCellForAttack picks a target by
 * spreading outward from the society's cells ring by ring and scoring by distance and resources.
 * PrepareArmyForAttack snapshots armies, and CancelAttack or CompleteAttack clears the attack
 * state. On the defence side, EvaluateCell is fed cells one by one to pick CellForDefend, and only
 * afterwards does EvaluateEnemyArmy decide whether to hold that cell.
 */
using System.Linq;
using UnityEngine;

public class SocietyBehavior : Behavior
{
    private readonly SocietyContext _society;

    /// <summary>
    /// Set from outside. CancelAttack and CompleteAttack dereference it, so it must be non-null
    /// when they are called.
    /// </summary>
    public CellContext CellForAttack;
    public int ArmyForAttack;
    public int DefendersBeforeAttack;

    public SocietyBehavior(SocietyContext society)
    {
        _society = society;
    }

    public string SocietyId => _society.SocietyId;
    public int Population => _society.Population;
    
    /// <summary>
    /// Null when none of the society's cells is flagged as origin.
    /// </summary>
    public string OriginCellId
    {
        get
        {
            var cell = GameContext.Current.FindCellsWithSociety(_society.SocietyId).FirstOrDefault(x => x.IsSocietyOrigin);
            return cell == null ? null : cell.ID;
        }
    }

    public void AttackCell()
    {
    }

    public void PrepareArmyForAttack()
    {
        DefendersBeforeAttack = 0;
        if(CellForAttack != null)
        {
            // Records the player's army as defenders only when a target is set; otherwise it stays
            // 0.
            DefendersBeforeAttack = GameContext.Current.Army;
        }
        ArmyForAttack = _society.Army;
        Debug.LogError("Prepared army: " + ArmyForAttack);
    }

    public void CancelAttack()
    {
        CellForAttack.NpcAmount = 0;
        CellForAttack.CancelTask(CellForAttack.FindTask("task_cell_under_society_attack_name"));
        CellForAttack = null;
        ArmyForAttack = 0;
        DefendersBeforeAttack = 0;
    }

    public void CompleteAttack()
    {
        CellForAttack.NpcAmount = 0;
        // Unlike CancelAttack, it passes true to CancelTask and then hands the cell to this
        // society.
        CellForAttack.CancelTask(CellForAttack.FindTask("task_cell_under_society_attack_name"), true);
        CellForAttack.SocietyId = _society.SocietyId;
        CellForAttack = null;
        ArmyForAttack = 0;
        DefendersBeforeAttack = 0;
    }

    public void CombatStep()
    {
        Debug.LogError("TODO: Combat step not implemented.");
    }

    public CellContext CellForDefend { get; private set; }
    public int MyArmyForDefend { get; private set; }

    public void EvaluateCell(CellContext cell)
    {
        // Cells of other societies are ignored. Once the origin cell is chosen, it is kept for all
        // later calls.
        if (cell.SocietyId != _society.SocietyId || (CellForDefend != null && CellForDefend.IsSocietyOrigin))
            return;

        if (cell.IsSocietyOrigin)
        {
            CellForDefend = cell;
            return;
        }
        if(CellForDefend == null)
        {
            CellForDefend = cell;
        }
        else
        {
            // Among non-origin cells the higher GetCellWeight wins, and ties keep the earlier
            // cell.
            var weightA = GetCellWeight(CellForDefend);
            var weightB = GetCellWeight(cell);
            if (weightB > weightA)
                CellForDefend = cell;
        }
    }

    public void EvaluateEnemyArmy()
    {
        if (CellForDefend == null)
            return;
        // With a society army of 100, a non-origin cell gives 0.5 × 100 + 100 = 150. Against a
        // player army of 400 that is below 200, so the cell is dropped; the origin would give 200
        // and be defended.
        var enemyArmy = GameContext.Current.Army;
        var myArmy = 0f;
        if (CellForDefend.IsSocietyOrigin)
        {
            myArmy = _society.Army + 100;
        }
        else
        {
            myArmy = 0.5f * _society.Army + 100;
        }

        if (myArmy < 0.5f * enemyArmy)
        {
            CellForDefend = null;
            MyArmyForDefend = 0;
        }
        else
        {
            MyArmyForDefend = _society.Army;
            // One defending worker is the target, so nothing is placed when NpcAmount is already
            // 1.
            if (CellForDefend.NpcAmount == 1)
                return;
            SocietyController.Instance.PlaceWorkersToDefendCell(CellForDefend, 1);
        }
    }

    public CellContext FindCellForAttack(bool attackPlayer)
    {
        // Searches the city map if the society is there, and the Egypt map otherwise.
        var allCells = SocietyController.Instance.IsSocietyOnCityMap(SocietyId)
            ? GameContext.Current.City.Cells
            : GameContext.Current.Egypt.Cells;
        // Starts with the society's own cells at value 0. Each pass then expands only the entries
        // added by the previous pass, relying on the dictionary enumerating in insertion order.
        var distances = allCells.Values.Where(x => x.SocietyId == SocietyId).ToDictionary(cell => cell.ID, cell => 0f);
		
        var distance = 1;
        // Indexed by ring distance: ring 1 scores 1.0 and ring 5 scores 0.2. Cells farther out
        // keep 0 and are filtered out below.
        float[] desirability = {0f, 1f, 0.8f, 0.6f, 0.4f, 0.2f};
        var firstUncheckedCell = 0;
        var it = 0;
        // If some cells can never be reached, passes stop adding entries, and only the
        // 10000-iteration guard ends the loop.
        while (firstUncheckedCell < allCells.Count)
        {
            var lastUncheckedCell = distances.Count;
            for (var i = firstUncheckedCell; i < lastUncheckedCell; i++)
            {
                var cellId = distances.ToArray()[i].Key;
                var neighbors = GameContext.Current.GetConnectedCells(cellId, 1)
                    .Select(x => x.Key)
                    .ToArray();
                foreach (var neighbor in neighbors)
                {
                    if (!distances.ContainsKey(neighbor))
                    {
                        distances.Add(neighbor, 0);
                    }
                    // Own cells and empty unowned cells get no score, but they are still added
                    // above, so later passes spread through them.
                    if (allCells[neighbor].SocietyId == SocietyId ||
                        !allCells[neighbor].HasSociety && allCells[neighbor].WorkersCount == 0)
                    {
                        continue;
                    }
                    // Keeps the highest score seen, which comes from the nearest ring.
                    if (distance < desirability.Length && desirability[distance] > distances[neighbor])
                    {
                        distances[neighbor] = desirability[distance];
                    }
                }
            }

            firstUncheckedCell = lastUncheckedCell;
            distance += 1;
            it += 1;
            if (it > 10000)
            {
                Debug.LogError("!!!StackOverflow");
                break;
            }
        }

        var resultCell = distances
            .Where(x => x.Value > 0)
            .Select(x => new {Cell = allCells[x.Key], Weight = x.Value})
            .Where(x =>
            {
                // Player targets must be unowned, explored and have workers; otherwise any cell
                // with a society, since own cells stay at 0.
                return attackPlayer
                    ? !x.Cell.HasSociety && x.Cell.IsExplored && x.Cell.WorkersCount > 0
                    : x.Cell.HasSociety;
            })
            .OrderByDescending(x =>
            {
                var weight = x.Weight;
                weight += x.Cell.CellResources["food"].Productivity;
                weight += x.Cell.CellResources["production"].Productivity;
                weight += 0.8f * x.Cell.CellResources["culture"].Productivity;
                weight += 0.8f * x.Cell.CellResources["luxury"].Productivity;
                weight += 0.8f * x.Cell.CellResources["authority"].Productivity;
                return weight;
            })
            .Select(x => x.Cell)
            .FirstOrDefault();

        return resultCell;
    }

    private float GetCellWeight(CellContext cell)
    {
        var weight = 0f;
        // Land whose activity matches one of the society's activities counts as 2, other land as
        // 1.
        if (_society.Activities.Any(x => x == cell.CellLandType.Activity))
        {
            weight += 2;
        }
        else
        {
            weight += 1;
        }

        // Food 2 and production 1 on a matching cell give 2 + 2 + 0.8 = 4.8 before luxury, culture
        // and authority are added.
        weight += cell.CellResources["food"].Productivity;
        weight += 0.8f * cell.CellResources["production"].Productivity;
        weight += cell.CellResources["luxury"].Productivity;
        weight += cell.CellResources["culture"].Productivity;
        weight += cell.CellResources["authority"].Productivity;

        return weight;
    }
}
