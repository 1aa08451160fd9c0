/*
 * Each SpriteProvider caches the sprites it has loaded from one folder under Resources, and every
 * instance adds itself to a shared static list so InitAll can empty all caches at once. The static
 * classes below each hold providers for their folders and forward to Get, which loads on first
 * request and keeps the result until Init clears it. IconProvider.Init clears only the icons.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One set of the game's sprites: each is loaded by id from the set's folder under Resources and
/// kept until the set is initialized again. An empty id gives no sprite.
/// </summary>
public class SpriteProvider
{
    /// <summary>
    /// Entries are added in the constructor and never removed. A provider kept in a static field is
    /// made when its class is first initialized, so InitAll reaches only sets created by then; sets
    /// not yet made have nothing cached.
    /// </summary>
    private static readonly List<SpriteProvider> _all = new List<SpriteProvider>();
    private readonly string _folder;
    private readonly Dictionary<string, Sprite> _sprites = new Dictionary<string, Sprite>();

    public SpriteProvider(string folder)
    {
        _folder = folder;
        _all.Add(this);
    }

    public Sprite Get(string id)
    {
        Sprite sprite;
        // Checked before the lookup, so a null or empty id neither reaches the dictionary, which
        // rejects a null key, nor loads anything.
        if (string.IsNullOrEmpty(id))
            return null;
        // A stored null, from a failed load or a sprite Unity has destroyed, counts as missing, so
        // the load is tried again on each call.
        if (!_sprites.TryGetValue(id, out sprite) || sprite == null)
            _sprites[id] = sprite = Resources.Load<Sprite>(_folder + "/" + id);
        return sprite;
    }

    public void Init()
    {
        // Only empties the cache; the sprites are loaded again on their next request.
        _sprites.Clear();
    }

    public static void InitAll()
    {
        _all.ForEach(provider => provider.Init());
    }
}

public static class IconProvider
{
    private static readonly SpriteProvider _icons = new SpriteProvider("icons");
    public static Sprite GetIcon(string id) => _icons.Get(id);
    public static void Init() => _icons.Init();
}

/// <summary>
/// Button-like sets keep one folder per pointer state, so every state's sprite is named by the id.
/// </summary>
public static class BackgroundIconsProvider
{
    private static readonly SpriteProvider _regular = new SpriteProvider("background_icons/regular"),
        _mouseover = new SpriteProvider("background_icons/mouseover"),
        _mousedown = new SpriteProvider("background_icons/mousedown"),
        _disabled = new SpriteProvider("background_icons/disabled");
    public static Sprite GetRegular(string id) => _regular.Get(id);
    public static Sprite GetMouseover(string id) => _mouseover.Get(id);
    public static Sprite GetMousedown(string id) => _mousedown.Get(id);
    public static Sprite GetDisabled(string id) => _disabled.Get(id);
}

public static class ButtonProvider
{
    /// <summary>
    /// Buttons have no disabled folder, unlike the background icon sets, so only three states exist
    /// here.
    /// </summary>
    private static readonly SpriteProvider _regular = new SpriteProvider("buttons/regular"),
        _mouseover = new SpriteProvider("buttons/mouseover"),
        _mousedown = new SpriteProvider("buttons/mousedown");
    public static Sprite GetRegular(string id) => _regular.Get(id);
    public static Sprite GetMouseover(string id) => _mouseover.Get(id);
    public static Sprite GetMousedown(string id) => _mousedown.Get(id);
}

public static class BackgroundProvider
{
    private static readonly SpriteProvider _sprites = new SpriteProvider("backgrounds");
    public static Sprite GetIcon(string id) => _sprites.Get(id);
}

public static class CalsatroProvider
{
    private static readonly SpriteProvider _sprites = new SpriteProvider("calsatro");
    public static Sprite GetIcon(string id) => _sprites.Get(id);
}

public static class TechCalsatroProvider
{
    private static readonly SpriteProvider _sprites = new SpriteProvider("tech_calsatro");
    public static Sprite GetIcon(string id) => _sprites.Get(id);
}

public static class ConceptProvider
{
    private static readonly SpriteProvider _sprites = new SpriteProvider("concepts");
    public static Sprite GetIcon(string id) => _sprites.Get(id);
}

public static class CultIconProvider
{
    private static readonly SpriteProvider _sprites = new SpriteProvider("cults");
    public static Sprite GetIcon(string id) => _sprites.Get(id);
}

public static class TextIconProvider
{
    private static readonly SpriteProvider _sprites = new SpriteProvider("text_icons");
    public static Sprite GetIcon(string id) => _sprites.Get(id);
}

public static class FullScreenProvider
{
    private static readonly SpriteProvider _sprites = new SpriteProvider("fullscreen");
    public static Sprite GetSprite(string id) => _sprites.Get(id);
}

public static class WorkerBackgroundProvider
{
    private static readonly SpriteProvider _sprites = new SpriteProvider("worker_backgrounds");
    public static Sprite GetSprite(string id) => _sprites.Get(id);
}

public static class LogoProvider
{
    private static readonly SpriteProvider _sprites = new SpriteProvider("logos");
    public static Sprite Get(string id) => _sprites.Get(id);
}

public static class AchievementIconsProvider
{
    private static readonly SpriteProvider _sprites = new SpriteProvider("achievements");
    public static Sprite Get(string id) => _sprites.Get(id);
}
