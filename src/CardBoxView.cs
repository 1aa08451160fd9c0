/*
 * Lets the player take a worker card from the in-game deck only while free workers remain, counted
 * as population minus busy workers.
 */
using UnityEngine;

// не для сундука, а для колоды с картами в игре.
public class CardBoxView : MonoBehaviour, ICardHolder
{
    // controller
    public CardController cardController;

    void Start ()
    {
        cardController = FindObjectOfType<CardController>();
    }

    void OnMouseDown()
    {
        var aviableWorkersCount = (GameContext.Current.Population - GameContext.Current.BusyWorkers);
        if (aviableWorkersCount > 0)
            cardController.OnStartMoving(this);
    }

    public bool AddWorker()
    {
        return true;
    }
    public bool RemoveWorker()
    {
        // Example: population 5 with 5 busy gives 0, so removal is refused.
        var aviableWorkersCount = (GameContext.Current.Population - GameContext.Current.BusyWorkers);
        if (aviableWorkersCount > 0)
            return true;
        else
            return false;
    }
}
