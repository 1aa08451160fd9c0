/// <summary>
/// Posts a notification on the source cell with the stored text, icon and background each time it
/// resolves; the text is shown as given, with no localization here.
/// </summary>
public class SendNotificationEffect : Effect
{
    private readonly string _iconId;
    private readonly string _backgroundId;
    private readonly string _notificationText;

    public SendNotificationEffect(string notificationText, string iconId, string backgroundId)
    {
        _iconId = iconId;
        _backgroundId = backgroundId;
        _notificationText = notificationText;
    }

    protected override void ResolveEffect()
    {
        UserInterfaceProvider.AddNotification(Source.Cell, _iconId, _backgroundId, string.Empty, _notificationText);
    }
}
