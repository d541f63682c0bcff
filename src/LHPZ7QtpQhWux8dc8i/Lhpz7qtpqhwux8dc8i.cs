namespace LHPZ7QtpQhWux8dc8i
{
    internal class ModuleInitializer
    {
        private static bool initialized;

        internal static void Initialize()
        {
        }
    }
}
