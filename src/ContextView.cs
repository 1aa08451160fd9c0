/*
 * Base view that redraws through UpdateState at most once per frame: MarkDirty only sets a flag,
 * and the next Update consumes it.
 */
using System;
using UnityEngine;


public abstract class ContextView : MonoBehaviour, IContextView
{
  protected bool IsDirty;

  public void MarkDirty()
  {
    this.IsDirty = true;
    // Inactive objects get no Update calls, so they refresh at once; the flag stays set, so they
    // refresh again when reactivated.
    if (!((UnityEngine.Object) this.gameObject != (UnityEngine.Object) null) || this.gameObject.activeSelf)
      return;
    this.UpdateState();
  }

  protected virtual void Update()
  {
    if (!this.IsDirty)
      return;
    this.UpdateState();
    this.IsDirty = false;
  }

  public virtual void BindWith(IContext _context)
  {
    _context.SubscribeView((IContextView) this);
    this.MarkDirty();
  }

  protected abstract void UpdateState();
}
