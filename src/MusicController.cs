using UnityEngine;

/// <summary>
/// Plays one looping theme at a time from Resources/music, at the music volume of the settings.
/// Themes whose name starts with "event" and "battle" belong to dialogs; the map themes are named
/// after the maps.
/// </summary>
public class MusicController : MonoBehaviour
{
    public static MusicController instance;

    private const float DecreasedVolume = 0.3f;
    private const float DecreasedTime = 5f;

    private AudioSource _source;
    private string _current = string.Empty;
    private float _decreasedUntil = -1f;

    private void Awake()
    {
        if (instance != null && instance != this)
        {
            Destroy(gameObject);
            return;
        }
        instance = this;
        DontDestroyOnLoad(gameObject);
        _source = GetComponent<AudioSource>() ?? gameObject.AddComponent<AudioSource>();
        _source.loop = true;
        _source.playOnAwake = false;
    }

    private void Update()
    {
        float volume = GlobalState.Instance.MusicVolume;
        _source.volume = Time.time < _decreasedUntil ? volume * DecreasedVolume : volume;
    }

    public string GetCurrentMusic()
    {
        return _current;
    }

    /// <summary>
    /// The theme that already plays goes on without a restart.
    /// </summary>
    public void SwitchMusic(string musicName)
    {
        if (musicName == _current)
            return;
        _current = musicName;
        _source.clip = Resources.Load<AudioClip>("music/" + musicName);
        _source.Play();
    }

    public void SwitchMusicToCurrentMap()
    {
        SwitchMusic(GameContext.Current.GetCurrentMapContext().Name);
    }

    public void SwitchMusicFromEventToBG()
    {
        if (_current.StartsWith("event") || _current == "battle")
            SwitchMusicToCurrentMap();
    }

    /// <summary>
    /// A won battle returns to the map theme; the other dialog sounds keep an event theme that
    /// already plays, or start one of the two event loops.
    /// </summary>
    public void SwitchMusicToEffect(EventSoundType soundType)
    {
        if (soundType == EventSoundType.BattleStart)
            SwitchMusic("battle");
        else if (soundType == EventSoundType.BattleWin)
            SwitchMusicToCurrentMap();
        else if (!_current.StartsWith("event"))
            SwitchMusic(Random.value > 0.5f ? "event_music_loop" : "event_music_loop2");
    }

    public void DecreaseVolumeDuringWonder()
    {
        _decreasedUntil = Time.time + DecreasedTime;
    }

    /// <summary>
    /// The menu theme starts over once the first logo has been shown.
    /// </summary>
    public void OnLogoShown()
    {
        _source.Stop();
        _source.Play();
    }
}
