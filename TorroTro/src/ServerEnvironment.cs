/*
 * Hands out cached IServerEnvironment instances for each update server tier. Dev, Stage and Live
 * are created once and reused; Local is cached too, but is rebuilt whenever a different file path
 * is requested.
 */
using System;

namespace TorroTro
{
    /// <see cref="IServerEnvironment"/>
    public class ServerEnvironment
    {
        private static IServerEnvironment _local = new ServerEnvironmentInternals.Local(@"file:///C:\LocalUpdater\updateResponse.xml");

        public static IServerEnvironment Local(String filePath = @"file:///C:/LocalUpdater/updateResponse.xml")
        {
            // Compares the cached instance's Uri text with the requested path; on any difference,
            // a new Local replaces the shared cache for all later callers.
            if(_local.GetServerUri(false).ToString() != filePath)
                _local = new ServerEnvironmentInternals.Local(filePath);
            return _local;
        }
        private static readonly IServerEnvironment _dev = new ServerEnvironmentInternals.Dev();
        public static IServerEnvironment Dev()
        {
            return _dev;
        }
        private static readonly IServerEnvironment _stage = new ServerEnvironmentInternals.Stage();
        public static IServerEnvironment Stage()
        {
            return _stage;
        }
        private static readonly IServerEnvironment _live = new ServerEnvironmentInternals.Live();
        public static IServerEnvironment Live()
        {
            return _live;
        }
    }
}
