/*
 * Removes earlier installed releases before an install goes on. DetectAndUninstallPreviousVersions
 * walks the fixed product-code list. For each code, RunMsiExecUninstall first asks
 * CheckForUninstallString whether the machine registry holds an uninstall entry with an
 * UninstallString value, and only then starts an elevated, silent msiexec removal and waits for
 * it. Results are combined so that every code is tried, and a single false makes Main return exit
 * code 1.
 */
using Microsoft.Win32;
using SnagitBA;
using System;
using System.Diagnostics;
using System.Linq;

namespace ExtraSteps
{
  static class PreviousSnagitDetection
  {
    /// <summary>
    /// This path is relative to HKEY_LOCAL_MACHINE, and the trailing backslash lets a braced
    /// product code be appended directly to form the per-product subkey path.
    /// </summary>
    const string HklmUninstallRegKey = @"SOFTWARE\Microsoft\Windows\CurrentVersion\Uninstall\";
    /// <summary>
    /// Product codes of earlier releases, each taken from Constants. A release missing here is
    /// never detected or removed, and the array order is the order in which removals run.
    /// </summary>
    static readonly string[] PreviousSnagitVersions =
    {
            // 2024.3.9
            Constants.ProductCode24_3_9,
            // 2024.3.8
            Constants.ProductCode24_3_8,
            // 2024.3.7
            Constants.ProductCode24_3_7,
            // 2024.3.6
            Constants.ProductCode24_3_6,
            // 2024.3.5
            Constants.ProductCode24_3_5,
            // 2024.3.4
            Constants.ProductCode24_3_4,
            // 2024.3.3
            Constants.ProductCode24_3_3,
            // 2024.3.2
            Constants.ProductCode24_3_2,
            // 2024.3.1
            Constants.ProductCode24_3_1,
            // 2024.3.0
            Constants.ProductCode24_3_0,
            // 2024.2.5
            Constants.ProductCode24_2_5,
            // 2024.2.4
            Constants.ProductCode24_2_4,
            // 2024.2.3
            Constants.ProductCode24_2_3,
            // 2024.2.2
            Constants.ProductCode24_2_2,
            // 2024.2.1
            Constants.ProductCode24_2_1,
            // 2024.2.0
            Constants.ProductCode24_2_0,
            // 2024.1.5
            Constants.ProductCode24_1_5,
            // 2024.1.4
            Constants.ProductCode24_1_4,
            // 2024.1.3
            Constants.ProductCode24_1_3,
            // 2024.1.2
            Constants.ProductCode24_1_2,
            // 2024.1.1
            Constants.ProductCode24_1_1,
            // 2024.1.0
            Constants.ProductCode24_1_0,
            // 2024.0.4
            Constants.ProductCode24_0_4,
            // 2024.0.3
            Constants.ProductCode24_0_3,
            // 2024.0.2
            Constants.ProductCode24_0_2,
            // 2024.0.1
            Constants.ProductCode24_0_1,
            // 2024.0.0
            Constants.ProductCode24_0_0,
    };

    /// <summary>
    /// Returns true when no listed release needed removing or every removal succeeded, and false if
    /// any check or msiexec run failed.
    /// </summary>
    public static bool DetectAndUninstallPreviousVersions()
    {
      var returnValue = true;
      foreach (var item in PreviousSnagitVersions)
      {
        // Compound &= on bool does not short-circuit, so RunMsiExecUninstall runs for every code
        // even after an earlier failure; for example, results true, false, true give false.
        returnValue &= RunMsiExecUninstall(item);
      }

      return returnValue;
    }

    private static bool CheckForUninstallString(string productCode)
    {
      // On 32-bit Windows only the 32-bit view is searched. On 64-bit Windows the 64-bit view is
      // tried first, and the 32-bit (WOW6432Node) view is tried only if that finds nothing.
      if (!Environment.Is64BitOperatingSystem)
      {
        return CheckForUninstallString(productCode, RegistryView.Registry32);
      }
      else
      {
        return CheckForUninstallString(productCode, RegistryView.Registry64)
          || CheckForUninstallString(productCode, RegistryView.Registry32);
      }
    }

    private static bool CheckForUninstallString(string productCode, RegistryView view)
    {
      using (var key = RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, view))
      {
        using (var subkey = key.OpenSubKey(HklmUninstallRegKey + productCode))
        {
          // A missing key gives a null subkey and so false. An existing key must also hold a value
          // named exactly UninstallString, matched case-sensitively by LINQ Contains.
          if(subkey != null && subkey.GetValueNames().Contains("UninstallString"))
          {
            return true;
          }
        }
      }

      return false;
    }

    /// <summary>
    /// True means there was nothing to do or the removal succeeded. A non-zero msiexec exit code
    /// gives false, and so does any exception, including one from the registry check or from Start
    /// when elevation is refused.
    /// </summary>
    private static bool RunMsiExecUninstall(string productCode)
    {
      try
      {
        if (CheckForUninstallString(productCode))
        {
          // /X removes the product, /qn runs with no UI, and UPGRADINGPRODUCTCODE passes the
          // current product code to the package being removed, while runas asks for elevation.
          var psi = new ProcessStartInfo
          {
            FileName = "msiexec.exe",
            Arguments = $@"/X {productCode} /qn UPGRADINGPRODUCTCODE={Constants.ProductCode}",
            // Verb is only honoured through the shell, so runas needs UseShellExecute.
            UseShellExecute = true,
            Verb = "runas"
          };

          using (var process = new Process
          {
            StartInfo = psi
          })
          {
            process.Start();
            // Blocks until msiexec exits, so that ExitCode can be read and the next code's removal
            // does not overlap this one.
            process.WaitForExit();

            if (process.ExitCode != 0)
            {
              // uninstall failed, don't continue the install procedure
              return false;
            }
          }
        }
      }
      catch (Exception)
      {
        return false;
      }

      return true;
    }
  }
}
