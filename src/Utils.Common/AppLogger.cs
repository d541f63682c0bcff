namespace PELDEBEX.Utils.Common
{
    using System;
    using Microsoft.Extensions.Logging;

    /// <summary>
    /// Creates the loggers of the application, all from one logger factory that writes to the console.
    /// </summary>
    public static class AppLogger
    {
        private static readonly ILoggerFactory LoggerFactory;

        /// <summary>
        /// Creates a logger for the type.
        /// </summary>
        /// <param name="type">The type that logs.</param>
        /// <returns>The logger.</returns>
        public static ILogger CreateLogger(Type type)
        {
            return LoggerFactory.CreateLogger(type);
        }

        /// <summary>
        /// Runs once before the first CreateLogger call, so every logger shares this one console
        /// factory.
        /// </summary>
        static AppLogger()
        {
            LoggerFactory = Microsoft.Extensions.Logging.LoggerFactory.Create(builder => builder.AddConsole());
        }
    }
}
