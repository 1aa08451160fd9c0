using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapDragControllerTests
{
    // In a started game the map view has laid the camera over the city map.
    [Fact]
    public void LookToMovesTheCameraToTheCellAndTheQueueGoesOnWhenItArrives()
    {
        var gc = TestGame.Start();
        // The player closes the loading screen and answers the opening dialogs; then the queue is idle.
        var begin = LoaderController.Instance.GetComponentInChildren<Button>(true);
        for (int frame = 0; frame < 300 && !begin.interactable; frame++) EngineLoop.RunFrame();
        begin.onClick.Invoke();
        for (int frame = 0; frame < 2000 && EffectQueue.IsRunning; frame++)
        {
            EngineLoop.RunFrame();
            Object.FindObjectOfType<EventDialogController>()?.GetComponentsInChildren<Button>()
                .FirstOrDefault(b => b.name.StartsWith("ButtonPrefab"))?.onClick.Invoke();
        }
        Assert.False(EffectQueue.IsRunning);
        var mdc = MapDragController.Instance;
        // A cell near the top edge of the map, whose cells lie from 0 to 10.
        var cell = gc.City.Cells.Values.First(c => (Vector2)c.Position != mdc.CameraCurrentPosition && c.Position.y > 9
            && !MapViewController.GetCurrent().CellCustomPositions.ContainsKey(c.ID));

        var locker = new GameEvent();
        bool started = false;
        Vector2? arrivedAt = null;
        mdc.LookTo(locker, cell, 2f, () => started = true);
        EffectQueue.Add(locker, () => arrivedAt = mdc.CameraCurrentPosition);
        for (int frame = 0; frame < 300 && arrivedAt == null; frame++)
            EngineLoop.RunFrame();

        Assert.True(started);
        Assert.Equal(cell.Position.x, arrivedAt.Value.x, 3);
        Assert.Equal(cell.Position.y, arrivedAt.Value.y, 3);
        Assert.Equal(2f, mdc.CameraCurrentZoom, 3);
    }
}
