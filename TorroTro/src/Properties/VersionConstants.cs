/*
 * Compile-time string constants for the company name, product name and library version.
 */
namespace TorroTro.Properties
{
    class VersionConstants
    {
        public const string CompanyName = "Example Software Inc.";
        public const string ProductName = "TorroTro";
        public const string CurrentVersion = "100.0.0.13374";
    }
}
