using System.IO;

namespace TorroTro.Utilities
{
    /// <summary>
    /// Allows us to test file.
    /// </summary>
    interface IFile
    {
        /// <summary>
        /// This method Opens a file in read-only mode, returning a Stream object.
        /// </summary>
        /// <param name="fileName">A string that represents the file we are opening.</param>
        Stream OpenRead(string fileName);

        /// <summary>
        /// This method simply takes a specific file path and returns its contents as a string.
        /// </summary>
        /// <param name="fileName">The path to the file we are reading.</param>
        string ReadAllText(string fileName);

        /// <summary>
        /// This method checks to see if a parameterized path exists or not, returning a bool.
        /// </summary>
        /// <param name="path">The path to the file we are checking.</param>
        bool Exists(string path);
    }
}
