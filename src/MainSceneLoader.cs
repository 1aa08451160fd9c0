/*
 * Registers the sibling progress bar as a MainController loading listener on Start and removes it
 * on destroy.
 */
using UnityEngine;

public class MainSceneLoader : MonoBehaviour {
    private ProgressBarScript progressBar;
    void Awake () {
        progressBar = GetComponent<ProgressBarScript>();
    }

    void Start () {
        MainController.AddLoadingListener(progressBar.SetProgress);
    }

    void OnDestroy() {

        if (progressBar != null) {
            MainController.RemoveLoadingListener(progressBar.SetProgress);
        }

    }
}
