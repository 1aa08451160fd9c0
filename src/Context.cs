/*
 * Base for contexts, which wrap model objects for views, mark subscribed views dirty and pass
 * changes on to dependent contexts. Each instance registers a weak reference in the static
 * LiveContexts list when it is constructed. Between BeginTurnMode and EndTurnMode,
 * NotifySubscribers still raises OnChanged but only records that the context was touched, and
 * EndTurnMode then sends one notification per touched context. Dead subscribers and dependers are
 * pruned during notification.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// Контекст является представлением (в терминах MVC) для некоего объекта, связанного с моделью.
/// Поддерживаемые представления объектов имеют подмножество полей, что очень удобно для целей ограничения доступа к
/// данным между менеджерами.
/// В теории он так же заменяет собой Controller, хоть события с изменением данных доступны только 
/// в самой модели.
/// </summary>
public abstract class Context : IContext 
{
    /// <summary>
    /// Pairs a view with the tags it listens to; a DEFAULT tag means the view receives every
    /// notification.
    /// </summary>
    private class SubscriberRecord
    {
        public IContextView Sub;
        public String[] Tags;

        public SubscriberRecord(IContextView sub, params String[] tags)
        {
            Sub = sub;
            Tags = tags;
        }
    }

    /// <summary>
    /// Текстовая метка для подписки на любые события 
    /// </summary>
    private static readonly String DEFAULT = "ALL";

    /// <summary>
    /// Список всех созданных контекстов
    /// </summary>
    public static List<WeakReference> LiveContexts = new List<WeakReference>();

    [ReflectionCompare.DoNotCompare]
    private List<SubscriberRecord> _subscribers = new List<SubscriberRecord>();
    [ReflectionCompare.DoNotCompare]
    private List<IContext> _dependers = new List<IContext>();

    public abstract Guid ModelID();

    public event Action OnChanged;

    /// <summary>
    /// _isInTurnMode defers view marking, and _wasTouched records that a notification was deferred
    /// so that EndTurnMode can send one.
    /// </summary>
    private bool _isInTurnMode = false;
    private bool _wasTouched = false;

    public Context()
    {
        LiveContexts.Add(new WeakReference(this));
    }

    /// <summary>
    /// Переводим все контексты в режим без событий
    /// </summary>
    public static void BeginTurnMode()
    {
        for (Int32 i = 0; i < LiveContexts.Count; ++i )
        {
            var weak = LiveContexts[i];
            // Collected contexts are skipped, but their entries stay in the list until Flush
            // clears it.
            var ctx = weak.IsAlive ? weak.Target as Context : null;
            if (ctx == null) 
                continue;
            ctx._isInTurnMode = true;
            ctx._wasTouched = false;
        }
    }

    /// <summary>
    /// Возвращаем на контекст нормальный режим с событиями
    /// </summary>
    public static void EndTurnMode()
    {
        for (Int32 i = 0; i < LiveContexts.Count; ++i)
        {
            var weak = LiveContexts[i];
            var ctx = weak.IsAlive ? weak.Target as Context : null;
            if (ctx == null)
                continue;
            ctx._isInTurnMode = false;
            // Untouched contexts are switched back silently; a touched one gets a single
            // notification however many changes it had.
            if (!ctx._wasTouched)
                continue;
            ctx.NotifySubscribers();
            ctx._wasTouched = false;
        }
    }

    public static void Flush()
    {
        // Drops the subscribers and dependencies of every context still alive and forgets all of
        // them; contexts created afterwards register again.
        foreach (var weak in LiveContexts)
        {
            var ctx = weak.Target as Context;
            if (ctx == null)
                continue;
            ctx.UnsubscribeAll();
        }
        LiveContexts.Clear();
    }

    public void NotifySubscribers()
    {
        NotifySubscribers(DEFAULT);
    }

    public void SubscribeView(IContextView _view)
    {
        // A view that is already subscribed keeps its original tags, and the second subscription
        // is ignored.
        var found = _subscribers.Find(v => v.Sub.Equals(_view));
        if (found == null)
        {
            _subscribers.Add(new SubscriberRecord(_view, DEFAULT));
        }
    }

    public void UnsubscribeView(IContextView _view)
    {
        var found = _subscribers.FirstOrDefault(v => v.Sub == _view);
        if (found != null)
            _subscribers.Remove(found);
    }

    public void UnsubscribeAll()
    {
        _subscribers.Clear();
        foreach (var d in _dependers)
        {
            OnChanged -= d.OnDependencyChanded;
        }
        _dependers.Clear();
    }

    public void AddDependecy(IContext _context)
    {
        var found = _dependers.Find(d => d.Equals(_context));
        if (found == null)
        {
            _dependers.Add(_context);
            // The given context's OnDependencyChanded runs whenever this context raises OnChanged,
            // and its subscribers are also notified from NotifySubscribers.
            OnChanged += _context.OnDependencyChanded;
        }
    }

    public void RemoveDependecy(IContext _context)
    {
        var found = _dependers.Find(d => d.Equals(_context));
        if (found != null)
        {
            _dependers.Remove(_context);
            OnChanged -= _context.OnDependencyChanded;
        }
    }

    public virtual void OnDependencyChanded() { }

    public void SubscribeView(IContextView _view, params String[] tags)
    {
        var found = _subscribers.Find(v => v.Sub.Equals(_view));
        if (found == null)
        {
            _subscribers.Add(new SubscriberRecord(_view, tags));
        }
    }

    public void NotifySubscribers(params String[] tags)
    {
        // OnChanged fires even in turn mode, so dependency handlers run at once while view marking
        // is deferred.
        if (OnChanged != null)
        {
            OnChanged();
        }
        if (_isInTurnMode)
        {
            _wasTouched = true;
            return;
        }
        // Iterates backwards so that removing a dead entry does not skip the next one;
        // Equals(null) also drops views that report themselves equal to null.
        for (Int32 i = _subscribers.Count - 1; i >= 0; --i)
        {
            var sub = _subscribers[i];
            if (sub == null || sub.Sub == null || sub.Sub.Equals(null))
            {
                _subscribers.RemoveAt(i);
                continue;
            }
            // Subscribers whose tags lack DEFAULT are not reached by the parameterless
            // NotifySubscribers, which passes only DEFAULT.
            if (sub.Tags.Contains(DEFAULT) || sub.Tags.Intersect(tags).Any())
            {
                sub.Sub.MarkDirty();
            }
        }
        for (Int32 i = _dependers.Count - 1; i >= 0; --i)
        {
            var dep = _dependers[i];
            if (dep == null || dep.Equals(null))
            {
                _dependers.RemoveAt(i);
                continue;
            }
            // Dependers get a parameterless notification, so the tags of this call are not passed
            // on to them.
            dep.NotifySubscribers();
        }
    }
}
