/*
 * Turns a society's attack on a cell into a task of complexity 5 whose text compares the enemy
 * army with the player's army. The combat callback is kept twice: as a live delegate, and as its
 * declaring type name plus method name, so SetState can rebuild it through reflection after a
 * load. Triggered abilities hold the cell's NpcAmount at 1, cancel the attack when
 * SocietyController decides to, and start combat. Activated abilities let a player with the Seth
 * start bonus spawn a scare task, and let any player jump to the attacker's explored cells.
 */
using System;
using System.Reflection;

using UnityEngine;

public class CellUnderSocietyAttack : TaskTemplateSource
{
	public static readonly string TaskName = "task_cell_under_society_attack_name";

	private SocietyContext _societyAttacker;

	private Effect _startCombatEffect;

	private string _ifLostText;

	private string _attackReason;

	private string _descriptionText;

	private string _cancelledIconId;

	private CellContext _attackedCell;

	private string _typeName;

	private string _methodName;

    public CellUnderSocietyAttack(SocietyContext societyAttacker, CellContext cell, Action<SocietyContext, CellContext> combatEffectAction, string ifLostText, string attackReason, string cancelledIconId, string descriptionText = "")
    {
        // A non-static callback is only logged here and construction goes on. After a load,
        // however, the method is invoked with a null target, and that works only for static
        // methods.
        if(!combatEffectAction.Method.IsStatic)
        {
            Debug.LogError("You can use only static methods!");
        }
        // An assembly-qualified name lets Type.GetType in SetState find the type even when it
        // lives outside the calling assembly.
        _typeName = combatEffectAction.Method.ReflectedType.AssemblyQualifiedName;
        _methodName = combatEffectAction.Method.Name;
        _societyAttacker = societyAttacker;
        // This delegate closes over the constructor arguments, not the fields. After a load,
        // SetState replaces it with one that reads the restored fields.
        _startCombatEffect = new ActionOnResolveEffect(delegate()
        {
            combatEffectAction(societyAttacker, cell);
        });
        _ifLostText = ifLostText;
        _attackReason = attackReason;
        _attackedCell = cell;
        _cancelledIconId = cancelledIconId;
        if (string.IsNullOrEmpty(descriptionText))
        {
            // For an enemy union, both the description key and the first GetCultName argument
            // change; that argument is the negation of EnemyUnion.
            string nameKey = (!_societyAttacker.EnemyUnion) ? "task_cell_under_society_attack_description" : "task_cell_under_society_union_attack_description";
            string cultName = _societyAttacker.GetCultName(!_societyAttacker.EnemyUnion, CultNameContext.Map);
            _descriptionText = LocalizationManager.Get(nameKey, cultName);
        }
        else
        {
            _descriptionText = descriptionText;
        }
        // These two side effects happen only at construction: the cell is registered in the
        // attacker's AttackedCells and its NpcAmount is set to 1. SetState does not repeat them.
        _societyAttacker.AttackedCells.Add(_attackedCell.ID);
        _attackedCell.NpcAmount = 1;
    }

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName).DynamicText(delegate(CellTaskContext ctx, CellContext cell)
		{
			// The player army is measured on the stored attacked cell, while the enemy count uses
			// the cell the text is being drawn for.
			int playerArmy = CombatController.Instance.GetPlayerArmy(false, _attackReason, _attackedCell);
			return LocalizationManager.Get("task_cell_under_society_attack_text", _descriptionText, _societyAttacker.GetAttackArmyCount(false, _attackReason, cell), playerArmy, _ifLostText, Global.GetTurnsLeftString(ctx));
		}).Complexity(5).WithParameters(delegate(TaskParameters p)
		{
			p.CancelableWhenEmpty = false;
			p.TaskBackgroundId = "work_red";
			p.TaskIconId = "icon_fist";
		})
			.AssignRule(delegate(TaskAssignRule.Parameters p)
			{
				p.WorkerRequired = false;
			})
			.TriggeredAbility(delegate(TriggeredAbilityParameters p)
			{
				// Whenever NpcAmount drops to 0, this sets it back to 1, so the attacked cell
				// keeps its marker for as long as the task lives.
				p.Condition = (CellContext ctx) => ctx.NpcAmount == 0;
				p.Effect = () => new ActionOnResolveEffect(delegate(CellContext ctx)
				{
					ctx.NpcAmount = 1;
				});
				p.AddTimingRule(new DefaultExpiredOnSourceChanged());
			})
			.TriggeredAbility(delegate(TriggeredAbilityParameters p)
			{
				p.Condition = (CellContext ctx) => SocietyController.ShouldSocietyCancelAttack(_societyAttacker, _attackReason, _attackedCell);
				p.Effect = () => new ActionOnResolveEffect(delegate(CellContext ctx)
				{
					CancelAttack(ctx);
				});
				p.AddTimingRule(new DefaultExpiredOnSourceChanged());
			})
			.TriggeredAbility(delegate(TriggeredAbilityParameters p)
			{
				// This ability has no condition and no timing rule, and it hands back the same
				// stored effect instance on every call rather than a new one.
				p.Effect = () => _startCombatEffect;
			})
			.ActivatedAbility(delegate(ActivatedAbilityParameters p)
			{
				p.Name = "ability_scare_seth_society_name";
				// EnemyArmyDebuf is multiplied by 100 to show a percentage. The turns left are
				// Complexity minus Progress; for example, 5 − 2 gives 3.
				p.DynamicText = (IEffectSource source) => LocalizationManager.Get("ability_scare_seth_society_text", ScareEnemyWithSethTaskTemplate.EnemyArmyDebuf * 100f, ScareEnemyWithSethTaskTemplate.ScareCost, Global.GetTurnsLeftString(source.Task.Complexity - source.Task.Progress));
				p.VisibleCondition = (CellContext ctx) => Global.SelectedStartBonusCult == "Seth";
				p.Effect = () => new ActionOnResolveEffect(delegate(CellContext ctx)
				{
					ScareEnemyWithSethTaskTemplate template = new ScareEnemyWithSethTaskTemplate(_societyAttacker, _attackReason, ctx);
					TaskTemplate.CreateTaskFrom(template, ctx);
				});
			})
			.ActivatedAbility(delegate(ActivatedAbilityParameters p)
			{
				p.Name = "ability_find_attacker_society_name";
				// While the attacker has no explored cells, the "unavailable" text is appended and
				// the Condition below blocks activation.
				p.DynamicText = (IEffectSource source) => LocalizationManager.Get("ability_find_attacker_society_text", _societyAttacker.CultOnlyName, (!_societyAttacker.HasExploredCells()) ? LocalizationManager.Get("ability_find_attacker_society_unavailable") : string.Empty);
				p.Condition = (CellContext ctx) => _societyAttacker.HasExploredCells();
				p.Effect = () => new SocietyActiveAbilitiesEffect(_societyAttacker, "ability_find_attacker_society_name");
			});
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables = 
			{
				["_societyAttackerId"] = _societyAttacker.SocietyId,
				["_typeName"] = _typeName,
				["_methodName"] = _methodName,
				["_ifLostText"] = _ifLostText,
				["_attackReason"] = _attackReason,
				["_descriptionText"] = _descriptionText,
				["_cancelledIconId"] = _cancelledIconId,
				["_attackedCellId"] = _attackedCell.ID
			}
		};
	}

    public override void SetState(TaskTemplateSourceState state)
    {
        _societyAttacker = GameContext.Current.Societies[(string)state.Variables["_societyAttackerId"]];
        _ifLostText = (string)state.Variables["_ifLostText"];
        _attackReason = (string)state.Variables["_attackReason"];
        _descriptionText = (string)state.Variables["_descriptionText"];
        _cancelledIconId = (string)state.Variables["_cancelledIconId"];
        _attackedCell = GameContext.Current.GetCell((string)state.Variables["_attackedCellId"]);
        _typeName = (string)state.Variables["_typeName"];
        _methodName = (string)state.Variables["_methodName"];

        // Type.GetType returns null when the name cannot be resolved. GetMethod(string) searches
        // only public methods and throws when the name is overloaded, so the callback must be
        // public and uniquely named for this to succeed.
        Type type = Type.GetType(_typeName);
        MethodInfo method = type.GetMethod(_methodName);
        
        _startCombatEffect = new ActionOnResolveEffect(delegate()
        {
            // The target is null because the method is static. The arguments come from the
            // restored fields, not from the original closure.
            method.Invoke(null, new object[] { _societyAttacker, _attackedCell });
        });
    }

	private void CancelAttack(CellContext cell)
	{
		// The cell argument is not used; the attack is always cancelled for the stored attacked
		// cell.
		_societyAttacker.CancelAttack(_attackedCell, _cancelledIconId);
	}
}
