/*
 * Checks that LocalizationManager.Get rounds numeric arguments and GetWithoutRounding keeps them,
 * and that event texts nest formatted strings.
 */
using Events;
using Xunit;

public class LocalizationTests
{
    [Fact]
    public void GetRoundsNumbersAndGetWithoutRoundingKeepsThem()
    {
        Assert.Equal("Turn 8", LocalizationManager.Get("ui_turn", 7.6f));
        Assert.Equal("Turn 7.5", LocalizationManager.GetWithoutRounding("ui_turn", 7.5f));
    }

    [Fact]
    public void EventTextsWithArgsNestedAndMissingKeys()
    {
        var ev = new AbydosExplored();
        ev.InitEvent();
        Assert.Equal("Turn 3, 3100 BC", ev.LM.Get("ui_turn_and_year", ev.LM.Get("ui_turn", 3), ev.LM.Get("ui_year", 3100)));
        // A key with no text comes back as its own name, with its arguments in parentheses.
        Assert.Equal("exploring_completed(explored_abydos)", ev.LM.Get("exploring_completed", ev.LM.Get("explored_abydos")));
    }
}
