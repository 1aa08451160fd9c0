/*
 * Holds references to one dialog's texts, images, button group and event, filled by
 * EventDialogController.
 */
using UnityEngine;
using UnityEngine.UI;

public class InformationLayout : MonoBehaviour
{
	public Text Header;
	public IconsRichText Message;
	public Image Calsatro;
	public Image FrescoBackground;
	public Image FrescoForeground;
	public Animator FrescoAnimator;

	public GameObject ButtonsGroup;

	public GameEvent currentGameEvent;

	public bool Closed;
}
