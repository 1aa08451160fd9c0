using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEditor.Events;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Plays the part of Unity's scene files: creates objects with the game's components and fills each
/// serialized field that is still null from its declared type, as the serializer gives it.
/// </summary>
public static class SceneFiller
{
    const int MaxDepth = 6;
    static readonly Assembly Game = typeof(MainController).Assembly;
    static readonly Dictionary<Type, Object> Assets = new Dictionary<Type, Object>();
    static readonly List<Component> Placed = new List<Component>(), ToFill = new List<Component>();
    static bool _inPrefab;
    static readonly MethodInfo AddComponent = typeof(GameObject).GetMethod(nameof(GameObject.AddComponent));

    // Fields holding a prefab (the code instantiates them) whose name does not end in "Prefab".
    static readonly HashSet<string> Prefabs = new HashSet<string> {
        "StartBonusController.BonusView", "GalleryConceptController.GalleryConceptView", "AuthorsController.Regular",
        "AuthorsController.Header", "AuthorsController.Logo", "AuthorsController.Empty", "MapViewController.CloudRemover",
        "MapViewController.BuildingCompletedEffect", "EventsScrollView.EventIcon", "EventDialogController.HorizontalLayout",
        "EventDialogController.VerticalLayout", "EventDialogController.CalsatroLayout", "EventDialogController.NoCalsatroLayout",
        "EventDialogController.warLayout", "EventDialogController.TwoCalsatroLayout", "EventDialogController.scoresLayout" };

    // Components that sit beside a component of this type, or on the object of this field, for the code gets them there.
    static readonly Dictionary<string, Type[]> Beside = new Dictionary<string, Type[]> {
        ["TooltipView"] = new[] { typeof(Canvas), typeof(VerticalLayoutGroup), typeof(FadeController) },
        ["EffectTooltipView"] = new[] { typeof(Canvas), typeof(FadeController) }, ["EffectIconViewGui"] = new[] { typeof(FadeController) }, ["ButtonWithTooltip"] = new[] { typeof(Button) },
        ["ClickSound"] = new[] { typeof(Button) }, ["ParticleSystem"] = new[] { typeof(Renderer) }, ["IconsRichText"] = new[] { typeof(Text) }, ["LocalizeText"] = new[] { typeof(Text) },
        ["EventsScrollView"] = new[] { typeof(ScrollRect) }, ["EventDialogController"] = new[] { typeof(GraphicRaycaster) },
        ["Terrain"] = new[] { typeof(TerrainCollider) }, ["AuthorsController.Empty"] = new[] { typeof(LayoutElement) },
        ["PopulationViewController.FixedWorkerCards"] = new[] { typeof(FadeController) }, ["CultController.honorButton"] = new[] { typeof(ButtonWithTooltip) }, ["CultController.cultCanvas"] = new[] { typeof(CanvasScaler) },
        ["GameMenuController.SaveButton"] = new[] { typeof(ButtonWithTooltip) },
        ["QuizResultsLayout.ScoreIconPrefab"] = new[] { typeof(ScoresIconView) },
        ["MapViewController.CellPrefab"] = new[] { typeof(CellView), typeof(PolygonCollider2D) }, ["CellView.MapIconPrefab"] = new[] { typeof(MapIcon2DView) },
        ["EffectIconAreaViewGui.AbilityIconViewPrefab"] = new[] { typeof(Button), typeof(FadeController), typeof(AbilityIconView) },
        ["MapViewController.CloudRemover"] = new[] { typeof(MeshFilter), typeof(MeshRenderer), typeof(CloudFader) },
        ["EventDialogController.ButtonPrefab"] = new[] { typeof(ButtonWithTooltip), typeof(LocalizeText) }, ["WonderBuilderController.ButtonPrefab"] = new[] { typeof(ButtonWithTooltip), typeof(LocalizeText) },
        ["WarLayout.ButtonPrefab"] = new[] { typeof(ButtonWithTooltip), typeof(LocalizeText) }, ["WarLayout.BattleActionButtonPrefab"] = new[] { typeof(ButtonWithTooltip), typeof(LocalizeText) },
        ["EventDialogController.CloseButton"] = new[] { typeof(ClickSound) }, ["DialogDecorator.TopDecor"] = new[] { typeof(Image) } };

    // Fields the code sets at run time (the current selection), which the scene leaves empty.
    static readonly HashSet<string> RunTime = new HashSet<string> { "TechController.SelectedTechView", "CultController.SelectedCultView" };

    // Arrays the code indexes up to a fixed length.
    static readonly Dictionary<string, int> Lengths = new Dictionary<string, int> { ["StartBonusController.ColumnHeaders"] = 4 };

