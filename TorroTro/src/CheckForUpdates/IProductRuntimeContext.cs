namespace TorroTro.CheckForUpdates
{
    /// <summary>
    /// This interface abstracts away any information acquired at runtime, which is specific to the current process, and
    /// the OS it is running on.
    /// </summary>
    interface IProductRuntimeContext
    {
        /// <summary>
        /// Retrieves the hardware bitness of the process (sent as a supplemental field to our soap or rest message).
        /// This is used to give back an update for a product based on its hardware bitness. With our Mac products, we search
        /// for more integer values of processBitness, in order to update Catalina and below, and Big and Little sur binaries.
        /// </summary>
        string GetProcessBitness();

        /// <summary>
        /// Retrieves the current language of the operating system. This is used to send a specific language for a product:
        /// currently, we search for "English", "German", "French", "Spanish", "TCH", "SCH", "PorBR" as languages. We default to English.
        /// </summary>
        string GetProductLanguage();

        /// <summary>
        /// Retrieves the current version of the operating system. This is used to send a specific OS version for a product: 
        /// currently, we search for "2003", "XP", "Win8", "Win10" as OS Versions. If we cannot find the OS version post-2003, we send win 7.
        /// </summary>
        string GetOSVersion();
    }
}
