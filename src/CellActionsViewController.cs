using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The panel of cult actions: one button per action of the main cult chosen at the start (or of
/// no cult in particular). A button can be pressed while the action is affordable and the
/// panel is not locked by the interface state.
/// </summary>
public class CellActionsViewController : MonoBehaviour
{
    public Button ButtonPrefab;
    public Transform Content;

    private readonly Dictionary<Button, CultActionContext> _buttons = new Dictionary<Button, CultActionContext>();
    private GameModel _game;

    private void Start()
    {
        InitializeSelectedCultActions(false);
    }

    /// <summary>
    /// With rebuild the buttons already made are replaced, for a main cult that has changed.
    /// </summary>
    public void InitializeSelectedCultActions(bool rebuild)
    {
        if (_buttons.Count > 0 && !rebuild)
            return;
        foreach (Button old in _buttons.Keys)
            Destroy(old.gameObject);
        _buttons.Clear();

        _game = GameModelProvider.GetGameModel();
        string cult = Global.SelectedStartBonusCult;
        foreach (CultActionContext action in GameContext.Current.CultActions.Values)
        {
            if (!string.IsNullOrEmpty(action.RelatedCultId) && !action.RelatedCultId.Equals(cult, StringComparison.OrdinalIgnoreCase))
                continue;
            Button button = Instantiate(ButtonPrefab, Content);
            button.GetComponentInChildren<Text>().text = action.Name;
            button.onClick.AddListener(action.Execute);
            _buttons.Add(button, action);
        }
    }

    /// <summary>
    /// A new game or a load replaces the game before this scene unloads: the former game's actions are not checked.
    /// </summary>
    private void Update()
    {
        if (_game != GameModelProvider.GetGameModel())
            return;
        bool locked = GameContext.Current.UIState.CultActionButtonsLocked;
        foreach (KeyValuePair<Button, CultActionContext> pair in _buttons)
            pair.Key.interactable = !locked && pair.Value.CanExecute();
    }
}
