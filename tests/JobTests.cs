/*
 * Tests each job of ClientLicenseManager, LicenseProxy and ClientLicenseMonitor against the
 * refusing ActivationServiceStandIn and JessStandIn. xUnit builds a new instance for each test.
 * Every test therefore gets a started listener, a fresh license file with serial number TEST-1234
 * and two users holding RunProject and RunReport. Dispose closes the listener. The assertions pin
 * down the refused results, including that verification passes when the service is down and that
 * users beyond a zero seat limit are deleted.
 */
namespace PELDEBEX.ServerCluster.License.Tests
{
    using System;
    using System.IO;
    using System.Reflection;
    using System.Threading;
    using PELDEBEX.ServerCluster.License.Stubs;
    using Xunit;

    /// <summary>
    /// Each job, through the library joined as its callers join it, against the refusing stand-ins.
    /// </summary>
    public class JobTests : IDisposable
    {
        private readonly ActivationServiceStandIn _activationService = new ActivationServiceStandIn();
        private readonly ActivationWebServiceImpl _activationWebService = new ActivationWebServiceImpl();
        private readonly InMemoryUserLicenseService _userLicenseService = new InMemoryUserLicenseService();
        private readonly string _licenseFile = LicenseFileTests.WriteLicenseFile("1");
        private readonly LicenseProxy _licenseProxy;
        private readonly ClientLicenseManager _manager;

        public JobTests()
        {
            _activationService.Start();
            // JessStandIn takes its serial number from this file, and the proxy's answers carry
            // that number.
            _licenseProxy = new LicenseProxy(new JessStandIn(_licenseFile), _activationWebService);
            _manager = new ClientLicenseManager(_licenseProxy, _userLicenseService, _activationWebService);
            _userLicenseService.Update(new UserLicense { ClientLicense = new ClientLicense { ClientFeatureTypes = { ClientFeatureType.RunProject } } });
            _userLicenseService.Update(new UserLicense { ClientLicense = new ClientLicense { ClientFeatureTypes = { ClientFeatureType.RunReport } } });
        }

        public void Dispose()
        {
            _activationService.Stop();
        }

        [Fact]
        public void VerifySerialNumberIsRefusedAndTrueWhenTheServiceIsDown()
        {
            Assert.False(_manager.VerifySerialNumber(_licenseFile));

            // Closing the listener leaves the service unreachable; the test expects
            // VerifySerialNumber to return true in that case.
            _activationService.Stop();
            Assert.True(_manager.VerifySerialNumber(_licenseFile));
        }

        [Fact]
        public void GetNewLicenseFindsNoneAndLeavesTheFile()
        {
            // The refusing service puts the serialNumber query value into its message, so the
            // message must contain the serial number sent.
            var licenseHeaderInfo = _activationWebService.GetLicenseHeaderInfo("TEST-1234", 0);
            Assert.Equal(Status.Failed, licenseHeaderInfo.Status);
            Assert.Contains("TEST-1234", licenseHeaderInfo.Message);

            // Kept to show that GetNewLicense leaves the file unchanged when no license comes
            // back.
            var content = File.ReadAllText(_licenseFile);
            Assert.False(_manager.GetNewLicense(_licenseFile, out var ifAddRipLicense));
            Assert.False(ifAddRipLicense);
            Assert.Equal(content, File.ReadAllText(_licenseFile));
        }

        [Fact]
        public void LicenseProxyAnswersFromTheLicense()
        {
            Assert.Equal("TEST-1234", _licenseProxy.GetLicenseFileItem().SerialNumber);
            Assert.False(_licenseProxy.HasLicense(ClientFeatureType.RunProject));
            Assert.False(_licenseProxy.HasFullLicense(ClientFeatureType.RunProject));
            Assert.False(_licenseProxy.HasLicense(ServerFeatureType.RIPLicense));
            Assert.False(_licenseProxy.ValidateUserLimit(1));
            Assert.True(_licenseProxy.IsLicenseExpired());
            Assert.False(_licenseProxy.HasQuickBookOnlineLicense());
        }

        [Fact]
        public void NoFeatureIsCountedOrAssignedWithoutSeats()
        {
            // JessStandIn lists no client features, so no feature is counted.
            Assert.Empty(_manager.GetClientFeatureLongList());

            _manager.AssignNewFeatures();
            var userLicenses = _userLicenseService.LoadAll();
            // LoadAll returns users in the order they were added, so index 0 is the RunProject
            // user.
            Assert.Equal(ClientFeatureType.RunProject, Assert.Single(userLicenses[0].ClientLicense.ClientFeatureTypes));
            Assert.Equal(ClientFeatureType.RunReport, Assert.Single(userLicenses[1].ClientLicense.ClientFeatureTypes));
        }

        [Fact]
        public void RemoveInvalidLicenseAndFeatureDeletesTheUsersBeyondTheLimit()
        {
            // The license leaves UserUpperLimit at 0, so both seeded users are beyond the limit
            // and are expected to be deleted.
            _manager.RemoveInvalidLicenseAndFeature();

            Assert.Empty(_userLicenseService.LoadAll());
        }

        [Fact]
        public void MonitorRunsItsFirstPassAndStopEndsItsThread()
        {
            var monitor = new ClientLicenseMonitor(_manager);
            monitor.Start();
            // Polls up to 100 times at 100 ms, about ten seconds, for the monitor's first pass to
            // empty the store.
            for (var i = 0; i < 100 && _userLicenseService.LoadAll().Count > 0; i++)
            {
                Thread.Sleep(100);
            }

            Assert.Empty(_userLicenseService.LoadAll());
            monitor.Stop();
            // Reads the private field _clientLicenseThread by reflection, so renaming that field
            // breaks this test. Join(5000) requires the thread to end within five seconds of Stop.
            var thread = (Thread)typeof(ClientLicenseMonitor).GetField("_clientLicenseThread", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(monitor);
            Assert.True(thread.Join(5000));
        }
    }
}
