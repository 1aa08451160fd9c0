/*
 * Asks SavesMonitor to download the save file when the event begins.
 */
namespace Events
{
	using UnityEngine;

	public class DownloadSave : GameEvent
	{
		public override void Begin()
		{
            SavesMonitor.Instance.DownloadSaveFile();
		}
	}
}
