using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Runs coroutines for objects that cannot run their own: plain classes, and objects that are
/// inactive or about to be. Created on first use and kept across scenes.
/// </summary>
public class CoroutineHelper : MonoBehaviour
{
    private static CoroutineHelper _instance;

    public static CoroutineHelper Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = new GameObject("CoroutineHelper").AddComponent<CoroutineHelper>();
            }
            return _instance;
        }
    }

    private void Awake()
    {
        if (_instance != null && _instance != this)
        {
            Destroy(gameObject);
            return;
        }
        _instance = this;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// The routine stops once owner is destroyed, but goes on while owner is inactive.
    /// </summary>
    public Coroutine StartCoroutineForNotActive(GameObject owner, IEnumerator routine)
    {
        return StartCoroutine(WhileAlive(owner, routine));
    }

    public Coroutine StartWithDelay(Action action, float delay)
    {
        return StartCoroutine(Delayed(action, delay));
    }

    private static IEnumerator WhileAlive(GameObject owner, IEnumerator routine)
    {
        while (owner != null && routine.MoveNext())
        {
            yield return routine.Current;
        }
    }

    private static IEnumerator Delayed(Action action, float delay)
    {
        yield return new WaitForSeconds(delay);
        action();
    }
}
