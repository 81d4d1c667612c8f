/*
 * Bundles what a download job needs: the caller's options, the validated update response, and the
 * job and file names that Updater fills in later. The constructor refuses any response that fails
 * IsResponseDownloadable.
 */
using System;
using TorroTro.Utilities;

namespace TorroTro.DownloadUpdates
{
    internal sealed class DownloadSettings
    {
        internal IFile _fileHelper;
		public DownloadOptions Options { get; set; }
		public UpdateResponse Response { get; set; }
		public string DownloadName { get; set; }
		public string DownloadFileName { get; set; }

		public DownloadSettings(DownloadOptions options, UpdateResponse response)
		{
            // Must be created before validation, because links with the file scheme are checked
            // for existence through it.
            _fileHelper = new File();
            if (!IsResponseDownloadable(response))
			{
				throw new ArgumentException("Missing or invalid fields.", "response");
			}

			Options = options;
			Response = response;
        }

        public bool IsResponseDownloadable(UpdateResponse response)
        {
            if (response == null)
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(response.FileHashCode))
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(response.Product))
            {
                return false;
            }

            if (response.DownloadLink == null)
            {
                return false;
            }

            // A default Version is 0.0, so a response offering version 0.0 counts as not
            // downloadable.
            if (response.NextVersion == null || response.NextVersion == new Version())
            {
                return false;
            }

            // Only https and file links pass; http or any other scheme is rejected.
            if (response.DownloadLink.Scheme != Uri.UriSchemeHttps && response.DownloadLink.Scheme != Uri.UriSchemeFile)
            {
                return false;
            }

            // A file link must name a local path that exists at the time of the check.
            if (response.DownloadLink.Scheme == Uri.UriSchemeFile && !_fileHelper.Exists(response.DownloadLink.LocalPath))
            {
                return false;
            }

            return true;
        }

    }
}
