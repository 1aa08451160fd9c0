 /*
  * Resolving runs the SocietyJoined game event, passing the cell given at construction.
  */
 using System.Collections;public class JoinSocietyEffect : Effect
 {
	CellContext _sourceCell;

	public JoinSocietyEffect(SocietyContext society, CellContext cell)
	{
		_sourceCell = cell;
	}

	protected override void ResolveEffect()
	{
		GameContext.Current.RunEvent("SocietyJoined", _sourceCell);
	}
}
