/// <summary>
/// Turns game event categories into sound clip names and passes them to the shared SoundController,
/// optionally also asking the MusicController to change the music for that event. Play and
/// PlayImmediately forward a clip name directly to SoundController. PlayInQueue resolves an
/// EventSoundType to a clip, usually drawn at random from one of the name pools, and routes it
/// through PlayImmediately. Battle and general event types can also switch the music. Task types
/// only play a clip.
/// </summary>
public class SoundSystem
{
					/// <summary>
					/// Clip pools per event category, each sampled with RandomElement; the neutral
					/// and popup pools hold a single name each.
					/// </summary>
					private readonly string[] _positiveSounds = {"event_positive", "event_positive_1", "event_positive_2"};
	private readonly string[] _negativeSounds = {"event_negative", "event_negative_1", "event_negative_2"};
	private readonly string[] _neutralSounds = {"event_neutral"};
	private readonly string[] _popupSounds = {"event_popup"};
	/// <summary>
	/// Used only by TaskPositive and TaskNegative, the two types that never switch music.
	/// </summary>
	private readonly string[] _taskPositiveSounds = new string[] { "task_positive_1", "task_positive_2" };
	private readonly string[] _taskNegativeSounds = new string[] { "task_negative_1", "task_negative_2" };

	public void Play (string name)
    {
        SoundController.Instance.Play(name);
    }

    /// <summary>
    /// stopCurrent defaults to true here, but PlayInQueue passes its own forceStart, which defaults
    /// to false.
    /// </summary>
    public void PlayImmediately (string name, bool stopCurrent = true)
    {
        SoundController.Instance.PlayImmediately(name, stopCurrent);
    }

    /// <summary>
    /// Each branch picks a random clip from its pool, so repeated events do not always sound the
    /// same. forceStart restarts a clip that is already playing; without it such a clip is not
    /// played again. A type with no branch plays nothing.
    /// </summary>
    public void PlayInQueue(EventSoundType soundType, bool switchMusic = true, bool forceStart = false)
    {
        // Separate ifs rather than else-if; each compares against a different enum member, so a
        // given call enters one branch at most.
        if (soundType == EventSoundType.Positive)
        {
            PlayImmediately(_positiveSounds.RandomElement(), forceStart);
            if (switchMusic)
            {
                MusicController.instance.SwitchMusicToEffect(soundType);
            }
        }

        if (soundType == EventSoundType.Negative)
        {
            PlayImmediately(_negativeSounds.RandomElement(), forceStart);
            if (switchMusic)
            {
                MusicController.instance.SwitchMusicToEffect(soundType);
            }
        }

        if (soundType == EventSoundType.Neutral)
        {
            PlayImmediately(_neutralSounds.RandomElement(), forceStart);
            if (switchMusic)
            {
                MusicController.instance.SwitchMusicToEffect(soundType);
            }
        }

        if (soundType == EventSoundType.Popup)
        {
            PlayImmediately(_popupSounds.RandomElement(), forceStart);
            if (switchMusic)
            {
                MusicController.instance.SwitchMusicToEffect(soundType);
            }
        }

        if (soundType == EventSoundType.BattleWin)
        {
            // BattleWin plays a fixed clip name instead of drawing from a pool.
            PlayImmediately("battle_win", forceStart);
            if (switchMusic)
            {
                MusicController.instance.SwitchMusicToEffect(soundType);
            }
        }

        if (soundType == EventSoundType.BattleStart)
        {
            // BattleStart draws from the popup pool, so it sounds like Popup, but the music switch
            // still receives BattleStart.
            PlayImmediately(_popupSounds.RandomElement(), forceStart);
            if (switchMusic)
            {
                MusicController.instance.SwitchMusicToEffect(soundType);
            }
        }

        if (soundType == EventSoundType.TaskPositive)
        {
            // No music switch in the task branches, so switchMusic has no effect for these types.
            PlayImmediately(_taskPositiveSounds.RandomElement(), forceStart);
        }

        if (soundType == EventSoundType.TaskNegative)
        {
            PlayImmediately(_taskNegativeSounds.RandomElement(), forceStart);
        }
    }
}
