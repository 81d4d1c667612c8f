using System.Diagnostics;

namespace TorroTro
{
    /// <summary>
    /// Wraps process start-up so installer launching can be replaced in tests.
    /// </summary>
    interface IProcess
    {
        /// <summary>
        /// Starts the program at a given fileName, with the options in arguments.
        /// </summary>
        Process Start(string fileName, string arguments);

        /// <summary>
        /// Takes the ProcessStartInfo object and starts the program specified in the StartInfo.
        /// </summary>
        Process Start(ProcessStartInfo startInfo);
    }
}
