/*
 * Copies the size of the Content rect onto this object's RectTransform every frame, and on demand
 * through Resize.
 */
using UnityEngine;

public class ContentResizer : MonoBehaviour {

	RectTransform _rectTransform;

	public RectTransform Content;

	void Awake()
	{
		_rectTransform = GetComponent<RectTransform>();
	}

	void Update () 
	{
		if (_rectTransform != null && Content != null)
		{
			_rectTransform.sizeDelta = Content.sizeDelta;
		}
	}

	public void Resize()
	{
		// Fetches the RectTransform again so Resize also works when it is called before Awake has
		// run.
		_rectTransform = GetComponent<RectTransform>();
		if (_rectTransform != null && Content != null)
		{
			_rectTransform.sizeDelta = Content.sizeDelta;
		}
	}
}
