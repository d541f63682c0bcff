// Stand-in for the activation web service, the licence server that ActivationWebServiceImpl calls at
// {ServerURL}/ServerCluster.Web/ActivationService.svc/Rest. The real one can't be had here. This one listens
// in-process on the address of the app setting ServerURL and always refuses: no serial number is verified,
// no license is handed out and no QuickBooks Online license is granted.
namespace PELDEBEX.ServerCluster.License.Stubs
{
    using System;
    using System.Configuration;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Formatting;
    using System.Threading;

    /// <summary>
    /// A refusing activation web service on the address of the app setting ServerURL.
    /// </summary>
    public class ActivationServiceStandIn
    {
        private readonly HttpListener _listener = new HttpListener();

        /// <summary>
        /// Initializes a new instance of the <see cref="ActivationServiceStandIn"/> class.
        /// </summary>
        public ActivationServiceStandIn()
        {
            _listener.Prefixes.Add(ConfigurationManager.AppSettings["ServerURL"] + "/ServerCluster.Web/ActivationService.svc/Rest/");
        }

        /// <summary>
        /// Starts answering requests.
        /// </summary>
        public void Start()
        {
            _listener.Start();
            new Thread(Listen) { IsBackground = true, Name = "Activation Service Stand-in" }.Start();
        }

        /// <summary>
        /// Stops answering requests.
        /// </summary>
        public void Stop()
        {
            _listener.Close();
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                try
                {
                    Answer(_listener.GetContext());
                }
                catch (HttpListenerException)
                {
                    return; // The listener is stopped.
                }
            }
        }

        private static void Answer(HttpListenerContext context)
        {
            var message = $"The serial number {context.Request.QueryString["serialNumber"]} is not activated.";
            object answer;
            switch (context.Request.Url.Segments.Last())
            {
                case "VerifySerialNumber":
                    answer = new VerifySerialNumberResult { Successful = false, Message = message };
                    break;
                case "GetLicenseHeaderInfo":
                    answer = new LicenseHeaderInfo { Status = Status.Failed, Message = message };
                    break;
                case "GetLicenseInfo":
                    answer = new LicenseInfo { Status = Status.Failed, Message = message };
                    break;
                case "HasQuickOnlineLicense":
                    answer = false;
                    break;
                default:
                    context.Response.StatusCode = 404;
                    context.Response.Close();
                    return;
            }

            // The client's own formatter writes the [Serializable] answers by their backing fields, as the client reads them.
            var body = new ObjectContent(answer.GetType(), answer, new JsonMediaTypeFormatter()).ReadAsByteArrayAsync().Result;
            context.Response.ContentType = "application/json";
            context.Response.OutputStream.Write(body, 0, body.Length);
            context.Response.Close();
        }
    }
}