    /// <summary>A new object, under the parent if one is given.</summary>
    public static GameObject Obj(string name, GameObject parent = null, bool active = true)
    {
        var go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent.transform, false);
        if (!active) go.SetActive(false);
        return go;
    }

    /// <summary>Adds a component the scene places by hand, to be filled; when shared, fields of other components
    /// that have its type refer to it (in a prefab, which cannot refer to the scene, they stay empty).</summary>
    public static T Add<T>(this GameObject go, bool shared = true) where T : Component
    {
        var c = (T)Make(go, typeof(T), 0, false);
        ToFill.Add(c);
        if (shared) Placed.Add(c);
        return c;
    }

    /// <summary>A button labelled with its name, calling the action when clicked (a call set in the scene).</summary>
    public static Button Button(string name, GameObject parent, Action onClick = null)
    {
        var b = Obj(name, parent).Add<Button>(false);
        b.GetComponentInChildren<Text>(true).text = name;
        if (onClick != null) UnityEventTools.AddPersistentListener(b.onClick, () => onClick());
        return b;
    }

    /// <summary>Fills the null serialized fields of every component placed since the last call.</summary>
    public static void FillPlaced()
    {
        foreach (var c in ToFill.ToArray()) if (c) Fill(c, c.gameObject, 0);
        Placed.Clear();
        ToFill.Clear();
    }

    // A prefab asset (in no scene) with the component of this type, its fields filled.
    static Object Prefab(Type type, string key, int depth)
    {
        var name = key.Split('.').Last();
        var path = "~prefabs/" + key.Replace('.', '/');
        EngineLoop.RegisterPrefab(path, () =>
        {
            var outer = _inPrefab;
            _inPrefab = true;
            var go = Obj(name);
            foreach (var t in Beside.GetValueOrDefault(key, Type.EmptyTypes)) Make(go, t, depth);
            if (type != typeof(GameObject) && go.GetComponent(type) == null) Make(go, type, depth);
            _inPrefab = outer;
            return go;
        });
        return Resources.Load(path, type);
    }

    static Component Make(GameObject go, Type type, int depth, bool fill = true)
    {
        if (type.IsAssignableFrom(typeof(RectTransform))) return go.transform;
        foreach (var req in type.GetCustomAttributesData().Where(a => a.AttributeType == typeof(RequireComponent)))
            if (go.GetComponent((Type)req.ConstructorArguments[0].Value) == null) Make(go, (Type)req.ConstructorArguments[0].Value, depth);
        foreach (var t in Beside.GetValueOrDefault(type.Name, Type.EmptyTypes)) if (go.GetComponent(t) == null) Make(go, t, depth);
        var c = (Component)AddComponent.MakeGenericMethod(type).Invoke(go, null);
        // Unity's own controls come with their child graphics.
        if (c is Button) Obj("Text", go).AddComponent<Text>();
        if (c is InputField input) input.placeholder = Obj("Placeholder", go).AddComponent<Text>();
        if (c is Image image) image.sprite = (Sprite)Value(typeof(Sprite), "", "", go, depth);
        if (c is Dropdown dropdown) dropdown.captionText = Obj("Label", go).AddComponent<Text>();
        if (c is Renderer renderer) renderer.sharedMaterial = (Material)Value(typeof(Material), "", "", go, depth);
        if (fill) Fill(c, go, depth);
        return c;
    }

    // A canvas field (fooCanvas) that the scene leaves to the filler is the component's dialog, which the code
    // shows and hides: it is filled first and holds the objects of the other fields.
    static bool IsDialog(FieldInfo f) => f.FieldType == typeof(Canvas) && f.Name.Length > 6 && f.Name.EndsWith("Canvas");

    static void Fill(object obj, GameObject owner, int depth)
    {
        var fields = new List<FieldInfo>();
        for (var t = obj.GetType(); t != null && t.Assembly == Game; t = t.BaseType)
            fields.AddRange(t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(f => !f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField)))));
        foreach (var f in fields.OrderBy(f => !IsDialog(f)))
            if (f.GetValue(obj) == null && Value(f.FieldType, f.DeclaringType.Name + "." + f.Name, f.Name, owner, depth) is object v)
            {
                f.SetValue(obj, v);
                if (IsDialog(f) && obj is Component) owner = ((Canvas)v).gameObject;
            }
    }

    static object Value(Type type, string key, string name, GameObject owner, int depth)
    {
        if (type == typeof(string)) return "";
        if (type.IsArray)
        {
            var a = Array.CreateInstance(type.GetElementType(), Lengths.GetValueOrDefault(key));
            for (int i = 0; i < a.Length; i++) a.SetValue(Value(type.GetElementType(), key, name + i, owner, depth), i);
            return a;
        }
        if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
        if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
        {
            if (RunTime.Contains(key)) return null;
            if (type != typeof(GameObject) && !typeof(Transform).IsAssignableFrom(type) && owner.GetComponent(type) is Component beside) return beside;
            var placed = Placed.FirstOrDefault(c => c && type.IsInstanceOfType(c) && c.GetType().Assembly == Game);
            if (placed != null) return _inPrefab ? null : placed;
            if (depth >= MaxDepth || type.IsAbstract) return null;
            if (key.EndsWith("Prefab", StringComparison.OrdinalIgnoreCase) || Prefabs.Contains(key)) return Prefab(type, key, depth + 1);
            var child = Obj(name, owner, !(type == typeof(Canvas) && name.Length > 6 && name.EndsWith("Canvas")));
            foreach (var t in Beside.GetValueOrDefault(key, Type.EmptyTypes)) Make(child, t, depth + 1);
            return type == typeof(GameObject) ? child : child.GetComponent(type) ?? Make(child, type, depth + 1); // one of a kind on an object
        }
        if (typeof(Object).IsAssignableFrom(type))
        {
            if (!Assets.TryGetValue(type, out var asset) && type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
                Assets[type] = asset = (Object)Activator.CreateInstance(type, true);
            return asset;
        }
        if (type.IsClass && !type.IsAbstract && (type.IsSerializable || type.Assembly == typeof(Object).Assembly) && !(typeof(IEnumerable).IsAssignableFrom(type)) && type.GetConstructor(Type.EmptyTypes) != null)
        {
            var o = Activator.CreateInstance(type);
            if (depth < MaxDepth) Fill(o, owner, depth + 1);
            return o;
        }
        return null;
    }
}
