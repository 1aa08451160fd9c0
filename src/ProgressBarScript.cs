/*
 * Shows loading progress as the size of a sibling Scrollbar and calls MainController.CanActivate
 * after each update.
 */
using UnityEngine;
using UnityEngine.UI;



public class ProgressBarScript: MonoBehaviour{

    private Scrollbar scrollBar;

	void Awake () {
	    scrollBar = GetComponent<Scrollbar>();
	}
	
    void Start() {
    }
	
	public void SetProgress(float prog) {
        scrollBar.size = prog;
        MainController.CanActivate();
	}
}
