/*
 * Development tier: the SOAP endpoint when useRestAPI is false, otherwise the REST base address.
 */
using System;

namespace TorroTro.ServerEnvironmentInternals
{
    internal class Dev : IServerEnvironment
    {
        Uri IServerEnvironment.GetServerUri(bool useRestAPI)
        {
            return !useRestAPI ? SoapServerUri.Dev : RestServerUri.Dev;
        }
    }
}
