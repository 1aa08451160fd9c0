using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class FrameLoopTests
{
    // A fade runs frame by frame on the CoroutineHelper, which outlives a scene change; the faded
    // object goes with its scene, and so does its fade.
    [Fact]
    public void FadeAdvancesEachFrameAndStopsWhenItsSceneIsReplaced()
    {
        Application.targetFrameRate = 30;
        EngineLoop.RegisterScene("FadeMenu", () =>
        {
            var panel = new GameObject("Panel");
            panel.AddComponent<FadeController>();
            panel.SetActive(false);
        });
        EngineLoop.RegisterScene("FadeGame", () => new GameObject("Board"));
        SceneManager.LoadScene("FadeMenu");
        EngineLoop.RunFrame();

        var fader = Resources.FindObjectsOfTypeAll<FadeController>()[0];
        var panel = fader.gameObject;
        bool done = false;
        fader.FadeIn(1f, () => done = true);
        var helper = CoroutineHelper.Instance;
        var group = panel.GetComponent<CanvasGroup>();
        for (int i = 0; i < 14; i++) EngineLoop.RunFrame();

        Assert.True(panel.activeSelf);
        Assert.InRange(group.alpha, 0.45f, 0.55f);

        SceneManager.LoadScene("FadeGame");
        for (int i = 0; i < 30; i++) EngineLoop.RunFrame();

        Assert.True(panel == null);
        Assert.False(done);
        Assert.Same(helper, CoroutineHelper.Instance);
        Assert.Equal("FadeGame", SceneManager.GetActiveScene().name);
    }
}
