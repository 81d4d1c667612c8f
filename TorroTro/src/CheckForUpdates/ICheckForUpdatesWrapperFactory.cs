using System;

namespace TorroTro.CheckForUpdates
{
    /// <summary>
    /// Chooses the wrapper implementation from the server URI supplied by the server environment.
    /// </summary>
    interface ICheckForUpdatesWrapperFactory
    {
        /// <summary>
        /// Creates the proper check for updates wrapper based on the serverUri argument, meaning either the local server or the rest Api.
        /// </summary>
        /// <param name="serverUri">This Uri specifies which server we should be contacting.  It is gained from our server environment upon instantiation.</param>
        /// <param name="enableMajorVersionUpdates">Specify whether a check for updates call should search for differing major versions (product release upgrades).</param>
        ICheckForUpdatesWrapper Create(Uri serverUri, bool enableMajorVersionUpdates);
    }
}
