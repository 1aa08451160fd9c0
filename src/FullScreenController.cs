/*
 * Shows a full-screen picture with a colored caption, either right away or through the dialog
 * subqueue of a game event.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Контроллер для показа картинок на весь экран
/// </summary>
public class FullScreenController : MonoBehaviour, IDialog
{
	private const float BaseWidth = 2880f;
	private const float BaseHeight = 1620f;
	private const string DEFAULT_COLOR = "#653000FF";
	public static FullScreenController Instance;
	
	[SerializeField]
	private Canvas fullScreenCanvas;
	[SerializeField]
	private Image image;
	[SerializeField]
	private IconsRichText textLabel;

	void Awake()
	{
		Instance = this;
	}
	
	public void Show(GameEvent ge, string image_name, string text, float text_x, float text_y, int text_size, string color)
	{
		// With an event, display goes through DialogCoroutine.RunInSubqueue. Without one, the
		// canvas is activated at the end, after the sprite and text are set.
		if (ge != null)
			ShowInQueue(ge);

		image.sprite = FullScreenProvider.GetSprite(image_name);

		string text_color = string.IsNullOrEmpty(color)? DEFAULT_COLOR : color;
		// A color without a hash gets one, for example "FF0000" becomes "#FF0000", so it fits the
		// rich-text tag below.
		if (text_color.IndexOf("#") < 0){
			text_color = "#" + text_color;
		}
		textLabel.text = string.Format("<color={1}>{0}</color>", text, text_color);

		if (ge == null)
			Show();
	}

	public void Hide()
	{
		fullScreenCanvas.gameObject.SetActive(false);
	}

	public void Show()
	{
		fullScreenCanvas.gameObject.SetActive(true);
	}

	public void ShowInQueue(GameEvent ge)
	{
		DialogCoroutine.RunInSubqueue(ge, this);
	}
	
	public bool IsActive()
	{
		return fullScreenCanvas.gameObject.activeSelf;
	}
}
