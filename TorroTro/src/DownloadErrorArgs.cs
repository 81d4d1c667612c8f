/*
 * Event data wrapping a DownloadError so that download failures can be raised through standard
 * EventHandler events.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    [ExcludeFromCodeCoverage]
    public sealed class DownloadErrorArgs : EventArgs
    {
        public DownloadError Result { get; }
        public DownloadErrorArgs(DownloadError result)
        {
            Result = result;
        }
    }
}
