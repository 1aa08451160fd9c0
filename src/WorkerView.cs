using UnityEngine;

/// <summary>
/// A worker card whose animation fades apart from the card itself.
/// </summary>
public class WorkerView : MonoBehaviour
{
    public FadeController AnimationFader;

    public void FadeOutAnimation(float duration) => AnimationFader.FadeOut(duration);

    public void FadeInAnimation(float duration) => AnimationFader.FadeIn(duration);
}
