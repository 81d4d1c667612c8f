/*
 * Base addresses of the REST update service for each tier, chosen by the environment classes when
 * useRestAPI is true.
 */
using System;

namespace TorroTro.ServerEnvironmentInternals
{
    static class RestServerUri
    {
        public static Uri Dev = new Uri("https://updater-dev.example");
        public static Uri Stage = new Uri("https://updater-stage.example");
        public static Uri Live = new Uri("https://updater.example");
    }
}
