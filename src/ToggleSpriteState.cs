/// <summary>
/// A serializable holder for one Unity UI sprite state.
/// </summary>
[System.Serializable]
public class ToggleSpriteState
{
    public UnityEngine.UI.SpriteState States;
}
