/*
 * Sizes a decorated dialog frame and hides it for the first frame after it is shown.
 * RebuildBorders widens the frame to MIN_WIDTH plus whole widths of the top decor sprite, and
 * stretches both side columns to the decorators' height less a fixed offset. Show records the
 * current position and can park the object far off screen. The next Update clears that state, and
 * later Updates put the stored position back.
 */
using UnityEngine;
using UnityEngine.UI;

public class DialogDecorator : MonoBehaviour {

    private const int MIN_WIDTH = 40 + 14 + 90;

    private int TopDecorStep;

    public GameObject TopDecor;
    public GameObject LeftColumn;
    public GameObject RightColumn;
    public GameObject Scarabei;
    public GameObject Decorators;

    public bool HideForFirstDraw = true;

    private RectTransform _decoratorsRect;
    private RectTransform _rect;
    private RectTransform _leftColumn;
    private RectTransform _rightColumn;
    private Transform _transf;

    private bool firstFrame;

    private bool inited;
    private Vector3 originalPosition;

    private readonly Vector3 REDRAW_POSITION = new Vector3(0, 10000, 0);

    private const float columnPositionY = 57f;

    private void Awake() {
        Init();
    }

    private void Init() {
        if (inited) {
            return;
        }

        _decoratorsRect = Decorators.GetComponent<RectTransform>();
        _rect = GetComponent<RectTransform>();
        _transf = transform;
        _leftColumn = LeftColumn.GetComponent<RectTransform>();
        _rightColumn = RightColumn.GetComponent<RectTransform>();

        inited = true;
    }

    void Start() {
        // The sprite width becomes the step that RebuildBorders rounds the frame width to, so it
        // has to be set before that method's first call here.
        TopDecorStep = (int) TopDecor.GetComponent<Image>().sprite.rect.width;
        RebuildBorders();
        Show();
    }

    public void Show(bool moveOnRedraw = true) {
        // Show does nothing while the first-frame state is still pending or when hiding is turned
        // off. It can run again only after Update has cleared firstFrame.
        if (firstFrame || !HideForFirstDraw) {
            return;
        }

        firstFrame = true;

        if (!inited) {
            Init();
        }

        originalPosition = _transf.localPosition;

        if (moveOnRedraw) {
            _transf.localPosition = REDRAW_POSITION;
        }

        RebuildBorders();
    }

    // Update is called once per frame
    void Update() {
        RebuildBorders();
        if (firstFrame) {
            firstFrame = false;
        } else if (HideForFirstDraw) {
            // This runs on every frame after the first one, so any other change to localPosition
            // is overwritten with the position recorded in Show.
            _transf.localPosition = originalPosition;
        }
    }

    public void RebuildBorders() {
        if (!inited) {
            Init();
        }

        // Example with MIN_WIDTH 144 and a step of 20: a decorators width of 300 gives (156 / 20 +
        // 1) = 8.8, which truncates to 8, so 8 × 20 + 144 = 304. An exact fit of 304 gives 9
        // steps, which is 324.
        float width = (int) ((_decoratorsRect.rect.width - MIN_WIDTH) / TopDecorStep + 1) * TopDecorStep + MIN_WIDTH;
        _rect.SetSizeWithCurrentAnchors(RectTransform.Axis.Horizontal, width);
        float columnHeight = (_decoratorsRect.rect.height - columnPositionY);
        _leftColumn.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, columnHeight);
        _rightColumn.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, columnHeight);
    }
}
