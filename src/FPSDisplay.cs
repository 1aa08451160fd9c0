/*
 * Despite its name, this draws a debug overlay in red at the top centre. It lists how many
 * non-null events GameEventController holds, then each event's ID, State, RefsCount and
 * CanBeUnloaded result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;


public class FPSDisplay : MonoBehaviour
{
  private GUIStyle style = new GUIStyle();
  private Rect rect;

  void Start()
  {
    int width = Screen.width;
    int height = Screen.height;
    // The size is computed once from the screen: at 1920×1080 the rect starts at x 660 and is 1260
    // wide and 72 tall, with a font size of 27.
    this.rect = new Rect(((float) (width / 2 - 300)), 0.0f, ((float) (width / 2 + 300)), height * 2 / 30);
    this.style.alignment = TextAnchor.UpperCenter;
    this.style.fontSize = height * 2 / 80;
    this.style.normal.textColor = new Color(1f, 0.0f, 0.0f, 1f);
  }

  private void OnGUI()
  {
    List<GameEvent> list = new List<GameEvent>(((IEnumerable<GameEvent>) GameEventController.Instance.Map.Values).Where<GameEvent>((Func<GameEvent, bool>) (e => e != null)));
    StringBuilder stringBuilder = new StringBuilder();
    stringBuilder.AppendLine(list.Count.ToString());
    foreach (GameEvent gameEvent in list)
      stringBuilder.AppendFormat("{0} {1} {2} {3}\n", gameEvent.ID, gameEvent.State, gameEvent.RefsCount, gameEvent.CanBeUnloaded());
    GUI.Label(this.rect, stringBuilder.ToString(), this.style);
  }
}
