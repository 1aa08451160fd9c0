using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// The camera over the shown map. Its anchor (the terrain camera's parent) is moved over the
/// ground and the zoom is the field of view: zoom 1 is DefaultFieldOfView, zoom 2 half of it.
/// Positions in map units are those of the cells; MapCellReference turns them into world
/// positions. The anchor stays over the shown map's cells, where they are drawn; the arrow keys
/// move it as a drag does.
/// </summary>
public class MapDragController : MonoBehaviour
{
    public class MapCellInfo
    {
        public Vector3 CellOrigin;
        public Vector3 CellScale;
    }

    public static MapDragController Instance;

    /// <summary>
    /// While set, holding the pointer away from where it was pressed moves the camera that way
    /// like a joystick; otherwise the ground follows the pointer.
    /// </summary>
    public static bool DragWithJoystick;

    private const float DefaultFieldOfView = 30f;
    private const float MoveTime = 1f;
    private const float JoystickSpeed = 1f;
    private const float KeyboardSpeed = 2f; // map units a second

    public bool disableDrag;
    public bool IsMapLoadedDirty;
    public TerrainPrefab Terrain;
    public Transform TerrainCameraTransform;
    public Transform TerrainCameraTransformParent;
    public Vector2 LeftDown;
    public Vector2 TopRight;
    public Dictionary<string, MapCellInfo> MapCellReference = new Dictionary<string, MapCellInfo>();

    private bool _moving;
    private Vector3 _moveFrom, _moveTo;
    private float _zoomFrom, _zoomTo, _moveTime, _moveElapsed;
    private Vector3? _dragFrom;

    private void Awake()
    {
        Instance = this;
    }

    public Vector2 CameraCurrentPosition
    {
        get
        {
            MapCellInfo info;
            return TryGetInfo("current", out info) ? ToMap(TerrainCameraTransformParent.position, info) : Vector2.zero;
        }
    }

    public float CameraCurrentZoom
    {
        get { return DefaultFieldOfView / Terrain.camera.fieldOfView; }
    }

    #region Moves
    /// <summary>
    /// The move runs in the effect queue under locker and the queue waits for the camera to arrive.
    /// onStartMove runs when the move begins, also when the cell is not on the shown map and the
    /// camera stays.
    /// </summary>
    public void LookTo(IQueueLocker locker, CellContext cell, float scale = 1f, Action onStartMove = null)
    {
        EffectQueue.Add(locker, () => LookToCoroutine(() => CellTarget(cell), scale, onStartMove));
    }

    public void LookTo(IQueueLocker locker, Vector3 position, string map, float scale)
    {
        EffectQueue.Add(locker, () => LookToCoroutine(() => ToWorld(map, position), scale, null));
    }

    /// <summary>
    /// The move starts in its turn in the effect queue, which goes on without waiting for it.
    /// </summary>
    public void LookToAsync(CellContext cell, float scale = 1f)
    {
        EffectQueue.AddAction(() => StartMove(CellTarget(cell), scale, MoveTime));
    }

    public void LookToAsync(Vector3 position, string map, float scale)
    {
        EffectQueue.AddAction(() => StartMove(ToWorld(map, position), scale, MoveTime));
    }

    public void LookToAsync(Vector2 position, float zoom)
    {
        LookToAsync(position, "current", zoom);
    }

    public void LookToImmediately(CellContext cell, string map, float scale = 1f)
    {
        if (StartMove(ToWorld(map, CellPosition(cell)), scale, 0f))
            Step();
    }

    /// <summary>
    /// Moves the camera to target, or on to where it is going when target is null, reaching zoom
    /// after time seconds; ends when the camera is there.
    /// </summary>
    public IEnumerator Fly(Vector3? target, float zoom, float time)
    {
        if (Terrain == null || !StartMove(target ?? (_moving ? _moveTo : TerrainCameraTransformParent.position), zoom, time))
            yield break;
        while (_moving)
            yield return null;
    }

    public void MoveCamera(Vector2 delta)
    {
        SetView(TerrainCameraTransformParent.position + new Vector3(delta.x, 0f, delta.y), CameraCurrentZoom);
    }

