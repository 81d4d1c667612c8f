/*
 * Production tier: the SOAP service endpoint, or the REST base address when useRestAPI is true.
 */
using System;

namespace TorroTro.ServerEnvironmentInternals
{
    internal class Live : IServerEnvironment
    {
        Uri IServerEnvironment.GetServerUri(bool useRestAPI)
        {
            return !useRestAPI ? SoapServerUri.Live : RestServerUri.Live;
        }
    }
}
