/*
 * Finishes loading by turning on each listed controller, one per frame, while reporting progress
 * to the shared loader. When all are on, it waits for the loader object to go inactive and then
 * switches the music to the city track. Start takes the starting progress from the loader and
 * queues the coroutine on EffectQueue.
 */
using System;
using System.Collections;
using UnityEngine;

public class PostLoading : MonoBehaviour
{
    public LoaderController Loader { get { return LoaderController.Instance; } }
    
    public MonoBehaviour[] Controllers;

    private float progress;

    public event System.Action<float> OnProgress;

    void Start()
    {
        progress = LoaderController.sliderValue;

        Loader.SetProgress(progress);
        Loader.gameObject.SetActive(true);

        OnProgress += Loader.OnLoadProgress;

        EffectQueue.Add(Loading);
    }

    private IEnumerator Loading()
    {
        for(int i = 0; i < Controllers.Length; ++i)
        {
            Controllers[i].enabled = true;
            // Spreads the remaining share over the controllers. Starting at 0.6 with 4
            // controllers, the first step reports 0.6 + 0.25 * 0.4 = 0.7 and the last reports 1.0.
            var prog = (float)(i + 1) / (float)Controllers.Length;
            prog *= 1 - progress;
            OnProgress(progress + prog);
            yield return null;
        }
        var loader = Loader.gameObject;
        while(loader.activeSelf)
        {
            yield return null;
        }
        MusicController.instance.SwitchMusic("city");
    }
}
