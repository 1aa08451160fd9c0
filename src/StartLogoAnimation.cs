/*
 * Plays the startup logos once per game session.
 */
using System.Collections;
using UnityEngine;

public class StartLogoAnimation : MonoBehaviour {
    /// <summary>
    /// Being static, the flag survives scene reloads, so returning to this scene hides the logos at
    /// once.
    /// </summary>
    private static bool wasPlayed = false;

	public FadeController[] logoFadeControllers;

    void Start() {
        if (wasPlayed) {
            gameObject.SetActive(false);
        } else {
			// Each logo is hidden first, so none shows before its turn.
			foreach (var fadeController in logoFadeControllers) {
				fadeController.Hide();
			}

            StartCoroutine(LogoAnimation());
        }
    }

    IEnumerator LogoAnimation() {
        wasPlayed = true;

		var firstLogoShown = false;
		// Each logo fades in over 1 second and out over 1 second, about two seconds per logo.
		// Music is told only after the first logo finishes.
		foreach (var logoFadeController in logoFadeControllers) {
        
			logoFadeController.FadeIn(1f, null);
        	yield return new WaitForSeconds(1f);
			logoFadeController.FadeOut(1f);
            yield return new WaitForSeconds(1f);

			if (!firstLogoShown) {
				firstLogoShown = true;
				MusicController.instance.OnLogoShown();
			}
		}

		gameObject.SetActive(false);
    }
}
