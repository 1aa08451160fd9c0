/*
 * Fades a GameObject in and out by driving one alpha value: through a CanvasGroup when the object
 * has a RectTransform, or else by rewriting the color alpha of its own and its children's Text,
 * Image and SpriteRenderer components. FadeIn, FadeOut, Show and Hide each refresh the component
 * lists first, then set alpha and toggle the object's active state. The timed fades run as
 * coroutines hosted by CoroutineHelper, and the one stored handle lets a new fade stop the one
 * before it. FadeIn starts at alpha 0 and activates the object before fading, while FadeOut
 * deactivates it only once alpha reaches 0.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class FadeController : MonoBehaviour
{
    /// <summary>
    /// SetAlpha fetches the object's own Text, Image and SpriteRenderer lazily. The array fields
    /// hold the children found by GetAllComponents and start empty, so SetAlpha can loop over them
    /// before any scan.
    /// </summary>
    private Text text;
    private Text[] labels = { };
    private Image image;
    private Image[] images = { };
    private SpriteRenderer sprite;
    private SpriteRenderer[] sprites = { };
  
    private Coroutine _fadeCoroutine;

    private bool _canvasElement;

    private CanvasGroup _canvasGroup;

    private void Awake()
    {
        // Any object with a RectTransform gets a CanvasGroup here, so one alpha value fades its
        // whole UI subtree.
        _canvasElement = GetComponent<RectTransform>() != null;
        if (_canvasElement && _canvasGroup == null)
        {
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
        }
    }

    private void GetAllComponents()
    {
        // Canvas elements skip the scan, since the CanvasGroup already covers their children.
        if (_canvasElement)
            return;
        _canvasElement = GetComponent<RectTransform>() != null;
        if (_canvasElement && _canvasGroup == null)
        {
            _canvasGroup = gameObject.AddComponent<CanvasGroup>();
            return;
        }
        // Inactive children are included because FadeIn scans before it activates the object. The
        // arrays are rebuilt on every call, so children added later are picked up.
        labels = GetComponentsInChildren<Text>(true);
        images = GetComponentsInChildren<Image>(true);
        sprites = GetComponentsInChildren<SpriteRenderer>(true);
    }

    public void FadeIn(float duration = 1f, Action callback = null)
    {
        GetAllComponents();
        // Alpha goes to 0 before activation so the object never shows a frame at full opacity.
        SetAlpha(0f);
        SetActive(true);
        if (_fadeCoroutine != null)
        {
            CoroutineHelper.Instance.StopCoroutine(_fadeCoroutine);
        }
        _fadeCoroutine = CoroutineHelper.Instance.StartCoroutineForNotActive(gameObject, FadeInCoroutine(duration, callback));
    }

    protected IEnumerator FadeInCoroutine(float fade_duration, Action callback = null)
    {
        // This only logs; the fade still runs.
        if (!gameObject.activeSelf)
        {
            Debug.LogError("Fader. FadeIn on non-active object");
        }

        float remains = fade_duration;

        // With a duration of 1 and 0.25 s frames, remains goes 0.75, 0.5, 0.25, 0 and alpha goes
        // 0.25, 0.5, 0.75, 1. A last step that overshoots below zero gives alpha above 1, which
        // SetAlpha clamps. A duration of 0 skips the loop entirely.
        while (remains > 0f)
        {
            remains -= Time.deltaTime;
            SetAlpha(1f - remains / fade_duration);
            yield return null;
        }
        // The callback runs only if the coroutine finishes; a fade stopped by a newer FadeIn or
        // FadeOut never invokes it.
        if (callback != null)
            callback();

    }

    public void FadeOut(float duration = 1f)
    {
        GetAllComponents();
        // A running fade is stopped so two coroutines do not fight over alpha.
        if (_fadeCoroutine != null)
        {
            CoroutineHelper.Instance.StopCoroutine(_fadeCoroutine);
        }
        // For an inactive object Hide returns at once, so neither alpha nor active state changes.
        if (gameObject.activeSelf)
        {
            // A fade out replaces the stored handle of the fade it has just stopped.
            _fadeCoroutine = CoroutineHelper.Instance.StartCoroutine(FadeOutCoroutine(duration));
        }
        else
        {
            Hide();
        }
    }

    private IEnumerator FadeOutCoroutine(float fade_duration)
    {
        float remains = fade_duration;
        while (remains > 0f)
        {
            remains -= Time.deltaTime;
            SetAlpha(remains / fade_duration);
            yield return null;
        }
        // The object is deactivated only after alpha has reached 0, mirroring FadeIn's activation
        // before its fade.
        if (gameObject != null)
            SetActive(false);
    }

    public void Show()
    {
        GetAllComponents();
        SetAlpha(1f);
        SetActive(true);
    }

    public void Hide()
    {
        // An inactive object is left untouched, so its alpha is not reset here.
        if (!gameObject.activeSelf)
            return;
        GetAllComponents();
        SetAlpha(0f);
        SetActive(false);
    }

    private void SetActive(bool active)
    {
        gameObject.SetActive(active);
    }

    public void SetAlpha(float alpha)
    {
        alpha = Mathf.Clamp01(alpha);
        if (gameObject == null)
            return;
        // Canvas elements only change the CanvasGroup alpha; without a CanvasGroup nothing
        // changes.
        if (_canvasElement)
        {
            if (_canvasGroup != null)
            {
                _canvasGroup.alpha = alpha;
            }
            return;
        }
        if (text == null)
            text = GetComponent<Text>();
        if (image == null)
            image = GetComponent<Image>();
        if (sprite == null)
            sprite = GetComponent<SpriteRenderer>();
        if (text != null)
            text.color = new Color(text.color.r, text.color.g, text.color.b, alpha);
        if (image != null)
            image.color = new Color(image.color.r, image.color.g, image.color.b, alpha);
        if (sprite != null)
            sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, alpha);
        // GetComponentsInChildren also returns the object's own components, so those receive the
        // same alpha twice. Null entries are skipped because children can be destroyed after the
        // scan.
        foreach (Text l in labels)
        {
            if (l != null)
                l.color = new Color(l.color.r, l.color.g, l.color.b, alpha);
        }
        foreach (Image _image in images)
        {
            if (_image != null)
                _image.color = new Color(_image.color.r, _image.color.g, _image.color.b, alpha);
        }
        foreach (SpriteRenderer _sprite in sprites)
        {
            if (_sprite != null)
                _sprite.color = new Color(_sprite.color.r, _sprite.color.g, _sprite.color.b, alpha);
        }
    }
}
