/*
 * Builds and maintains the Unity view of the current map, city or Egypt. It binds pooled cell
 * views to cell contexts and lays them over a terrain. It removes fog for explored cells with
 * mesh-shaped cloud removers. It also streams per-cell terrain patches into the shared
 * TerrainData. SetMapContext is the entry point: Start calls it, and UpdateState calls it again
 * whenever the game's current map changes; it caches the outgoing map's cells and terrain, then
 * either restores a cached map or builds the new one. Terrain patches load in coroutines that
 * deserialize on a worker thread, store the cell outline in a hidden LineRenderer, blend data only
 * inside that outline, and then restart a three-second debounce before OnTerrainUpdated fires.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Linq;
using MessagePack;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

public class MapViewController : ContextView<MapContext>
{
  public string ObjName;
  public float CellHeight = 40;

  /// <summary>
  /// Pool of pre-instantiated cell views filled by PrepareCells; SetCells takes entries from it in
  /// order using _cellsPrefabCounter, which is never reset, so the pool must hold enough views for
  /// every map built during the session.
  /// </summary>
  public List<CellView> cellsCache;
  /// <summary>
  /// Views of the map that is shown now; SaveCurrentContext moves this list into _contextAndCells
  /// and replaces it with a fresh list when the map changes.
  /// </summary>
  public List<CellView> cells;
  public List<MapObjectView> mapObjects = new List<MapObjectView>();

  public FogRemoversLinker FogRemovers;
  public GameObject CellsContainer;
  public GameObject MapObjects;
  public event Action OnTerrainUpdated;
  public GameObject Terrain;
  public GameObject CellPrefab;
  public MapDragController mapDragController;
  public Transform Viewport;
  public ParticleSystem BuildingCompletedEffect;
  public Material FixRiverMaterial;
  public Transform CloudRemover;
  public Transform CloudBorders;
  public Transform CloudCells;
  public ParticleSystem BorderCloudPrefab;
  public ParticleSystem CellCloudPrefab;
  public Transform MapObjectsRoot;
  private Transform _alternativeCloudRemoversRoot;
  public bool UseGradientAlphaForClouds;
  public PyramidMaterialMap PyramidMaterials;
  
  public bool Initialized;
  public  bool AlternativeClouds { get { return _alternativeClouds; }  set { _alternativeClouds = value; } }
  public float FogSpeed = 1.0f;
  public MapCloudOffset CityCloudOffset = new MapCloudOffset();
  public MapCloudOffset EgyptCloudOffset = new MapCloudOffset();
  public float CloudGradientAlpha = 0.05f;

  private bool _alternativeClouds;

  /// <summary>
  /// Per-map caches written once by SaveCurrentContext when a map is left, and read by SetCells to
  /// restore that map without rebuilding it.
  /// </summary>
  private Dictionary<MapContext, List<CellView>> _contextAndCells;
  private Dictionary<MapContext, TerrainPrefab> _contextAndTerrains;

  private Dictionary<string, ParticleSystem> _fogCellLinker;
  private Dictionary<string, ParticleSystem> _fogCellLinkerEgypt;
  private Dictionary<string, ParticleSystem> _fogCellLinkerCity;
  /// <summary>
  /// Fog removers for the map that is shown now; InitCellsFog points this at either the city or the
  /// Egypt dictionary, and the core removal method activates a new remover only when it is added to
  /// this dictionary.
  /// </summary>
  private Dictionary<string, GameObject> _fogCellLinker_alternative;
  private Dictionary<string, GameObject> _fogCellLinkerEgypt_alternative;
  private Dictionary<string, GameObject> _fogCellLinkerCity_alternative;
  /// <summary>
  /// Extra fog objects over the city river cells; they stay active only while their cell is
  /// unexplored and only on the city map.
  /// </summary>
  private Dictionary<string, GameObject> _fogCellLinkerCityRiverFix_alternative;

  private List<GameObject> _borderCloudsPool = new List<GameObject>();

  private bool _useSimpleFow;
  private Color _fogColor_alt = new Color(0.0f, 0.0f, 1.0f);
  private Color _noFogColor_alt = new Color(1.0f, 0.0f, 0.0f);
  /// <summary>
  /// Evaluates to 4.
  /// </summary>
  private float _multiplyer = Mathf.Pow(2.0f, 2.0f);
  private TerrainPrefab terrain;
  private LineRenderer _lineRenderer;
  private int _tintProperty = -1;
  private Transform _cloudsPoolRoot;
  private TerrainPrefab _cityPrefab;
  private TerrainPrefab _egyptPrefab;
  public MapObjectLinker MapObjectSources;

  /// <summary>
  /// City cell IDs that get an extra river-fix fog object while unexplored; InitCellsFog looks each
  /// one up directly in the city's Cells, so every ID must exist there.
  /// </summary>
  private string[] _riverCells = new string[] { "MW01", "MW02", "MW03", "MW04", "MW05" };
  /// <summary>
  /// The custom city positions from SetCells, stored in cell-coordinate units: each world x and z
  /// is divided by the map scale and by _mapScale.
  /// </summary>
  public Dictionary<string, Vector3> CellCustomPositions = new Dictionary<string, Vector3>();

  public void RemoveFogForCell(CellView cellView)
  {
    RemoveFogForCell_Alternative(cellView);
  }

  /// <summary>
  /// Resolves the view's context and forwards it to the context overload, which does nothing for a
  /// cell that already has a remover.
  /// </summary>
  public void RemoveFogForCell_Alternative(CellView cellView, bool animateFade = false)
  {
    CellContext ctx = cellView.GetContext();
    RemoveFogForCell_Alternative(ctx, animateFade);
  }

  /// <summary>
  /// Covers a city river cell with a fog object built from its "_r" mesh, scaled by 1.2 and given
  /// FixRiverMaterial. The core method leaves the object inactive because the dictionary is not the
  /// current map's linker, so it is activated here afterwards. Callers must check the ID is absent
  /// first, because Dictionary.Add throws on a duplicate.
  /// </summary>
  public void AddFogForCell_Alternative(CellContext cellCtx)
  {
    bool animated = false;
    Color fogColor = _fogColor_alt;
    Color noFogColor = fogColor;
    noFogColor.a = 0.0f;
    RemoveFogForCell_Alternative(_fogCellLinkerCityRiverFix_alternative, cellCtx, fogColor, noFogColor, animated, true);
    _fogCellLinkerCityRiverFix_alternative[cellCtx.ID].SetActive(true);
  }

  /// <summary>
  /// A remover in the map's dictionary means fog is already gone, so calls are idempotent. IDs
  /// starting with "M" go to the city dictionary and all other IDs go to Egypt's. For a river cell,
  /// its river-fix fog is hidden first, faded when animateFade is true.
  /// </summary>
  public void RemoveFogForCell_Alternative(CellContext cellCtx, bool animateFade = false)
  {
    var linker = cellCtx.ID.StartsWith("M", StringComparison.Ordinal) ? _fogCellLinkerCity_alternative : _fogCellLinkerEgypt_alternative;
    if (linker.ContainsKey(cellCtx.ID))
    {
      return;
    }

    if (_fogCellLinkerCityRiverFix_alternative.ContainsKey(cellCtx.ID))
    {
      if (animateFade)
      {
        _fogCellLinkerCityRiverFix_alternative[cellCtx.ID].GetComponent<CloudFader>().StartHide();
      }
      else
      {
        _fogCellLinkerCityRiverFix_alternative[cellCtx.ID].GetComponent<CloudFader>().HideImmediately();
      }
    }

    RemoveFogForCell_Alternative(linker, cellCtx, _fogColor_alt, _noFogColor_alt, animateFade);
  }

  /// <summary>
  /// Creates one cloud remover for a cell. It finds the mesh named after the cell, adding "_r" for
  /// river fix, and places it at the cell's world position at CellHeight. It scales the remover to
  /// 0.95 of the cell footprint, or 1.2 for river fix, and records it in the linker. For example,
  /// with ScaleX 2 and _mapScale 3 the x scale is 5.7. Dictionary.Add throws if the cell already
  /// has an entry, so the callers check ContainsKey first.
  /// </summary>
  public void RemoveFogForCell_Alternative(Dictionary<string, GameObject> linker, CellContext cellCtx, Color fogColor,
    Color noFogColor, bool animateFade = false, bool riverFix = false)
  {
    string meshName = riverFix ? cellCtx.ID + "_r" : cellCtx.ID;

    // FirstOrDefault yields null when no mesh carries that name, and the remover then gets no
    // mesh.
    Mesh mesh = FogRemovers.Meshes.FirstOrDefault(m => m.name.Equals(meshName));
    Transform cloudRemover = Instantiate(CloudRemover, _alternativeCloudRemoversRoot);
    cloudRemover.GetComponent<MeshFilter>().mesh = mesh;
    Vector3 containerPosition = CellsContainer.transform.position;
    MapContext mapContext = GameContext.Current.GetCurrentMapContext();
    Vector3 position = new Vector3(containerPosition.x + (cellCtx.Position.x * mapContext.ScaleX * _mapScale),
      CellHeight,
      containerPosition.z + (cellCtx.Position.y * mapContext.ScaleY * _mapScale));

    float scaleMultiplayer = riverFix ? 1.2f : 0.95f;

    cloudRemover.transform.position = position;
    cloudRemover.transform.localScale = new Vector3(mapContext.ScaleX * _mapScale * scaleMultiplayer,
      1.0f,
      mapContext.ScaleY * _mapScale * scaleMultiplayer);

    cloudRemover.rotation = Quaternion.identity;

    cloudRemover.gameObject.name = cellCtx.ID;

    linker.Add(cellCtx.ID, cloudRemover.gameObject);
    // Only removers added to the current map's linker become visible now; InitCellsFog toggles the
    // others when the map changes.
    cloudRemover.gameObject.SetActive(linker == _fogCellLinker_alternative);

    // River-fix objects only swap material. Ordinary removers either fade in their fog hole or
    // show it at once, and hide the cell's river-fix fog in the same way.
    if (riverFix)
    {
      cloudRemover.GetComponent<MeshRenderer>().sharedMaterial = FixRiverMaterial;
    }
    else if (animateFade)
    {
      cloudRemover.GetComponent<CloudFader>().StartFadeOut();
      if (riverFix == false && _fogCellLinkerCityRiverFix_alternative.ContainsKey(cellCtx.ID))
      {
        _fogCellLinkerCityRiverFix_alternative[cellCtx.ID].GetComponent<CloudFader>().StartHide();
      }
    }
    else
    {
      cloudRemover.GetComponent<CloudFader>().ShowImmediately();
      if (riverFix == false && _fogCellLinkerCityRiverFix_alternative.ContainsKey(cellCtx.ID))
      {
        _fogCellLinkerCityRiverFix_alternative[cellCtx.ID].GetComponent<CloudFader>().HideImmediately();
      }
    }
  }

  /// <summary>
  /// Passing true turns off both particle cloud containers.
  /// </summary>
  private void SwitchClouds(bool alternative)
  {
    DisableAllCellsClouds(alternative);
  }

  /// <summary>
  /// Queues the exploration animation on EffectQueue so it runs in turn with other queued effects
  /// rather than immediately.
  /// </summary>
  public void PlayExploreEffect(CellView cell)
  {
    EffectQueue.Add(() => this.ExploreEffect(cell));
  }

  /// <summary>
  /// Makes the cell visible, plays the whoosh when a SoundController exists, and removes fog with a
  /// fade when alternative clouds are on. It then clears AnimateExploring and marks the view dirty
  /// so it redraws in its explored state.
  /// </summary>
  public IEnumerator ExploreEffect(CellView cellView)
  {
    cellView.gameObject.SetActive(true);
    SoundController soundController = SoundController.Instance;
    if (soundController != null) soundController.PlayImmediately("order_explore_whoosh", false);
    if (AlternativeClouds)
    {
      RemoveFogForCell_Alternative(cellView, true);
    }

    cellView.GetContext().AnimateExploring = false;
    cellView.MarkDirty();

    yield return null;
  }

  /// <summary>
  /// Triangulates the cell outline into a mesh lying in the XY plane with z 0. The triangle index
  /// order is reversed, which flips the winding and therefore which side faces forward.
  /// </summary>
  private Mesh GenerateMeshByCell(CellContext cell)
  {
    Triangulator triangulator = new Triangulator(cell.Borders);
    int[] triangles = triangulator.Triangulate();
    Array.Reverse(triangles);

    Vector3 r = CellsContainer.transform.position;

    Mesh mesh = new Mesh
    {
      name = cell.ID,
      vertices = cell.Borders.Select(v => new Vector3(v.x, v.y, 0)).ToArray(),
      triangles = triangles
    };

    return mesh;
  }

  /// <summary>
  /// Called each time a map is entered. It hides the other map's removers and shows this map's
  /// removers. It creates animated removers for explored cells that lack one. On the city it adds
  /// river-fix fog for unexplored river cells. Finally it sets each river-fix object active only if
  /// the map is the city and its cell is still unexplored.
  /// </summary>
  private void InitCellsFog()
  {
    MapContext mapContext = GameContext.Current.GetCurrentMapContext();

    // disable another map linker cells
    var requiredLinker = mapContext.Name == "city"
      ? _fogCellLinkerEgypt_alternative
      : _fogCellLinkerCity_alternative;

    if (requiredLinker.Keys.Any())
    {
      foreach (var cloudRemove in requiredLinker.Values)
      {
        cloudRemove.SetActive(false);
      }
    }

    _fogCellLinker_alternative = mapContext.Name == "city"
      ? _fogCellLinkerCity_alternative
      : _fogCellLinkerEgypt_alternative;

    if (_fogCellLinker_alternative.Keys.Any())
    {
      foreach (GameObject cloudRemove in _fogCellLinker_alternative.Values)
      {
        cloudRemove.SetActive(true);
      }
    }

    foreach (CellContext cell in mapContext.Cells.Values)
    {
      if (cell.IsExplored)
      {
        if (_fogCellLinker_alternative.ContainsKey(cell.ID) == false)
        {
          RemoveFogForCell_Alternative(cell, true);
        }

        continue;
      }
    }

    if (mapContext.Name == "city")
    {
      foreach (string riverCell in _riverCells)
      {
        CellContext cell = mapContext.Cells[riverCell];
        if (cell.IsExplored == false && _fogCellLinkerCityRiverFix_alternative.ContainsKey(riverCell) == false)
        {
          AddFogForCell_Alternative(cell);
        }
      }
    }

    bool cityMap = mapContext.Name == "city";
    foreach (KeyValuePair<string, GameObject> cloudRemove in _fogCellLinkerCityRiverFix_alternative)
    {
      if (cityMap)
      {
        // Each river-fix key comes from _riverCells, so on the city map the lookup always finds a
        // cell.
        CellContext cell = mapContext.Cells[cloudRemove.Key];
        cloudRemove.Value.SetActive(cell.IsExplored == false);
      }
      else
      {
        cloudRemove.Value.SetActive(false);
      }
    }
  }

  private int _cellsToSync;
  private CustomParticleCulling _culling;
  private int _cellsPrefabCounter;

  /// <summary>
  /// Passing true hides both particle cloud containers; passing false shows them.
  /// </summary>
  public void DisableAllCellsClouds(bool disable)
  {
    CloudCells.gameObject.SetActive(!disable);
    CloudBorders.gameObject.SetActive(!disable);
  }

  /// <summary>
  /// The one live instance: Awake destroys the GameObject of any earlier instance before it
  /// registers itself.
  /// </summary>
  static MapViewController _mapViewController = null;

  public static MapViewController GetCurrent()
  {
    return _mapViewController;
  }

  
  /// <summary>
  /// Creates the pool and remover roots, takes the city terrain from the first child of Terrain,
  /// and allocates the caches and fog dictionaries. It adds a LineRenderer if none exists and keeps
  /// it disabled, because it only stores the border of the cell whose terrain is loading.
  /// </summary>
  protected void Awake()
  {
    _cloudsPoolRoot = new GameObject("CloudsPool").transform;
    _tintProperty = Shader.PropertyToID("_TintColor");
    _cityPrefab = Terrain.transform.GetChild(0).GetComponent<TerrainPrefab>();

    _useSimpleFow = GlobalState.Instance.UseGrapicOptimization;

    if (_mapViewController != null)
    {
      Destroy(_mapViewController.gameObject);
      _mapViewController = null;
    }

    _mapViewController = this;

    cells = new List<CellView>();
    _contextAndCells = new Dictionary<MapContext, List<CellView>>();
    _contextAndTerrains = new Dictionary<MapContext, TerrainPrefab>();
    _fogCellLinkerEgypt = new Dictionary<string, ParticleSystem>();
    _fogCellLinkerCity = new Dictionary<string, ParticleSystem>();
    _fogCellLinkerCity_alternative = new Dictionary<string, GameObject>();
    _fogCellLinkerCityRiverFix_alternative = new Dictionary<string, GameObject>();
    _fogCellLinkerEgypt_alternative = new Dictionary<string, GameObject>();

    _lineRenderer = GetComponent<LineRenderer>();
    if (_lineRenderer == null)
    {
      _lineRenderer = gameObject.AddComponent<LineRenderer>();
    }

    _lineRenderer.enabled = false;

    Initialized = false;
    _alternativeCloudRemoversRoot = new GameObject("CloudsRemoverRoot").transform;
    // Parenting the remover root next to CloudCells keeps removers in the same hierarchy as the
    // cloud cells; SetCells later moves both to the cells container position.
    _alternativeCloudRemoversRoot.SetParent(CloudCells.transform.parent);
   
  }

  /// <summary>
  /// Subscribes to the game context before the first SetMapContext so that state changes reach
  /// UpdateState, and only then sets Initialized.
  /// </summary>
  protected void Start()
  {
    GameController.CurrentGameContext().SubscribeView(this);

    SetMapContext(GameContext.Current.GetCurrentMapContext());

    mapDragController.SaveCamera();

    AlternativeClouds = true;


    Initialized = true;
  }

  /// <summary>
  /// Caches the outgoing map before binding the new context, because SaveCurrentContext reads
  /// GetContext. Viewport scale is set to one while SetCells positions cells and restored
  /// afterwards, so placement is computed in unscaled space. FitBest, the refresh of map objects
  /// and the terrain event follow once the cells exist.
  /// </summary>
  private void SetMapContext(MapContext context)
  {
    SaveCurrentContext();

    BindWith(context);

    Vector3 scale = Viewport.localScale;
    Viewport.localScale = Vector3.one;

    SetCells();

    Viewport.localScale = scale;

    mapDragController.FitBest();

    ActualizeMapObjects();

    InvokeTerrainUpdateOnLoaded();
  }

  /// <summary>
  /// Debounce: each call resets the countdown to three seconds, and only the first call starts a
  /// coroutine. For example, calls at t=0 and t=2 fire OnTerrainUpdated once, at about t=5.
  /// </summary>
  public void InvokeOnTerrainUpdated()
  {
    if (_calledTimes > 0)
    {
      _calledTimes = 3;
      return;
    }


    _calledTimes = 3;
    StartCoroutine(InvokeTerrainUpdate());
  }

  /// <summary>
  /// Fires OnTerrainUpdated at once with no debounce; SetMapContext uses it after building or
  /// restoring a map.
  /// </summary>
  public void InvokeTerrainUpdateOnLoaded()
  {
    if (OnTerrainUpdated != null)
    {
      OnTerrainUpdated();
    }
  }

  /// <summary>
  /// A sound name played once, after the next debounced terrain update completes, and then cleared;
  /// it stays pending while OnTerrainUpdated has no subscribers.
  /// </summary>
  public static string SoundToPlay;

  /// <summary>
  /// Seconds left in the terrain-update debounce; it is zero when no countdown is running.
  /// </summary>
  private float _calledTimes = 0;

  private bool _terrainUpdated;

  /// <summary>
  /// Counts down by the frame time and keeps _terrainUpdated false until the countdown passes zero.
  /// It then fires OnTerrainUpdated and waits for the end of the frame before it plays any pending
  /// SoundToPlay.
  /// </summary>
  private IEnumerator InvokeTerrainUpdate()
  {
    while (_calledTimes > 0)
    {
      _calledTimes -= Time.deltaTime;
      _terrainUpdated = false;
      yield return null;
    }

    _calledTimes = 0;
    _terrainUpdated = true;
    if (OnTerrainUpdated != null)
    {
      OnTerrainUpdated();
      if (!string.IsNullOrEmpty(SoundToPlay))
      {
        yield return new WaitForEndOfFrame();
        SoundController.Instance.PlayImmediately(SoundToPlay, false);
        SoundToPlay = string.Empty;
      }
    }
  }

  /// <summary>
  /// True only once the debounce has completed and no ActivateTerrainAsync coroutine is still
  /// running.
  /// </summary>
  public bool MapViewLoaded()
  {
    return _terrainUpdated && _cellsToSync == 0;
  }

  private void ActualizeMapObjects()
  {
    foreach (MapObjectView mapObject in mapObjects)
    {
      mapObject.Actualize();
    }
  }

  public void ShowBuildingSmoke(CellContext cell)
  {
  }

  /// <summary>
  /// Builds a building-complete particle effect over a cell, raised by 30 on h_highlands cells. It
  /// is scaled to 0.8 of the cell footprint and emits from the edges of the cell's outline mesh.
  /// The 90 degree X rotation lays the XY-plane mesh flat onto the XZ ground.
  /// </summary>
  private ParticleSystem GetBuildingSmoke(CellContext cell)
  {
    int heightOffset = cell.CellLandscape.ID == "h_highlands" ? 30 : 0;


    Vector3 containerPosition = CellsContainer.transform.position;
    MapContext mapContext = GameContext.Current.GetCurrentMapContext();
    Vector3 position = new Vector3(containerPosition.x + cell.Position.x * mapContext.ScaleX * _mapScale,
      CellHeight + heightOffset,
      containerPosition.z + cell.Position.y * mapContext.ScaleY * _mapScale);


    Vector3 scale = new Vector3(mapContext.ScaleX * _mapScale, mapContext.ScaleY * _mapScale, 1);

    ParticleSystem smoke = Instantiate(BuildingCompletedEffect, CellsContainer.transform);
    smoke.transform.localScale = scale * 0.8f;
    smoke.transform.position = position;
    smoke.transform.eulerAngles = new Vector3(90, 0, 0);

    ParticleSystem.ShapeModule shape = smoke.shape;
    shape.shapeType = ParticleSystemShapeType.Mesh;
    shape.mesh = GenerateMeshByCell(cell);
    shape.enabled = true;
    shape.meshShapeType = ParticleSystemMeshShapeType.Edge;
    shape.alignToDirection = false;
    shape.useMeshColors = false;

    smoke.gameObject.name = "smoke " + cell.ID;

    return smoke;
  }

  /// <summary>
  /// Picks the active cell view nearest to the given point, comparing squared distances to avoid
  /// square roots, and starts the fade-out and fade-in sequence on it.
  /// </summary>
  public void HideCellView(Vector3 wonderPosition)
  {
    CellView closestView = null;
    float closestDistance = float.PositiveInfinity;

    foreach (CellView cell in cells)
    {
      GameObject cellGameObject = cell.gameObject;
      if (!cellGameObject.activeSelf)
      {
        continue;
      }

      float distance = (wonderPosition - cell.transform.position).sqrMagnitude;

      if (distance < closestDistance)
      {
        closestDistance = distance;
        closestView = cell;
      }
    }

    StartCoroutine(HideAndShowCellView(closestView));
  }
  
  /// <summary>
  /// Fades the cell and its worker out over one second. It waits while a wonder animation runs, for
  /// at most 40 seconds, and clears the static flag if that limit was reached. After half a second
  /// it fades back in. The FadeController added here is destroyed five seconds after fade-in
  /// finishes, and the small camera move makes the view refresh.
  /// </summary>
  private IEnumerator HideAndShowCellView(CellView cv)
  {
    FadeController fadeController = cv.gameObject.AddComponent<FadeController>();
    WorkerView workerView = cv.transform.GetChild(0).FindChild("Worker2D").GetComponent<WorkerView>();

    var fadeDuration = 1;
    
    fadeController.FadeOut(fadeDuration);
    if (workerView != null)
    {
      workerView.FadeOutAnimation(fadeDuration);
    }
    
    float timeOutCheck = Time.time + 40f;
    yield return new WaitWhile(() => MapObjectView.WonderAnimationActive && timeOutCheck > Time.time);
    
    if (timeOutCheck < Time.time)
    {
      MapObjectView.WonderAnimationActive = false;
    }
    
    yield return new WaitForSeconds(0.5f);

    fadeController.FadeIn(fadeDuration, () => Destroy(fadeController, 5f));
    mapDragController.MoveCamera(new Vector2(0.1f, 0.0f));
    if (workerView != null)
    {
      workerView.FadeInAnimation(fadeDuration);
    }
  }

  /// <summary>
  /// Runs once per map: the first time a map is left, its cell list and terrain are stored and its
  /// views, map objects and terrain are hidden. Later departures from the same map skip this,
  /// because the map is already a key.
  /// </summary>
  private void SaveCurrentContext()
  {
    if (GetContext() != null && !_contextAndCells.ContainsKey(GetContext()))
    {
      _contextAndCells.Add(GetContext(), cells);

      foreach (CellView cellView in cells)
      {
        cellView.MarkDirty();
      }

      cells = new List<CellView>();

      foreach (MapObjectView mapObjectView in mapObjects)
      {
        mapObjectView.gameObject.SetActive(false);
      }

      _contextAndTerrains.Add(GetContext(), terrain);

      terrain.gameObject.SetActive(false);

      terrain = null;
    }
  }

  /// <summary>
  /// Restores a cached map or builds a map for the first time; both paths then sync cell terrains
  /// and configure the drag controller.
  /// </summary>
  private void SetCells()
  {
    if(_contextAndCells.ContainsKey(GetContext())) {
      foreach(CellView oldCell in cells) {
        oldCell.MarkDirty();
      }
      foreach(MapObjectView mapObject in mapObjects) {
        mapObject.gameObject.SetActive(false);
      }
      if(terrain!=null) {
        terrain.gameObject.SetActive(false);
      }
      cells = _contextAndCells[GetContext()];
      terrain = _contextAndTerrains[GetContext()];
      
      foreach(CellView cell in cells) {
        cell.MarkDirty();
      }
      // Only views whose GameObject name matches an ID in this map's MapObjects are refreshed; the
      // others stay hidden.
      MapObjectContext[] fromSource = GetContext().MapObjects.Values.ToArray();
      IEnumerable<MapObjectView> filteredView = mapObjects.Where(x => fromSource.Any(y => y.ID.Equals(x.name)));
      foreach(MapObjectView mapObject in filteredView) {
        mapObject.Actualize();
      }

      terrain.gameObject.SetActive(true);
      CellsContainer.transform.position = new Vector3(terrain.renderCamera.transform.position.x, 0,
        terrain.renderCamera.transform.position.z);
      CloudCells.transform.position = CellsContainer.transform.position;
      _alternativeCloudRemoversRoot.position = CellsContainer.transform.position;
      MapContext context = GetContext();
      // Map scale converts cell coordinates to world units. For example, BoundsX 10 and a camera
      // orthographicSize of 50 give 100 / 50 = 2.
      _mapScale = (context.BoundsX * context.BoundsX) / terrain.renderCamera.orthographicSize;

      InitCellsFog();

      foreach(CellView cell in cells) {
        cell.ActualizeFog();
      }

      // Terrain changes requested while this map was hidden were only flagged by ActivateTerrain,
      // so they are applied now.
      CellContext[] outOfSync = cells.Where(x => x.GetContext().TerrainNotInSync).Select(x => x.GetContext()).ToArray();
      foreach(CellContext cell in outOfSync) {
        this.ActivateTerrain(cell.ID, cell.TerrainId);
      }
      
    } else {
      // Initialize the area map
      string code = GetContext().Name;
      bool isCity = code=="city";
      
      // The Egypt prefab exists only after LoadEgyptMapAsync, which the first city build starts,
      // has finished.
      terrain = isCity ? _cityPrefab : _egyptPrefab;

      if(isCity) {
        StartCoroutine(LoadEgyptMapAsync());
      }

      terrain.gameObject.SetActive(true);
      terrain.renderCamera.gameObject.SetActive(false);

      MapContext context = GameContext.Current.GetCurrentMapContext();
      _mapScale = (context.BoundsX * context.BoundsX) / terrain.renderCamera.orthographicSize;
      InitCellsFog();

      if(isCity) {
        // Replaces the city terrain's data with the result of TerrainDataCloner.Clone and gives
        // the collider the same object, so that patches written later reach both the renderer and
        // the collider.
        terrain.terrain.terrainData = TerrainDataCloner.Clone(terrain.terrain.terrainData);
        terrain.terrain.GetComponent<TerrainCollider>().terrainData = terrain.terrain.terrainData;
      }

      CellsContainer.transform.position = new Vector3(terrain.renderCamera.transform.position.x, 0,
        terrain.renderCamera.transform.position.z);
      CloudCells.transform.position = CellsContainer.transform.position;
      _alternativeCloudRemoversRoot.position = CellsContainer.transform.position;

      Camera mapCamera = terrain.camera.GetComponentInChildren<CopyCamera>().GetComponent<Camera>();

      CardController cardController = CardController.Instance;

      // Absolute local positions for the listed city cells; they replace the computed position
      // when the map is the city.
      var customPos = new Dictionary<string, Vector3>()
      {
        {"MH01", new Vector3(273.6f, 40, 273.4f)},
        {"MH02", new Vector3(296.1f, 40, 156.3f)},
        {"MH11", new Vector3(-186.7f, 40, 467.6f)},
        {"MH12", new Vector3(-131.9f, 40.0f, 367.0f)},
        {"MH15", new Vector3(-134.5108f, 40.0f, -35.61694f)},
        {"MH16", new Vector3(-128.8273f, 40.0f, -176.1902f)},

        {"MH17", new Vector3(-98.89385f, 40.0f, -352.3804f)},
        {"MG08", new Vector3(-17.42957f, 40.0f, -409.216f)},
        {"MG13", new Vector3(197.8f, 40.0f, -12.7f)},
        {"MG15", new Vector3(138.7f, 40.0f, -122.7f)},
        {"MG20", new Vector3(136.7842f, 40.0f, -422.0987f)},
        {"MG21", new Vector3(266.7f, 40.0f, -445.8f)},
        {"MW05", new Vector3(59.86676f, 40.0f, -371.3256f)},
        {"MV03", new Vector3(-415.5f, 40.0f, -247f)},
        {"MV04", new Vector3(-291.5f, 40.0f, -260.1f)},
        {"MS05", new Vector3(-428.9189f, 40.0f, 92.7f)},
        {"MS07", new Vector3(-252.4f, 40.0f, -152.7f)},
        {"MS08", new Vector3(-381.7f, 40.0f, -395.3f)},
        {"MS09", new Vector3(-212.6f, 40.0f, -396.2f)},
      };
      foreach(var cell in customPos) {
        // Stored in cell units: for example, an x of 273.6 with ScaleX 2 and _mapScale 3 becomes
        // 45.6.
        CellCustomPositions[cell.Key] = new Vector3(cell.Value.x / context.ScaleX / _mapScale, cell.Value.z / context.ScaleY / _mapScale, 0);
      }

      List<SkeletonGraphic> worker2DList = new List<SkeletonGraphic>(GetContext().Cells.Values.Count);
      List<Canvas> cellViewContainers = new List<Canvas>(GetContext().Cells.Values.Count);
      Transform terrainCamera = terrain.camera.transform;
      Transform terrainAnchor = terrainCamera.parent;
      Transform cellsContainerTransform = CellsContainer.transform;
      // Each cell context takes the next pooled view, which is wired to the map camera, the card
      // controller and this controller, then bound and named by cell ID. It is placed at its
      // scaled position, or at a custom position on the city, and gets a collider shaped from the
      // cell borders. Its worker skeletons and canvas are gathered for the culler.
      foreach(CellContext cellContext in GetContext().Cells.Values) {
        cellsContainerTransform.GetChild(_cellsPrefabCounter);
        CellView cellView = cellsCache[_cellsPrefabCounter];
        _cellsPrefabCounter++;
        GameObject cell = cellView.gameObject;

        cellView.effectIconAreaViewGui.InitializeCamera(mapCamera);
        cellView.workerView.WorldCamera = terrain.camera;
        cellView.workerView.CardController = cardController;
        cellView.NpcWorkerView.WorldCamera = terrain.camera;
        cellView.NpcWorkerView.CardController = cardController;
        cellView.mapController = this;
        
        
        cellView.BindWith(cellContext);

        cell.name = cellContext.ID;

        foreach(CellResourceContext res in cellContext.CellResources.Values) {
          res.Resource.SubscribeView(cellView, "IsUnlocked");
        }

        cell.transform.localPosition =
          new Vector3(cellContext.Position.x * context.ScaleX * _mapScale, CellHeight,
            cellContext.Position.y * context.ScaleY * _mapScale);

        if(isCity && customPos.ContainsKey(cellContext.ID)) {
          cell.transform.localPosition = customPos[cellContext.ID];
        }

        PolygonCollider2D col = cell.GetComponent<PolygonCollider2D>();
        col.points = cellContext.Borders;
        col.enabled = true;

        cell.SetActive(true);

        // Subscribes the view to exploration events; the restore path does not subscribe again, so
        // each view subscribes only once.
        cellContext.OnExplored += cellView.OnExplored;
        
        worker2DList.Add(cellView.workerView.SkeletonAnimation);
        worker2DList.Add(cellView.NpcWorkerView.SkeletonAnimation);
        cells.Add(cellView);
        cellViewContainers.Add(cellView.RootCanvas);
      }

      terrain.Worker2DCuller.AddAnimations(worker2DList);
      terrain.Worker2DCuller.AddCellViews(cellViewContainers);

      mapDragController.MapCellReference.Add(code, new MapDragController.MapCellInfo()
      {
        CellOrigin = CellsContainer.transform.position,
        CellScale =
          new Vector3(context.ScaleX * _mapScale, context.ScaleY * _mapScale,
            1)
      });

      // disable auto sound effectes (order_complete_whoosh, order_place) for wonders and strategic improvements on map launch
      Global.SilentBuildingMode = true;

      // Map objects tied to a cell's strategic improvement are skipped here and refreshed later
      // through UpdateMapObject.
      IEnumerable<string> strategicImprovementsIDs = GetContext().Cells.Values.Select(c => c.StrategicImprovementsMapObjectId);
      foreach(MapObjectContext mapObject in GetContext().MapObjects.Values) {
        if(strategicImprovementsIDs.Contains(mapObject.ID)) {
          continue;
        }
        if(mapObject.IsVisible) {
          mapObject.ShowImmediately(null, false, false, true);
          GC.Collect();
        }
      }

      // Egypt map object keys carry the "ED03_" prefix; city keys use the wonder's MapObjectId
      // unchanged.
      string wonderObjectViewPrefix = (GetContext().Name == "city") ? string.Empty : "ED03_";
      List<Wonder> userWonders = GameContext.Current.UserWonders;
      // Default wonders are applied only when the user has no wonder with the same Id; user
      // wonders are applied afterwards.
      foreach(Wonder wonder in GameContext.Current.DefaultWonders.Values) {
        string key = $"{wonderObjectViewPrefix}{wonder.MapObjectId}";

        if(wonder.BuildedWonder != null && GetContext().MapObjects.ContainsKey(key) &&
          !userWonders.Any(w => w.Id.Equals(wonder.Id))) {
          MapObjectView mapObjectView =
            mapObjects.Find(o => o.name.Equals(key));
          if(mapObjectView != null) {
            mapObjectView.OnWonderApplied(wonder.BuildedWonder.ToHashtable(), false, false, false);
            GC.Collect();
          }
        }
      }

      foreach(Wonder userWonder in userWonders) {
        string key = $"{wonderObjectViewPrefix}{userWonder.MapObjectId}";

        if(userWonder.BuildedWonder != null && GetContext().MapObjects.ContainsKey(key)) {
          MapObjectView mapObjectView =
            mapObjects.Find(o => o.name.Equals(key));
          if(mapObjectView != null) {
            mapObjectView.OnWonderApplied(userWonder.BuildedWonder.ToHashtable(), false, false, false);
            GC.Collect();
          }
        }
      }

      // Built improvements get Visible set to false before the map object update.
      foreach(CellContext cell in GetContext().Cells.Values) {
        foreach(StrategicImprovementContext si in cell.StrategicImprovements) {
          if(si.Builded) {
            si.Visible = false;
            si.UpdateMapObject(); // ensure that sprites updated for all cells
          }
        }
      }

      Global.SilentBuildingMode = false;
    }

    mapDragController.IsMapLoadedDirty = true;
    
    // Cells on the base or empty terrain get one chosen by land type: wildgrove and thicket map to
    // "Wildgrove", and both swamp types map to "Swamp". Cells with any other terrain are reloaded
    // only when flagged out of sync.
    foreach (var cell in GetContext().Cells.Values)
    {
      if (string.IsNullOrEmpty(cell.TerrainId) || cell.TerrainId == "Base")
      {
        if (cell.CellLandType.ID == "e_wildgrove" || cell.CellLandType.ID == "e_thicket")
        {
          ActivateTerrain(cell.ID, "Wildgrove");
        }

        if (cell.CellLandType.ID == "e_swamp_gathering" || cell.CellLandType.ID == "e_swamp_hunting")
        {
          ActivateTerrain(cell.ID, "Swamp");
        }
      }
      else
      {
        String td = cell.TerrainId;
        if (cell.TerrainNotInSync)
        {
          ActivateTerrain(cell.ID, td);
        }
      }
    }

    // Every detail layer of the city terrain is cleared on each entry; an exception is logged and
    // does not stop the drag controller setup that follows.
    if (GetContext().Name == "city")
    {
      try
      {
        ClearDetails();
      }
      catch (Exception e)
      {
        Debug.LogError(e.Message);
      }
    }

    mapDragController.Terrain = terrain;
    mapDragController.TerrainCameraTransform = terrain.camera.transform;
    mapDragController.TerrainCameraTransformParent = terrain.camera.transform.parent;
    // The drag limits are centred on zero and span the map bounds. For example, a BoundsX of 10
    // gives -5 to 5.
    mapDragController.LeftDown = new Vector2(-0.5f * GetContext().BoundsX, -0.5f * GetContext().BoundsY);
    mapDragController.TopRight = new Vector2(0.5f * GetContext().BoundsX, 0.5f * GetContext().BoundsY);

  }

  /// <summary>
  /// Loads the EgyptMap scene additively and waits for it to finish. It reparents the "egypt" root
  /// under Terrain, which moves that root into Terrain's scene, so unloading EgyptMap afterwards
  /// leaves the root in place.
  /// </summary>
  private IEnumerator LoadEgyptMapAsync()
  {
    AsyncOperation loading = SceneManager.LoadSceneAsync("EgyptMap", LoadSceneMode.Additive);
    while(!loading.isDone) {
      yield return null;
    }
    GameObject egyptGo = FindEgyptGameObject();
    _egyptPrefab = egyptGo.GetComponent<TerrainPrefab>();
    _egyptPrefab.transform.SetParent(Terrain.transform);
    SceneManager.UnloadSceneAsync("EgyptMap");
  }

  /// <summary>
  /// Searches scene roots from the most recently loaded scene backwards, matching "egypt" without
  /// regard to case; it returns null after logging a warning.
  /// </summary>
  private GameObject FindEgyptGameObject()
  {
    int scenesCount = SceneManager.sceneCount;

    for(int i = scenesCount - 1; i >= 0; i--) {
      Scene scene = SceneManager.GetSceneAt(i);
      GameObject[] goArr = scene.GetRootGameObjects();

      foreach(GameObject go in goArr) {
        if(go.name.Equals("egypt", StringComparison.OrdinalIgnoreCase)) {
          return go;
        }
      }
    }

    Debug.LogWarning("Failed to find egypt map");
    return null;
  }

  /// <summary>
  /// Also reassigns the terrain field to the current map's prefab as a side effect.
  /// </summary>
  public Camera GetTerrainCamera()
  {
    bool isCity = GetContext().Name.Equals("city", StringComparison.Ordinal);
    terrain = isCity ? _cityPrefab : _egyptPrefab;
    return terrain.camera;
  }
  
  /// <summary>
  /// Writes the cell outline into the hidden LineRenderer in world space, which is the polygon used
  /// by the terrain loaders and ClearDetails. Border points are offsets from the cell centre, so a
  /// border x of 1 with ScaleX 2 and _mapScale 3 lies 6 units from it. The last point repeats the
  /// first to close the loop.
  /// </summary>
  private void UpdateCellBorders(CellContext cell, Vector3 terrainCenter)
  {
    MapContext context = GameContext.Current.GetCurrentMapContext();
    Vector3 position = new Vector3(terrainCenter.x + cell.Position.x * context.ScaleX * _mapScale,
      CellHeight,
      terrainCenter.z + cell.Position.y * context.ScaleY * _mapScale);
    _lineRenderer.numPositions = cell.Borders.Length + 1;
    for(int i = 0; i < cell.Borders.Length; i++) {
      Vector3 pos = new Vector3(position.x + cell.Borders[i].x * context.ScaleX * _mapScale, CellHeight,
        position.z + cell.Borders[i].y * context.ScaleY * _mapScale);
      _lineRenderer.SetPosition(i, pos);
    }

    _lineRenderer.SetPosition(cell.Borders.Length, _lineRenderer.GetPosition(0));
  }

  /// <summary>
  /// Even-odd ray casting in the XZ plane: each edge that straddles the point's z and lies to the
  /// right of the point toggles inside. Edges where both ends have the same z never straddle the
  /// point, which also prevents division by zero.
  /// </summary>
  bool ContainsPoint(Vector3 p,  Vector3[] bounds)
  {
    int j = bounds.Length - 1;
    bool inside = false;
    for (int i = 0; i < bounds.Length; j = i++)
    {
      if (((bounds[i].z <= p.z) && (p.z < bounds[j].z)) ||
          ((bounds[j].z <= p.z) && (p.z < bounds[i].z)))
      {
        if (p.x < (bounds[j].x - bounds[i].x) * (p.z - bounds[i].z) / (bounds[j].z - bounds[i].z) + bounds[i].x)
        {
          inside = !inside;
        }
      }
    }
    return inside;
  }

  /// <summary>
  /// Cells of another map are only flagged TerrainNotInSync with the new ID, and SetCells applies
  /// them when that map is entered. A request matching the terrain that is already applied is
  /// ignored.
  /// </summary>
  public void ActivateTerrain(string cellId, string terrainId)
  {
    if (!GetContext().Cells.ContainsKey(cellId))
    {
      MapContext mapWithCell = GameContext.Current.GetMapForCell(cellId);
      if (mapWithCell != GetContext())
      {
        mapWithCell.Cells[cellId].TerrainNotInSync = true;
        mapWithCell.Cells[cellId].TerrainId = terrainId;
      }
      else
      {
        Debug.LogError("Cell not found: " + cellId);
      }
      
      return;
    }

    CellContext cell = GetContext().Cells[cellId];
    if (!cell.TerrainNotInSync && cell.TerrainId == terrainId)
    {
      return;
    }

    StartCoroutine(ActivateTerrainAsync(cellId, terrainId));
  }

  /// <summary>
  /// Counts itself in _cellsToSync so that MapViewLoaded stays false until it ends. It loads the
  /// cell's TextAsset from Resources and deserializes it on a worker thread with LZ4 MessagePack,
  /// polling the thread each frame. TerrainId is set before the thread starts so that the search
  /// matches the requested terrain; when several entries match, the last one wins. Unity terrain
  /// calls stay on the main thread.
  /// </summary>
  private IEnumerator ActivateTerrainAsync(string cellId, string terrainId)
  {
    _cellsToSync++;
    CellContext cell = GetContext().Cells[cellId].Cell;

    ResourceRequest request = Resources.LoadAsync<TextAsset>("terrain/cells/" + cell.ID);
    while (!request.isDone)
    {
      yield return null;
    }

    TextAsset data = request.asset as TextAsset;

    cell.TerrainId = terrainId;
    TerrainInfo terrainInfo = null;
    byte[] bytes = data.bytes;
    Vector3 terrainCenter = CellsContainer.transform.position;

    Thread thread = new Thread(() =>
    {
      Thread.Sleep(100);
      using (MemoryStream m = new MemoryStream(bytes))
      {
        try
        {
          var terrainInfos = LZ4MessagePackSerializer.Deserialize<TerrainInfo[]>(m, MessagePack.Resolvers.GeneratedResolver.Instance);
          for (var t = 0; t < terrainInfos.Length; t++)
          {
            if (cell.TerrainId.Equals(terrainInfos[t].TerrainId, StringComparison.Ordinal))
            {
              terrainInfo = terrainInfos[t];
            }
          }
        }
        catch (Exception e)
        {
          Debug.LogError($"LOADING_MAP: {e.StackTrace}");
        }
      }
    });

    thread.Start();

    while (thread.IsAlive)
    {
      yield return null;
    }

    // If nothing matched or deserialization failed, the counter is released and the asset unloaded
    // without touching the terrain.
    if (terrainInfo == null)
    {
      Debug.LogError($"Terrain not found [{terrainId}] for cell: {cellId}");
      _cellsToSync--;
      Resources.UnloadAsset(data);
      yield break;
    }

    // The loaders below all read this outline, so it must be written first; they run within one
    // frame, so the outline cannot change between them.
    UpdateCellBorders(cell, terrainCenter);

    // Records the stage reached, so the warning names the stage that threw; stages after the
    // failure are skipped, but the cell is still marked in sync.
    int stateIndex = 0;
    try {
      LoadAlphaMap(terrainInfo);
      stateIndex = 1;
      LoadHeightMap(terrainInfo);
      stateIndex = 2;
      LoadTrees(terrainInfo);
      stateIndex = 3;
      LoadDetails(terrainInfo);
    }
    catch (Exception) {
      Debug.LogWarningFormat("Cannot load terrain [{0}] for cell {1} in state: {2}", terrainId, cellId, _states[stateIndex]); 
    }

    cell.TerrainId = terrainId;
    cell.TerrainNotInSync = false;
    InvokeOnTerrainUpdated();
    Resources.UnloadAsset(data);
    _cellsToSync--;
  }

  /// <summary>
  /// Must run before the first SetCells with at least as many views as all the maps that will be
  /// built, because SetCells indexes into cellsCache directly.
  /// </summary>
  public void PrepareCells(int count)
  {
    cellsCache.Clear();
    Transform parent = CellsContainer.transform;
    for (int i = 0; i < count; i++)
    {
      GameObject go = Instantiate(CellPrefab, parent);
      cellsCache.Add(go.GetComponent<CellView>());
    }

    cells.Clear();
  }

  /// <summary>
  /// Sets every sample of every supported detail layer to zero across the whole terrain.
  /// </summary>
  private void ClearDetails()
  {
    TerrainData terrainData = terrain.terrain.terrainData;
    int w = terrainData.detailWidth, h = terrainData.detailHeight;
    int x = 0, y = 0;
    int layerCount = terrainData.GetSupportedLayers(x, y, w, h).Length;
    Vector3[] positions = new Vector3[_lineRenderer.numPositions];

    _lineRenderer.GetPositions(positions);
    for (int layerId = 0; layerId < layerCount; layerId++)
    {
      var detailLayer = terrainData.GetDetailLayer(x, y, w, h, layerId);
      for (int i = 0; i < w; i++)
      {
        for (int j = 0; j < h; j++)
        {
          detailLayer[j, i] = 0;
        }
      }
      terrainData.SetDetailLayer(x, y, layerId, detailLayer);
    }
  }

  /// <summary>
  /// Converts the patch rectangle from terrain units into alphamap samples; for example, X 100 with
  /// width 512 on a terrain 1024 wide gives sample 50. Samples outside the cell outline take the
  /// terrain's current values, so only the inside changes. info.AlphaMap itself is modified and
  /// written back, and its arrays are indexed [y, x, layer].
  /// </summary>
  private void LoadAlphaMap(TerrainInfo info)
  {
    TerrainData terrainData = terrain.terrain.terrainData;
    int width = terrainData.alphamapWidth, height = terrainData.alphamapHeight;
    int numMaps = terrainData.splatPrototypes.Length;

    int x = (info.X * width) / (int)terrainData.size.x,
      y = (info.Y * height) / (int)terrainData.size.z,
      w = (info.Width * width) / (int)terrainData.size.x,
      h = (info.Height * height) / (int)terrainData.size.z;

    float[,,] destMap = info.AlphaMap;
    float[,,] original = terrainData.GetAlphamaps(x, y, w, h);

    Vector3[] positions = new Vector3[_lineRenderer.numPositions];
    _lineRenderer.GetPositions(positions);

    for (int i = 0; i < w; i++)
    {
      for (int j = 0; j < h; j++)
      {
        // Converts the sample index back into terrain units so it can be tested against the
        // outline; y is fixed because ContainsPoint ignores it.
        float fx = ((x + i) * terrainData.size.x) / width;
        float fy = ((y + j) * terrainData.size.z) / height;

        Vector3 p = new Vector3(fx, 20, fy);

        bool contains = ContainsPoint(p, positions);

        if (!contains)
        {
          for (int t = 0; t < numMaps; t++)
          {
            destMap[j, i, t] = original[j, i, t];
          }
        }
      }
    }

    terrainData.SetAlphamaps(x, y, destMap);
  }

  /// <summary>
  /// Applies the same method as LoadAlphaMap to the heightmap: samples outside the outline are
  /// copied from the current heights into info.HeightMap before it is written.
  /// </summary>
  private void LoadHeightMap(TerrainInfo info)
  {
    TerrainData terrainData = terrain.terrain.terrainData;
    int width = terrainData.heightmapWidth, height = terrainData.heightmapHeight;

    int x = (info.X * width) / (int)terrainData.size.x,
      y = (info.Y * height) / (int)terrainData.size.z,
      w = (info.Width * width) / (int)terrainData.size.x,
      h = (info.Height * height) / (int)terrainData.size.z;

    float[,] destHeightMap = info.HeightMap;
    float[,] original = terrainData.GetHeights(x, y, w, h);

    Vector3[] positions = new Vector3[_lineRenderer.numPositions];
    _lineRenderer.GetPositions(positions);

    for (int i = 0; i < w; i++)
    {
      for (int j = 0; j < h; j++)
      {
        float fx = ((x + i) * terrainData.size.x) / width;
        float fy = ((y + j) * terrainData.size.z) / height;
        Vector3 p = new Vector3(fx, 20, fy);

        bool contains = ContainsPoint(p, positions);

        if (!contains)
        {
          destHeightMap[j, i] = original[j, i];
        }
      }
    }

    terrainData.SetHeights(x, y, destHeightMap);
  }

  /// <summary>
  /// Drops existing trees whose position, scaled by the terrain size, lies inside the outline, then
  /// appends the patch's trees in white. Trees outside the outline are kept unchanged.
  /// </summary>
  public void LoadTrees(TerrainInfo info)
  {
    TerrainData data = terrain.terrain.terrainData;

    Vector3[] boundPositions = new Vector3[_lineRenderer.numPositions];
    _lineRenderer.GetPositions(boundPositions);

    TreeInstance[] originalTrees = data.treeInstances
      .Where(x => ContainsPoint(Vector3.Scale(x.position, data.size), boundPositions)).ToArray();
    List<TreeInstance> trees = new List<TreeInstance>(data.treeInstances);
    for (int i = 0; i < originalTrees.Length; i++)
    {
      trees.Remove(originalTrees[i]);
    }

    TreeInstance[] destTrees = info.Trees.Select(x => new TreeInstance
    {
      prototypeIndex = x.PrototypeIndex,
      position = new Vector3(x.X, x.Height, x.Y),
      widthScale = x.WidthScale,
      heightScale = x.HeightScale,
      color = Color.white,
      lightmapColor = Color.white
    }).ToArray();

    trees.AddRange(destTrees);

    data.treeInstances = trees.ToArray();
  }

  /// <summary>
  /// Handles each supported detail layer in turn: samples outside the outline are copied from the
  /// terrain into the patch's layer, which is then written back. info.Details must hold at least as
  /// many layers as the terrain supports in that region.
  /// </summary>
  private void LoadDetails(TerrainInfo info)
  {
    TerrainData terrainData = terrain.terrain.terrainData;
    int w = terrainData.detailWidth, h = terrainData.detailHeight;

    int x = (info.X * w) / (int)terrainData.size.x,
      y = (info.Y * h) / (int)terrainData.size.z,
      width = (info.Width * w) / (int)terrainData.size.x,
      height = (info.Height * h) / (int)terrainData.size.z;

    Vector3[] positions = new Vector3[_lineRenderer.numPositions];
    _lineRenderer.GetPositions(positions);

    int layerCount = terrainData.GetSupportedLayers(x, y, width, height).Length;
    for (int layerId = 0; layerId < layerCount; layerId++)
    {
      var layerData = info.Details[layerId];
      var destDetails = terrainData.GetDetailLayer(x, y, width, height, layerId);

      for (int i = 0; i < width; i++)
      {
        for (int j = 0; j < height; j++)
        {
          float fx = ((x + i) * terrainData.size.x) / w;
          float fy = ((y + j) * terrainData.size.z) / h;

          Vector3 p = new Vector3(fx, 20, fy);

          bool contains = ContainsPoint(p, positions);

          if (!contains)
          {
            layerData[j, i] = destDetails[j, i];
          }
        }
      }

      terrainData.SetDetailLayer(x, y, layerId, layerData);
    }
  }

  /// <summary>
  /// Stage names indexed by stateIndex in ActivateTerrainAsync.
  /// </summary>
  private static string[] _states = new[]
  {
    "AlphaMap",
    "HeightMap",
    "Trees",
    "Details"
  };

  protected override void Update()
  {
    base.Update();
    
    PlayDistrictSound();
  }

  private Vector3 _prevCameraPos;
  /// <summary>
  /// Multiplier from cell coordinates to world units; SetCells sets it each time a map is entered,
  /// before fog, cells and drag bounds use it.
  /// </summary>
  private float _mapScale;

  /// <summary>
  /// Runs each frame but works only when the terrain camera anchor has moved. It finds the nearest
  /// cell view, including hidden ones, and plays that cell's land sound if its view is active or
  /// "district_wind" otherwise.
  /// </summary>
  private void PlayDistrictSound()
  {
    if (terrain == null)
    {
      return;
    }

    Vector3 terrainPosition = terrain.camera.transform.parent.transform.position;
    if (_prevCameraPos == terrainPosition)
    {
      return;
    }

    _prevCameraPos = terrainPosition;

    CellView closestView = null;
    // The first cell seeds the search, so this initial value never limits the result.
    float closestDistance = 10000f;

    for (int i = 0; i < cells.Count; i++)
    {
      CellView cellView = cells[i];
      GameObject cellGameObject = cellView.gameObject;

      if (closestView == null)
      {
        closestView = cellView;
        closestDistance = Vector3.Distance(terrainPosition, closestView.transform.position);
        continue;
      }

      Vector3 position = cellGameObject.transform.position;
      float distance = Vector3.Distance(terrainPosition, position);

      if (distance < closestDistance)
      {
        closestView = cellView;
        closestDistance = distance;
      }
    }

    if (closestView != null)
    {
      bool active = closestView.gameObject.activeSelf;

      string soundName = "district_wind";
      if (active)
      {
        soundName = closestView.GetContext().GetCellLandSound();
      }

      SoundController soundController = SoundController.Instance;
      if (soundController != null) soundController.PlayBackground(soundName);
    }
  }

  /// <summary>
  /// Rebuilds the view when the game's current map no longer matches the bound context.
  /// </summary>
  protected override void UpdateState()
  {
    if (GetContext() != GameController.CurrentGameContext().GetCurrentMapContext())
    {
      UpdateContext();
    }
  }

  private void UpdateContext()
  {
    SetMapContext(GameController.CurrentGameContext().GetCurrentMapContext());
  }
}
