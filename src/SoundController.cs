/*
 * Plays UI clicks, one-off effects, a looping battle track and a fading background track, all
 * loaded from the Resources "sounds" folder, through one persistent instance reached via Instance.
 * Every frame, Update copies the global sound volume into each source and drives background
 * changes. PlayBackground either starts a fade-out/fade-in coroutine or parks the request in
 * _pendingBackground until the one-second bgChangeDelay runs out. Effects that overlap on
 * effectSource spill onto extra sources, which are created on demand and reused once idle. Battle
 * music loops in a coroutine until StopBattle clears the flag.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundController : MonoBehaviour {
	/// <summary>
	/// Volume units per second for background fades; at 0.8, a fade from 0.6 down to zero takes
	/// 0.75 s.
	/// </summary>
	public float FadeSpeed = 0.8f;

	[SerializeField]
	private AudioSource buttonSource;
	[SerializeField]
	private AudioSource effectSource;
	[SerializeField]
	private AudioSource backgroundSound;
	private AudioSource battleSource;

	/// <summary>
	/// Extra effect sources added to this object when effectSource is busy; they are reused when
	/// not playing and never removed here.
	/// </summary>
	private List<AudioSource> tmpSources;

	private float SoundVolume;
    private string _backgroundClipName = string.Empty;
	private string _currentBattleSound;

	public static SoundController Instance;

    AudioClip _btnClick;

	/// <summary>
	/// The background plays at 60% of the sound volume, so a volume of 0.5 gives a background of
	/// 0.3.
	/// </summary>
	const float BGSoundModifier = 0.6f;

	bool battle;

	/// <summary>
	/// The first instance is kept; any later duplicate destroys itself before it can take over
	/// Instance.
	/// </summary>
	private void Awake() {
		if (Instance != null) {
			StopAllCoroutines();
			GameObject.Destroy(gameObject);
			return;
		}
		Instance = this;
		GameObject.DontDestroyOnLoad(gameObject);
	}

	private void Start()
	{
		tmpSources = new List<AudioSource>();
		// Created here rather than serialized, so Update and Battle rely on Start having run
		// first.
		battleSource = gameObject.AddComponent<AudioSource>();
		battleSource.playOnAwake = false;
		battleSource.loop = false;

	    _btnClick = Resources.Load<AudioClip>(string.Format("sounds/ui_main_click"));
	}

    private float bgChangeDelay;
    private string _pendingBackground;
    private void Update()
	{
        // Read every frame so settings changes apply without notifying this class; the background
        // volume is set only outside a changeover, so it doesn't fight the fade.
        SoundVolume = GlobalState.Instance.SoundsVolume;
        buttonSource.volume = SoundVolume;
        effectSource.volume = SoundVolume;
		battleSource.volume = SoundVolume;

        // Counts down the window set by BackgroundCoroutine; requests made inside it wait in
        // _pendingBackground, and only the latest one is kept.
        bgChangeDelay -= Time.deltaTime;

        if (bgChangeDelay < 0f && _pendingBackground != null)
        {
            // Cleared before replaying so the same request is not started again on a later frame.
            var next = _pendingBackground;
            _pendingBackground = null;
            PlayBackground(next);
        }

        if (bgChangeDelay < 0f)
        {
            backgroundSound.volume = SoundVolume * BGSoundModifier;
        }

	}

    /// <summary>
    /// Ignored while a battle runs, so the first call's track holds until StopBattle; an army above
    /// 100 gets Battle5, and 100 or less gets Battle6.
    /// </summary>
    public void PlayBattleSounds(float playerArmy)
	{
		if (battle) return;
		_currentBattleSound = playerArmy > 100 ? "Battle5" : "Battle6";
        battle = true;
		StartCoroutine(Battle());
	}

	public void StopBattle() {
		battle = false;
	}

	/// <summary>
	/// Reloads and restarts the clip whenever it finishes, giving a loop; the flag is checked each
	/// frame, so StopBattle stops the source within a frame.
	/// </summary>
	IEnumerator Battle()
	{
		battleSource.volume = SoundVolume;
		while (battle) {
			yield return null;
			if (! battleSource.isPlaying) {
				var clip = Resources.Load<AudioClip>(string.Format("sounds/battle/{0}", _currentBattleSound));
				battleSource.clip = clip;
				battleSource.Play();
				yield return null;
			}
		}
		battleSource.Stop();
	}

    /// <summary>
    /// Hands EffectQueue a factory for the coroutine instead of playing at once.
    /// </summary>
    public void Play(string sound)
    {
        EffectQueue.Add(() => PlayCoroutine(sound));
    }

    /// <summary>
    /// Plays on effectSource when it is idle, otherwise on an idle or newly added temporary source;
    /// a sound already playing is not started twice, unless stopCurrent stops it on effectSource so
    /// it restarts there.
    /// </summary>
    public void PlayImmediately(string sound, bool stopCurrent = false)
    {
        var clip = Resources.Load<AudioClip>(string.Format("sounds/{0}", sound));

        var source = effectSource;
        if (effectSource.isPlaying && effectSource.clip.name == sound && stopCurrent)
        {
            effectSource.Stop();
        }

        if (effectSource.isPlaying)
        {
            if (effectSource.clip.name == sound)
            {
                return;
            }
            // A temporary source already playing the same sound also blocks playback, so repeated
            // calls don't stack copies.
            if (tmpSources.Find(s => s.isPlaying && s.clip.name == sound) != null)
            {
                return;
            }

            var tmp = tmpSources.Find(s => !s.isPlaying);
            if (tmp == null) {
                tmp = gameObject.AddComponent<AudioSource>();
                tmp.playOnAwake = false;
                tmp.loop = false;
                tmpSources.Add(tmp);
            }
            source = tmp;
        }
        source.volume = GlobalState.Instance.SoundsVolume;
        source.clip = clip;
        source.Play();
    }

    string ModifySoundName(string sound)
    {
        switch (sound)
        {
            case "event_positive": return "event_positive_2";
            case "event_negative": return "event_negative_2";
            case "event_complete": return "event_finished_2";
        }
        return sound;
    }

    IEnumerator PlayCoroutine(string sound)
    {
        PlayImmediately(sound);
        yield return null;
    }

    public void ButtonClick()
    {
        PlayButton(_btnClick);
    }

    public void PlayButton(AudioClip clip)
    {
        buttonSource.clip = clip;
        buttonSource.Play();
    }

    public void PlayBackground(string sound)
    {
        // Asking for the loaded track (compared case-insensitively) does nothing and drops any
        // queued change, which cancels a pending switch.
        if (backgroundSound.clip != null && _backgroundClipName.Equals(sound, StringComparison.OrdinalIgnoreCase))
        {
            _pendingBackground = null;
            return;
        }

        if (bgChangeDelay < 0f)
            StartCoroutine(BackgroundCoroutine(sound));
        else
            _pendingBackground = sound;
    }

    /// <summary>
    /// Sets the delay first so PlayBackground calls made during the fade are queued. It fades out
    /// at FadeSpeed, swaps the clip, then fades in up to SoundVolume times 0.6, which Update keeps
    /// current.
    /// </summary>
    IEnumerator BackgroundCoroutine(string sound)
    {
        bgChangeDelay = 1f;

        yield return null;

        if (backgroundSound.isPlaying)
            while (backgroundSound.volume > 0f)
            {
                backgroundSound.volume -= FadeSpeed * Time.deltaTime;
                yield return null;
            }

        backgroundSound.Stop();
        backgroundSound.clip = Resources.Load<AudioClip>("sounds/" + sound);
        _backgroundClipName = backgroundSound.clip.name;
        backgroundSound.Play();
        backgroundSound.volume = 0;

        while (backgroundSound.volume < (SoundVolume * BGSoundModifier))
        {
            backgroundSound.volume = Mathf.Min(SoundVolume * BGSoundModifier, backgroundSound.volume + FadeSpeed * Time.deltaTime);
            yield return null;
        }
        backgroundSound.volume = SoundVolume * BGSoundModifier;
    }
}
