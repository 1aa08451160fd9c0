using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static TestGame;

// Cheat mode, the capture keys, the keyboard shortcuts and the "rate us" prompt, run from the start.
public class CheatAndKeysTests
{
    const string CheatMode = "hold MobileCheats 100\n", RateUs = "click CheatPanel1/ButtonPrefab(Clone)[18]\nwait 30\n";

    // A press shorter than 3 seconds opens nothing; a long one opens the first cheat panel, whose buttons run the cheats.
    [Fact]
    public void LongPressOpensTheCheats()
    {
        var s = Play("hold MobileCheats 60\nscreen\n" + CheatMode + "click CheatPanel1/ButtonPrefab(Clone)[10]\nwait 30\nscreen\n");
        Assert.DoesNotContain("Buttons/CheatPanel1", s[1]);
        Assert.Contains("CheatPanel1/ButtonPrefab(Clone)[10] [button] \"cheat_CreateWorkers\"", s[2]);
        Assert.Contains("Stats/PopulationLabel \"51/60\"", s[2]);
    }

    // The pyramids cheat completes every wonder, the overlapped tombs too; the main temple's final event runs.
    [Fact]
    public void ShowPyramidsCompletesEveryWonder()
    {
        var output = Run(NewGame() + CheatMode + "click CheatPanel1/ButtonPrefab(Clone)[7]\nwait 300\nscreen\n");
        Assert.DoesNotContain("Exception", output);
        Assert.Contains("wonder_completed_text_main_temple", output);
    }

    // P writes a picture of the screen; I steps through the modes that hide the interface, the fifth press shows it again.
    [Fact]
    public void CaptureKeys()
    {
        var data = Directory.CreateTempSubdirectory().FullName;
        var s = Play("key P\nkey I\nkey I\nkey I\nscreen\nkey I\nkey I\nscreen\n", data);
        Assert.Single(Directory.GetFiles(Path.Combine(data, "screenshots"), "*.png"));
        Assert.DoesNotContain("Buttons/Turn", s[1]);
        Assert.DoesNotContain("MapIconPrefab", s[1]);
        Assert.Contains("Buttons/Turn", s[2]);
        Assert.Contains("MapIconPrefab", s[2]);
    }

    // Escape answers a dialog with a closing button; Tab brings the camera back over the start cell, wherever it lies
    // on the map; the arrow keys move the camera.
    [Fact]
    public void EscapeAndTab()
    {
        var gc = Begin();
        for (int f = 0; f < 2000 && !EventDialogController.isDialogShown; f++) EngineLoop.RunFrame();
        string Header() => Object.FindObjectsOfType<Text>().First(t => t.name == "Header" && t.gameObject.activeInHierarchy).text;
        var first = Header();
        Press(KeyCode.Escape);
        Assert.NotEqual(first, Header());
        for (int f = 0; f < 2000 && EffectQueue.IsRunning; f++)
        {
            EngineLoop.RunFrame();
            GameObject.Find("auto_close_button")?.GetComponent<Button>().onClick.Invoke();
        }
        var mdc = MapDragController.Instance;
        var start = gc.FindCell(Global.StartCell);
        var p = MapViewController.GetCurrent().CellCustomPositions.TryGetValue(start.ID, out var custom) ? (Vector2)custom : (Vector2)start.Position;
        mdc.MoveCamera(new Vector2(-1000 * Mathf.Sign(p.x - 5), -1000 * Mathf.Sign(p.y - 5))); // to the far corner from the start cell
        Assert.True(p != mdc.CameraCurrentPosition);
        Press(KeyCode.Tab);
        Assert.Equal(p.x, mdc.CameraCurrentPosition.x, 0.01f);
        Assert.Equal(p.y, mdc.CameraCurrentPosition.y, 0.01f);

        // The arrow keys move the camera as far as the keyboard sensitivity of the settings says.
        float Down(int sensitivity)
        {
            GlobalState.Instance.CameraKeyboardSensitiveIndex = sensitivity;
            var y = mdc.CameraCurrentPosition.y;
            Press(KeyCode.DownArrow);
            return y - mdc.CameraCurrentPosition.y;
        }
        var index = GlobalState.Instance.CameraKeyboardSensitiveIndex;
        mdc.MoveCamera(new Vector2(0, 1000));
        float slow = Down(0), fast = Down(6);
        GlobalState.Instance.CameraKeyboardSensitiveIndex = index;
        Assert.True(slow > 0);
        Assert.Equal(7 * slow, fast, 0.001f);
    }

    static void Press(KeyCode key)
    {
        Input.SetKey(key, true);
        EngineLoop.RunFrame();
        Input.SetKey(key, false);
        for (int f = 0; f < 5; f++) EngineLoop.RunFrame();
    }

    // The prompt closed comes again; rated, it opens the store page and stays away for this version.
    [Fact]
    public void RateUsPrompt()
    {
        var s = Play(CheatMode + RateUs + "screen\nclick ButtonsGroup/ButtonPrefab(Clone)[0]\n" + RateUs
            + "screen\nclick ButtonsGroup/ButtonPrefab(Clone)[1]\n" + RateUs + "screen\n");
        Assert.Contains("Header \"general_rate_title1\"", s[1]);
        Assert.Contains("Header \"general_rate_title1\"", s[2]);
        Assert.Contains("OpenURL: http://127.0.0.1/store", s[2]);
        Assert.DoesNotContain("general_rate", s[3]);
    }
}
