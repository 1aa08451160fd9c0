using System.Collections.Generic;
using System.Linq;
using Assets.Utils;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static SceneFiller;

/// <summary>The scenes and prefabs the code loads by name, built as their scene files would be.</summary>
public static class Scenes
{
    public static void Register()
    {
        EngineLoop.RegisterScene("main", () => Menu(true));
        EngineLoop.RegisterScene("Menu Scene", () => Menu(false));
        EngineLoop.RegisterScene("Loading Scene", Loading);
        EngineLoop.RegisterScene("Game Scene", Game);
        EngineLoop.RegisterScene("EgyptMap", () => { Terrain("egypt", null); FillPlaced(); });
        EngineLoop.RegisterScene("ShareScene", () => { Obj("Share").Add<ScreenshotTaker>(); FillPlaced(); });
        EngineLoop.RegisterPrefab("LoaderCanvas", LoaderCanvas);
        EngineLoop.RegisterPrefab("TextIcon", () => { var icon = Obj("TextIcon"); icon.AddComponent<Image>(); return icon; }); // an icon in a text
    }

    // The HUD and the main menu are drawn under the other canvases, which draw in the order they are made, and the loading
    // screen over them.
    const int Hud = -1, Loader = 1;

    static GameObject Canvas(string name, bool active = true, int order = 0)
    {
        var go = Obj(name, null, active);
        go.AddComponent<Canvas>().sortingOrder = order;
        return go;
    }

    // A window that takes the pointer over the whole screen, so nothing drawn beneath it gets a click: a graphic of the
    // canvas's own, or of a child stretched over it.
    static void Covering(GameObject go)
    {
        var r = (RectTransform)go.transform;
        (r.anchorMin, r.anchorMax) = (Vector2.zero, new Vector2(1, 1));
        go.AddComponent<Image>();
    }

    static GameObject MainCamera()
    {
        var camera = Obj("Main Camera");
        camera.AddComponent<Camera>();
        camera.tag = "MainCamera";
        return camera;
    }

    static void Common(int cameraLayer = 0)
    {
        Obj("EventSystem").AddComponent<EventSystem>();
        MainCamera().layer = cameraLayer;
        Obj("Sound").Add<SoundController>();
        Obj("GameState").Add<GameStateController>();
    }

