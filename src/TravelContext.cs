/*
 * Wraps a travel for the UI, exposing its origin cell, duration, requirement and reward. It fills
 * in a missing name from localization, and it allows activation only when the required travel, if
 * any, has been completed.
 */
using System;
using System.Collections.Generic;

public class TravelContext : Context
{
    readonly Travel _model;

	public TravelContext(Travel model)
    {
        _model = model;
    }

    public override Guid ModelID()
    {
        return _model.ModelID;
    }

    /// <summary>
    /// An empty name is replaced with "travel_title_" plus the id and written back into the model,
    /// so the lookup happens once.
    /// </summary>
    public String Name { get { if (String.IsNullOrEmpty(_model.Name)) { _model.Name = LocalizationManager.Get("travel_title_" + _model.Id); } return _model.Name; } }
    public String Id { get { return _model.Id; } }
    public String OriginCell { get { return _model.OriginCell; } }
    public Int32 Duration { get { return _model.Duration; } }
    public String Requirement { get { return _model.Requirement; } }
    public Dictionary<String, float> Reward { get { return _model.Reward; } }
    public Boolean Completed { get { return _model.Completed; } set { _model.Completed = value; NotifySubscribers(); } }
    /// <summary>
    /// A travel with no requirement can always be activated; otherwise the travel named by
    /// Requirement must be Completed.
    /// </summary>
    public Boolean CanActivate { get { return String.IsNullOrEmpty(_model.Requirement) || GameContext.Current.Travels[_model.Requirement].Completed; } }
}
