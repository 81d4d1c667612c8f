/*
 * Exception type that Updater throws to wrap failures of an update check; it adds nothing beyond
 * the standard constructors.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    [ExcludeFromCodeCoverage]
    public class CheckForUpdatesException : Exception
    {
        public CheckForUpdatesException() : base() { }

        public CheckForUpdatesException(string message) : base(message) { }

        public CheckForUpdatesException(string message, Exception innerException) : base(message, innerException) { }
    }
}
