using System.Collections;
using UnityEngine;

/// <summary>
/// Fades a cloud remover's material in, clearing the fog under it, or out. An inactive remover,
/// which cannot run a fade, changes at once.
/// </summary>
public class CloudFader : MonoBehaviour
{
    public float Duration = 1f;

    public void StartFadeOut() => StartFade(0f, 1f);

    public void StartHide() => StartFade(1f, 0f);

    public void ShowImmediately() => SetAlpha(1f);

    public void HideImmediately() => SetAlpha(0f);

    private void StartFade(float from, float to)
    {
        StopAllCoroutines();
        if (isActiveAndEnabled)
            StartCoroutine(Fade(from, to));
        else
            SetAlpha(to);
    }

    private IEnumerator Fade(float from, float to)
    {
        for (float t = 0f; t < Duration; t += Time.deltaTime)
        {
            SetAlpha(Mathf.Lerp(from, to, t / Duration));
            yield return null;
        }
        SetAlpha(to);
    }

    private void SetAlpha(float alpha)
    {
        var material = GetComponent<MeshRenderer>().material;
        var color = material.color;
        color.a = alpha;
        material.color = color;
    }
}