    // The main menu: "main" on first launch, with the objects that then live on across scenes, and
    // "Menu Scene" on the way back from a game.
    static void Menu(bool first)
    {
        if (first)
        {
            Obj("Main").Add<MainController>().Config = Resources.Load<TextAsset>("config/global");
            Obj("Music").Add<MusicController>();
            Obj("Purchaser").Add<Purchaser>();
        }
        Common();

        var tutorial = Canvas("TutorialMode", false).Add<TutorialModeController>();
        var saveLoad = Canvas("SaveLoad", false).Add<SaveLoadController>();
        var settings = Canvas("Settings", false).Add<SettingsController>();
        var authors = Obj("Credits").Add<AuthorsController>();
        var gallery = Canvas("Gallery", false).Add<GalleryConceptController>();
        var achievements = Canvas("Achievements", false).Add<AchievementsView>();
        var social = Canvas("Social", order: Hud).Add<SocialController>();
        foreach (var (name, open) in new (string, System.Action)[] { ("FB", social.FB), ("VK", social.VK), ("Twitter", social.Twitter),
            ("Website", social.Website), ("Weibo", social.Weibo), ("Troubleshooting", social.Troubleshooting) })
            Button(name, social.gameObject, open);
        Obj("Logo").Add<StartLogoAnimation>();

        var menu = Canvas("MainMenu", order: Hud).Add<MainMenuController>();
        var content = menu.Content = Obj("Content", menu.gameObject);
        var buttons = menu.MainMenuContent = Obj("MainMenuContent", content);
        // The new game panel: the bonus dialog, opened by the menu and closed by its back button.
        var bonus = Obj("NewGameContent", content).Add<StartBonusController>();
        menu.NewGameContent = bonus.gameObject;
        Button("NewGame", buttons, () => { menu.NewGameContent.SetActive(true); menu.StartNewGame(); });
        menu.LoadButton = Button("Load", buttons, saveLoad.ShowLoad);
        Button("Settings", buttons, settings.Show);
        Button("Credits", buttons, authors.Show);
        Button("Gallery", buttons, () => gallery.gameObject.SetActive(true));
        Button("Achievements", buttons, () => achievements.gameObject.SetActive(true));
        menu.ExtraButtonText = Button("Extras", buttons, menu.ShowBuyFullVersionDialog).GetComponentInChildren<Text>();
        // The extras panel, which a full build (not the demo) shows in place of the menu buttons: the DLC, and back.
        var extras = menu.ExtrasContent = Obj("ExtrasContent", content);
        var dlc = extras.Add<DlcController>();
        Button("Soundtrack", extras, dlc.OnOstClick);
        Button("Artbook", extras, dlc.OnArtbookClick);
        Button("Back", extras, () => { extras.SetActive(false); buttons.SetActive(true); });
        Button("Exit", buttons, menu.Exit);
        authors.MainMenuContent = buttons;
        authors.CreditsCanvas = Canvas("CreditsCanvas", false).GetComponent<Canvas>();
        authors.Container = Obj("Container", authors.CreditsCanvas.gameObject);
        authors.Container.AddComponent<VerticalLayoutGroup>();
        authors.Container.AddComponent<ContentSizeFitter>(); // the list takes its entries' height
        // The unlock window of the demo: buy from the store, or close.
        menu.UnlockFullVersion = Canvas("UnlockFullVersion", false);
        Covering(menu.UnlockFullVersion);
        Button("Buy", menu.UnlockFullVersion, menu.OpenStore);
        Button("Close", menu.UnlockFullVersion, () => menu.UnlockFullVersion.SetActive(false));

        menu.NotificationCanvas = Canvas("Notification", false).GetComponent<Canvas>();
        menu.NotificationLayout = menu.NotificationCanvas.gameObject.Add<InformationLayout>();
        menu.NotificationLayout.ButtonsGroup = Obj("ButtonsGroup", menu.NotificationCanvas.gameObject);
        for (int i = 0; i < 3; i++) Button("Button" + i, menu.NotificationLayout.ButtonsGroup);

        FillPlaced();
        Covering(menu.NotificationCanvas.gameObject); // after the fill, so that no image field of the layout takes it
        // The gallery's details dialog holds its texts and its close, and opens only when the code opens it; its
        // full-screen view closes from its own button, as the game's.
        foreach (Component c in new Component[] { gallery.Header, gallery.Fresco, gallery.Message, gallery.CloseConceptDialog }) c.transform.SetParent(gallery.ConceptDialog.transform, false);
        gallery.ConceptDialog.SetActive(false);
        Button("FullScreenClose", gallery.ScreenController.GetComponentInChildren<Canvas>(true).gameObject, gallery.ScreenController.Hide);
        foreach (var (b, a) in new (ButtonWithTooltip, System.Action)[] { (gallery.OpenButton, gallery.ShowConcept), (gallery.DetailsButton, gallery.ShowDetails),
            (gallery.CloseButton, () => gallery.gameObject.SetActive(false)), (gallery.CloseConceptDialog, () => gallery.ConceptDialog.SetActive(false)) })
            UnityEventTools.AddPersistentListener(b.GetComponent<Button>().onClick, () => a());
        achievements.AddAchievements(); // the tiles the editor made
        SaveLoad(saveLoad);
        Button("Change", tutorial.TutorialHardMode, menu.TutorialRestart);
        Button("Continue", tutorial.TutorialHardMode, tutorial.ShowConfrimDialog);
        Button("Yes", tutorial.TutorialConfirm, () => menu.TutorialAnswer(true));
        Button("No", tutorial.TutorialConfirm, () => menu.TutorialAnswer(false));
        bonus.PlayButton.gameObject.AddComponent<ClickSound>();
        bonus.BackButton.gameObject.AddComponent<ClickSound>();
        Settings(settings);
    }

