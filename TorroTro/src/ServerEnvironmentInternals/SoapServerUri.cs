/*
 * Full SOAP service endpoints for each tier, chosen by the environment classes when useRestAPI is
 * false; unlike the REST addresses, these include the service path.
 */
using System;

namespace TorroTro.ServerEnvironmentInternals
{
    static class SoapServerUri
    {
        public static Uri Dev = new Uri("https://updater-dev.example/SOLVOFENUpdate_deploy/Updates.asmx");
        public static Uri Stage = new Uri("https://updater-stage.example/SOLVOFENUpdate_deploy/Updates.asmx");
        public static Uri Live = new Uri("https://updater.example/SOLVOFENUpdate_deploy/Updates.asmx");
    }
}
