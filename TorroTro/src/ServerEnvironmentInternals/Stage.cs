/*
 * Staging tier: the SOAP endpoint when useRestAPI is false, otherwise the REST base address.
 */
using System;

namespace TorroTro.ServerEnvironmentInternals
{
    internal class Stage : IServerEnvironment
    {
        Uri IServerEnvironment.GetServerUri(bool useRestAPI)
        {
            return !useRestAPI ? SoapServerUri.Stage : RestServerUri.Stage;
        }
    }
}
