/*
 * Delegate type for reporting progress on an id, with a bool result passed to a callback.
 */
namespace GooglePlayGames
{
    using System;

    internal delegate void ReportProgress(string id, double progress, Action<bool> callback);
}
