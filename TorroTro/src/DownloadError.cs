/*
 * Immutable record of a failed download: the library's error code, a numeric code from the
 * download API, and an untranslated message. ToString renders all three for logs, with both codes
 * shown in hexadecimal.
 */
using System.Diagnostics.CodeAnalysis;

namespace TorroTro
{
    [ExcludeFromCodeCoverage]
    public sealed class DownloadError
    {
        public DownloadError(DownloadErrorCodes downloadErrorCode, int apiErrorCode, string nonLocalizedErrorMessage)
        {
            DownloadErrorCode = downloadErrorCode;
            ApiErrorCode = apiErrorCode;
            NonLocalizedErrorMessage = nonLocalizedErrorMessage;
        }

        public DownloadErrorCodes DownloadErrorCode { get; }
        public int ApiErrorCode { get; }
        public string NonLocalizedErrorMessage { get; }

        [ExcludeFromCodeCoverage]
        public override string ToString()
        {
            return
                "Download Error Info:\n" +
                $"  Download Error Code: {DownloadErrorCode} - {IntToHexString((int)DownloadErrorCode)}\n" +
                $"  Api Error Code: {IntToHexString(ApiErrorCode)}\n" +
                $"  Non-localized Error Message: {NonLocalizedErrorMessage}\n";
        }

        [ExcludeFromCodeCoverage]
        private string IntToHexString(int value)
        {
            // Formats as uppercase hex with a 0x prefix, so 255 becomes 0xFF, and a negative value
            // such as -1 prints as its 32-bit pattern 0xFFFFFFFF.
            return $"0x{value.ToString("X")}";
        }
    }
	}
