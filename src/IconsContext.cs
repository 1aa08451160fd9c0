/*
 * Keeps EventIconContext wrappers in step with the model's EventIcon list: Add and Delete change
 * both lists together and notify. Turn steps every icon, then Actualize updates each one and
 * deletes those flagged CanBeRemoved.
 */
using System.Collections.Generic;
using System;

public class IconsContext : Context {
    private List<EventIcon> modelIcons;

    public List<EventIconContext> Icons;

    public IconsContext(List<EventIcon> list)
    {
        modelIcons = list;
        Icons = new List<EventIconContext>();
        foreach (var i in list)
            Icons.Add(new EventIconContext(i));
    }

    public void Add(EventIcon ei)
    {
        var eic = new EventIconContext(ei);
        eic.AddDependecy(this);
        Icons.Add(eic);
        modelIcons.Add(ei);
        // Only icons not coming from turns also register this context with their event, so event
        // changes reach it.
        if (!eic.FromTurns)
            eic.Event.AddDependecy(this);

        NotifySubscribers();
    }

    public void Delete(EventIconContext eic)
    {
        eic.CanBeRemoved = true;
        Icons.Remove(eic);
        modelIcons.Remove(eic.EventIcon);
        NotifySubscribers();
    }

    public void Actualize()
    {
        foreach (var i in Icons)
        {
            i.Update();
        }

        // Removable icons are gathered into a separate list first, because Delete removes from
        // Icons and changing a List during its foreach throws.
        var a = Icons.FindAll(i => i.CanBeRemoved);
        foreach (var i in a)
        {
            Delete(i);
        }
    }

    public void Turn()
    {
        foreach (var eic in Icons)
            eic.Step();
        Actualize();
    }

    public override Guid ModelID()
    {
        return Guid.Empty;
    }
}
