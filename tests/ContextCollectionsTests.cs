/*
 * Checks that the context collection wrappers keep the model list or dictionary they wrap in step
 * with their own contents. Each test first calls Sync to build one context per existing model,
 * then edits only the wrapper and asserts on the model collection.
 */
using System.Collections.Generic;
using Assets.Utils;
using Xunit;

public class ContextCollectionsTests
{
    class Ctx { public string M; }

    [Fact]
    public void ListChangesReachTheModelListAtTheSameIndex()
    {
        var models = new List<string> { "a", "b" };
        var list = new ContextList<Ctx, string>(models, c => c.M);
        list.Sync(m => new Ctx { M = m });

        list.Insert(0, new Ctx { M = "top" });
        list.Remove(list[1]);
        list.Add(new Ctx { M = "end" });

        // Trace: the insert gives top, a, b; list[1] wraps "a", so removing it leaves top, b;
        // adding gives top, b, end.
        Assert.Equal(new[] { "top", "b", "end" }, models);
    }

    [Fact]
    public void DictionaryReplacesAndRemovesTheWrappedModel()
    {
        var models = new List<string> { "a" };
        var dict = new ContextDictionary<int, Ctx, string>(models, c => c.M);
        dict.Sync(m => 1, m => new Ctx { M = m });

        // Assigning an existing key swaps "a" for "a2" in its place, so "b" still follows it.
        dict[1] = new Ctx { M = "a2" };
        dict.Add(2, new Ctx { M = "b" });
        Assert.Equal(new[] { "a2", "b" }, models);

        dict.Remove(1);
        Assert.Equal(new[] { "b" }, models);
    }

    [Fact]
    public void ClearingDropsOnlyModelsTheContextsStillWrap()
    {
        var models = new Dictionary<string, string> { ["food"] = "f", ["army"] = "a" };
        var dict = new ContextDictionaryToDictionary<string, Ctx, string>(models, c => c.M);
        dict.Sync(m => new Ctx { M = m });

        // Once its selector returns null, this context no longer wraps "f", so Clear leaves "f" in
        // the models while "a" goes.
        dict["food"].M = null;
        dict.Clear();
        dict.Add("luxury", new Ctx { M = "l" });

        Assert.Equal(new Dictionary<string, string> { ["food"] = "f", ["luxury"] = "l" }, models);
    }
}
