/// <summary>
/// Builds an endless task that needs no worker and marks a cell as blocked by another cell. Its
/// text names the blocking cell's society and shows Debuff, and its activated ability moves the
/// camera to the blocking cell. The blocking cell and its society name are captured when the object
/// is built. GetState saves them as the cell ID and the name, and SetState restores them by looking
/// the cell up again in the current game.
/// </summary>
public class BlockadeTaskTemplate : TaskTemplateSource
{
	public static readonly string TaskName = "task_blockade_name";

	public static readonly int Debuff = 50;

	private CellContext _blocker;

	private string _blockerName;

	public BlockadeTaskTemplate(CellContext blocker)
	{
		_blocker = blocker;
		_blockerName = GameContext.Current.Societies[_blocker.SocietyId].CultOnlyName;
	}

	public override TaskTemplate CreateTemplate()
	{
		return Template.Name(TaskName).DynamicText((CellTaskContext ctx, CellContext cell) => LocalizationManager.Get("task_blockade_text", _blockerName, Debuff)).WithParameters(delegate(TaskParameters p)
		{
			p.Endless = true;
			p.TaskIconId = "icon_legs";
			p.TaskBackgroundId = "work_red";
		})
			.AssignRule(delegate(TaskAssignRule.Parameters p)
			{
				p.WorkerRequired = false;
			})
			.TriggeredAbility(delegate(TriggeredAbilityParameters p)
			{
				p.Effect = () => new CompoundEffect();
				p.TimingRules.Add(new DefaultExpiredOnAssign());
			})
			.ActivatedAbility(delegate(ActivatedAbilityParameters p)
			{
				p.Name = "ability_find_blockade_name";
				p.Text = LocalizationManager.Get("ability_find_blockade_text");
				p.Effect = () => new MoveCameraToCellEffect(_blocker);
			});
	}

	public override TaskTemplateSourceState GetState()
	{
		return new TaskTemplateSourceState(this)
		{
			Variables = 
			{
				["_blockerId"] = _blocker.ID,
				["_blockerName"] = _blockerName
			}
		};
	}

	public override void SetState(TaskTemplateSourceState state)
	{
		_blocker = GameContext.Current.GetCell((string)state.Variables["_blockerId"]);
		_blockerName = (string)state.Variables["_blockerName"];
	}
}
