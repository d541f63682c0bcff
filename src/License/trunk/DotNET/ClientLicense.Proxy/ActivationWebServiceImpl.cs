/*
 * Calls a REST activation service by plain HTTP GET. The constructor builds a base address once,
 * from the ServerURL app setting or a built-in default host, plus a fixed service path. Each query
 * method appends an operation name and a query string to that address and passes the URL to the
 * static Get helper, which deserializes the response body into the requested type. The header and
 * info queries let failures reach the caller. The two boolean checks catch any exception, log it
 * and return a fixed fallback value.
 */
namespace PELDEBEX.ServerCluster.License
{
    using System;
    using System.Configuration;
    using System.Net;
    using System.Net.Http;
    using System.Reflection;
    using Microsoft.Extensions.Logging;
    using PELDEBEX.Utils.Common;

    public class ActivationWebServiceImpl : IActivationWebService
    {
        /// <summary>
        /// Full REST root, built once in the constructor. Every request URL starts with it.
        /// </summary>
        protected string m_baseUrl;
        /// <summary>
        /// Shared by all instances. It is assigned in the static constructor, so it is set before
        /// any instance method can log.
        /// </summary>
        private static readonly ILogger Logger;

        /// <summary>
        /// The constructor reads the configuration file to get the base URL of the activation web service.
        /// </summary>
        public ActivationWebServiceImpl()
        {
            m_baseUrl = ConfigurationManager.AppSettings["ServerURL"];
            if (string.IsNullOrWhiteSpace(m_baseUrl))
            {
                m_baseUrl = "https://activation.example";
            }
            // Appended after the fallback check, so the configured host and the default host get
            // the same service path.
            m_baseUrl += "/ServerCluster.Web/ActivationService.svc/Rest";
        }

        public LicenseHeaderInfo GetLicenseHeaderInfo(string serialNumber, int activationCode)
        {
            // Values go into the query string unencoded, so the serial number must not contain
            // characters such as & or #. HTTP and deserialization failures reach the caller as
            // exceptions.
            return Get<LicenseHeaderInfo>($"{m_baseUrl}/GetLicenseHeaderInfo?serialNumber={serialNumber}&activationCode={activationCode}");
        }

        public LicenseInfo GetLicenseInfo(string serialNumber, int activationCode)
        {
            return Get<LicenseInfo>($"{m_baseUrl}/GetLicenseInfo?serialNumber={serialNumber}&activationCode={activationCode}");
        }

        public bool VerifySerialNumber(string serialNumber, int activationCode)
        {
            try
            {
                // A false Successful from the service is returned as it is. Only an exception
                // leads to the fallback below.
                return Get<VerifySerialNumberResult>($"{m_baseUrl}/VerifySerialNumber?serialNumber={serialNumber}&activationCode={activationCode}").Successful;
            }
            catch (Exception e)
            {
                Logger.LogError(e, "System exception in proxy.");
                return true; // Return true, otherwise the Jess is unable to access its license file when the local proxy is not started.
            }
        }

        public bool HasQuickOnlineLicense(string serialNumber)
        {
            try
            {
                // The response body itself is read as a bool, not as a wrapper object.
                return Get<bool>(m_baseUrl + "/HasQuickOnlineLicense?serialNumber=" + serialNumber);
            }
            catch (Exception e)
            {
                Logger.LogError(e, "System exception in proxy.");
                return false;
            }
        }

        /// <summary>
        /// Creates and disposes a new handler and client on each call. It blocks on the request and
        /// on the body read through .Result, so failures there arrive wrapped in an
        /// AggregateException. A non-success status code throws HttpRequestException directly from
        /// EnsureSuccessStatusCode.
        /// </summary>
        public static T Get<T>(string url)
        {
            using (var handler = new HttpClientHandler())
            {
                // Routes requests through the process-wide default proxy, so system proxy settings
                // apply.
                handler.Proxy = WebRequest.DefaultWebProxy;
                using (var client = new HttpClient(handler))
                {
                    var response = client.GetAsync(url).Result;
                    response.EnsureSuccessStatusCode();
                    return response.Content.ReadAsAsync<T>().Result;
                }
            }
        }

        static ActivationWebServiceImpl()
        {
            Logger = AppLogger.CreateLogger(MethodInfo.GetCurrentMethod().DeclaringType);
        }
    }
}
