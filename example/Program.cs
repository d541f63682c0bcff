/*
 * Wires a LicenseProxy, a ClientLicenseManager and an in-memory user store to the
 * ActivationServiceStandIn and JessStandIn, seeds three users, then prints each job's result in
 * turn. The file readings, the serial-number check, the new-license check and the proxy answers
 * come first. The counted client features follow, then the users after AssignNewFeatures. Last it
 * starts ClientLicenseMonitor, waits for its first pass, and then stops the monitor and the
 * listener.
 */
namespace PELDEBEX.ServerCluster.License.Example
{
    using System;
    using System.Threading;
    using PELDEBEX.ServerCluster.License.Stubs;
    using PELDEBEX.Utils.Common;

    /// <summary>
    /// Plays a caller of the library: runs each job against the stand-ins and prints its result.
    /// </summary>
    public static class Program
    {
        /// <summary>
        /// Runs the jobs on the license file of the app setting LicenseFile.
        /// </summary>
        public static void Main()
        {
            var licenseFile = ComponentTest.LicenseFile;
            var activationService = new ActivationServiceStandIn();
            // Started before any manager call so that the activation web requests made below find
            // a listener on the ServerURL address.
            activationService.Start();

            var activationWebService = new ActivationWebServiceImpl();
            var licenseProxy = new LicenseProxy(new JessStandIn(licenseFile), activationWebService);
            var userLicenseService = new InMemoryUserLicenseService();
            // Seeds three users holding two, one and no features. Update adds only objects not
            // already stored, and UserLicense doesn't override Equals, so each new instance is
            // added.
            userLicenseService.Update(new UserLicense { ClientLicense = new ClientLicense { ClientFeatureTypes = { ClientFeatureType.RunProject, ClientFeatureType.RunReport } } });
            userLicenseService.Update(new UserLicense { ClientLicense = new ClientLicense { ClientFeatureTypes = { ClientFeatureType.Administration } } });
            userLicenseService.Update(new UserLicense { ClientLicense = new ClientLicense() });
            var manager = new ClientLicenseManager(licenseProxy, userLicenseService, activationWebService);

            Console.WriteLine($"License file {licenseFile}: serial number {manager.GetSerialNumber(licenseFile)}, version {manager.GetVersion(licenseFile)}, update date {manager.GetUpdateDate(licenseFile):yyyy-MM-dd}");
            Console.WriteLine($"VerifySerialNumber: {manager.VerifySerialNumber(licenseFile)}");
            var newLicense = manager.GetNewLicense(licenseFile, out var ifAddRipLicense);
            Console.WriteLine($"GetNewLicense: {newLicense}, ifAddRipLicense: {ifAddRipLicense}");
            Console.WriteLine($"HasLicense(RunProject): {licenseProxy.HasLicense(ClientFeatureType.RunProject)}, HasFullLicense(RunProject): {licenseProxy.HasFullLicense(ClientFeatureType.RunProject)}, " +
                $"HasLicense(RIPLicense): {licenseProxy.HasLicense(ServerFeatureType.RIPLicense)}, ValidateUserLimit(3): {licenseProxy.ValidateUserLimit(3)}, " +
                $"IsLicenseExpired: {licenseProxy.IsLicenseExpired()}, HasQuickBookOnlineLicense: {licenseProxy.HasQuickBookOnlineLicense()}");

            var clientFeatureLongs = manager.GetClientFeatureLongList();
            Console.WriteLine($"GetClientFeatureLongList: {clientFeatureLongs.Count} features");
            foreach (var clientFeatureLong in clientFeatureLongs)
            {
                Console.WriteLine($"  {clientFeatureLong.Type}: total {clientFeatureLong.Total}, available {clientFeatureLong.Available}");
            }

            manager.AssignNewFeatures();
            PrintUsers("After AssignNewFeatures", userLicenseService);

            var monitor = new ClientLicenseMonitor(manager);
            monitor.Start();
            // JessStandIn's license never sets UserUpperLimit, so it is 0 and the loop waits until
            // every user is gone. It gives up after 100 checks at 100 ms, about ten seconds.
            var userUpperLimit = licenseProxy.GetLicenseFileItem().UserUpperLimit;
            for (var i = 0; i < 100 && userLicenseService.LoadAll().Count > userUpperLimit; i++)
            {
                Thread.Sleep(100); // Wait for the monitor's first pass.
            }

            monitor.Stop();
            PrintUsers($"After the monitor's first pass (user limit {userUpperLimit})", userLicenseService);
            // Closing the listener makes its pending GetContext throw HttpListenerException, which
            // ends the listening thread.
            activationService.Stop();
        }

        /// <summary>
        /// Numbers users from 1; a user with no features prints nothing after the colon.
        /// </summary>
        private static void PrintUsers(string title, IUserLicenseService userLicenseService)
        {
            var userLicenses = userLicenseService.LoadAll();
            Console.WriteLine($"{title}: {userLicenses.Count} users");
            for (var i = 0; i < userLicenses.Count; i++)
            {
                Console.WriteLine($"  User {i + 1}: {string.Join(", ", userLicenses[i].ClientLicense.ClientFeatureTypes)}");
            }
        }
    }
}
