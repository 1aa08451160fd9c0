/*
 * Adds a second Calsatro image to an InformationLayout.
 */
using UnityEngine.UI;

public class TwoCalsatroLayout : InformationLayout
{
    public Image SecondCalsatro;
}
