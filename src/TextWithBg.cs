/*
 * Exposes an assigned Text label's content as a string property.
 */
using UnityEngine;
using UnityEngine.UI;

public class TextWithBg : MonoBehaviour
{
    public Text TextLabel;

    public string text
    {
        get { return TextLabel.text; }
        set { TextLabel.text = value; }
    }
}
