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
        EngineLoop.RegisterScene("main", Menu);
        EngineLoop.RegisterScene("Menu Scene", Menu);
        EngineLoop.RegisterScene("Loading Scene", Loading);
        EngineLoop.RegisterScene("Game Scene", Game);
        EngineLoop.RegisterScene("EgyptMap", () => { Terrain("egypt", null); FillPlaced(); });
        EngineLoop.RegisterScene("ShareScene", () => { Obj("Share").Add<ScreenshotTaker>(); FillPlaced(); });
        EngineLoop.RegisterPrefab("LoaderCanvas", LoaderCanvas);
    }

    static GameObject Canvas(string name, bool active = true)
    {
        var go = Obj(name, null, active);
        go.AddComponent<Canvas>();
        return go;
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

    // "main" on first launch, and "Menu Scene" on the way back from a game: the main menu.
    static void Menu()
    {
        var main = Obj("Main").Add<MainController>();
        main.Config = Resources.Load<TextAsset>("config/global");
        Common();
        Obj("Music").Add<MusicController>();
        Obj("Purchaser").Add<Purchaser>();

        var tutorial = Canvas("TutorialMode", false).Add<TutorialModeController>();
        var saveLoad = Canvas("SaveLoad", false).Add<SaveLoadController>();
        var settings = Canvas("Settings", false).Add<SettingsController>();
        var authors = Obj("Credits").Add<AuthorsController>();
        Canvas("Gallery", false).Add<GalleryConceptController>();
        Canvas("Achievements", false).Add<AchievementsView>();
        Canvas("Social").Add<SocialController>();
        Canvas("Dlc").Add<DlcController>();
        Obj("Logo").Add<StartLogoAnimation>();

        var menu = Canvas("MainMenu").Add<MainMenuController>();
        var content = menu.Content = Obj("Content", menu.gameObject);
        var buttons = menu.MainMenuContent = Obj("MainMenuContent", content);
        // The new game panel: the bonus dialog, opened by the menu and closed by its back button.
        var bonus = Obj("NewGameContent", content).Add<StartBonusController>();
        menu.NewGameContent = bonus.gameObject;
        Button("NewGame", buttons, () => { menu.NewGameContent.SetActive(true); menu.StartNewGame(); });
        menu.LoadButton = Button("Load", buttons, saveLoad.ShowLoad);
        Button("Settings", buttons, settings.Show);
        Button("Credits", buttons, authors.Show);
        menu.ExtraButtonText = Button("Extras", buttons, menu.ShowBuyFullVersionDialog).GetComponentInChildren<Text>();
        Button("Exit", buttons, menu.Exit);
        authors.MainMenuContent = buttons;

        menu.NotificationCanvas = Canvas("Notification", false).GetComponent<Canvas>();
        menu.NotificationLayout = menu.NotificationCanvas.gameObject.Add<InformationLayout>();
        menu.NotificationLayout.ButtonsGroup = Obj("ButtonsGroup", menu.NotificationCanvas.gameObject);
        for (int i = 0; i < 3; i++) Button("Button" + i, menu.NotificationLayout.ButtonsGroup);

        FillPlaced();
        UnityEventTools.AddPersistentListener(bonus.BackButton.onClick, () => menu.NewGameContent.SetActive(false));
        authors.Container.transform.SetParent(authors.CreditsCanvas.transform, false);
        Button("Change", tutorial.TutorialHardMode, menu.TutorialRestart);
        Button("Continue", tutorial.TutorialHardMode, tutorial.ShowConfrimDialog);
        Button("Yes", tutorial.TutorialConfirm, () => menu.TutorialAnswer(true));
        Button("No", tutorial.TutorialConfirm, () => menu.TutorialAnswer(false));
        bonus.PlayButton.gameObject.AddComponent<ClickSound>();
        bonus.BackButton.gameObject.AddComponent<ClickSound>();
    }

    static TerrainPrefab Terrain(string name, GameObject parent)
    {
        var terrain = Obj(name, parent).Add<TerrainPrefab>();
        terrain.terrain = Obj("Terrain", terrain.gameObject).AddComponent<Terrain>();
        terrain.terrain.terrainData = new TerrainData();
        terrain.terrain.gameObject.AddComponent<TerrainCollider>();
        // The camera that draws the cells follows the terrain camera it sits under.
        terrain.camera = Obj("Camera", terrain.gameObject).AddComponent<Camera>();
        var cells = Obj("CellsCamera", terrain.camera.gameObject);
        cells.AddComponent<Camera>();
        cells.AddComponent<CopyCamera>();
        return terrain;
    }

    static void Game()
    {
        Canvas("LockingCanvas");
        Common(LayerMask.NameToLayer("3D"));
        Obj("WeatherEffects").AddComponent<Camera>().gameObject.tag = "WeatherEffects";
        Obj("EffectQueue").Add<EffectQueue>();
        var game = Obj("GameController").Add<GameController>();
        var map = Obj("Map").Add<MapViewController>();
        map.Terrain = Obj("Terrain", map.gameObject);
        Terrain("city", map.Terrain);
        Obj("MapDrag").Add<MapDragController>();
        Obj("FogRemovers").Add<FogRemoversLinker>();
        Obj("MapObjects").Add<MapObjectLinker>();

        var buttons = Canvas("Buttons").Add<ButtonsController>();
        buttons.Turn = Button("Turn", buttons.gameObject, game.Turn);
        buttons.Turn.GetComponentInChildren<Text>().gameObject.AddComponent<LocalizeText>();
        buttons.Map = Button("Map", buttons.gameObject, game.SwitchMap);
        Obj("Image", buttons.Map.gameObject).Add<Image>(false);
        buttons.Cults = Button("Cults", buttons.gameObject, () => new UIProxy(null).OpenCults());
        buttons.Techs = Button("Techs", buttons.gameObject, () => new UIProxy(null).OpenTechs());
        buttons.Buildings = Button("Buildings", buttons.gameObject, () => new UIProxy(null).OpenBuildings());
        buttons.Menu = Button("Menu", buttons.gameObject, () => GameMenuController.Instance.ShowInQueue());
        foreach (var b in buttons.GetComponentsInChildren<Button>())
        {
            b.gameObject.Add<ButtonWithTooltip>(false);
            b.gameObject.Add<InteractableSwitcher>(false);
        }

        Canvas("EventDialog").Add<EventDialogController>();
        Canvas("Interface").Add<UserInterfaceProvider>();
        var turn = Canvas("NextTurn").Add<NextTurnPanelView>();
        Canvas("Stats").Add<StatsViewController>();
        Canvas("Population").Add<PopulationViewController>();
        var loading = new MonoBehaviour[] { Obj("Techs").Add<TechController>(), Obj("Cults").Add<CultController>(), Obj("Buildings").Add<BuildController>() };
        foreach (var c in loading) c.enabled = false;
        Obj("PostLoading").Add<PostLoading>().Controllers = loading;
        Obj("WonderBuilder").Add<WonderBuilderController>();
        Obj("GameMenu").Add<GameMenuController>();
        Canvas("SaveLoad", false).Add<SaveLoadController>();
        Canvas("Settings", false).Add<SettingsController>();
        Canvas("FullScreen", false).Add<FullScreenController>();
        var effects = Obj("Effects").Add<EffectController>();
        Obj("Rain").Add<DigitalRuby.RainMaker.RainScript2D>();
        Canvas("AchievementNotification").Add<AchievementNotification>();
        Canvas("TutorialDragWorker").Add<TutorialDragWorkerController>();
        Obj("Battle").Add<BattleController>();
        Canvas("QuizCanvas", false).Add<QuizController>();
        Obj("Cards").Add<CardController>();
        Obj("Cheats").Add<CheatController>();
        Obj("MobileCheats").Add<MobileCheatModeController>();
        Obj("Camera Scripts").Add<CameraScripts>();
        Obj("TooltipLayer").Add<MapTooltipLayerSwitcher>();
        Obj("SavesMonitor").Add<SavesMonitor>();
        Obj("Screenshots").Add<ScreeshotController>();
        Obj("Cursor").Add<CursorController>();
        game.TurnView = turn;
        FillPlaced();
        effects.earthquakeScript.enabled = false; // on only while an earthquake shakes the camera
        // The scene holds a cell view for every cell of both maps, made by the editor's PrepareCells.
        var model = GameModelProvider.GetGameModel();
        map.PrepareCells(model.City.Cells.Count + model.Egypt.Cells.Count);
    }

    static void Loading()
    {
        MainCamera();
        Canvas("Loading").Add<LoadinfSceneController>();
        FillPlaced();
    }

    // The loading screen, kept across scenes; its hint layout holds the "begin" button.
    static GameObject LoaderCanvas()
    {
        var go = Canvas("LoaderCanvas");
        var loader = go.Add<LoaderController>();
        FillPlaced();
        Button("Begin", loader.HorizontalCalsatroLayout);
        return go;
    }
}
