using System;
using System.Linq;
using System.IO;
using Assets.Utils;
using Stores;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

// The jobs of the main menu, each run from the start in a process of its own with a fresh data folder.
public class MenuTests
{
    const string Close = "click Notification/ButtonsGroup/Button1\n";

    static string Run(string commands, string data = null, string heapLimit = null) => TestGame.Run(commands, data, heapLimit);

    // Game parameters, then bonuses (back returns to the parameters; an empty ruler's name keeps the dialog), the tutorial question,
    // then turn 1 with the chosen bonuses applied: one more worker, and the first quest names them.
    [Fact]
    public void NewGameStartsWithTheChosenBonuses()
    {
        var screens = Run(Close + "click NewGame\nclick PlayButton\nclick BackButton\nclick PlayButton\nclick firstColumn/BonusView(Clone)[2]\n" +
            "click secondColumn/BonusView(Clone)[2]\nset UsernameField\nclick PlayButton\nscreen\nset UsernameField Narmer\n" +
            "click PlayButton\nclick Continue\nclick Yes\nscreen\nwait 1200\nclick Begin\n" + string.Concat(Enumerable.Repeat("wait 300\nscreen\n", 5))).Split("> screen");
        Assert.Contains("bonusCanvas/UsernameField [input \"\"]", screens[1]);
        // The loading screen with a history hint; "begin" waits for the map.
        Assert.Contains("LoaderCanvas(Clone)/HintMessage \"", screens[2]);
        Assert.Contains("LoaderCanvas(Clone)/HorizontalCalsatroLayout/Begin [button, locked]", screens[2]);
        // The first quest's dialog shows within the next seconds of the game, whose events draw random numbers.
        Assert.DoesNotContain("LoaderCanvas", screens[^1]);
        Assert.Contains("NextTurn/TurnText \"Turn 1\"", screens[^1]);
        Assert.Contains("Stats/PopulationLabel \"1/10\"", screens[^1]);
        Assert.Contains("quest_new_society_settlement_surviving, quest_new_society_start_hell", string.Concat(screens[3..]));
    }

    [Fact]
    public void ExitEndsTheProgram()
    {
        Assert.DoesNotContain("> quit", Run(Close + "click Exit\nscreen\n"));
    }

    // Values set in the settings are read back by a new run.
    [Fact]
    public void SettingsAreKeptForTheNextRun()
    {
        var data = Directory.CreateTempSubdirectory().FullName;
        Run(Close + "click Settings\nset MusicSlider 0.3\nset AutosaveSlider 3\nset CameraMouseSensitiveSlider 5\nset TutorialEnabled false\n", data);
        var screen = Run(Close + "click Settings\nclick Login\nscreen\n", data);
        Assert.Contains("Social platform auth: False", screen);
        Assert.Contains("Settings/MusicLabel \"ui_settings_music(30)\"", screen);
        Assert.Contains("Settings/AutosaveSlider [slider 3]", screen);
        Assert.Contains("Settings/CameraMouseSensitiveLabel \"ui_settings_camera_mouse_sensitive(1.5)\"", screen);
        Assert.Contains("Settings/TutorialPanel/TutorialEnabled [toggle off]", screen);
    }

    // The graphics view shows what the code leaves there: the controls the code hides stay hidden in their panels.
    [Fact]
    public void GraphicsViewKeepsHiddenPanelsHidden()
    {
        var screen = Run(Close + "click Settings\nclick Graphics\nscreen\n");
        Assert.Contains("Settings/UseOptimization [toggle off]", screen);
        foreach (var c in new[] { "Windowed", "Resolution", "Quality", "AntiAliasing", "Monitor", "TutorialEnabled", "VSync" }) Assert.DoesNotContain(c + " [", screen);
    }

    // Each panel closes from its own button: the settings and the gallery's full-screen and details views over the menu,
    // and in a game the settings and the save panel over the pause menu, which is there till Continue.
    [Fact]
    public void PanelsCloseFromTheirButtons()
    {
        var data = Directory.CreateTempSubdirectory().FullName;
        File.WriteAllText(Path.Combine(data, "PlayerPrefs.json"), "{\"Ints\":{\"gallery_concept_Tomb_Aha\":1}}");
        var menu = Run(Close + "click Settings\nclick Settings/CloseButton\nclick Gallery\nclick GalleryConceptView(Clone)[0]\nclick OpenButton\n" +
            "click FullScreenClose\nclick DetailsButton\nclick CloseConceptDialog\nscreen\n", data).Split("> screen")[1];
        Assert.DoesNotContain("Settings/", menu);
        Assert.DoesNotContain("wonder_title_Tomb_Aha", menu);
        Assert.Contains("Gallery/OpenButton [button]", menu);
        var game = TestGame.Play("click Menu\nclick GameMenu/Settings\nclick Settings/CloseButton\nclick SaveButton\nclick SaveLoad/CloseButton\nscreen\nclick Continue\nscreen\n");
        Assert.Contains("GameMenu/Continue [button]", game[1]);
        Assert.DoesNotContain("Settings/", game[1]);
        Assert.DoesNotContain("SaveLoad/", game[1]);
        Assert.Contains("Buttons/Turn [button] \"End turn\"", game[2]);
    }

