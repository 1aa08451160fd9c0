/*
 * Shows one dialog built from the two settings_restart texts when the event begins.
 */
namespace Events
{
	public class RestartRequired : GameEvent
    {
        public RestartRequired()
        {
        }

        public override void Begin()
        {
            UI.ShowDialog(LocalizationManager.Get("settings_restart_1"), LocalizationManager.Get("settings_restart_2"), "nile", "no_calsatro", null);
        }
    }
}
