// Stand-in for UnityEngine.Application (Unity engine), the parts tied to the frame loop and the machine:
// Quit ends EngineLoop.Run after the frame (OnApplicationQuit is sent and PlayerPrefs saved), dataPath is
// the folder of the game's code, OpenURL prints the address, CaptureScreenshot writes a PNG.
using System;
using System.IO;
using System.Net.NetworkInformation;

namespace UnityEngine
{
    public static partial class Application
    {
        public static int targetFrameRate { get; set; } = -1;

        public static string dataPath => Path.TrimEndingDirectorySeparator(AppContext.BaseDirectory);

        public static NetworkReachability internetReachability => NetworkInterface.GetIsNetworkAvailable()
            ? NetworkReachability.ReachableViaLocalAreaNetwork : NetworkReachability.NotReachable;

        public static void Quit() => EngineLoop.quitRequested = true;

        // Nothing is drawn, so the picture of the screen is black.
        public static void CaptureScreenshot(string filename)
            => File.WriteAllBytes(filename, new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false).EncodeToPNG());

        public static void OpenURL(string url) => Console.WriteLine("OpenURL: " + url);
    }
}
