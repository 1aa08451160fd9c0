using System;
using UnityEngine;
using UnityEngine.UI;

public class LoadinfSceneController : MonoBehaviour
{
    public GameObject HorizontalCalsatroLayout;
    public GameObject ZBufferCanvas;
    public RawImage ZBufferImage;

    public LoaderController loaderController
    {
        get { return LoaderController.Instance; }
    }

    void Start()
    {
        int width = 0;
        int height = 0;

#if UNITY_STANDALONE_WIN
        width = GlobalConfig.Instance.StandaloneConfig.switching_width;
        height = GlobalConfig.Instance.StandaloneConfig.switching_height;
#endif
        GameScaler.UpdateGameScale(width, height);
        MainController.AddLoadingListener(loaderController.OnLoadProgress);
        GC.Collect(3, GCCollectionMode.Forced);
        ZBufferCanvas.SetActive(false);

    }

    public void ShowCanvas()
    {
        ZBufferCanvas.SetActive(true);
    }

}
