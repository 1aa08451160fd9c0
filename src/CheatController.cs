using System;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Fills the cheat panels of the buttons controller with one button per entry of
/// config/cheat_buttons, on the panel of its PanelGroup (counted from 1).
/// </summary>
public class CheatController : MonoBehaviour
{
    public static CheatController Instance;

    public Button ButtonPrefab;

    public ButtonsController ButtonsController { get; private set; }

    private void Awake()
    {
        Instance = this;
    }

    private void Start()
    {
        ButtonsController = FindObjectOfType<ButtonsController>();
        GameObject[] panels = ButtonsController.CheatPanels;
        foreach (CheatButton cheat in GameContext.Current.CheatButtons.Values)
        {
            if (cheat.PanelGroup < 1 || cheat.PanelGroup > panels.Length)
                continue;
            Button button = Instantiate(ButtonPrefab, panels[cheat.PanelGroup - 1].transform);
            button.GetComponentInChildren<Text>().text = LocalizationManager.Get(cheat.NameId);
            string eventId = cheat.EventId;
            button.onClick.AddListener(() => Run(eventId));
        }
    }

    /// <summary>
    /// A cheat names a method of the Cheats event, or else an event that Cheats runs.
    /// </summary>
    private static void Run(string eventId)
    {
        var cheats = (Events.Cheats)GameContext.Current.Events["Cheats"];
        if (cheats.GetType().GetMethod(eventId, Type.EmptyTypes) != null)
            cheats.SafeCall(eventId);
        else
            cheats.RunEvent(eventId);
    }
}
