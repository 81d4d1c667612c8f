namespace TorroTro.CheckForUpdates
{
    /// <summary>
    /// An interface that lets TorroTroSDK decouple from the actually registry components of the Microsoft dotnet framework.
    /// </summary>
    interface IRegistryKey
    {
        /// <summary>
        /// Retrieves an array of strings that contains the names of all the subkeys under our current key.
        /// </summary>
        string[] GetSubKeyNames();

        /// <summary>
        /// Retrieves the object with the specified name for the current key. Should only be used when passing in "Version" string.
        /// </summary>
        object GetValue(string name);

        /// <summary>
        /// Retrieves a specified subkey according to the sring argument passed in.
        /// </summary>
        IRegistryKey OpenSubKey(string name);
    }
}
