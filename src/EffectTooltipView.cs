/*
 * Displays tooltip text over a cell icon and scales its parent against the enclosing CellView, so
 * the tooltip keeps the default cell scale however that view is scaled. Showing requires non-empty
 * text and an inactive object. It then toggles the canvas, looks up the parent and CellView,
 * rescales, and either fades in or appears at once. Update repeats the rescale every frame.
 */
using UnityEngine;
using UnityEngine.UI;


/// <summary>
/// Used to display info over cell icon on hover
/// </summary>
public class EffectTooltipView : MonoBehaviour
{
	[SerializeField]
	IconsRichText _showedText;

	/// <summary>
	/// Plays fade animation to show text
	/// </summary>
	[SerializeField]
	FadeController _fade;

	[HideInInspector]
	public RectTransform RootTransform;

	private Transform _cellViewRoot;

	private RectTransform _parent;
	private Canvas _tooltipCanvas;

	/// <summary>
	/// The font size is picked once in Awake according to device type.
	/// </summary>
	public int MobileFontSize = 31;
	public int TabletFontSize = 22;

	[HideInInspector]
	public bool HideOnAwake = true;

	/// <summary>
	/// Text, that wil be shown on screen
	/// </summary>
	public string text
	{
		get
		{
			return this._showedText.text;
		}

		set
		{
			if (string.IsNullOrEmpty(value))
				value = string.Empty;

			this._showedText.text = value;
		}
	}

	void OnValidate()
	{
		if (this._showedText == null)
			this._showedText = this.GetComponentInChildren<IconsRichText>();

		if (this._fade == null)
			this._fade = this.GetComponent<FadeController>();

		// Forces the tablet size back to 22 on every validation, overriding any inspector value.
		TabletFontSize = 22;
	}

	/// <summary>
	/// Resolved lazily through InitScaleParams on first use.
	/// </summary>
	private RectTransform Parent
	{
		get
		{
			if(_parent == null)
			{
				InitScaleParams();
			}
			return _parent;
		}
	}

	/// <summary>
	/// Without a CellView ancestor an error is logged, _cellViewRoot stays null, and every later
	/// rescale is skipped.
	/// </summary>
	private void InitScaleParams()
	{
		_parent = transform.parent.GetComponent<RectTransform>();
		var cellView = GetComponentInParent<CellView>();
		if (cellView == null)
		{
			Debug.LogError("CellView null");
			return;
		}
		_cellViewRoot = cellView.transform;
	}

	void Awake()
	{
		// This needs _showedText to be set before Awake, as OnValidate does.
		_showedText.textField.fontSize = InfoWrapper.IsTablet ? TabletFontSize : MobileFontSize;

		if(_tooltipCanvas == null)
		{
			_tooltipCanvas = GetComponentInParent<Canvas>();
			RootTransform = _tooltipCanvas.GetComponent<RectTransform>();
		}

		if (this.HideOnAwake)
			this._fade.Hide();
	}

	/// <summary>
	/// Is this view shown
	/// </summary>
	/// <returns></returns>
	public bool Visible()
	{
		return this.gameObject.activeSelf;
	}

	/// <summary>
	/// Shows this view
	/// </summary>
	public void Show()
	{
		// Empty text or an already active object turns this into a no-op, so a running fade is
		// never restarted.
		if (string.IsNullOrEmpty(this.text) || this.Visible())
			return;

		FixStrangeTooltipPosition();
		InitScaleParams();
		RescaleTooltipByFov();
		this._fade.FadeIn(0.5f);
	}

	public void ShowImmediately()
	{
		if (string.IsNullOrEmpty(this.text) || this.Visible())
			return;

		FixStrangeTooltipPosition();
		InitScaleParams();
		RescaleTooltipByFov();
		this._fade.Show();
	}

	private void Update()
	{
		RescaleTooltipByFov();
	}

	private void RescaleTooltipByFov()
	{
		if(_parent == null)
		{
			InitScaleParams();
		}
		if (_cellViewRoot == null)
			return;

		// Each axis is the default cell scale divided by the cell view's current scale; with a
		// default of 1 and a cell scaled to 2, the parent gets 0.5, which cancels the growth.
		this.Parent.localScale = new Vector3(CellView.DefaultScale.x / _cellViewRoot.localScale.x, CellView.DefaultScale.y / _cellViewRoot.localScale.y, 1.0f);
	}

	private float GetCurrentFov()
	{
		if (MapDragController.Instance.Terrain == null)
		{
			return GameModelProvider.GetGameModel().UIState.CameraStates[GameModelProvider.GetGameModel().UIState.CurrentMapId].FieldOfView;
		}
		else
		{
			return MapDragController.Instance.Terrain.camera.fieldOfView;
		}
	}

	private void FixStrangeTooltipPosition()
	{
		//exclude strange bug with half-canvas empty tooltip
		if (_tooltipCanvas == null)
		{
			_tooltipCanvas = GetComponentInParent<Canvas>();
		}
		_tooltipCanvas.enabled = false;
		_tooltipCanvas.enabled = true;
	}

	/// <summary>
	/// Hides text on this view with fade animation
	/// </summary>
	public void Hide()
	{
		// Skips the fade call when the object is already inactive; HideImmediately makes the same
		// call without this check.
		if (!gameObject.activeSelf)
			return;

		this._fade.Hide();
	}

	public void HideImmediately()
	{
		this._fade.Hide();
	}

}
