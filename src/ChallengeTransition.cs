/// <summary>
/// Leads to TargetState when IsTriggered is true; by default it never fires.
/// </summary>
public class ChallengeTransition
{
    public ChallengeState TargetState;
    public System.Action OnTrigger = () => { };
    public System.Func<bool> IsTriggered = () => { return false; };
}
