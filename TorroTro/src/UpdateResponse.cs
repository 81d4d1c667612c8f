/*
 * Result of an update check. The offered version, the installed version and the release notes are
 * public; the download link, expected file hash and product name stay internal to the library.
 * IsUpToDate compares the two versions.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    public class UpdateResponse
    {
        public Version NextVersion { get; set; }

        public Version CurrentVersion { get; set; }

        public Uri ReleaseNotesURL { get; set; }

        /// <summary>
        /// Gets or sets the download link.
        /// </summary>
        internal Uri DownloadLink { get; set; }

        /// <summary>
        /// Gets or sets the file hash code.
        /// </summary>
        internal string FileHashCode { get; set; }

        /// <summary>
        /// Gets or sets the product.
        /// </summary>
        internal string Product { get; set; }

		public bool IsUpToDate()
		{
			// A missing NextVersion means there is no update. Otherwise the result is up to date
			// unless NextVersion is greater: 2.1 against 2.0 compares as 1, so this returns false.
			// A null CurrentVersion makes any NextVersion count as newer.
			return NextVersion == null || NextVersion.CompareTo(CurrentVersion) <= 0;
		}

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return
                $"Update Response:\n" +
                $"  Next Version: {NextVersion}\n" +
                $"  Current Version: {CurrentVersion}\n" +
                $"  Release Notes URL: {ReleaseNotesURL}\n" +
                $"  Is Up-to-date: {IsUpToDate()}\n" +
                $"  Download Link: {DownloadLink}\n" +
                $"  File Hash Code: {FileHashCode}\n" +
                $"  Product: {Product}\n";
        }
    }
}
