/*
 * Starts a player attack on the society of the source cell. Raid, subjugation and annexation
 * requests all go to the society controller, along with a callback for the combat result.
 * Annexation first stores the society's population in a static field. Static helpers build the
 * localized text comparing the player's and the society's army sizes, and add a supply note when
 * the player's army lookup reports one.
 */
using UnityEngine;
using Object = UnityEngine.Object;

public class AttackSocietyEffect : Effect
{
    private string _attackReasonType;
    private System.Action<CombatResult> _onCombatComplete;
    /// <summary>
    /// Shared by all instances; each annexation overwrites it with the population read just before
    /// the attack call.
    /// </summary>
    public static int SocietyPopulationBeforeAnnexation = 0;

    public AttackSocietyEffect(string attackReasonType, System.Action<CombatResult> onCombatComplete)
    {
        _attackReasonType = attackReasonType;
        _onCombatComplete = onCombatComplete;
    }

    protected override void ResolveEffect()
    {
        // Any other reason type matches no case, and the effect then does nothing.
        switch (_attackReasonType)
        {
            case "raid":
                RaidSociety();
                break;
            case "subjugation":
                Subjugation();
                break;
            case "annexation":
                Annexation();
                break;
        }
    }

    private void Annexation()
    {
        // Read before PlayerAttackSociety, so the stored value describes the society before combat
        // starts.
        SocietyPopulationBeforeAnnexation = Source.Cell.SocietyContext.Population;
        SocietyController.Instance.PlayerAttackSociety(Source.Cell, _attackReasonType, _onCombatComplete);
    }

    private void Subjugation()
    {
        SocietyController.Instance.PlayerAttackSociety(Source.Cell, _attackReasonType, _onCombatComplete);
    }

    private void RaidSociety()
    {
        SocietyController.Instance.PlayerAttackSociety(Source.Cell, _attackReasonType, _onCombatComplete);
    }

    private void MoveCameraToSourceCell()
    {
        MapDragController.Instance.LookTo(null, Source.Cell, 1f);
    }

    private void MoveCameraToSocietyOriginCell()
    {
        var originCell = Source.Cell.SocietyContext.GetSocietyOriginCell();
        if (originCell == null)
        {
            return;
        }

        MapDragController.Instance.LookTo(null, originCell, 1f);
    }

    public static string GetBattleSidesAmountText(SocietyContext society, string attackReasonType, CellContext cell)
    {
        var societyArmy = society.GetAttackArmyCount(true, attackReasonType, cell);
        var supplyComplexity = false;
        var playerArmy =
            CombatController.Instance.GetPlayerArmy(playerAttacked: true, attackReasonType: attackReasonType, cell,
                out supplyComplexity);
        var text = LocalizationManager.Get("ability_attack_society_battle_sides_amount", playerArmy, societyArmy);

        // The flag comes back from the player army lookup as an out value, and the supply text is
        // appended only when it is set.
        if (supplyComplexity)
        {
            text += GetSupplyComplexityText(cell);
        }

        return text;
    }

    public static string GetSupplyComplexityText(CellContext cell)
    {
        // The modifier is shown as a whole percentage, e.g. 0.25 becomes 25.
        var text = LocalizationManager.Get("ability_attack_society_battle_sides_amount_supply_complexity", Mathf.RoundToInt(SocietyContext.GetSupplyComplexityArmyModifier(cell)*100f));

        return text;

    }
}
