/*
 * Wraps a StartBonus for the selection screen, reading its id, text and image ids and grid
 * position straight from the model. Description and Selected write through to the model and then
 * call NotifySubscribers. Enabled is kept only in this context and starts as true.
 */
using System;

public class StartBonusContext : Context
{
    StartBonus bonus = null;

    public StartBonusContext(StartBonus b)
    {
        bonus = b;
        // Enabled is an auto-property of the context, not of the model, so every new context
        // starts enabled.
        Enabled = true;
    }

    public String ID { get { return bonus.ID; } }
    public String Name { get { return bonus.Name; } }

    public String Description { get { return bonus.Description; } set { bonus.Description = value; NotifySubscribers(); } }
    public String EventID { get { return bonus.EventID; } }
    public String IconID { get { return bonus.IconID; } }
    public String ImageID { get { return bonus.ImageID; } }
    public String TextIconID { get { return bonus.TextIconID; } }
    public Int32 Column { get { return bonus.Column; } }
    public Int32 Row { get { return bonus.Row; } }

    public Boolean Selected { get { return bonus.Selected; } set { bonus.Selected = value; NotifySubscribers(); } }
    public Boolean Enabled { get; set; }

    public override Guid ModelID()
    {
        // Every StartBonusContext reports Guid.Empty, so instances cannot be told apart by
        // ModelID.
        return Guid.Empty;
    }
}
