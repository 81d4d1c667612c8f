/*
 * Immutable installer command-line arguments, joined with spaces, with preset combinations. Quiet
 * adds the silent, no-restart and updater-marker arguments, Interactive leaves out the silent one,
 * and None is empty. ToString yields the final string that is passed to the installer.
 */
using System;

namespace TorroTro
{
    public class InstallOptions
    {
        private readonly string _options;
        private const string _quietFlag = "/q";
        private const string _noRestartFlag = "/norestart";
        private const string _installedByUpdaterVariable = "SOLVOFEN_INSTALLED_BY_UPDATER=1";

        public static InstallOptions None { get; } = new InstallOptions();
        public static InstallOptions Quiet { get; } = new InstallOptions(_quietFlag, _noRestartFlag, _installedByUpdaterVariable);
        public static InstallOptions Interactive { get; } = new InstallOptions(_noRestartFlag, _installedByUpdaterVariable);

        public static InstallOptions Custom(params string[] options)
        {
            return new InstallOptions(options);
        }

        public static InstallOptions AppendOptions(InstallOptions options, params string[] newOptions)
        {
            // Joins the existing string and the new options with a space; when no new options are
            // given, the result keeps a trailing space.
            return new InstallOptions(options.ToString(), String.Join(" ", newOptions));
        }

        private InstallOptions(params string[] options)
        {
            _options = String.Join(" ", options);
        }

        public override string ToString()
        {
            return _options;
        }
    }
}
