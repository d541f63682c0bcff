namespace PELDEBEX.ServerCluster.License
{
    /// <summary>
    /// A monitor that runs in the background.
    /// </summary>
    public interface IMonitor
    {
        /// <summary>
        /// Starts the monitor.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops the monitor.
        /// </summary>
        void Stop();
    }
}
