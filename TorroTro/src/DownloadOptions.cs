/*
 * Caller settings for a download: a required target folder, priority and metered-connection flags
 * fixed at construction, and settable retry and proxy options. ToString lists every setting for
 * diagnostics.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
	public sealed class DownloadOptions
	{
	    /// <summary>
	    /// Defaults to empty rather than null, so ToString and other readers need no null check.
	    /// </summary>
	    public string ProxyList { get; set; } = string.Empty;
		public string DownloadLocation { get; }

	    public DownloadOptions(string downloadFolder)
		{
			// Null, empty or whitespace-only folders throw ArgumentException, so DownloadLocation
			// is never blank on a constructed instance.
			if (string.IsNullOrWhiteSpace(downloadFolder))
			{
				throw new ArgumentException("downloadFolder");
			}

			DownloadLocation = downloadFolder;
		}

		public DownloadOptions(string downloadFolder, bool highPriority, bool allowDownloadingOverMeteredConnection) : this(downloadFolder)
		{
			HighPriority = highPriority;
			AllowDownloadingOverMeteredConnection = allowDownloadingOverMeteredConnection;
		}

		public bool HighPriority { get; }
		public bool AllowDownloadingOverMeteredConnection { get; }
	    public bool DisableAutomaticRetry { get; set; } = false;

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return
                "Download Options:\n" +
                $"  Download Location: {DownloadLocation}\n" +
                $"  High Priority: {HighPriority}\n" +
                $"  Allow Download Over Metered Connection: {AllowDownloadingOverMeteredConnection}\n" +
                $"  Disable Automatic Retry: {DisableAutomaticRetry}\n" +
                $"  Proxy List: {ProxyList}\n";
        }
    }
}
