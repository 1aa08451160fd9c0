using UnityEngine;
using Xunit;

public class RoyalCrisisTrialTests
{
    // The trial is won once authority has grown by its goal; its end unblocks random events and
    // ends the drought that waits on it.
    [Fact]
    public void ReachingTheAuthorityGoalEndsTrialAndDrought()
    {
        var gc = TestGame.Start();
        var events = GameEventController.Instance;
        gc.Events["Globals"].Set("RandomEventsBlocked", true);
        gc.RunEvent("RoyalCrisisDrought");
        gc.RunEvent("RoyalCrisisTrial");
        void Check() { var e = events.CheckEvents(); while (e.MoveNext()) { } events.CheckFinished(); }
        Check();
        Assert.True(gc.Events["RoyalCrisisTrial"].IsRun && gc.Events["RoyalCrisisDrought"].IsRun);

        gc.ResourcesContext["authority"].Count += Events.RoyalCrisisTrial.AuthorityGoal;
        Check();
        Check();

        Assert.Equal("gold", gc.Events["globals"].Get<string>("trial_finish_4"));
        Assert.False(gc.Events["Globals"].Get<bool>("RandomEventsBlocked"));
        Assert.False(gc.Events["RoyalCrisisDrought"].IsRun);
    }
}
