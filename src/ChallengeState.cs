/// <summary>
/// Enter, update and exit callbacks plus outgoing transitions, all defaulting to no-ops.
/// </summary>
public class ChallengeState
{
    public System.Action OnEnter = () => { };
    public System.Action OnUpdate = () => { };
    public System.Action OnExit = () => { };
    public ChallengeTransition[] Transitions = new ChallengeTransition[]{};
}