    // A click goes to what is drawn on top: the HUD and the map's cells under the pause menu (behind the queue's locking canvas),
    // the pause menu under the settings and the save panel under its confirmation take none; the confirmation's Yes saves and
    // closes them. The saves are past the demo's turn (a cheat's): loading one opens the unlock window over the save panel.
    [Fact]
    public void CoveredControlsTakeNoClick()
    {
        var s = TestGame.Play("hold MobileCheats 100\n" + string.Concat(Enumerable.Repeat("click CheatPanel1/ButtonPrefab(Clone)[3]\n", 6))
            + "wait 100\nclick Menu\nclick ActiveEffectIconView\nclick Menu\nclick GameMenu/Settings\nclick GameMenu/SaveButton\n"
            + "click Settings/CloseButton\nclick SaveButton\nclick SaveLoadPrefab(Clone)\nclick SaveLoadButton\nclick Menu\nclick SaveButton\n"
            + "click SaveLoadPrefab(Clone)[1]\nclick SaveLoadButton\nclick SaveLoad/CloseButton\nclick YesButton\nscreen\n"
            + "click Menu\nclick LoadButton\nclick SaveLoadPrefab(Clone)\nclick SaveLoadButton\nclick UnlockFullVersion/Buy\nclick UnlockFullVersion/Close\nscreen\n");
        Assert.Contains("> click ActiveEffectIconView\ncovered by LockingCanvas\n", s[0]);
        Assert.Contains("> click Menu\ncovered by LockingCanvas\n", s[0]);
        Assert.Contains("> click GameMenu/SaveButton\ncovered by Settings\n", s[0]);
        Assert.Contains("> click SaveLoad/CloseButton\ncovered by SaveLoad/ConfirmationDialog\n", s[0]);
        Assert.DoesNotContain("SaveLoad/", s[1]);
        Assert.Contains("Buttons/Turn [button] \"End turn\"", s[1]);
        Assert.Contains("> click UnlockFullVersion/Buy\nPurchase of full_version failed: not paid\n", s[1]);
        Assert.Contains("SaveLoad/SaveLoadButton [button]", s[2]);
        Assert.DoesNotContain("UnlockFullVersion", s[2]);
    }

    // The store stand-in answers unpaid: the unlock window stays and the menu still offers the full version.
    [Fact]
    public void BuyingUnpaidUnlocksNothing()
    {
        var output = Run(Close + "click Extras\nclick Buy\nscreen\n");
        Assert.Contains("Purchase of full_version failed: not paid", output);
        Assert.Contains("UnlockFullVersion/Buy [button]", output);
        Assert.Contains("MainMenuContent/Extras [button] \"Full version\"", output);
    }

    // With less memory than RequiredRam, closing the demo greeting shows the "not supported" notice.
    [Fact]
    public void LowMemoryIsNoticed()
    {
        var screens = Run("screen\n" + Close + "screen\n", heapLimit: "0x30000000").Split("> screen");
        Assert.Contains("Notification/Message \"This is the demo.", screens[1]);
        Assert.DoesNotContain("MainMenuContent", screens[2]);
        Assert.DoesNotContain("This is the demo.", screens[2]);
    }

    // The concepts are listed; a locked one, selected, cannot be opened.
    [Fact]
    public void GalleryKeepsLockedConceptsLocked()
    {
        var screen = Run(Close + "click Gallery\nclick GalleryConceptView(Clone)[0]\nscreen\n");
        Assert.Contains("Gallery/Content/GalleryConceptView(Clone)[8] [clickable]", screen);
        Assert.Contains("Gallery/OpenButton [button, locked]", screen);
    }

    // An achievement not in PlayerPrefs is shown locked.
    [Fact]
    public void AchievementsShowTheirState()
    {
        Assert.Contains("ui_achievements_locked</color> / <color=#60b0f4ff>trial_1_1_name", Run(Close + "click Achievements\npoint TRIAL_1_1\nscreen\n"));
    }


    [Fact]
    public void SocialLinksOpenTheirAddresses()
    {
        var output = Run(Close + "click Twitter\nclick Troubleshooting\n");
        Assert.Contains("OpenURL: http://127.0.0.1/twitter", output);
        Assert.Contains("OpenURL: http://127.0.0.1/troubleshooting", output);
    }

    // The roll starts below the screen and scrolls up for a while, then the menu comes back.
    [Fact]
    public void CreditsRollThenEnd()
    {
        var screens = Run(Close + "click Credits\nwait 100\nscreen\nwait 400\nscreen\n").Split("> screen");
        Assert.Contains("CreditsCanvas/Container/Header(Clone) \"Credits\"", screens[1]);
        Assert.DoesNotContain("MainMenuContent", screens[1]);
        Assert.DoesNotContain("CreditsCanvas", screens[2]);
        Assert.Contains("MainMenuContent/Credits [button]", screens[2]);
    }

