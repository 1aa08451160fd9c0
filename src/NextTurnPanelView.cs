using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Announces each turn: the panel shows the turn number, fades in, then fades out.
/// </summary>
public class NextTurnPanelView : ContextView<GameContext>
{
    public Text TurnText;
    public FadeController Fade;

    public void OnTurn()
    {
        UpdateState();
        Fade.FadeIn(0.5f, () => Fade.FadeOut(1f));
    }

    protected override void UpdateState() => TurnText.text = LocalizationManager.Get("ui_turn", GetContext().Turn);
}
