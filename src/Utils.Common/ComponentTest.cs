namespace PELDEBEX.Utils.Common
{
    using System.Configuration;

    /// <summary>
    /// The settings of the component.
    /// </summary>
    public static class ComponentTest
    {
        /// <summary>
        /// Gets the path of the license file, from the app setting LicenseFile.
        /// </summary>
        public static string LicenseFile => ConfigurationManager.AppSettings["LicenseFile"];
    }
}
