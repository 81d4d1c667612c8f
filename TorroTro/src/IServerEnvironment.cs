using System;

namespace TorroTro
{
    /// <summary>
    /// The interface used to decouple which server environment we are contacting from where in our code we use which server environment.
    /// </summary>
    public interface IServerEnvironment
    {
        /// <summary>
        /// Returns the Uri where we should send our message requests, based on which Api we want to send the request to.
        /// </summary>
        /// <param name="useRestApi">If true, sends the request to the rest Api server.  Otherwise, sends it to the soap Api server.</param>
        Uri GetServerUri(bool useRestApi);
    }
}