    // The settings sliders step through the autosave choices and the camera sensitivity indices; a login button. The
    // display's modes and two monitors in the dropdowns, the current ones chosen (the player starts on the monitor
    // stored); windowed, mode, monitor and the switch to the graphics view call the code's handlers. Each control sits in
    // its panel, which the code shows or hides; the panel closes from its own button.
    static void Settings(SettingsController s)
    {
        foreach (var (c, panel) in new (Component, GameObject)[] { (s.Windowed, s.WindowedPanel), (s.Resolution, s.ResolutionPanel), (s.Quality, s.QualityPanel),
            (s.AntiAliasing, s.AntiAliasingPanel), (s.Anisotropic, s.AnisotropicPanel), (s.TextureRes, s.TextureResPanel), (s.Monitor, s.DisplayPanel),
            (s.TutorialEnabled, s.TutorialPanel), (s.ShadowQualityList, s.ShadowQualityPanel), (s.ShadowResolutionList, s.ShadowResolutionPanel), (s.VSync, s.VSyncPanel) })
            c.transform.SetParent(panel.transform, false);
        Button("CloseButton", s.gameObject, () => s.gameObject.SetActive(false));
        Covering(s.gameObject);
        s.AutosaveSlider.maxValue = (int)AutosaveFreq.Every20Turns;
        s.CameraKeyboardSensitiveSlider.maxValue = s.CameraMouseSensitiveSlider.maxValue = 6;
        Button("Login", s.gameObject, s.LoginToGPGs);
        s.Resolution.options = Screen.resolutions.Select(r => new Dropdown.OptionData(r.width + " x " + r.height)).ToList();
        s.Resolution.value = System.Array.FindIndex(Screen.resolutions, r => r.width == Screen.width && r.height == Screen.height);
        s.Resolution.RefreshShownValue();
        s.Monitor.options = new List<Dropdown.OptionData> { new Dropdown.OptionData("Display 1"), new Dropdown.OptionData("Display 2") };
        s.Monitor.value = PlayerPrefs.GetInt("UnitySelectMonitor");
        s.Monitor.RefreshShownValue();
        UnityEventTools.AddPersistentListener(s.Windowed.onValueChanged, s.WindowedChanged);
        UnityEventTools.AddPersistentListener(s.Resolution.onValueChanged, s.ResolutionChanged);
        UnityEventTools.AddPersistentListener(s.Monitor.onValueChanged, s.DisplayChanged);
        Button("Graphics", s.gameObject, s.SwitchMode);
    }

    // The save panel: its delete and close buttons, and its two dialogs over the panel, which hold their message and button
    // and open only when the code opens them.
    static void SaveLoad(SaveLoadController saveLoad)
    {
        Button("CloseButton", saveLoad.gameObject, () => saveLoad.gameObject.SetActive(false));
        Covering(saveLoad.gameObject);
        UnityEventTools.AddPersistentListener(saveLoad.DeleteButton.onClick, saveLoad.DeleteButtonClicked);
        foreach (var (dialog, parts) in new[] { (saveLoad.ConfirmationDialog, new Component[] { saveLoad.ConfirmationMessage, saveLoad.YesButton }),
            (saveLoad.WrongVersionDialog, new Component[] { saveLoad.WrongVersionMessage, saveLoad.ConfirmWrongVersionButton }) })
        {
            dialog.SetActive(false);
            Covering(dialog);
            dialog.transform.SetAsLastSibling();
            foreach (var c in parts) c.transform.SetParent(dialog.transform, false);
        }
    }

    static TerrainPrefab Terrain(string name, GameObject parent)
    {
        var terrain = Obj(name, parent).Add<TerrainPrefab>();
        terrain.terrain = Obj("Terrain", terrain.gameObject).AddComponent<Terrain>();
        terrain.terrain.terrainData = new TerrainData();
        terrain.terrain.gameObject.AddComponent<TerrainCollider>();
        // The camera that draws the cells follows the terrain camera it sits under.
        // The anchor the map drag moves over the ground; the camera looks down on it from above.
        terrain.camera = Obj("Camera", Obj("CameraAnchor", terrain.gameObject)).AddComponent<Camera>();
        terrain.camera.transform.localPosition = new Vector3(0, 100, 0);
        terrain.camera.transform.localRotation = Quaternion.Euler(90, 0, 0);
        terrain.camera.orthographicSize = 100;
        var cells = Obj("CellsCamera", terrain.camera.gameObject);
        cells.AddComponent<Camera>();
        cells.AddComponent<CopyCamera>();
        return terrain;
    }

