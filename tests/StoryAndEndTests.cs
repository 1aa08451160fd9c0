using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// Story events, the end of a game and the ways out of it, run from the start.
public class StoryAndEndTests
{
    const string Scores = "click Menu\nclick GameMenu/Exit\nwait 30\n";

    static Button[] Buttons() => UnityEngine.Object.FindObjectsOfType<Button>().Where(b => b.gameObject.activeInHierarchy).ToArray();

    static string[] Labels() => Buttons().Select(b => b.GetComponentInChildren<Text>()?.text ?? b.name).ToArray();

    static void Click(string label)
    {
        Buttons().First(b => b.name == label || b.GetComponentInChildren<Text>()?.text == label).onClick.Invoke();
        Frames(30);
    }

    // A story event's dialog calls its methods by name: a trade of the caravan changes the resources. Every
    // event class is found by its id and starts, with a cell where the game gives it one and its cult action's parameters.
    [Fact]
    public void EventDialogChoiceChangesTheGameAndEveryEventStarts()
    {
        var game = Play();
        game.RunEvent("RandomCaravan");
        for (int i = 0; i < 20 && !UnityEngine.Object.FindObjectsOfType<Text>().Any(t => t.text == "random_event_caravan_title"); i++) Frames(30);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Text>(), t => t.text == "random_event_caravan_title");
        var before = game.ResourcesContext.Resources.Select(r => r.Count).ToArray();
        Buttons().First(b => b.name == "ButtonPrefab(Clone)" && b.GetComponentInParent<EventDialogController>() != null).onClick.Invoke();
        Assert.NotEqual(before, game.ResourcesContext.Resources.Select(r => r.Count).ToArray());

