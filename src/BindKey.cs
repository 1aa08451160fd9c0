/*
 * Lets a keyboard key press a UI Button. Start picks Input.GetKey, GetKeyDown or GetKeyUp from
 * Event, and Update invokes onClick when that check passes for Key. Nothing fires while
 * CursorController.Ignored is set, while the button is not interactable, or while any object in
 * lockers is active. A static flag shared by all instances lets only one binding fire per frame,
 * and LateUpdate clears it for the next frame.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class BindKey : MonoBehaviour
{
    /// <summary>
    /// Set by whichever binding fires first in Update and cleared in LateUpdate, so two bindings
    /// that match in the same frame never both click.
    /// </summary>
    private static bool buttonProcessed = false;

    public KeyCode Key;
    public KeyEvent Event;
    private Button button;
    private Func<KeyCode, bool> selectedAction;

    /// <summary>
    /// May be null, in which case nothing blocks the key.
    /// </summary>
    public List<GameObject> lockers;

    public enum KeyEvent
    {
        GetKey, GetKeyDown, GetKeyUp
    }

    private void Start()
    {
        button = GetComponent<Button>();
        switch (Event)
        {
            case KeyEvent.GetKey:
                selectedAction = Input.GetKey;
                break;
            case KeyEvent.GetKeyDown:
                selectedAction = Input.GetKeyDown;
                break;
            case KeyEvent.GetKeyUp:
                selectedAction = Input.GetKeyUp;
                break;
            default:
                selectedAction = Input.GetKeyUp;
                break;
        }
    }

    private void Update()
    {
        if (CursorController.Ignored)
        {
            return;
        }

        if (button.interactable && selectedAction(Key))
        {
            if (buttonProcessed)
            {
                return;
            }

            if (lockers != null)
            {
                foreach (var locker in lockers)
                {
                    if (locker.activeSelf)
                    {
                        return;
                    }
                }
            }

            buttonProcessed = true;
            button.onClick.Invoke();
        }
    }

    private void LateUpdate()
    {
        if (buttonProcessed)
        {
            buttonProcessed = false;
        }
    }
}
