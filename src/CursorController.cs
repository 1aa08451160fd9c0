/*
 * Each frame shows the centred timer cursor while the effect queue runs and Ignored is false. If
 * any unlocking object is active, the arrow with its top-left hotspot is shown instead.
 */
using UnityEngine;

public class CursorController : MonoBehaviour
{
  public GameObject[] UnlockingObjects;

  public Texture2D arrow;

  public Texture2D timer;

  public static bool Ignored;

  private void Update ()
  {
    bool isCursorTimer = false;
    if (EffectQueue.IsRunning && !Ignored)
    {
      isCursorTimer = true;
      GameObject[] unlockingObjects = this.UnlockingObjects;
      int i = 0;
      while (i < unlockingObjects.Length)
      {
        GameObject unlockingObject = unlockingObjects[i];
        // The first active object found ends the scan and keeps the arrow.
        if (!unlockingObject.activeSelf)
        {
          i++;
          continue;
        }
        isCursorTimer = false;
        break;
      }
    }
    Cursor.SetCursor((!isCursorTimer) ? this.arrow : this.timer, (!isCursorTimer) ? new Vector2(0f, 0f) : new Vector2(0.5f, 0.5f), CursorMode.Auto);
  }
}
