/*
 * Context for a gallery concept. The Unlocked and Year setters write to the model, store the value
 * in GlobalState under the concept id, and then notify. Title is localized from "wonder_title_"
 * plus the id. ModelID returns Guid.Empty instead of a model id.
 */
using System;

public class GalleryConceptContext : Context
{
    private readonly GalleryConcept _model;
    public GalleryConceptContext(GalleryConcept model)
    {
        _model = model;
    }

    public override Guid ModelID()
    {
        return Guid.Empty;
    }

    public bool Unlocked
    {
        get
        {
            return _model.Unlocked;
        }
        set
        {
            _model.Unlocked = value;
            // Storing the value here keeps GlobalState in step with the model on every change.
            GlobalState.Instance.SetConcept(_model.Id, value);
            NotifySubscribers();
        }
    }

    public int Year {
        get
        {
            return _model.Year;
        }
        set
        {
            _model.Year = value;
            GlobalState.Instance.SetConceptYear(_model.Id, value);
            NotifySubscribers();
        }
    }

    public string Id
    {
        get
        {
            return _model.Id;
        }
    }

    public string ImageId
    {
        get
        {
            return _model.ImageId;
        }
    }

    public string Color
    {
        get
        {
            return _model.Color;
        }
    }

    public string Title
    {
        get
        {
            return LocalizationManager.Get("wonder_title_" + _model.Id);
        }
    }
}
