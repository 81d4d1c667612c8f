/*
 * Registers a custom URL protocol under HKEY_CLASSES_ROOT, so that the shell opens such links with
 * the editor executable in installDir; it writes the protocol marker, an icon and an open command.
 */
using Microsoft.Win32;

namespace ExtraSteps
{
  static class RegKeyFixes
  {
    //
    // When we install, we need to set the protocol handling to the
    // installed version of SnagitEditor.exe.

    public static void AddAssetStoreProtocolRegKeys(string installDir)
    {
      RegistryKey classesRoot = Registry.ClassesRoot;

      var assetstoreKey = classesRoot.CreateSubKey("obsadexsnagit");
      assetstoreKey.SetValue("", "URL:Snagit Protocol");
      assetstoreKey.SetValue("URL Protocol", "");
      var assetstoreIconKey = assetstoreKey.CreateSubKey("DefaultIcon");
      assetstoreIconKey.SetValue("", installDir + @"\SnagitEditor.exe");
      var assetstoreCommandKey = classesRoot.CreateSubKey(@"obsadexsnagit\Shell\open\command");
      // Quotes both the executable path and the %1 that the shell replaces with the link;
      // installDir C:\App gives the quoted executable path under C:\App followed by "%1".
      assetstoreCommandKey.SetValue("", "\"" + installDir + @"\SnagitEditor.exe" + "\" \"%1\"");
      assetstoreCommandKey.Close();
      assetstoreIconKey.Close();
      assetstoreKey.Close();
    }
  }
}
