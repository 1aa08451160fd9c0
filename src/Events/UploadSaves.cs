/*
 * Reads the selected save's "_save" and "_game" strings from PlayerPrefs and wraps them in a
 * container. The container is uploaded as JSON under the save's filename.
 */
using UnityEngine;



namespace Events
{
	public class UploadSaves : GameEvent
	{
		public override void Begin()
		{
			var save = SaveLoadController.Instance.SelectedSave;
			if (save == null)
			{
				Debug.Log("Save null");
				return;
			}

			var container = new SavesMonitor.SaveContainer();
			container.Save = PlayerPrefs.GetString(save.Filename + "_save");
			// An empty string is used when no "_game" entry exists.
			container.GameModel = PlayerPrefs.GetString(save.Filename + "_game", string.Empty);
			SavesMonitor.Instance.UploadSaveFile(JsonUtility.ToJson(container), save.Filename);
			Debug.Log("DOne");
		}
	}
}
