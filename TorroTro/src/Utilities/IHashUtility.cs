namespace TorroTro.Utilities
{
    /// <summary>
    /// An interface for our HashUtility class so that we can test the hash value we get upon complete download of a BITS Job.
    /// </summary>
    interface IHashUtility
    {
        /// <summary>
        /// This method validates that the fileName passed in has the hash passed in.
        /// </summary>
        void AssertFileHasExpectedHash(string fileName, string expectedHash);

        /// <summary>
        /// Computes the hash of the requested file.
        /// </summary>
        string ComputeHash(string fileName);
    }
}