    static void Game()
    {
        Covering(Canvas("LockingCanvas")); // over the HUD and the map while the queue runs, under what the queue shows
        Common(LayerMask.NameToLayer("3D"));
        var weather = Obj("Weather"); // the weather camera, beside the overlay that darkens the map in rain
        Obj("WeatherEffects", weather).AddComponent<Camera>().gameObject.tag = "WeatherEffects";
        Obj("RainDarkener", weather).AddComponent<Image>();
        Obj("EffectQueue").Add<EffectQueue>();
        var game = Obj("GameController").Add<GameController>();
        var map = Obj("Map").Add<MapViewController>();
        map.Terrain = Obj("Terrain", map.gameObject);
        // The pyramids' materials by finish (none, white stone, the others): blank placeholders.
        var finishes = new[] { "none", "white_stone", "other" }.Select(f => Resources.Load<Material>("~materials/pyramid_" + f)).ToArray();
        map.PyramidMaterials = new PyramidMaterialMap { ForStepPyramid = finishes, ForTruePyramid = finishes };
        Terrain("city", map.Terrain);
        Obj("MapDrag").Add<MapDragController>();
        Obj("FogRemovers").Add<FogRemoversLinker>();
        // The map objects' art, a prefab each named by the object's id: blank placeholders for those of the city map, with
        // the wonder's sizes and their forms (a step each) that the wonder's view switches on.
        Obj("MapObjects").Add<MapObjectLinker>().Prefabs = Newtonsoft.Json.Linq.JObject.Parse(Resources.Load<TextAsset>("maps/city").text)["MapObjects"]
            .Select(o => (string)o["ID"]).Select(id =>
            {
                EngineLoop.RegisterPrefab("~prefabs/MapObjects/" + id, () =>
                {
                    var model = Obj(id);
                    foreach (var size in new[] { "small", "high", "colossal" }.Select(size => Obj(size, model)))
                        foreach (var form in new[] { "mastaba", "step_pyramid", "glade_pyramid" }) Obj("step", Obj(form, size));
                    return model;
                });
                return Resources.Load<GameObject>("~prefabs/MapObjects/" + id);
            }).ToArray();

        TechController techs = Obj("Techs").Add<TechController>();
        CultController cults = Obj("Cults").Add<CultController>();
        BuildController buildings = Obj("Buildings").Add<BuildController>();
        var gameMenu = Canvas("GameMenu", false).Add<GameMenuController>();
        gameMenu.MenuCanvas = gameMenu.GetComponent<Canvas>(); // the menu is its own canvas: saving hides it
        var buttons = Canvas("Buttons", order: Hud).Add<ButtonsController>();
        buttons.Turn = Button("Turn", buttons.gameObject, game.Turn);
        buttons.Turn.GetComponentInChildren<Text>().gameObject.AddComponent<LocalizeText>();
        buttons.Map = Button("Map", buttons.gameObject, game.SwitchMap);
        Obj("Image", buttons.Map.gameObject).Add<Image>(false);
        buttons.Cults = Button("Cults", buttons.gameObject, cults.ShowInQueue);
        buttons.Techs = Button("Techs", buttons.gameObject, techs.ShowInQueue);
        buttons.Buildings = Button("Buildings", buttons.gameObject, buildings.ShowInQueue);
        buttons.Menu = Button("Menu", buttons.gameObject, gameMenu.ShowInQueue);
        buttons.CheatPanels = new GameObject[4]; // shown one at a time by the cheat mode's long press
        for (int i = 0; i < 4; i++) buttons.CheatPanels[i] = Obj("CheatPanel" + (i + 1), buttons.gameObject, false);
        foreach (var b in buttons.GetComponentsInChildren<Button>())
        {
            b.gameObject.Add<ButtonWithTooltip>(false);
            b.gameObject.Add<InteractableSwitcher>(false);
        }

        var dialog = Canvas("EventDialog").Add<EventDialogController>();
        Canvas("Interface", order: Hud).Add<UserInterfaceProvider>();
        Canvas("NextTurn", order: Hud).Add<NextTurnPanelView>();
        Canvas("Stats", order: Hud).Add<StatsViewController>();
        var population = Canvas("Population", order: Hud).Add<PopulationViewController>();
        var cultActions = Canvas("CultActions", order: Hud).Add<CellActionsViewController>();
        var loading = new MonoBehaviour[] { techs, cults, buildings, cultActions };
        foreach (var c in loading) c.enabled = false;
        Obj("PostLoading").Add<PostLoading>().Controllers = loading;
        var wonders = Obj("WonderBuilder").Add<WonderBuilderController>();
        var saveLoad = Canvas("SaveLoad", false).Add<SaveLoadController>();
        var settings = Canvas("Settings", false).Add<SettingsController>();
        // The unlock window at the demo's end, as the menu's: buy from the store, or close; the thanks window after a purchase;
        // over the save panel, whose refused load opens it.
        dialog.UnlockFullVersion = Canvas("UnlockFullVersion", false);
        Covering(dialog.UnlockFullVersion);
        Button("Buy", dialog.UnlockFullVersion, dialog.OpenStore);
        Button("Close", dialog.UnlockFullVersion, dialog.HideBuyFullVersionDialog);
        dialog.ThanksForPurchase = Canvas("ThanksForPurchase", false);
        var fullScreen = Obj("FullScreen").Add<FullScreenController>();
        var effects = Obj("Effects").Add<EffectController>();
        Obj("Rain").Add<DigitalRuby.RainMaker.RainScript2D>();
        Canvas("AchievementNotification").Add<AchievementNotification>();
        Canvas("TutorialDragWorker").Add<TutorialDragWorkerController>();
        Obj("Battle").Add<BattleController>();
        // The race variants of the worker skeletons the editor listed: libyan societies' workers (their activities' too),
        // and the warriors of the other peoples the code names (nubian and asian workers are warriors; sea raiders and
        // aliens only attack; egyptian societies not the player's).
        var workerAnimations = Obj("WorkerAnimations").Add<WorkerAnimationController>();
        foreach (var a in new[] { "warrior_libyan", "gathering_libyan", "breeding_libyan", "pulling_libyan", "cook_libyan", "hunting_libyan", "fishing_libyan",
            "cattle_breeding_libyan", "farming_libyan", "warrior_nubian", "warrior_asian", "warrior_seapeople", "warrior_aliens", "warrior_egyptians" })
            workerAnimations.KeysAndAnimations.Add(new WorkerAnimationEditor { Key = "work_man_" + a, SkeletonData = new Spine.Unity.SkeletonDataAsset() });
        var quiz = Canvas("QuizCanvas", false).Add<QuizController>();
        Obj("Cards").Add<CardController>();
        Obj("Cheats").Add<CheatController>();
        Obj("MobileCheats").Add<MobileCheatModeController>();
        Obj("Camera Scripts").Add<CameraScripts>();
        Obj("TooltipLayer").Add<MapTooltipLayerSwitcher>();
        Obj("SavesMonitor").Add<SavesMonitor>();
        Obj("Screenshots").Add<ScreeshotController>().MainCanvas = buttons.GetComponent<Canvas>(); // the HUD that key I hides
        Obj("Cursor").Add<CursorController>();
        FillPlaced();
        UnityEventTools.AddPersistentListener(gameMenu.SaveButton.onClick, saveLoad.ShowSave);
        SaveLoad(saveLoad);
        UnityEventTools.AddPersistentListener(gameMenu.LoadButton.onClick, saveLoad.ShowLoad);
        // The settings open over the pause menu, as the save panel does (the game waits), and close back to it. The menu's
        // other buttons close it, then lead through the score screen to a new game or the menu.
        Button("Settings", gameMenu.gameObject, settings.Show);
        foreach (var (name, open) in new (string, System.Action)[] { ("NewGame", Object.FindObjectOfType<GameStateController>().NewGameMenu),
            ("Exit", gameMenu.ShowScoresWhenExit), ("Continue", null) })
            Button(name, gameMenu.gameObject, () => { gameMenu.MenuCanvas.gameObject.SetActive(false); open?.Invoke(); });
        // The quiz's answer buttons and its questions, as the editor set them.
        quiz.AnswerButtons = new Button[3];
        for (int i = 0; i < 3; i++) quiz.AnswerButtons[i] = Button("Answer" + i, quiz.QuestionPanel);
        foreach (Component c in new Component[] { quiz.QuestionLabel, quiz.QuestionIcon }) c.transform.SetParent(quiz.QuestionPanel.transform, false);
        for (int i = 1; i <= 2; i++) quiz.Questions.Add(new QuestionClass { Question = "quiz_question_" + i, Options = new[] { "quiz_answer_" + i + "_1", "quiz_answer_" + i + "_2", "quiz_answer_" + i + "_3" } });
        Settings(settings);
        UnityEventTools.AddPersistentListener(population.AddWorkerButton.GetComponent<Button>().onClick, population.CreateWorker);
        UnityEventTools.AddPersistentListener(population.KillWorkerButton.GetComponent<Button>().onClick, population.KillWorker);
        population.FixedWorkerCards.AddComponent<CardBoxView>(); // the deck the free workers' cards are dragged from
        Button("FullScreenClose", fullScreen.GetComponentInChildren<Canvas>(true).gameObject, fullScreen.Hide);
        Dialogs(techs, cults, buildings, wonders);
        map.CellPrefab.GetComponent<CellView>().RootCanvas.gameObject.SetActive(true); // shown and hidden by enabled
        dialog.warLayout.FeaturesLayout.SetParent(Obj("Features", dialog.warLayout.gameObject).transform, false); // in the panel the battle hides
        var cellView = map.CellPrefab.GetComponent<CellView>();
        cellView.WorkerFadeController = cellView.workerView.FadeController; // the worker card and the task icon fade as one
        cellView.workerView.name = "Worker2D"; // the name under the cell's canvas that the map looks for
        cellView.effectIconAreaViewGui.RightEffectIconViewGuiPrefab.name = "EffectIcon_gui_right"; // the name that tells a right card
        cellView.ActiveEffectIconView.Fader = cellView.ActiveEffectIconView.gameObject.AddComponent<FadeController>();
        cellView.ActiveEffectIconView.gameObject.SetActive(false); // until the cell has a task to show
        effects.earthquakeScript.enabled = false; // on only while an earthquake shakes the camera
        // The scene holds a cell view for every cell of both maps, made by the editor's PrepareCells.
        var model = GameModelProvider.GetGameModel();
        map.PrepareCells(model.City.Cells.Count + model.Egypt.Cells.Count);
    }

