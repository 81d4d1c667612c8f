/*
 * Exception type that InstallUpdate throws, with the original failure as the inner exception, when
 * verifying or launching the installer fails.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    [ExcludeFromCodeCoverage]
    public class UnableToInstallUpdateException : Exception
    {
        public UnableToInstallUpdateException() : base() { }

        public UnableToInstallUpdateException(string message) : base(message) { }

        public UnableToInstallUpdateException(string message, Exception innerException) : base(message, innerException) { }
    }
}
