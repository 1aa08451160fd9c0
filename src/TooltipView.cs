/*
 * Shows and hides a tooltip whose text goes through an IconsRichText and whose visibility goes
 * through a FadeController, with a lock that makes HideImmediately do nothing. Show and
 * ShowImmediately hide instead when tooltips are disabled globally, and skip showing when the text
 * is empty. Start applies the mobile font size and, unless an earlier show or hide call has set
 * initialized, shows or hides according to ShowOnLoad. FitToScreen activates the object and waits
 * for the frame's end so layout is done. It then tests the four world corners against the root
 * canvas rectangle and switches the pivot and child alignment to a side that fits before showing.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;

public class TooltipView : MonoBehaviour
{
    public enum Align
    {
        BottomRight,
        BottomLeft,
        UpperRight,
        UpperLeft

    }

    public IconsRichText ShowedText;

    public FadeController Fade;

    public bool FitInScreen = true;

    public int MobileFontSize = 40;

    // if tooltip on the scene when game is loaded
    public bool ShowOnLoad = false;

    /// <summary>
    /// Set by any show or hide call; once it is set, Start no longer applies ShowOnLoad.
    /// </summary>
    private bool initialized = false;

    private bool locked = false;

    private Canvas _canvas;

    private VerticalLayoutGroup _verticalLayoutGroup;

    public string text
    {
        get { return ShowedText.text; }
        set { ShowedText.text = value; }
    }

    private void Start()
    {
        // Assigning the text to itself runs the IconsRichText setter, which reprocesses the icon
        // tags into the text field.
        text = text;
        if (InfoWrapper.IsMobile && !InfoWrapper.IsTablet)
        {
            ShowedText.textField.fontSize = MobileFontSize;
        }

        if (initialized)
        {
            return;
        }

        if (ShowOnLoad)
        {
            ShowImmediately();
        }
        else
        {
            HideImmediately();
        }
    }

    #region Support methods
    // show with animation
    public void Show()
    {
        // With tooltips disabled globally, showing hides the tooltip instead.
        if (Global.DisableTooltips)
        {
            Fade.Hide();
            return;
        }
        initialized = true;

        // Empty text leaves the tooltip in its current state; initialized has already been set
        // above.
        if (text == null || text.Equals(string.Empty))
            return;

        Fade.FadeIn(0.5f);
    }

    // show without animation
    public void ShowImmediately()
    {
        if (Global.DisableTooltips)
        {
            Fade.Hide();
            return;
        }
        initialized = true;

        if (text == null || text.Equals(string.Empty))
            return;

        Fade.Show();
    }

    // hide with animation
    public void Hide()
    {
        initialized = true;

        // This animated hide does not check locked; only HideImmediately honors the lock.
        if (!gameObject.activeSelf)
            return;
        Fade.FadeOut(0.5f);
    }

    // hide without animation
    public void HideImmediately()
    {
        // A locked tooltip ignores this call; Unlock clears the flag first and then calls it.
        if (locked)
            return;

        initialized = true;

        Fade.Hide();
    }

    // lock the tooltip from disappearing on hide calls
    // useful when tooltip related to onClick event
    public void Lock(bool immediately = true)
    {
        // Locking a second time does not show the tooltip again.
        if (locked)
        {
            return;
        }

        locked = true;

        if (immediately)
        {
            ShowImmediately();
        }
        else
        {
            Show();
        }
    }

    // release the lock and hide the tooltip
    public void Unlock()
    {
        if (!locked)
        {
            return;
        }

        locked = false;

        HideImmediately();
    }

    public Canvas CanvasCache
    {
        get { return _canvas ?? (_canvas = GetComponent<Canvas>()); }
    }

    public void ChangeChildAligmen(TextAnchor anchor)
    {
        if (_verticalLayoutGroup == null)
        {
            _verticalLayoutGroup = GetComponent<VerticalLayoutGroup>();
        }
        _verticalLayoutGroup.childAlignment = anchor;
    }

    public void FitToScreen(TooltipView.Align align, float offset)
    {
        // StartCoroutine needs an active object, so the object is activated before the coroutine
        // starts.
        gameObject.SetActive(true);
        StartCoroutine(FitToScreenCoroutine(align, offset));
    }

    private RectTransform RectTransformCache;
    private CanvasScaler TooltipCanvasScaler;
    private RectTransform RootRect;
    private VerticalLayoutGroup TooltipVerticalLayoutGroup;
    private Camera cam;
    private WaitForEndOfFrame _eof = new WaitForEndOfFrame();
    private Vector3[] _corners = new Vector3[4];
    /// <summary>
    /// Pivot (0,1) is the top-left corner, so BottomRight makes the box hang below and to the right
    /// of its position. The other three pivots mirror this for the other directions.
    /// </summary>
    private Vector2 _bottomRightPivot = new Vector2(0, 1);
    private Vector2 _bottomLeftPivot = new Vector2(1, 1);
    private Vector2 _upperRightPivot = new Vector2(0, 0);
    private Vector2 _upperLeftPivot = new Vector2(1, 0);

    private IEnumerator FitToScreenCoroutine(TooltipView.Align align, float offset)
    {
        if (RectTransformCache == null)
        {
            RectTransformCache = GetComponent<RectTransform>();
            TooltipCanvasScaler = GetComponentInParent<CanvasScaler>();
            RootRect = TooltipCanvasScaler.GetComponent<RectTransform>();
            TooltipVerticalLayoutGroup = GetComponent<VerticalLayoutGroup>();
            cam = Camera.main;
        }
        // The tooltip is kept invisible while it is laid out and measured.
        Fade.SetAlpha(0);
        SetSide(align);
        // Waiting until the end of the frame lets the layout group size the rect before its
        // corners are read.
        yield return _eof;
        Vector2 initPosition = RectTransformCache.anchoredPosition;
        // Unity returns world corners in the order bottom-left, top-left, top-right, bottom-right,
        // and the case indices below follow that order.
        RectTransformCache.GetWorldCorners(_corners);
        for (int i = 0; i < 4; i++)
        {
            if (!RectTransformUtility.RectangleContainsScreenPoint(RootRect, RectTransformUtility.WorldToScreenPoint(cam, _corners[i]), cam))
            {
                // If the top-left corner (1) lies off the root canvas, the side becomes
                // BottomRight and the anchored y drops by offset, for example from 100 to 80 with
                // an offset of 20.
                switch (i)
                {
                    case 0:
                        SetSide(TooltipView.Align.UpperRight);
                        break;
                    case 1:
                        /* when this corner is out of the view port,
                         * the tooltip is aligned to the bottom and moved down by offset.
                         * this works for onPointerEnter events;
                         * in other cases (onPointerClick and etc) tooltip is fitting properly.
                         */
                        SetSide(TooltipView.Align.BottomRight);
                        initPosition.y -= offset ;
                        RectTransformCache.anchoredPosition = initPosition;
                        break;
                    case 2:
                        SetSide(TooltipView.Align.UpperLeft);
                        break;
                    case 3:
                        SetSide(TooltipView.Align.BottomLeft);
                        initPosition.y -= offset;
                        RectTransformCache.anchoredPosition = initPosition;
                        break;
                }
                // Only the first corner found outside is handled, and the new side is not tested
                // again.
                break;
            }
        }
        
        // ShowImmediately restores alpha 1 through Fade.Show. With empty text it returns early,
        // and the object stays active at alpha 0.
        ShowImmediately();
        yield break;
    }

    /// <summary>
    /// Runs the same corner test without changing sides or waiting for layout. It returns the index
    /// (0 to 3) of the first corner outside the root canvas, or -1 when all four are inside.
    /// </summary>
    public int GetNotVisibleCornerIndex()
    {
        if (RectTransformCache == null)
        {
            TooltipCanvasScaler = GetComponentInParent<CanvasScaler>();
            RootRect = TooltipCanvasScaler.GetComponent<RectTransform>();
            RectTransformCache = GetComponent<RectTransform>();
            TooltipVerticalLayoutGroup = GetComponent<VerticalLayoutGroup>();
            cam = Camera.main;
        }
        RectTransformCache.GetWorldCorners(_corners);
        for (int i = 0; i < 4; i++)
        {
            if (!RectTransformUtility.RectangleContainsScreenPoint(RootRect, RectTransformUtility.WorldToScreenPoint(cam, _corners[i]), cam))
                {
                    return i;
                }
        }
        return -1;
    }

    private void SetSide(TooltipView.Align alignBy)
    {
        // Each side sets both the pivot and the child alignment, so the content aligns to the same
        // corner as the pivot.
        switch (alignBy)
        {
            case TooltipView.Align.BottomRight:
                RectTransformCache.pivot = _bottomRightPivot;
                TooltipVerticalLayoutGroup.childAlignment = TextAnchor.UpperLeft;
                break;
            case TooltipView.Align.BottomLeft:
                RectTransformCache.pivot = _bottomLeftPivot;
                TooltipVerticalLayoutGroup.childAlignment = TextAnchor.UpperRight;
                break;
            case TooltipView.Align.UpperRight:
                RectTransformCache.pivot = _upperRightPivot;
                TooltipVerticalLayoutGroup.childAlignment = TextAnchor.LowerLeft;
                break;
            case TooltipView.Align.UpperLeft:
                RectTransformCache.pivot = _upperLeftPivot;
                TooltipVerticalLayoutGroup.childAlignment = TextAnchor.LowerRight;
                break;
        }
    }
    #endregion

}
