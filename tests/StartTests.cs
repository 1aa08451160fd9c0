using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

// The frame loop and the scenes are one engine per process: its tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class StartTests
{
    // The start's first scene wakes MainController (config from its TextAsset) and the main menu,
    // which greets an unpaid player with the demo notice over the menu.
    [Fact]
    public void MainSceneOpensTheMainMenu()
    {
        var errors = new List<string>();
        void Log(LogType type, string message) { if (type != LogType.Log && type != LogType.Warning) errors.Add(message); }
        Debug.Logged += Log;
        try
        {
            Scenes.Register();
            SceneManager.LoadScene("main");
            for (int i = 0; i < 10; i++) EngineLoop.RunFrame();
        }
        finally { Debug.Logged -= Log; }

        Assert.Empty(errors);
        Assert.True(GlobalConfig.ConfigLoaded());
        var menu = MainMenuController.Instance;
        Assert.True(menu.NotificationCanvas.gameObject.activeInHierarchy);
        Assert.Contains("Notification/ButtonsGroup/Button1 [button]", Program.Screen());
        Program.Command("click Notification/ButtonsGroup/Button1");
        Assert.True(menu.MainMenuContent.activeInHierarchy);
        Assert.Contains("MainMenu/Content/MainMenuContent/NewGame [button]", Program.Screen());
    }
}
