/*
 * Hides the parent Dropdown when the left mouse button is released anywhere outside this object's
 * rectangle.
 */
using UnityEngine;
using UnityEngine.UI;


public class DropdownCloser : MonoBehaviour
{
  private Dropdown dropdown;

  void Start()
  {
    this.dropdown = (Dropdown) ((Component) this).GetComponentInParent<Dropdown>();
  }

  public bool isMouseOverDropdown()
  {
    // The mouse position is converted with the main camera and tested against world corner 0, the
    // bottom-left, and corner 2, the top-right.
    Vector2 point = (Vector2) Camera.main.ScreenToWorldPoint(Input.mousePosition);
    Vector3[] corners = new Vector3[4];
    ((Component) this).GetComponent<RectTransform>().GetWorldCorners(corners);
    return (double) point.x >= (double) corners[0].x && (double) point.x < (double) corners[2].x && ((double) point.y >= (double) corners[0].y && (double) point.y < (double) corners[2].y);
  }

  void Update()
  {
    if ( Input.GetMouseButtonUp(0) && !this.isMouseOverDropdown() )
      this.dropdown.Hide();
  }
}
