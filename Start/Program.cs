using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Plays Unity's part: loads the first scene, "main", and runs the frame loop until Application.Quit.
/// A console device stands in for mouse and keyboard: one command per line from standard input.
/// </summary>
public static class Program
{
    const int FramesPerCommand = 5, FrameLimit = 10000;
    const string Help = "commands: screen | click PATH | point PATH | key NAME | hold PATH N | drag FROM TO | set PATH VALUE | wait N | quit";

    public static void Main()
    {
        Scenes.Register();
        SceneManager.LoadScene("main");
        Frames(FramesPerCommand);
        Console.WriteLine(Help);
        string line;
        while (!EngineLoop.HasQuit && (line = Console.ReadLine()) != null)
        {
            if (Console.IsInputRedirected) Console.WriteLine("> " + line);
            try { Console.Write(Command(line.Trim())); }
            catch (Exception e) { if (e is ArgumentException || e is FormatException) Console.WriteLine(e.Message); else Debug.LogError(e); }
            Frames(FramesPerCommand);
        }
        Frames(FrameLimit);
    }

    static void Frames(int n)
    {
        for (int i = 0; i < n && !EngineLoop.HasQuit; i++) EngineLoop.RunFrame();
    }

    // Carries out one command; returns what it prints.
    static string Command(string line)
    {
        var words = line.Split(' ', 3, StringSplitOptions.RemoveEmptyEntries);
        string Arg(int i) => words.Length > i ? words[i] : throw new ArgumentException(Help);
        switch (words.FirstOrDefault())
        {
            case null: return "";
            case "screen": return Screen();
            case "click": return Click(Find(Arg(1)));
            case "point": ExecuteEvents.Execute(Find(Arg(1)), new PointerEventData(EventSystem.current), ExecuteEvents.pointerEnterHandler); return "";
            case "key":
                var key = Enum.Parse<KeyCode>(Arg(1), true);
                Input.SetKey(key, true);
                EngineLoop.RunFrame();
                Input.SetKey(key, false);
                return "";
            case "hold": return Hold(Find(Arg(1)), int.Parse(Arg(2)));
            case "drag": return Drag(Find(Arg(1)), Find(Arg(2)));
            case "wait": Frames(int.Parse(Arg(1))); return "";
            case "set": return Set(Find(Arg(1)), words.Length > 2 ? words[2] : "");
            case "quit": Application.Quit(); return "";
            default: return Help + "\n";
        }
    }

    // A click, where the object is seen, goes as in Unity to the nearest object up from the one pointed at
    // that handles it; an exception of a handler is logged.
    static string Click(GameObject go)
    {
        if (Covered(go) is string cover) return cover;
        Input.mousePosition = ScreenPoint(go);
        var click = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
        try
        {
            for (var t = go.transform; t != null; t = t.parent)
                if (ExecuteEvents.Execute(t.gameObject, click, ExecuteEvents.pointerClickHandler)) return "";
        }
        catch (Exception e) { Debug.LogError(e); return ""; }
        return "nothing to click there\n";
    }

    // A long press: the pointer goes down on the object, stays N frames, and comes up.
    static string Hold(GameObject go, int frames)
    {
        if (Covered(go) is string cover) return cover;
        var e = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
        ExecuteEvents.Execute(go, e, ExecuteEvents.pointerDownHandler);
        Frames(frames);
        ExecuteEvents.Execute(go, e, ExecuteEvents.pointerUpHandler);
        return "";
    }

    // A mouse drag: the button goes down over FROM (its pointer-down handler and OnMouseDown), the pointer moves
    // to where TO is seen, and the button comes up there (pointer-up and OnMouseUp go to FROM, as in Unity).
    public static string Drag(GameObject from, GameObject to)
    {
        if (Covered(from) is string cover) return cover;
        var e = new PointerEventData(EventSystem.current) { button = PointerEventData.InputButton.Left };
        Input.mousePosition = ScreenPoint(from);
        Input.SetMouseButton(0, true);
        for (var t = from.transform; t != null && !ExecuteEvents.Execute(t.gameObject, e, ExecuteEvents.pointerDownHandler); t = t.parent) { }
        Message(from, "OnMouseDown");
        Frames(1);
        Input.mousePosition = ScreenPoint(to);
        Frames(1);
        Input.SetMouseButton(0, false);
        ExecuteEvents.Execute(from, e, ExecuteEvents.pointerUpHandler);
        Message(from, "OnMouseUp");
        return "";
    }

    // As Unity's raycast finds it: a raycast target of a shown canvas, drawn above the object and outside it, that fills the
    // screen (a root canvas's own graphic, or one stretched over what fills it) takes the pointer instead of the object.
    static string Covered(GameObject go)
    {
        var order = DrawOrder(go.transform).ToList();
        var cover = Object.FindObjectsOfType<Graphic>().FirstOrDefault(g => g.raycastTarget && g.IsActive() && FillsTheScreen(g.transform)
            && Ancestors(g.transform).All(t => t.GetComponent<Canvas>()?.enabled != false && t != go.transform)
            && DrawOrder(g.transform).Zip(order, (a, b) => a.CompareTo(b)).FirstOrDefault(c => c != 0) > 0);
        return cover == null ? null : "covered by " + Path(cover.transform) + "\n";
    }

    static bool FillsTheScreen(Transform t) => t.GetComponent<Canvas>() != null && Ancestors(t.parent).All(a => a.GetComponent<Canvas>() == null)
        || t is RectTransform r && r.anchorMin == Vector2.zero && r.anchorMax == new Vector2(1, 1) && t.parent != null && FillsTheScreen(t.parent);

