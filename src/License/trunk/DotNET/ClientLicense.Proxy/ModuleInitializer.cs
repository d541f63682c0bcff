/*
 * Internal initialization hook; Initialize has an empty body and changes no state.
 */
namespace PELDEBEX.ServerCluster.License
{
    internal class ModuleInitializer
    {
        private static bool initialized;

        internal static void Initialize()
        {
        }
    }
}
