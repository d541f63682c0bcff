/*
 * Runs license housekeeping on a background thread. Each pass verifies the serial number of
 * ComponentTest.LicenseFile, assigns features no user holds yet, removes excess users and features
 * through the manager, then sleeps. Start creates the thread. Stop aborts it, and the loop catches
 * the abort, resets it and exits. Any other exception is logged and the loop continues.
 */
namespace PELDEBEX.ServerCluster.License
{
    using Microsoft.Extensions.Logging;
    using System;
    using System.Reflection;
    using System.Threading;
    using PELDEBEX.Utils.Common;

    /// <summary>
    /// Monitors the client license to manage connected client.
    /// </summary>
    public class ClientLicenseMonitor : IMonitor
    {
        private static readonly ILogger Logger;
        private readonly TimeSpan _interval;
        private readonly IClientLicenseManager _clientLicenseManager;
        private Thread _clientLicenseThread;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClientLicenseMonitor"/> class.
        /// </summary>
        /// <param name="clientLicenseManager">The client license manager.</param>
        public ClientLicenseMonitor(IClientLicenseManager clientLicenseManager)
        {
            // Ten minutes between passes.
            _interval = new TimeSpan(0, 10, 0);
            _clientLicenseManager = clientLicenseManager;
        }

        /// <summary>
        /// Starts all activities in the global variable.
        /// </summary>
        public void Start()
        {
            // IsBackground lets the process exit while this thread still runs. A second Start call
            // overwrites the field, so Stop can then reach only the newest thread.
            _clientLicenseThread = new Thread(ManageClientLicense) { IsBackground = true, Name = "Client License Manage Thread" };
            _clientLicenseThread.Start();
        }

        public void Stop()
        {
            // Does nothing if Start was never called or the thread has already finished.
            if (_clientLicenseThread != null && _clientLicenseThread.IsAlive)
            {
                _clientLicenseThread.Abort();
            }
        }

        private void ManageClientLicense()
        {
            while (true)
            {
                try
                {
                    // A failed check is only logged. The assignment and cleanup below still run.
                    var check = _clientLicenseManager.VerifySerialNumber(ComponentTest.LicenseFile);
                    if (!check)
                    {
                        Logger.LogError("Verifying serial number failed.");
                    }
                    _clientLicenseManager.AssignNewFeatures();
                    _clientLicenseManager.RemoveInvalidLicenseAndFeature();
                    // The sleep is inside the try, so an exception earlier in the pass skips it
                    // and the next pass starts at once.
                    Thread.Sleep(_interval);
                    Logger.LogInformation("Client License Manager is restarted.");
                }
                catch (ThreadAbortException e)
                {
                    Logger.LogWarning(e, "A ThreadAbortException exception appears, and Thread Exit Now. ");
                    // ResetAbort cancels the automatic rethrow at the end of the catch block, and
                    // break then ends the loop so the thread returns normally.
                    Thread.ResetAbort();
                    break;
                }
                catch (Exception e)
                {
                    Logger.LogError(e, "System exception appears ");
                }
            }
        }

        static ClientLicenseMonitor()
        {
            Logger = AppLogger.CreateLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        }
    }
}
