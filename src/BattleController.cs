/*
 * Holds scene references to a battle canvas and a war layout.
 */
using UnityEngine;
using UnityEngine.UI;

public class BattleController : MonoBehaviour 
{
    public Canvas battleCanvas;
    public WarLayout warLayout;
}
