// Stand-in for OpenInFileBrowser (open-a-folder plug-in): prints the path; no file browser opens.
using System;

public static class OpenInFileBrowser
{
    public static void Open(string path)
    {
        Console.WriteLine("OpenInFileBrowser: " + path);
    }
}
