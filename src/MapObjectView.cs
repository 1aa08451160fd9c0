/*
 * Keeps a map object's GameObject shown or hidden to match its context, and for wonder objects
 * picks which size, form and step children are active, gives them one material and can queue a
 * camera reveal. Visibility changes either apply at once or are queued on EffectQueue as
 * coroutines that toggle the object active. The animating flag stays true from queueing until the
 * coroutine runs. The wonder path runs OnWonderApplied, then PlayEffect, then MoveObjToSurface or
 * ActivateWonder. The static WonderAnimationActive flag keeps the queued effect open until the
 * reveal clears it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

public class MapObjectView : ContextView<MapObjectContext>
{
    #region nested classes
    /// <summary>
    /// SetupMaterialWithBlendMode handles all four values; HideMaterials only uses Fade and Opaque.
    /// </summary>
    public enum BlendMode
    {
        Opaque,
        Cutout,
        Fade,
        Transparent
    }
    #endregion
    public MapViewController mapController;
    #region fields

    private const float ZoomDuration = 2f;

    private const float InitEffectDuration = 1.5f;
    private const float PerStepFadeDuration = 0.35f;
    private const float FadePartProprtion = 0.55f;

    private FadeController fadeController;
    /// <summary>
    /// Set when a FadeIn or FadeOut is queued and cleared when that coroutine runs, so Actualize
    /// can tell an effect is still pending.
    /// </summary>
    private bool animating; //effect going on
    private const float _moveToSurfaceSpeed = 0.7f;
    /// <summary>
    /// Static, so it is shared by every view. PlayEffect sets it and then waits until it is false
    /// again.
    /// </summary>
    public static bool WonderAnimationActive;
    #endregion

    protected override void InitState()
    {
        InitFade();
    }

    protected override void UpdateState()
    {
        if (animating) return;
    }

    #region Effect Handling

    /// <summary>
    /// Shows at once only if the context is visible, no queued effect is pending and the map
    /// controller's MapObjects still holds this context. In every other case it hides at once, even
    /// a visible object with a FadeIn still queued, which reactivates it when it runs.
    /// </summary>
    public void Actualize()
    {
        if (GetContext().IsVisible && !animating && mapController.GetContext().MapObjects.ContainsValue(GetContext()))
            OnShowIm(true);
        else
            OnHideIm(true);

        MarkDirty();
    }

    #endregion

    #region public methods
    public void InitFade()
    {
        // Only invisible contexts are touched. A visible object keeps whatever active state it
        // already has.
        if (!GetContext().IsVisible)
        {
            gameObject.SetActive(false);
            mapController.InvokeOnTerrainUpdated();
        }
    }


    /// <summary>
    /// The object stays as it is until the queued FadeIn runs.
    /// </summary>
    internal void OnShow()
    {
        animating = true;
        EffectQueue.Add(() => FadeIn());
    }

    /// <summary>
    /// No alpha is animated. It activates, clears animating, notifies the terrain, and ends after
    /// one frame.
    /// </summary>
    IEnumerator FadeIn()
    {
        gameObject.SetActive(true);
        animating = false;
        mapController.InvokeOnTerrainUpdated();
        yield return null;
    }

    IEnumerator FadeOut()
    {
        gameObject.SetActive(false);
        animating = false;
        mapController.InvokeOnTerrainUpdated();
        yield return null;
    }

    /// <summary>
    /// Deactivates at once and also queues FadeOut, which clears animating and notifies the terrain
    /// later. With a locker, the entry is queued under that locker.
    /// </summary>
    internal void OnHide(IQueueLocker locker)
    {
        gameObject.SetActive(false);
        animating = true;
        if (locker != null)
            EffectQueue.Add(locker, () => FadeOut());
        else
            EffectQueue.Add(() => FadeOut());

    }

    internal void OnShowIm(bool instantly)
    {
        if (instantly)
        {
            gameObject.SetActive(true);
            mapController.InvokeOnTerrainUpdated();
        }else
        {
            animating = true;
            EffectQueue.Add(FadeIn);
        }
    }

    internal void OnHideIm(bool instantly)
    {
        if (instantly)
        {
            gameObject.SetActive(false );
            mapController.InvokeOnTerrainUpdated();
        }else
        {
            animating = true;
            EffectQueue.Add(FadeOut);
        }
    }

    /// <summary>
    /// Reads "size", "form" and "material" from settings, and optionally "stepCount", "source" and
    /// "cell". Sizes are looked up under a "Size" child, or under the root if there is none. A
    /// missing "colossal" falls back to "high", and "right_pyramid" is looked up as
    /// "glade_pyramid".
    /// </summary>
    internal void OnWonderApplied(Hashtable settings, bool withEffect, bool cityMap, bool playSound = true)
    {
        
        Transform objSize = gameObject.transform.FindChild("Size");
        if (objSize == null)
            objSize = gameObject.transform;
        var size = (string)settings["size"];
        Transform _size = objSize.FindChild(size);
        if (_size == null && size == "colossal")
        {
            size = "high";
            _size = objSize.FindChild(size);
        }
        var form = (string)settings["form"];
        if (form == "right_pyramid")
            form = "glade_pyramid";
        // If the size node was not found, the form is searched directly under the sizes root.
        var _form = _size != null ? _size.FindChild(form) : objSize.FindChild(form);
        if (_form == null)
        {
            Debug.LogErrorFormat("Form {0} not found for {1}", form, gameObject.name);
            return;
        }
        // Turns off the step children of the chosen form and of every sibling form, while leaving
        // the form nodes' own active state alone.
        Transform formRoot = _form.parent;
        for (int i = 0; i < formRoot.childCount; i++)
        {
            Transform item = formRoot.GetChild(i);
            foreach (Transform step in item)
            {
                if (step.gameObject.activeSelf) step.gameObject.SetActive(false);
            }
        }

        // Turns on the first stepCount children, capped at childCount. For example, stepCount 5
        // with 3 children turns on all 3.
        if (settings.ContainsKey("stepCount"))
        {
            var visibleCount = Convert.ToInt32(settings["stepCount"]);
            for (int i = 0; i < visibleCount; i++)
            {
                if (i == _form.childCount) break;
                _form.GetChild(i).gameObject.SetActive(true);
            }
        }
        // A glade pyramid always shows its last child, with or without stepCount.
        if (form == "glade_pyramid")
        {
            _form.GetChild(_form.childCount - 1).gameObject.SetActive(true);
        }
        // The lookup uses the unrenamed form from settings. One new copy is shared by all
        // renderers under the form, inactive ones included.
        var mat =
            new Material(
                MapViewController.GetCurrent().PyramidMaterials.GetMaterialFor((string)settings["form"], (string)settings["material"]));

        var materials = _form.GetComponentsInChildren<Renderer>(true);
        foreach (var rend in materials)
        {
            rend.material = mat;
        }

        // Only the environment child named like the size, after the colossal fallback, is left
        // active.
        Transform environment = gameObject.transform.FindChild("Environment");
        if (environment != null)
        {
            for (int i = 0; i < environment.childCount; i++)
                environment.GetChild(i).gameObject.SetActive(false);

            Transform environmentForm = environment.FindChild(size);
            if (environmentForm != null)
                environmentForm.gameObject.SetActive(true);
        }


        // With a "source" the camera is turned toward it and the effect is queued under that
        // locker. Source and cell are then removed so a later call with the same table won't
        // repeat this.
        if (withEffect && !Global.SilentBuildingMode)
        {
            if (settings.ContainsKey("source"))
            {
                var source = settings["source"] as IQueueLocker;
                CellContext cell = settings["cell"] as CellContext;
                if (!Global.SilentBuildingMode)
                {
                    // set camera correctly
                    MapDragController.Instance.LookTo(source, cell, 1f, null);    
                }

                
                // The first child of the form is the camera target. The form and size are the
                // objects to activate.
                EffectQueue.Add(source, () => PlayEffect(_form.GetChild(0).transform, cityMap, _form, _size));
                settings.Remove("source");
                settings.Remove("cell");
            }
            else
            {
                EffectQueue.Add(() => PlayEffect(_form.GetChild(0).transform, cityMap, _form, _size));
            }
        }
        else
        {

            // SoundPlayed on the context makes the click play at most once per context.
            if (playSound && !GetContext().SoundPlayed)
            {
                GetContext().SoundPlayed = true;
                    MapViewController.SoundToPlay = "order_upgrade_click";
            }
            _form.gameObject.SetActive(true);
            if (_size != null)
                _size.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
    }
    #endregion

    #region privateMethods
    /// <summary>
    /// Needs at least two targets: [0] is the form and [1] is the size, which may be null. It
    /// activates them 0.1 s later, then this object.
    /// </summary>
    IEnumerator ActivateObjects(params Transform[] targets)
    {
        yield return new WaitForSeconds(0.1f);
        targets[0].gameObject.SetActive(true);
        if (targets[1] != null)
            targets[1].gameObject.SetActive(true);
        gameObject.SetActive(true);
        yield return null;
    }

    /// <summary>
    /// Hides the cell view at the target. Off the city map it zooms with 4, activates, batches and
    /// clears the flag itself. On the city map ActivateWonder runs as a separate coroutine that is
    /// not awaited. The final wait holds the queue entry until the flag is cleared.
    /// </summary>
    IEnumerator PlayEffect(Transform cameraTarget, bool cityMap, params Transform[] objs)
    {
        WonderAnimationActive = true;
        MusicController.instance.DecreaseVolumeDuringWonder();

        MapViewController.GetCurrent().HideCellView(cameraTarget.position);
        if (!cityMap)
        {
            yield return CameraScripts.Instance.Zoom(4f, cameraTarget);
            yield return MoveObjToSurface(objs);
            MapObjectContext.BatchGameObject(gameObject);
            WonderAnimationActive = false;

        }
        else
            CoroutineHelper.Instance.StartCoroutineForNotActive(gameObject, ActivateWonder(cameraTarget, objs));

        yield return new WaitWhile(() => WonderAnimationActive);
        yield return null;
    }

    /// <summary>
    /// Nothing is moved: it marks the sound, activates the targets and notifies the terrain.
    /// </summary>
    IEnumerator MoveObjToSurface(Transform[] objs)
    {
        MapViewController.SoundToPlay = "order_upgrade_click";
        GetContext().SoundPlayed = true;
        yield return ActivateObjects(objs);
        mapController.InvokeOnTerrainUpdated();
    }

    /// <summary>
    /// Clears WonderAnimationActive 0.5 s after the zoom, before the objects are activated, so the
    /// waiting PlayEffect can finish while activation, batching and the terrain update still run.
    /// </summary>
    IEnumerator ActivateWonder(Transform cameraTarget, Transform[] targetsToActivate)
    {
        yield return CameraScripts.Instance.Zoom(ZoomDuration, cameraTarget);
        MapViewController.SoundToPlay = "order_upgrade_click";
        GetContext().SoundPlayed = true;

        yield return new WaitForSeconds(0.5f);
        WonderAnimationActive = false;
        yield return ActivateObjects(targetsToActivate);
        MapObjectContext.BatchGameObject(gameObject);
        mapController.InvokeOnTerrainUpdated();
    }

    /// <summary>
    /// Hiding switches to Fade with alpha 0; showing switches to Opaque with alpha 1.
    /// </summary>
    private void HideMaterials(Material[] materials, bool hide)
    {
        var blendMode = hide ? BlendMode.Fade : BlendMode.Opaque;
        float alpha = hide ? 0f : 1f;
        for (int i = 0; i < materials.Length; i++)
        {
            Material material = materials[i];
            SetupMaterialWithBlendMode(material, blendMode);
            Color color = material.color;
            color.a = alpha;
            material.color = color;
        }
    }

    /// <summary>
    /// Gives the signed volume of the tetrahedron formed by the origin and the three points, that
    /// is the determinant divided by 6. For (1,0,0), (0,1,0), (0,0,1) only v123 is 1, so the result
    /// is 1/6.
    /// </summary>
    public float SignedVolumeOfTriangle(Vector3 p1, Vector3 p2, Vector3 p3)
    {
        float v321 = p3.x * p2.y * p1.z;
        float v231 = p2.x * p3.y * p1.z;
        float v312 = p3.x * p1.y * p2.z;
        float v132 = p1.x * p3.y * p2.z;
        float v213 = p2.x * p1.y * p3.z;
        float v123 = p1.x * p2.y * p3.z;
        return (1.0f / 6.0f) * (-v321 + v231 + v312 - v132 - v213 + v123);
    }

    /// <summary>
    /// Sums the signed tetrahedra of every triangle. For a closed mesh the parts outside cancel,
    /// leaving the enclosed volume, and Abs removes the sign that winding gives. It expects
    /// triangles to hold a multiple of three indices.
    /// </summary>
    public float VolumeOfMesh(Mesh mesh)
    {
        float vols = 0.0f;
        Vector3[] vertices = mesh.vertices;
        int[] triangles = mesh.triangles;

        for (int i = 0; i < mesh.triangles.Length; i += 3)
        {
            Vector3 p1 = vertices[triangles[i + 0]];
            Vector3 p2 = vertices[triangles[i + 1]];
            Vector3 p3 = vertices[triangles[i + 2]];
            vols += SignedVolumeOfTriangle(p1, p2, p3);
        }
        return Mathf.Abs(vols);
    }

    /// <summary>
    /// Sets shader blend, depth-write, keyword and render-queue values for each mode. For Opaque, a
    /// queue of -1 uses the shader's own queue.
    /// </summary>
    private void SetupMaterialWithBlendMode(Material material, BlendMode blendMode)
    {
        switch (blendMode)
        {
            case BlendMode.Opaque:
                material.SetOverrideTag("RenderType", string.Empty);
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                material.SetInt("_ZWrite", 1);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = -1;
                break;
            case BlendMode.Cutout:
                material.SetOverrideTag("RenderType", "TransparentCutout");
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.Zero);
                material.SetInt("_ZWrite", 1);
                material.EnableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.AlphaTest;
                break;
            case BlendMode.Fade:
                material.SetOverrideTag("RenderType", "Transparent");
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.SrcAlpha);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                material.SetInt("_ZWrite", 1);
                material.DisableKeyword("_ALPHATEST_ON");
                material.EnableKeyword("_ALPHABLEND_ON");
                material.DisableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                break;
            case BlendMode.Transparent:
                material.SetOverrideTag("RenderType", "Transparent");
                material.SetInt("_SrcBlend", (int)UnityEngine.Rendering.BlendMode.One);
                material.SetInt("_DstBlend", (int)UnityEngine.Rendering.BlendMode.OneMinusSrcAlpha);
                material.SetInt("_ZWrite", 0);
                material.DisableKeyword("_ALPHATEST_ON");
                material.DisableKeyword("_ALPHABLEND_ON");
                material.EnableKeyword("_ALPHAPREMULTIPLY_ON");
                material.renderQueue = (int)UnityEngine.Rendering.RenderQueue.Transparent;
                break;
        }
    }

    #endregion

    /// <summary>
    /// Holds one renderer's start and target local positions, its delay and material, and whether
    /// it is a step, for a move-and-fade animation.
    /// </summary>
    private struct EffectItem
    {
        private readonly Transform _transform;
        private readonly Vector3 _startPosition;
        private readonly Vector3 _targetPosition;
        private readonly float _moveDelay;
        private readonly Material _material;
        private readonly bool _steps;

        /// <summary>
        /// The target is the current local position. The start is lowered by height for large
        /// objects and raised otherwise. Renderers with a Collider don't move and get ten times the
        /// delay.
        /// </summary>
        public EffectItem(Renderer renderer, float moveDelay, float height, bool largeObj, bool mastaba)
        {
            _transform = renderer.transform;
            _startPosition = _targetPosition = _transform.localPosition;
            if (largeObj)
                _startPosition.y -= height;
            else
                _startPosition.y += height;

            _material = renderer.material;
            // Outside mastabas, renderers named "step_" are delayed by 0.01 per sibling index. For
            // example, delay 0.2 at index 3 becomes 0.23. Such renderers are marked as steps, so
            // they only move and never fade.
            if (!mastaba && renderer.name.StartsWith("step_", StringComparison.Ordinal))
            {
                int siblingIndex = renderer.transform.GetSiblingIndex();
                _moveDelay = moveDelay + siblingIndex * 0.01f;
                _steps = true;
            }
            else
            {
                _moveDelay = largeObj ? moveDelay * 0.3f : moveDelay;
                _steps = false;
            }
            if (renderer.GetComponent<Collider>() != null)
            {
                _startPosition = _targetPosition = _transform.localPosition;
                _moveDelay *= 10;
            }
            // The renderer jumps to its start position at once, before any MoveAndFade call.
            _transform.localPosition = _startPosition; 
        }

        /// <summary>
        /// Waits until totalTime reaches the delay. The elapsed time after it, totalTime minus the
        /// delay, is the Lerp factor, which Vector3.Lerp clamps to 0..1, so the move takes one
        /// second. For non-steps the same value is the alpha. For example, delay 0.3 at time 0.8
        /// gives halfway with alpha 0.5.
        /// </summary>
        public void MoveAndFade(float totalTime, float deltaTime)
        {
            if (_moveDelay - totalTime > 0)
                return;
            if (!_steps)
            {
                Color color = _material.color;
                color.a = totalTime - _moveDelay;
                _material.color = color;
            }
            _transform.localPosition = Vector3.Lerp(_startPosition, _targetPosition, totalTime - _moveDelay);
        }

        /// <summary>
        /// Snaps the renderer to its target and leaves the alpha unchanged.
        /// </summary>
        public void CompleteMove()
        {
            _transform.localPosition = _targetPosition;
        }
    }
}