    private IEnumerator LookToCoroutine(Func<Vector3?> target, float scale, Action onStartMove)
    {
        if (onStartMove != null)
            onStartMove();
        Vector3? world = target();
        if (world != null)
            yield return Fly(world, scale, MoveTime);
    }

    private bool StartMove(Vector3? target, float zoom, float time)
    {
        if (target == null || Terrain == null)
            return false;
        _moveFrom = TerrainCameraTransformParent.position;
        _moveTo = new Vector3(target.Value.x, _moveFrom.y, target.Value.z);
        _zoomFrom = CameraCurrentZoom;
        _zoomTo = zoom;
        _moveTime = time;
        _moveElapsed = 0f;
        _moving = true;
        return true;
    }

    private void Step()
    {
        _moveElapsed += Time.deltaTime;
        float t = _moveTime > 0f ? Mathf.Clamp01(_moveElapsed / _moveTime) : 1f;
        SetView(Vector3.Lerp(_moveFrom, _moveTo, t), Mathf.Lerp(_zoomFrom, _zoomTo, t));
        _moving = t < 1f;
    }
    #endregion

    #region Saved view
    /// <summary>
    /// Keeps the view of the shown map in the game model, so a saved game reopens on it.
    /// </summary>
    public void SaveCamera()
    {
        if (Terrain == null)
            return;
        UIModel ui = GameModelProvider.GetGameModel().UIState;
        ui.CurrentMapId = GameContext.Current.GetCurrentMapContext().Name;
        ui.CameraStates[ui.CurrentMapId] = new CameraState
        {
            FieldOfView = Terrain.camera.fieldOfView,
            TargetPosition = TerrainCameraTransformParent.position,
            TargetRotation = TerrainCameraTransformParent.rotation
        };
    }

    /// <summary>
    /// Restores the view kept for the shown map, if any, and brings the camera within the map.
    /// </summary>
    public void FitBest()
    {
        if (Terrain == null)
            return;
        CameraState state;
        if (GameModelProvider.GetGameModel().UIState.CameraStates.TryGetValue(GameContext.Current.GetCurrentMapContext().Name, out state))
        {
            TerrainCameraTransformParent.position = state.TargetPosition;
            TerrainCameraTransformParent.rotation = state.TargetRotation;
            Terrain.camera.fieldOfView = state.FieldOfView;
        }
        SetView(TerrainCameraTransformParent.position, CameraCurrentZoom);
    }
    #endregion

    #region Pointer
    /// <summary>
    /// The cell of the shown map under the screen point, or null.
    /// </summary>
    public CellContext CellAt(Vector3 screenPoint)
    {
        MapCellInfo info;
        if (Terrain == null || !TryGetInfo("current", out info))
            return null;
        Vector2 p = ToMap(ScreenToGround(screenPoint), info);
        return GameContext.Current.GetCurrentMapContext().Cells.Values
            .FirstOrDefault(c => Inside(c.Borders, p - CellPosition(c)));
    }

    /// <summary>
    /// The tutorial, a dialog on screen and a dragged building or card lock the camera; so does a
    /// move.
    /// A new map drops the drag in progress.
    /// </summary>
    private void Update()
    {
        if (Terrain == null)
            return;
        if (IsMapLoadedDirty)
        {
            IsMapLoadedDirty = false;
            _dragFrom = null;
        }
        if (_moving)
        {
            Step();
            return;
        }
        if (disableDrag || CameraScripts.CameraMoveLocked || DialogCoroutine.isDialogShown)
        {
            _dragFrom = null;
            return;
        }
        MapCellInfo info;
        Vector2 keys = new Vector2(Key(KeyCode.RightArrow) - Key(KeyCode.LeftArrow), Key(KeyCode.UpArrow) - Key(KeyCode.DownArrow));
        if (keys != Vector2.zero && TryGetInfo("current", out info))
            MoveCamera(Vector2.Scale(keys, info.CellScale) * (KeyboardSpeed * Time.deltaTime * GlobalState.Instance.CameraKeyboardSensitive));
        if (!Input.GetMouseButton(0))
        {
            _dragFrom = null;
            return;
        }
        Vector3 pointer = Input.mousePosition;
        if (_dragFrom == null || Input.GetMouseButtonDown(0))
        {
            _dragFrom = pointer;
            return;
        }
        Vector3 from = ScreenToGround(_dragFrom.Value), to = ScreenToGround(pointer);
        Vector3 delta = DragWithJoystick ? (to - from) * (JoystickSpeed * Time.deltaTime) : from - to;
        if (!DragWithJoystick)
            _dragFrom = pointer;
        SetView(TerrainCameraTransformParent.position + delta * GlobalState.Instance.CameraMouseSensitive, CameraCurrentZoom);
    }