        var cells = game.City.Cells.Values.Concat(game.Egypt.Cells.Values).ToList();
        var types = typeof(GameEvent).Assembly.GetTypes();
        // Follow-ups that start only with what their caller hands them: the banned society's cell, the payee, the chosen save,
        // the cell of an explored strategic resource, the maat consumption that Consumption keeps.
        foreach (var id in GameEventProvider.GetAllEvents().Except(new[] { "SocietyBanEnded", "TributePayment", "UploadSaves", "StrategicResourcesExpedition", "AncestralDuty" }))
        {
            var type = types.First(t => t.FullName == id || t.FullName == "Events." + id);
            if (type.IsAbstract || types.Any(t => t.BaseType == type)) continue; // a base runs as its subclasses
            var e = game.Events[id];
            if (e.State != EventState.Off) continue; // started by the game already
            var cell = e is Events.ExpeditionEvent x ? cells.FirstOrDefault(x.CanBeStarted) : game.FindCell(Global.StartCell);
            if (cell == null) continue;
            e.CurrentCell = cell;
            foreach (var p in game.CultActions.Values.Where(a => a.EventId == id).SelectMany(a => a.Params)) e.Set(p.Key, p.Value);
            if (e.CanWeStart()) e.DoBegin();
        }
    }

    // A dialog button the event locks before showing it stays locked: the culture union's argue button, with 8.9 food
    // and an argue cost of 10, takes no click.
    [Fact]
    public void ButtonLockedByItsEventTakesNoClick()
    {
        var game = Play();
        game.Bonuses["start_land_order"].Selected = game.Bonuses["start_land_paradise"].Selected = false;
        game.Bonuses["start_land_hell"].Selected = true;
        game.ResourcesContext["food"].Count = 8.9f;
        game.RunEvent("CultureUnion");
        for (int i = 0; i < 20 && !Labels().Contains("event_culture_union_button_argue_text"); i++, Frames(30))
            if (Shown("auto_close_button")) TestGame.Click("auto_close_button");
        var argue = Buttons().First(b => b.GetComponentInChildren<Text>()?.text == "event_culture_union_button_argue_text");
        Assert.False(argue.interactable);
        TestGame.Click(argue.gameObject);
        Assert.Equal(8.9f, game.ResourcesContext["food"].Count, 3);
    }

    // Once the city's tribes are gone, the new chiefdom quest goes on with the tribes it makes up, and ends when
    // they have joined; nothing is logged.
    [Fact]
    public void NewChiefdomQuestGoesOnWithMadeUpTribesOnceTheCitysAreGone()
    {
        var game = Play();
        ((Events.Cheats)game.Events["Cheats"]).RemoveSocietiesFromCity();
        var quest = (Events.QuestNewChiefdom)game.Events["QuestNewChiefdom"];
        Assert.Equal(0, Errors(() =>
        {
            game.RunEvent("QuestNewChiefdom");
            for (int i = 0; i < 10 && !quest.IsEnded(); i++)
            {
                Assert.Same(quest.GetCurrentFakeSociety(), quest.GetCurrentSociety());
                quest.Integrate();
            }
        }));
        Assert.True(quest.IsEnded());
    }

    // The score screen lists the eight trials and the total, and offers the quiz, sharing and the exit.
    [Fact]
    public void ExitShowsTheScoreScreen()
    {
        var screen = Play(Scores + "screen\n")[1];
        Assert.Contains("RowPrefab(Clone)[7]/Name \"score_first_intermediate_period\"", screen);
        Assert.Contains("scoresLayout(Clone)/Total \"general_scores_descr8", screen);
        foreach (var (i, label) in new[] { (0, "ui_quiz"), (1, "general_gameover_end_share"), (2, "ui_exit") })
            Assert.Contains($"ButtonPrefab(Clone)[{i}] [button] \"{label}\"", screen);
    }

    // The quiz asks its questions one by one, scores the answers and goes back to the score screen.
    [Fact]
    public void QuizScoresTheAnswers()
    {
        var screens = Play(Scores + "click ButtonPrefab(Clone)[0]\nwait 10\nscreen\nclick Answer0\nclick Answer1\nscreen\nclick QuitButton\nwait 10\nscreen\n");
        Assert.Contains("QuestionPanel/QuestionLabel \"quiz_question_", screens[1]);
        Assert.Contains("Results/ScoreLabel \"ui_quiz_score_label(1, ui_quiz_score_label_scarab)\"", screens[2]);
        Assert.DoesNotContain("QuestionLabel", screens[2]);
        Assert.Contains("ButtonPrefab(Clone)[0] [button] \"ui_quiz\"", screens[3]);
    }

    // Sharing the result writes a JPG card into the data folder and hands it to the share sheet.
    [Fact]
    public void ShareWritesTheResultImage()
    {
        var data = Directory.CreateTempSubdirectory().FullName;
        var output = Run(NewGame() + Scores + "click ButtonPrefab(Clone)[1]\nwait 30\n", data);
        var jpg = Directory.GetFiles(data, "*.jpg").Single();
        Assert.Contains("NativeShare: ", output);
        Assert.Contains(jpg, output);
        Assert.Equal(new byte[] { 0xFF, 0xD8 }, File.ReadAllBytes(jpg)[..2]);
    }

    // After a win an unpaid game may only observe, which locks the turn; with the story DLC it may play on in endless mode.
    [Fact]
    public void PlayOnAfterWinOnlyWithStoryDlc()
    {
        var game = Play();
        var functions = (Events.GameEventWithUtils)game.Events["Functions"];
        functions.ShowScoresWin();
        Frames(30);
        Assert.DoesNotContain("general_after_play_choice_1", Labels());
        Click("general_gameover_end_choice_1");
        Assert.False(Buttons().First(b => b.name == "Turn").interactable);

        GlobalConfig.Instance.StoryDlcEnabled = GlobalConfig.Instance.CanPlayAfterWin = true;
        functions.ShowScoresRestart();
        Frames(30);
        Assert.Contains("ui_new_game", Labels());
        Click("general_after_play_choice_1");
        Click("ui_yes");
        Assert.True(Global.EndlessModeEnabled);

        // Only a hire that is paid for raises the endless price of the next.
        var (created, resources) = (Global.GlobalsEvent.EndlessModeWorkersCreated, GameContext.Current.ResourcesContext);
        resources["food"].Count = 0;
        GameContext.Current.CreateWorker();
        Assert.Equal(created, Global.GlobalsEvent.EndlessModeWorkersCreated);
        resources["food"].Count = resources["luxury"].Count = 1000;
        GameContext.Current.CreateWorker();
        Assert.Equal(created + 1, Global.GlobalsEvent.EndlessModeWorkersCreated);
    }

    // The restart from the game-over dialog of a starved city drops the last turn's pending autosave: the new game
    // begins clean, its turn and workers work, and the autosave slot keeps the former game's save.
    [Fact]
    public void RestartAfterEveryoneStarvedBeginsACleanGame()
    {
        var game = Play();
        string autosave = null;
        for (int i = 0; i < 6 && game.Population > 0; i++)
        {
            autosave = PlayerPrefs.GetString("autosave_game");
            game.ResourcesContext["food"].Count = -1000;
            UnityEngine.Object.FindObjectOfType<GameController>().Turn();
            Frames(300);
            CloseDialogs();
        }
        Click("Continue");
        Assert.Equal(0, Errors(() =>
        {
            Click("general_gameover_end_choice_3");
            Loaded();
            Frames(1500);
            CloseDialogs();
            Assert.Equal(autosave, PlayerPrefs.GetString("autosave_game"));
            Click("AddWorkerButton");
            UnityEngine.Object.FindObjectOfType<GameController>().Turn();
            Frames(300);
        }));
        Assert.Equal(2, GameContext.Current.Population);
        Assert.Equal(2, GameContext.Current.Turn);
    }

    // Starting with the four hardest bonuses starts the challenge, which shows its notification.
    [Fact]
    public void HardestBonusesStartTheChallenge()
    {
        var bonuses = string.Concat(new[] { "first", "second", "third", "fourth" }.Select(c => $"click {c}Column/BonusView(Clone)[2]\n"));
        Assert.Contains("[clickable] \"start_challenge_title\"", Play("screen\n", bonuses: bonuses)[1]);
    }

    // The pause menu opens with its buttons (load locked without a save) and closes on Continue.
    [Fact]
    public void PauseMenuOpensAndCloses()
    {
        var screens = Play("click Menu\nscreen\nclick GameMenu/Continue\nscreen\n");
        Assert.Contains("GameMenu/LoadButton [button, locked]", screens[1]);
        foreach (var b in new[] { "SaveButton", "NewGame", "Exit", "Settings" }) Assert.Contains($"GameMenu/{b} [button]", screens[1]);
        Assert.DoesNotContain("GameMenu/", screens[2]);
    }

    // A new game from the score screen starts over with the start population; the exit leads back to the main menu.
    [Fact]
    public void RestartAndBackToTheMainMenu()
    {
        var screens = Play("click AddWorkerButton\nclick Menu\nclick GameMenu/NewGame\nwait 30\nclick ButtonPrefab(Clone)[2]\nwait 1200\nclick Begin\nwait 1500\n"
            + "click auto_close_button\nwait 60\nscreen\n" + Scores + "click ButtonPrefab(Clone)[2]\nwait 600\nscreen\n",
            bonuses: "click fourthColumn/BonusView(Clone)[2]\n"); // Seth's cult action, whose check reads its event
        Assert.Contains("Stats/PopulationLabel \"1/10\"", screens[1]);
        Assert.Contains("MainMenu/copyrightText", screens[2]);
        Assert.DoesNotContain("Exception", string.Concat(screens));
    }
}
