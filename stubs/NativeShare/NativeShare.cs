// Stand-in for NativeShare (native sharing plug-in): prints what it would share; no share sheet opens.
using System;

public static class NativeShare
{
    public static void Share(string body, string filePath, string url, string subject, string mimeType, bool chooser, string chooserText)
    {
        Console.WriteLine($"NativeShare: {chooserText} [{subject}] {body} {url} {filePath} ({mimeType})");
    }
}
