// Stand-in for UnityEngine.UI.ContentSizeFitter (Unity UI) fitting the height to the preferred size of the
// VerticalLayoutGroup beside it: the active children stacked, each a LayoutElement's minHeight where set, else its own height.
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ContentSizeFitter : UIBehaviour
    {
        // The layout pass; in Update, so a change made by a command between frames is laid out before coroutines resume.
        void Update()
        {
            var children = transform.Cast<RectTransform>().Where(c => c.gameObject.activeSelf).ToList();
            var height = children.Sum(c => c.GetComponent<LayoutElement>() is LayoutElement e && e.minHeight >= 0 ? e.minHeight : c.rect.height);
            ((RectTransform)transform).SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical,
                height + GetComponent<VerticalLayoutGroup>().spacing * (children.Count - 1));
        }
    }
}