    private static float Key(KeyCode key)
    {
        return Input.GetKey(key) ? 1f : 0f;
    }

    private Vector3 ScreenToGround(Vector3 screenPoint)
    {
        float height = TerrainCameraTransform.position.y - TerrainCameraTransformParent.position.y;
        Vector3 p = Terrain.camera.ScreenToWorldPoint(new Vector3(screenPoint.x, screenPoint.y, height));
        p.y = TerrainCameraTransformParent.position.y;
        return p;
    }

    private static bool Inside(Vector2[] polygon, Vector2 p)
    {
        bool inside = false;
        for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
        {
            if ((polygon[i].y > p.y) != (polygon[j].y > p.y) &&
                p.x < (polygon[j].x - polygon[i].x) * (p.y - polygon[i].y) / (polygon[j].y - polygon[i].y) + polygon[i].x)
                inside = !inside;
        }
        return inside;
    }
    #endregion

    #region Map units
    /// <summary>
    /// Only the shown map can be looked at; "current" names it.
    /// </summary>
    private bool TryGetInfo(string map, out MapCellInfo info)
    {
        info = null;
        string shown = GameContext.Current.GetCurrentMapContext().Name;
        return (map == "current" || map == shown) && MapCellReference.TryGetValue(shown, out info);
    }

    /// <summary>
    /// Cells that MapViewController places by hand are looked at where they are drawn.
    /// </summary>
    private static Vector2 CellPosition(CellContext cell)
    {
        Vector3 custom;
        MapViewController view = MapViewController.GetCurrent();
        return view != null && view.CellCustomPositions.TryGetValue(cell.ID, out custom) ? (Vector2)custom : (Vector2)cell.Position;
    }

    private Vector3? CellTarget(CellContext cell)
    {
        return GameContext.Current.GetCurrentMapContext().Cells.ContainsKey(cell.ID) ? ToWorld("current", CellPosition(cell)) : null;
    }

    private Vector3? ToWorld(string map, Vector2 p)
    {
        MapCellInfo info;
        if (!TryGetInfo(map, out info))
            return null;
        return info.CellOrigin + new Vector3(p.x * info.CellScale.x, 0f, p.y * info.CellScale.y);
    }

    private static Vector2 ToMap(Vector3 world, MapCellInfo info)
    {
        return new Vector2((world.x - info.CellOrigin.x) / info.CellScale.x, (world.z - info.CellOrigin.z) / info.CellScale.y);
    }

    /// <summary>
    /// The anchor stays within the extent of the shown map's cells, where they are drawn.
    /// </summary>
    private void SetView(Vector3 world, float zoom)
    {
        MapCellInfo info;
        if (TryGetInfo("current", out info))
        {
            Vector2[] cells = GameContext.Current.GetCurrentMapContext().Cells.Values.Select(CellPosition).ToArray();
            Vector2 p = ToMap(world, info);
            p = new Vector2(Mathf.Clamp(p.x, cells.Min(c => c.x), cells.Max(c => c.x)), Mathf.Clamp(p.y, cells.Min(c => c.y), cells.Max(c => c.y)));
            world = new Vector3(info.CellOrigin.x + p.x * info.CellScale.x, world.y, info.CellOrigin.z + p.y * info.CellScale.y);
        }
        TerrainCameraTransformParent.position = world;
        Terrain.camera.fieldOfView = DefaultFieldOfView / zoom;
    }
    #endregion
}
