/*
 * Environment that returns one fixed URI, built once from the given path, whatever the useRestAPI
 * flag says.
 */
using System;

namespace TorroTro.ServerEnvironmentInternals
{
    internal class Local : IServerEnvironment
    {
        private readonly Uri _localFile;

        internal Local(string filePath)
        {
            if (filePath == null)
                throw new ArgumentNullException(nameof(filePath));
            // Throws UriFormatException for a string that is neither an absolute URI nor a rooted
            // path.
            _localFile = new Uri(filePath);
        }

        Uri IServerEnvironment.GetServerUri(bool useRestAPI)
        {
            return _localFile;
        }
    }
}
