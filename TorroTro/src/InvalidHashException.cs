/*
 * Exception type signalling a file hash mismatch; Updater turns it into a download error or an
 * install failure.
 */
using System;
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
	[ExcludeFromCodeCoverage]
    public class InvalidHashException : Exception
    {
        public InvalidHashException() : base() { }

        public InvalidHashException(string message) : base(message) { }

        public InvalidHashException(string message, Exception innerException) : base(message, innerException) { }
    }
}