    // The buttons of the tech, cult and building dialogs and of a cult's card, as the editor set them.
    static void Dialogs(TechController techs, CultController cults, BuildController buildings, WonderBuilderController wonders)
    {
        var model = GameModelProvider.GetGameModel();
        wonders.SizeIcons = Icons(wonders, WonderParamGroup.Size, model.WonderSizes.ConvertAll(x => x.Id));
        wonders.FormIcons = Icons(wonders, WonderParamGroup.Form, model.WonderForms.ConvertAll(x => x.Id));
        wonders.FinishIcons = Icons(wonders, WonderParamGroup.Finish, model.WonderFinishes.ConvertAll(x => x.Id));
        wonders.GalleryIcons = Icons(wonders, WonderParamGroup.Gallery, model.WonderGalleries.ConvertAll(x => x.Id));
        FillPlaced();
        var canvas = Child(buildings, "BuildButton").transform.parent.gameObject;
        techs.TechScrollRect.GetComponent<RectTransform>().sizeDelta = new Vector2(1920, 768); // the part of the tree in view
        techs.TechScrollRect.content = (RectTransform)techs.TechScrollRect.transform.parent.Find("Content"); // the tree behind it
        foreach (var (b, a) in new (Component, System.Action)[] { (techs.ResearchButton, techs.ExploreSelected), (techs.DetailsButton, techs.ShowInfoSelected),
            (techs.CloseButton, techs.Hide), (cults.CloseButton, cults.Hide), (Child(cults, "honorButton"), cults.Honor), (Child(buildings, "BuildButton"), buildings.Build),
            (Child(buildings, "LookToButton"), buildings.LookTo), (Button("CloseButton", canvas), () => canvas.SetActive(false)) })
            UnityEventTools.AddPersistentListener(b.GetComponent<Button>().onClick, () => a());
        if (cults.cultPrefab.GetComponent<Button>() == null) UnityEventTools.AddPersistentListener(cults.cultPrefab.gameObject.AddComponent<Button>().onClick, cults.cultPrefab.Click);
    }

    // The wonder builder's icons of a group of parameters, one per choice.
    static WonderIconView[] Icons(WonderBuilderController w, WonderParamGroup group, System.Collections.Generic.List<string> keys) => keys.ConvertAll(key =>
    {
        var icon = Obj(group + "_" + key, w.WonderBuilderCanvas.gameObject).Add<WonderIconView>(false);
        (icon.Group, icon.Key) = (group, key);
        return icon;
    }).ToArray();

    static Button Child(Component c, string name) => System.Array.Find(c.GetComponentsInChildren<Button>(true), b => b.name == name);

    static void Loading()
    {
        MainCamera();
        Canvas("Loading").Add<LoadinfSceneController>();
        FillPlaced();
    }

    // The loading screen, kept across scenes; its hint layout holds the "begin" button.
    static GameObject LoaderCanvas()
    {
        var go = Canvas("LoaderCanvas", order: Loader);
        var loader = go.Add<LoaderController>();
        FillPlaced();
        Covering(go);
        Button("Begin", loader.HorizontalCalsatroLayout);
        return go;
    }
}
