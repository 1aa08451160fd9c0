/*
 * Queues achievement ids and shows them one by one in a fading panel, with the localized name in
 * yellow, the localized description and an icon from AchievementIconsProvider. ShowNotification
 * pushes onto a shared stack and starts Show only when no run is under way. Show drains the stack
 * newest first, fading each in, holding it and fading it out, then clears _inProgress so the next
 * call starts a new run.
 */
using System;
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AchievementNotification : MonoBehaviour
{
    public CanvasGroup CanvasGroup;
    public float FadeSpeed = 0.5f;
    public static AchievementNotification Instance;
    public Image Icon;
    
    private WaitForSeconds _showDelay = new WaitForSeconds(3);

    public Text text;
      
    /// <summary>
    /// Static, so every instance shares one queue, and as a stack it shows the most recently pushed
    /// id first.
    /// </summary>
    private static Stack<string> _achievements = new Stack<string>();

    private bool _inProgress;


    private void Awake()
    {
        Instance = this;
    }
    
    public void ShowNotification(string achievementId)
    {
        _achievements.Push(achievementId);
        if (_inProgress)
            return;

        _inProgress = true;

        StartCoroutine(Show());
    }

    private IEnumerator Show()
    {
        CanvasGroup.alpha = 0;
        // Count is checked again after each notification, so ids pushed during a fade are shown in
        // this same run.
        while (_achievements.Count > 0)
        {
            var achievement = _achievements.Pop();
            var name = string.Format("<color=yellow>{0}</color>", LocalizationManager.Get(string.Format("{0}_name", achievement.ToLower())));
            var desc = LocalizationManager.Get(string.Format("{0}_desc", achievement.ToLower()));

            text.text = String.Format("{0}\n{1}", name, desc);
            Icon.sprite = AchievementIconsProvider.Get(achievement);

            yield return Fade(0, 1);
            yield return _showDelay;
            yield return Fade(1, 0);
        }

        _inProgress = false;
    }

    private IEnumerator Fade(float from, float to)
    {
        float t = 0;
        while (t < 1)
        {
            CanvasGroup.alpha = Mathf.Lerp(from, to, t);
            yield return null;
            t += Time.deltaTime * FadeSpeed;
        }
        CanvasGroup.alpha = to;
    }
}
