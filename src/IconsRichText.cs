/*
 * Renders text in which <icon=name/> tags become sprites laid over the text. ProcessIconsTag maps
 * named colors to hex values and swaps each tag for a transparent placeholder. It also records the
 * placeholder's string index and takes an Image from a static pool shared by all instances, with
 * its sprite from TextIconProvider. Adding any icon marks the component dirty. Update then sizes
 * the icons to the first text line via AddIcons and, after the frame ends, UpdatePositions moves
 * each icon onto its placeholder's generated character and activates it. Icons go back to the pool
 * whenever the text is processed again.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class IconsRichText : MonoBehaviour
{
    private const string TAG_OPEN = "<icon=";
    private const string TAG_CLOSE = "/>";
    private const string COLOR_TAG_OPEN = "<color=";
    private const string COLOR_TAG_CLOSE = ">";
    private const string ICON_REPLACE_STRING_BEGIN = "<color=#ffffff00>";
    private const string ICON_REPLACE_STRING = "<color=#ffffff00>.W</color>";

    /// <summary>
    /// Shared by every instance: released Images are pushed here, and GetIcon reuses them before
    /// making any new prefab instance.
    /// </summary>
    public static Stack<Image> IconsPool = new Stack<Image>();

    public Text textField;

    [TextArea(3, 10)]
    [SerializeField]
    protected string m_text;

    /// <summary>
    /// Stays true while icons still need sizing and placement; when AddIcons returns false it stays
    /// set, so Update retries on the next frame.
    /// </summary>
    private bool _dirty;

    /// <summary>
    /// Parallel to icons: entry i is the index in textField.text of the placeholder's first visible
    /// character for icon i.
    /// </summary>
    private List<int> positions = new List<int>();

    public List<Image> icons = new List<Image>();

    private static Transform _iconsPoolRoot;

    private static GameObject _iconPrefab;
    private static Transform IconsPoolRoot
    {
        get
        {
            if (_iconsPoolRoot == null)
            {
                // Created once, on first use, as a scene root that holds pooled icons.
                _iconsPoolRoot = new GameObject("TextIconsPool").transform;
            }

            return _iconsPoolRoot;
        }
    }

    private static GameObject GetIconPrefab()
    {
        if (_iconPrefab == null)
        {
            // Loaded once from Resources and reused for every new icon.
            _iconPrefab = Resources.Load<GameObject>("TextIcon");
        }

        return _iconPrefab;
    }

    public string text
    {
        get { return m_text; }
        set
        {
            // Setting the text reprocesses the tags at once, which releases the old icons and
            // replaces the text field contents.
            m_text = value;
            ProcessIconsTag();
        }
    }
    private Transform _transform;

    private void Start()
    {
        if (textField == null)
        {
            textField = GetComponent<Text>();
        }

        ProcessIconsTag();
    }

    private void Update()
    {
        if (_dirty)
        {
            // Tags are processed again before sizing, which releases and refetches the icons. That
            // call sets _dirty to true, and the next line then overrides it.
            ProcessIconsTag();
            _dirty = !AddIcons();
            // Positions are read after the frame ends, when the text field has laid out the new
            // text.
            StartCoroutine(FixPos());
        }
    }

    private IEnumerator FixPos()
    {
        yield return new WaitForEndOfFrame();
        UpdatePositions();
    }

    private string ReplaceColors(string result)
    {
        result = ChangeColor(result, "green", "#00ff00ff");
        result = ChangeColor(result, "red", "#ff3f3fff");
        result = ChangeColor(result, "blue", "#60b0f4ff");
        result = ChangeColor(result, "gray", "#bebebeff");
        result = ChangeColor(result, "purple", "#FF00E3FF");
        result = ChangeColor(result, "magenta", "#ee72ffFF");
        result = ChangeColor(result, "cyan", "#41ccccFF");
        return result;
    }

    private string ChangeColor(string s, string old_color, string new_color)
    {
        // Only the exact form <color=name> is matched; any other spelling is left as written.
        return s.Replace(string.Format("<color={0}>", old_color), string.Format("<color={0}>", new_color));
    }

    private void ProcessIconsTag()
    {
        if (string.IsNullOrEmpty(text))
        {
            ReleaseIcons();
            positions.Clear();
            if (textField != null)
            {
                textField.text = string.Empty;
            }
            return;
        }

        if (_transform == null)
        {
            _transform = GetComponent<Transform>();
        }

        ReleaseIcons();

        positions.Clear();

        // Replace named colors such as <color=green> with hex values
        var result = ReplaceColors(text);

        var tagOpenIndex = result.IndexOf(TAG_OPEN);

        // Find <icon=icon_name/>
        while (tagOpenIndex >= 0)
        {
            var imageNameStart = tagOpenIndex + TAG_OPEN.Length;

            var tagCloseIndex = result.IndexOf(TAG_CLOSE);

            var imageNameLength = tagCloseIndex - imageNameStart;

            if (imageNameLength < 0) // Possible looping
            {
                break;
            }

            // For "Get <icon=coin/> now", tagOpenIndex is 4, the name starts at 10 and the first
            // /> is at 14, so the name is coin (length 4). The space at 3 moves replaceStart to 3,
            // 13 characters are removed, the placeholder is inserted, and positions gets 3 + 17 =
            // 20, the index of the placeholder's dot.
            var replaceStart = tagOpenIndex;

            // A single space before the tag is removed together with it, so the placeholder takes
            // its place.
            if (replaceStart - 1 >= 0 && result[replaceStart - 1] == ' ')
            {
                replaceStart--;
            }

            var icon_name = result.Substring(imageNameStart, imageNameLength);

            // Replace <icon=icon_name/> with an invisible placeholder
            result = result
                .Remove(replaceStart, tagCloseIndex + TAG_CLOSE.Length - replaceStart)
                .Insert(replaceStart, ICON_REPLACE_STRING);

            positions.Add(replaceStart + ICON_REPLACE_STRING_BEGIN.Length);

            var icon = GetIcon();

            icon.sprite = TextIconProvider.GetIcon(icon_name);

            icons.Add(icon);

            // Searching again from the start works because each pass has removed the tag it just
            // handled.
            tagOpenIndex = result.IndexOf(TAG_OPEN);

            _dirty = true;
        }

        textField.text = result;
    }

    private Image GetIcon()
    {
        Image image;

        // Pooled Images are reused first. An empty pool, or a popped Image reported as destroyed,
        // leads to a new prefab instance.
        if (IconsPool.Count > 0)
        {
            image = IconsPool.Pop();

            // Если уничтожили объект без вызова GameObject.Destroy
            if (image.IsDestroyed())
            {
                var go = Instantiate(GetIconPrefab());

                image = go.GetComponent<Image>();
            }
        }
        else
        {
            var go = Instantiate(GetIconPrefab());

            image = go.GetComponent<Image>();
        }

        // The pivot is near the right edge and at the top, so the position set by UpdatePositions
        // marks roughly the icon's top-right corner.
        image.GetComponent<RectTransform>().pivot = new Vector2(0.9f, 1);

        var iconTransform = image.transform;

        iconTransform.SetParent(_transform);

        iconTransform.localScale = Vector3.one;

        // The icon is parked at a fixed world position until UpdatePositions moves it.
        iconTransform.position = new Vector3(-50, -50);

        iconTransform.localRotation = Quaternion.identity;

        // Icons do not take pointer raycasts, so they never block the text or other UI.
        image.raycastTarget = false;

        var color = image.color;

        // Alpha is reset to 1, whatever it was when the Image was pooled.
        color.a = 1f;

        image.color = color;

        return image;
    }

    private void ReleaseIcons()
    {
        // Listed icons are released back to front: deactivated, moved under the pool root and
        // pushed onto the shared pool.
        for (var i = icons.Count - 1; i >= 0; --i)
        {
            var image = icons[i];

            image.gameObject.SetActive(false);

            image.transform.SetParent(IconsPoolRoot);

            IconsPool.Push(image);
        }

        // Every remaining child of this object is also deactivated and moved to the pool root, and
        // those carrying an Image are pooled. Listed icons were already moved out above, so they
        // are not pushed twice.
        for (var i = transform.childCount - 1; i >= 0; --i)
        {
            var child = transform.GetChild(i);
            child.gameObject.SetActive(false);
            child.transform.SetParent(IconsPoolRoot);

            var image = child.GetComponent<Image>();
            if (image != null)
            {
                IconsPool.Push(image);
            }
        }

        icons.Clear();
    }

    /// <returns>whether the text had lines to size the icons by</returns>
    private bool AddIcons()
    {
        // The layout generator is filled with the current text at the rect's size, so line metrics
        // exist before the text field's own layout pass.
        textField.cachedTextGeneratorForLayout.Populate(textField.text,
            textField.GetGenerationSettings(textField.rectTransform.sizeDelta));

        // Converts generator pixels to local units.
        var scaleFactor = 1f / textField.pixelsPerUnit;

        if (textField.cachedTextGeneratorForLayout.lines.Count == 0)
        {
            return false;
        }

        var height = textField.cachedTextGeneratorForLayout.lines[0].height * scaleFactor;

        for (var i = 0; i < icons.Count; ++i)
        {
            var image = icons[i];
            image.GetComponent<RectTransform>().sizeDelta = new Vector2(height, height);
        }

        return true;
    }

    private void UpdatePositions()
    {
        // No lines means AddIcons has not yet managed to generate the text, so nothing is placed.
        if (textField.cachedTextGeneratorForLayout.lines.Count == 0)
        {
            return;
        }

        textField.cachedTextGeneratorForLayout.Populate(textField.text,
            textField.GetGenerationSettings(textField.rectTransform.sizeDelta));

        var scaleFactor = 1f / textField.pixelsPerUnit;

        for (var i = 0; i < positions.Count; ++i)
        {
            var index = positions[i];

            var image = icons[i];

            // Placement stops at the first placeholder whose following character was not
            // generated. That icon and all later ones stay where GetIcon left them.
            if (textField.cachedTextGeneratorForLayout.characters.Count <= index + 1)
            {
                return;
            }

            // index + 1 is the placeholder's W; the icon goes at its right edge (cursor x plus
            // character width), scaled to local units.
            var cursorPos = textField.cachedTextGeneratorForLayout.characters[index + 1].cursorPos;
            var charWidth = textField.cachedTextGeneratorForLayout.characters[index + 1].charWidth;

            image.transform.localPosition = new Vector3(cursorPos.x + charWidth, cursorPos.y) * scaleFactor;

            image.gameObject.SetActive(true);
        }
    }
}
