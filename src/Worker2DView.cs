using System;
using Spine.Unity;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// The worker card of a cell: an animated worker on the background of the work, framed by the
/// player's relationship with the society. Pressing the player's card takes a worker from the cell.
/// </summary>
public class Worker2DView : WorkerView, IPointerDownHandler
{
    public SkeletonGraphic SkeletonAnimation;
    public Image Background;
    public Image Border;
    public Outline BorderOutline;
    public Canvas Canvas;

    [NonSerialized] public CellView cellView;
    [NonSerialized] public CardController CardController;

    private FadeController _fadeController;

    public FadeController FadeController => _fadeController != null ? _fadeController
        : (_fadeController = GetComponent<FadeController>() ?? gameObject.AddComponent<FadeController>());

    public RectTransform Rect => GetComponent<RectTransform>();

    public float Width => Rect.rect.width;

    public Camera WorldCamera { set => Canvas.worldCamera = value; }

    public void SetSortingOrder(int order) => Canvas.sortingOrder = order;

    /// <summary>
    /// An empty head keeps the skeleton's default skin; the skeleton restarts only when the
    /// animation or head changes. The animation shows again in full, and onReady runs once it is set.
    /// </summary>
    public void SetAnimation(string animationId, string headId, Action onReady)
    {
        string skin = string.IsNullOrEmpty(headId) ? "default" : headId;
        if (SkeletonAnimation.startingAnimation != animationId || SkeletonAnimation.initialSkinName != skin)
        {
            SkeletonAnimation.startingAnimation = animationId;
            SkeletonAnimation.initialSkinName = skin;
            SkeletonAnimation.Initialize(true);
        }
        AnimationFader.Show();
        if (onReady != null)
            onReady();
    }

    public void SetBackground(string backgroundId) => Background.sprite = WorkerBackgroundProvider.GetSprite(backgroundId);

    /// <summary>
    /// An empty relationship, for a cell without a society, shows no frame.
    /// </summary>
    public void UpdateBorder(string relationshipId)
    {
        Border.enabled = !string.IsNullOrEmpty(relationshipId);
        Border.sprite = WorkerBackgroundProvider.GetSprite(relationshipId);
    }

    public void SetBorderOutline(bool selected) => BorderOutline.enabled = selected;

    public void OnPointerDown(PointerEventData eventData)
    {
        if (cellView.workerView == this && cellView.GetContext().WorkersCount > 0)
            CardController.OnStartMoving(cellView);
    }
}
