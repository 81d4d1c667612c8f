using System.Security.Cryptography;

namespace TorroTro.Utilities
{
    /// <summary>
    /// An interface for our HashAlgorithmFactory object that lets us create a HashAlgorithm object in a mockable way.
    /// </summary>
    interface IHashAlgorithmFactory
    {
        /// <summary>
        /// Creates a HashAlgorithm object for us to use in IHashUtility.
        /// </summary>
        HashAlgorithm CreateHashAlgorithm();
    }
}