    static void Click(string name) =>
        ExecuteEvents.Execute(GameObject.Find(name), new PointerEventData(EventSystem.current), ExecuteEvents.pointerClickHandler);

    // A first launch's menu in this process, the demo greeting closed.
    static void Menu()
    {
        TestGame.Reset();
        Scenes.Register();
        SceneManager.LoadScene("main");
        for (int i = 0; i < 5; i++) EngineLoop.RunFrame();
        Click("Button1");
    }

    // A full build (not the demo) opens the extras panel; no DLC folder here, so the store page opens instead.
    [Fact]
    public void DlcWithoutItsFolderOpensTheStorePage()
    {
        Menu();
        GlobalConfig.Instance.Demo = false;
        var output = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(output);
        try
        {
            Click("Extras");
            Click("Soundtrack");
        }
        finally { Console.SetOut(stdout); }
        Assert.Contains("OpenURL: https://store.steampowered.com/app/646500/", output.ToString());
    }

    // The graphics switch opens the graphics view, whose windowed toggle and display mode set the screen.
    [Fact]
    public void GraphicsSettingsSetTheScreen()
    {
        Menu();
        try
        {
            Click("Settings");
            Click("Graphics");
            var settings = UnityEngine.Object.FindObjectOfType<SettingsController>();
            settings.Windowed.isOn = true;
            settings.Resolution.value = 1;
            Assert.Equal(("ui_graphics", false, 1600), (settings.TitleLabel.text, Screen.fullScreen, Screen.width));
        }
        finally { Screen.SetResolution(1920, 1080, true); }
    }

    // Once a test's own call makes the store paid, the menu's buy button unlocks the full version and thanks.
    [Fact]
    public void BuyingPaidUnlocksTheFullVersion()
    {
        Menu();
        Store.SetPaid(Purchaser.FullVersionProductId, true);
        PlayerPrefs.DeleteKey("PurchaseThanksShown"); // a first launch has not thanked yet (a former test's purchase may have)
        try
        {
            Click("Extras");
            Click("Buy");
            var menu = MainMenuController.Instance;
            Assert.True(GlobalState.Instance.FullVersion);
            Assert.False(GlobalConfig.Instance.Demo);
            Assert.False(menu.UnlockFullVersion.activeSelf || menu.ExtraButtonText.gameObject.activeInHierarchy);
            Assert.True(menu.NotificationCanvas.gameObject.activeSelf);
            Assert.Equal("Credits", menu.NotificationLayout.Header.text);
        }
        finally
        {
            Store.SetPaid(Purchaser.FullVersionProductId, false);
            GlobalState.Instance.FullVersion = false;
            PlayerPrefs.DeleteKey("PurchaseThanksShown");
        }
    }

    // The test run's PlayerPrefs, for a new run of the start.
    static string SavedPrefs()
    {
        PlayerPrefs.Save();
        var data = Directory.CreateTempSubdirectory().FullName;
        File.Copy(Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"), Path.Combine(data, "PlayerPrefs.json"));
        return data;
    }

    // The first dynasty's first tomb, completed in a game, unlocks its concept; a new run's gallery opens it with its year.
    [Fact]
    public void TombCompletedUnlocksItsConcept()
    {
        var gc = TestGame.Start();
        var quest = (Events.WonderQuest)gc.Events["FirstDynastyPyramids"];
        gc.RunEvent("FirstDynastyPyramids");
        for (int i = 0; i < 30; i++) EngineLoop.RunFrame();
        var cell = gc.City.Cells["MS02"];
        cell.CancelTask(cell.FindTask(CreateWonderTaskTemplate.TaskName), silentMode: true);
        quest.CompleteCurrentWonderBase(new Events.CellSource { Cell = cell });
        for (int i = 0; i < 30; i++) EngineLoop.RunFrame();
        Assert.Contains("wonder_concept_title(wonder_title_Tomb_Aha, ed03_title, wonder_year(3700))",
            Run(Close + "click Gallery\nclick GalleryConceptView(Clone)[0]\nclick OpenButton\nscreen\n", SavedPrefs()));
    }

    // A new achievement reported in a game pops up, is stored, and a new run's gallery shows it unlocked.
    [Fact]
    public void NewAchievementIsStoredAndShown()
    {
        TestGame.Start();
        PlayerPrefs.DeleteKey("EVENT_DAM");
        SteamWrapper.SetAchievement("EVENT_DAM");
        for (int i = 0; i < 30; i++) EngineLoop.RunFrame();
        Assert.Contains(LocalizationManager.Get("event_dam_name"), AchievementNotification.Instance.text.text);
        Assert.Contains("ui_achievements_unlocked</color>", Run(Close + "click Achievements\npoint EVENT_DAM\nscreen\n", SavedPrefs()));
    }
}
