/*
 * Opens bonus-content folders from menu buttons. It looks for a folder with the given name next to
 * the game's data folder and two levels above it. If none exists, it opens the store page in a
 * browser instead.
 */
using System.IO;
using UnityEngine;

public class DlcController : MonoBehaviour {
	public void OnOstClick(){
		OnDlcClick("Soundtrack");
	}

	public void OnArtbookClick(){
		OnDlcClick("Artbook");
	}

	private void OnDlcClick(string dlcName){
		var path = FindDlc(dlcName);

		if (string.IsNullOrEmpty(path)){
			GoToSteam();
			return;
		}

		OpenFolder(path);
	}

	/// <summary>
	/// Checks the data folder, then its parent, then its grandparent, and returns the first match.
	/// An empty string means nothing was found.
	/// </summary>
	private string FindDlc(string dlcName){
		var dlcPath = Path.Combine(Application.dataPath, dlcName);
		if (Directory.Exists(dlcPath)) {
			return dlcPath;
		}

		dlcPath = Path.Combine(Directory.GetParent(Application.dataPath).FullName, dlcName);
		if (Directory.Exists(dlcPath)){
			return dlcPath;
		}

		dlcPath = Path.Combine(Directory.GetParent(Directory.GetParent(Application.dataPath).FullName).FullName, dlcName);
		if (Directory.Exists(dlcPath)){
			return dlcPath;
		}

		return string.Empty;
	}

	private void GoToSteam(){
		Application.OpenURL("https://store.steampowered.com/app/646500/Egypt_Old_Kingdom/");
	}

	private void OpenFolder(string path){
		OpenInFileBrowser.Open(path);
	}
}