    // The order in which things are drawn: by the sortingOrder of the canvas that sorts them (its own when it overrides, else
    // its root's), world-space canvases (those seen through a camera, as a cell's) and objects with no canvas first, then in
    // hierarchy order.
    static IEnumerable<int> DrawOrder(Transform t)
    {
        var canvases = Ancestors(t).Select(a => a.GetComponent<Canvas>()).Where(c => c != null).ToList();
        var sorting = canvases.FirstOrDefault(c => c.overrideSorting) ?? canvases.LastOrDefault();
        var roots = Active().Where(r => r.parent == null).ToList();
        return Ancestors(t).Reverse().Select(a => a.parent == null ? roots.IndexOf(a) : a.GetSiblingIndex())
            .Prepend(sorting == null || WorldCamera(t) != null ? int.MinValue : sorting.sortingOrder);
    }

    static IEnumerable<Transform> Ancestors(Transform t)
    {
        for (; t != null; t = t.parent) yield return t;
    }

    static void Message(GameObject go, string name)
    {
        foreach (var b in go.GetComponents<MonoBehaviour>())
            b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes)?.Invoke(b, null);
    }

    // Where the object is seen: through the camera of the nearest world-space canvas around it (the cards and
    // icons of a cell share one), else at its position on a screen-space canvas.
    static Vector3 ScreenPoint(GameObject go) => WorldCamera(go.transform) is Camera c ? c.WorldToScreenPoint(go.transform.position) : go.transform.position;

    static Camera WorldCamera(Transform t) =>
        Ancestors(t).Select(a => a.GetComponentsInChildren<Canvas>(true).FirstOrDefault(c => c.worldCamera != null)).FirstOrDefault(c => c != null)?.worldCamera;

    static string Set(GameObject go, string value)
    {
        if (go.GetComponent<InputField>() is InputField f) f.text = value;
        else if (go.GetComponent<Slider>() is Slider s) s.value = float.Parse(value, CultureInfo.InvariantCulture);
        else if (go.GetComponent<Dropdown>() is Dropdown d) d.value = int.Parse(value);
        else if (go.GetComponent<Toggle>() is Toggle t) t.isOn = bool.Parse(value);
        else return "no input field, slider, dropdown or toggle there\n";
        return "";
    }

    // An object's name, with its index among active siblings of the same name when there are several.
    static string Name(Transform t)
    {
        if (t.parent == null) return t.name;
        var same = t.parent.Cast<Transform>().Where(s => s.gameObject.activeSelf && s.name == t.name).ToList();
        return same.Count > 1 ? t.name + "[" + same.IndexOf(t) + "]" : t.name;
    }

    static string Path(Transform t) => t.parent == null ? Name(t) : Path(t.parent) + "/" + Name(t);

    static IEnumerable<Transform> Active() =>
        Object.FindObjectsOfType<Transform>().Where(t => t.gameObject.activeInHierarchy);

    // The active object whose path ends with the one given, a control if there is one.
    static GameObject Find(string path) => Active().Where(t => ("/" + Path(t)).EndsWith("/" + path.TrimStart('/')))
        .OrderBy(t => t.GetComponent<IPointerClickHandler>() == null && t.GetComponent<Selectable>() == null).FirstOrDefault()?.gameObject
        ?? throw new ArgumentException("no active object " + path);

    // The screen in words: the active controls and texts under the canvases, one per line.
    static string Screen()
    {
        var lines = new List<string>();
        void Walk(Transform t)
        {
            var go = t.gameObject;
            if (!go.activeInHierarchy || go.GetComponent<Canvas>() is Canvas cv && !cv.enabled || go.GetComponent<CanvasGroup>() is CanvasGroup cg && cg.alpha == 0) return;
            string kind = go.GetComponent<Button>() is Button b ? (b.interactable ? "[button]" : "[button, locked]")
                : go.GetComponent<Toggle>() is Toggle tg ? "[toggle " + (tg.isOn ? "on]" : "off]")
                : go.GetComponent<Slider>() is Slider s ? "[slider " + s.value.ToString("0.##", CultureInfo.InvariantCulture) + "]"
                : go.GetComponent<InputField>() is InputField f ? "[input \"" + f.text + "\"]"
                : go.GetComponent<Dropdown>() is Dropdown d ? "[dropdown " + d.value + "]"
                : go.GetComponent<IPointerClickHandler>() != null ? "[clickable]" : null;
            var texts = (kind == null ? go.GetComponents<Text>() : go.GetComponentsInChildren<Text>())
                .Select(x => x.text.Replace("\n", " / ").Trim()).Where(x => x != "").ToList();
            if (kind != null || texts.Count > 0)
            {
                var text = string.Join(" | ", texts);
                lines.Add(Path(t) + (kind == null ? "" : " " + kind) + (text == "" ? "" : " \"" + (text.Length > 120 ? text[..117] + "..." : text) + "\""));
            }
            foreach (Transform c in t) if (kind == null || c.GetComponentInChildren<Button>() != null) Walk(c); // controls in a control too
        }
        foreach (var canvas in Object.FindObjectsOfType<Canvas>().Where(c => c.transform.parent?.GetComponentInParent<Canvas>() == null))
            Walk(canvas.transform);
        return string.Join("\n", lines) + "\n";
    }
}
