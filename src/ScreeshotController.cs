using System.Collections.Generic;
using System.Linq;

public class ScreeshotController : UnityEngine.MonoBehaviour
{
    public int hudMode;
    public UnityEngine.Canvas MainCanvas;
    bool _techIsScrolling;
    const string MenuSceneName = "Menu Scene";

    static string screenshotDir
    {
        get
        {
            // The folder is created on first access if it is missing, so CaptureScreenshot always
            // has a target directory.
            string dir = UnityEngine.Application.persistentDataPath + "/screenshots/";
            if (!System.IO.Directory.Exists(dir))
                System.IO.Directory.CreateDirectory(dir);
            return dir;
        }
    }

    bool IsClickAvailable()
    {
        return ScreeshotController.MenuSceneName != UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
    }

    protected void Update()
    {
        if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.P))
        {
            System.DateTime date = System.DateTime.Now;
            string str = date.ToString("yyyyMMddhhmmss") + ".png";
            UnityEngine.Application.CaptureScreenshot(ScreeshotController.screenshotDir + str);
        }
        if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.I) && this.IsClickAvailable())
        {
            // For non-negative values this equals hudMode + 1 wrapped to 0 through 4: 4 gives 10 %
            // 5 = 0, which restores the full HUD.
            this.hudMode = (6 + this.hudMode) % 5;
            if (this.hudMode == 0)
            {
                this.MainCanvas.gameObject.SetActive(true);
                Global.DisableCellIcons = false;
                Global.DisableCellWorkers = false;
                Global.DisableTooltips = false;
                Assets.Utils.MapTooltipLayerSwitcher.Instance.TurnOffCamera(false);
                this.RefreshAllCellViews();
                GameContext.Current.NotifySubscribers();
            }
            else if (this.hudMode == 1)
            {
                Global.DisableTooltips = true;
                Assets.Utils.MapTooltipLayerSwitcher.Instance.TurnOffCamera(true);
                this.HideAllTooltips();
                GameContext.Current.NotifySubscribers();
            }
            else if (this.hudMode == 2)
            {
                this.MainCanvas.gameObject.SetActive(false);
            }
            else if (this.hudMode == 3)
            {
                Global.DisableCellIcons = true;
                this.RefreshAllCellViews();
            }
            else if (this.hudMode == 4)
            {
                Global.DisableCellWorkers = true;
                this.RefreshAllCellViews();
            }
        }
        if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.Y) && this.IsClickAvailable())
        {
            // Y and U share this flag, so while either direction is scrolling, pressing either key
            // stops it instead of starting the other way.
            if (!this._techIsScrolling)
            {
                UnityEngine.Object.FindObjectOfType<TechController>().ScrollToEdge(false);
                this._techIsScrolling = true;
            }
            else
            {
                this._techIsScrolling = false;
                // Stopping works by halting every coroutine on the tech controller, not just the
                // scroll.
                UnityEngine.Object.FindObjectOfType<TechController>().StopAllCoroutines();
            }
        }
        if (UnityEngine.Input.GetKeyUp(UnityEngine.KeyCode.U) && this.IsClickAvailable())
        {
            if (!this._techIsScrolling)
            {
                UnityEngine.Object.FindObjectOfType<TechController>().ScrollToEdge(true);
                this._techIsScrolling = true;
            }
            else
            {
                this._techIsScrolling = false;
                UnityEngine.Object.FindObjectOfType<TechController>().StopAllCoroutines();
            }
        }
    }
    void HideAllTooltips()
    {
        TooltipView[] array = UnityEngine.Object.FindObjectsOfType<TooltipView>();
        for (int index = 0; index < ((IEnumerable<TooltipView>)array).Count<TooltipView>(); ++index)
        {
            // Each tooltip is unlocked and then hidden at once.
            array[index].Unlock();
            array[index].HideImmediately();
        }
    }

    void RefreshAllCellViews()
    {
        CellView[] array = UnityEngine.Object.FindObjectsOfType<CellView>();
        for (int index = 0; index < ((IEnumerable<CellView>)array).Count<CellView>(); ++index)
        {
            CellView cellView = array[index];
            if (cellView.GetContext() != null) // the views of a map not yet shown hold no cell
                cellView.MarkDirty();
        }
    }
}
