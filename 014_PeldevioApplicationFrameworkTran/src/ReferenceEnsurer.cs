/*
 * Its static constructor calls ControlsReferenceEnforcer.EnforceAssemblyManifestReference the
 * first time the class is touched.
 */
using Peldevio.ApplicationFramework.Controls.ReferenceEnforcer;

namespace Peldevio.ApplicationFramework.Transfer
{
    internal static class ReferenceEnsurer
    {
        static ReferenceEnsurer()
        {
            ControlsReferenceEnforcer.EnforceAssemblyManifestReference();
        }
    }
}
