/*
 * Deserialized from the activation service's reply. ActivationWebServiceImpl reads only
 * Successful.
 */
namespace PELDEBEX.ServerCluster.License
{
    public class VerifySerialNumberResult
    {
        public bool Successful { get; set; }

        public string Message { get; set; }

        public bool IsNew { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string EmailAddress { get; set; }

        public string Password { get; set; }
    }
}
