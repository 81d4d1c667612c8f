// Stand-in for a product's installer, the file that the update service offers and that
// Updater.InstallUpdate starts: it installs nothing, and says and records how it was started,
// in the file "<its own path>.log".
using System;
using System.IO;
using System.Reflection;

namespace SampleInstaller
{
    static class Program
    {
        static int Main(string[] args)
        {
            var arguments = string.Join(" ", args);
            Console.WriteLine("Sample installer started with: " + arguments);
            File.AppendAllText(Assembly.GetEntryAssembly().Location + ".log", arguments + Environment.NewLine);
            return 0;
        }
    }
}
