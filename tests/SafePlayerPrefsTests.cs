using UnityEngine;
using Xunit;

public class SafePlayerPrefsTests
{
    [Fact]
    public void ValueEditedBehindItsBackIsNoticed()
    {
        PlayerPrefs.SetString("demo_turn", "52");
        var guard = new SafePlayerPrefs("Demo", "demo_turn");
        Assert.False(guard.HasBeenEdited());

        PlayerPrefs.SetString("demo_turn", "500");
        Assert.True(guard.HasBeenEdited());
        PlayerPrefs.SetString("demo_turn", "52"); // the demo's turn for the tests after this one
    }
}
