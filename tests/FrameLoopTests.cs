using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.SceneManagement;
using Xunit;

public class FrameLoopTests
{
    // A scene switch goes through the Loading Scene; the target stays held at 0.9 until activation
    // is allowed, and the persistent controller outlives both loads.
    [Fact]
    public void MainControllerSwitchesSceneOnceActivationIsAllowed()
    {
        // No loader that a former test's game kept across scenes lets the scene in.
        var loaders = Object.FindObjectsOfType<LoaderController>();
        foreach (var loader in loaders) loader.gameObject.SetActive(false);
        EngineLoop.RegisterScene("main", () =>
            new GameObject("Main").AddComponent<MainController>().postProcessingProfile = new PostProcessingProfile());
        EngineLoop.RegisterScene("Loading Scene", () => new GameObject("Loader"));
        EngineLoop.RegisterScene("Menu Scene", () => new GameObject("Menu"));
        SceneManager.LoadScene("main");
        for (int i = 0; i < 3; i++) EngineLoop.RunFrame();
        float progress = 0;
        MainController.AddLoadingListener(p => progress = p);

        MainController.SwitchScene("Menu Scene");
        for (int i = 0; i < 10; i++) EngineLoop.RunFrame();
        Assert.Equal("Loading Scene", SceneManager.GetActiveScene().name);
        Assert.Equal(0.9f, progress);
        Assert.False(MainController.HideLoader());

        MainController.CanActivate();
        for (int i = 0; i < 10; i++) EngineLoop.RunFrame();
        Assert.Equal("Menu Scene", SceneManager.GetActiveScene().name);
        Assert.Equal("Menu Scene", MainController.CurrentScene);
        Assert.True(MainController.HideLoader());
        Assert.NotNull(GameObject.Find("Main"));
        Assert.Null(GameObject.Find("Loader"));
        foreach (var loader in loaders) loader.gameObject.SetActive(true);
        // The start's own "main" back, with a controller of its own, for the tests after this one.
        Scenes.Register();
        MainController.ReloadMainMenu();
        EngineLoop.RunFrame();
    }
}
