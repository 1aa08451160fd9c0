/*
 * Holds the three rich-text fields that one challenge row displays.
 */
using UnityEngine;

using UnityEngine.UI;


public class ChallengeRowView : MonoBehaviour
{

    public IconsRichText Name;
    public IconsRichText Status;
	public IconsRichText Score;
}
