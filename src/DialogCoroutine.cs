/*
 * Runs an IDialog as a coroutine on the EffectQueue, either the main queue or one locked by a
 * GameEvent. While the dialog is up it sets isDialogShown, switches the map tooltip layer off and
 * refreshes the buttons. Once the dialog is no longer active, it restores all three.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Assets.Utils;

public class DialogCoroutine
{
  private IDialog gameObject;

  public DialogCoroutine ( IDialog go )
  {
    this.gameObject = go;
  }

  public static bool isDialogShown { get; private set; } 

  public static void Run ( IDialog go )
  {
    DialogCoroutine dialogCoroutine = new DialogCoroutine(go);
    EffectQueue.Add(new Func<IEnumerator>(dialogCoroutine.Coroutine));
  }

  public static void RunInSubqueue ( GameEvent ge, IDialog go )
  {
    DialogCoroutine dialogCoroutine = new DialogCoroutine(go);
    EffectQueue.Add((IQueueLocker) ge, new Func<IEnumerator>(dialogCoroutine.Coroutine));
  }

  public IEnumerator Coroutine ()
  {
    isDialogShown = true;
    MapTooltipLayerSwitcher instance = MapTooltipLayerSwitcher.Instance;
    if (instance != null)
      instance.SwitchLayer(false);
    ButtonsController.Instance.MarkDirty();
    this.gameObject.Show();
    // Yields one frame before polling, so IsActive is first checked a frame after Show.
    yield return null;
    while (this.gameObject.IsActive())
      yield return null;
    isDialogShown = false;
    // The switcher is looked up again because the instance seen before the dialog may have changed
    // while waiting.
    instance = MapTooltipLayerSwitcher.Instance;
    if (instance != null)
      instance.SwitchLayer(true);
    ButtonsController.Instance.MarkDirty();
  }
}
