using SnagitBA;
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExtraSteps
{
  static class Program
  {
    /// <summary>
    /// Arguments arrive as key=value pairs. Returns 1 only when removing an earlier build failed;
    /// otherwise returns 0.
    /// </summary>
    static int Main(string[] args)
    {
      // parse host payload, building parameter map we need to maintain via
      // formatting changes
      Dictionary<string, string> argMap = new Dictionary<string, string>();
      args.ToList().ForEach(a =>
      {   
        // An argument with no '=' or more than one '=' gives a length other than 2 and is dropped.
        var splitArgs = a.Split(new char[] { '=' });
        if (splitArgs.Length == 2)
        {
          argMap.Add(splitArgs[0], splitArgs[1]);
        }
      });

      if(argMap.ContainsKey(Constants.ExtraStepsState))
      {
        // if install state then do stuff
        if (argMap[Constants.ExtraStepsState] == Constants.ExtraStepsInstallState)
        {
          // DETECT ANY PREVIOUS SNAGIT VERSIONS AND UNINSTALL THEM
          if(!PreviousSnagitDetection.DetectAndUninstallPreviousVersions())
          {
            // Exits before the protocol registration, so a failed removal leaves the protocol keys
            // untouched.
            return 1;
          }
        }
      }

      // INSTALL .ASSETSTORE PROTOCOL REGISTRY KEYS
      if (argMap.ContainsKey("InstallDir"))
      {
        // Runs in every state, not just install, whenever InstallDir is supplied.
        RegKeyFixes.AddAssetStoreProtocolRegKeys(argMap["InstallDir"]);
      }

      return 0;
    }
  }
}
