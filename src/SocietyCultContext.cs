/*
 * Wraps a SocietyCult model for the UI, exposing its id, icon, name and speciality by reading
 * straight through to the model. Only Name can be set; its setter writes to the model first and
 * then calls NotifySubscribers, so subscribers that read Name see the new value.
 */
using System;

public class SocietyCultContext : Context
{
    SocietyCult _cult;

    public SocietyCultContext(SocietyCult c)
    {
        _cult = c;
    }

    public SocietyCult Cult { get { return _cult; } }

    public String ID { get { return _cult.ID; } }
    public String IconId { get { return _cult.IconId; } }

    public String Name
    {
        get
        {
            return _cult.Name; 
        }
        set
        {
            _cult.Name = value;
            NotifySubscribers();
        }
    }

    public String[] Speciality
    {
        get
        {
            return _cult.Speciality;
        }
    }

    public override Guid ModelID()
    {
        return _cult.ModelID;
    }
}
