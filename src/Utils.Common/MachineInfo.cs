namespace PELDEBEX.Utils.Common
{
    using System;
    using System.Linq;
    using System.Net.NetworkInformation;

    /// <summary>
    /// Computes the activation codes of this machine, which stay the same on every run.
    /// </summary>
    public class MachineInfo
    {
        /// <summary>
        /// Gets the activation code from the machine name and the MAC address.
        /// </summary>
        /// <returns>The activation code.</returns>
        public int GetActivationCode()
        {
            return ToCode(Environment.MachineName + GetMacAddress());
        }

        /// <summary>
        /// Gets the activation code from the MAC address.
        /// </summary>
        /// <returns>The activation code.</returns>
        public int GetActivationCodeByMacAddress()
        {
            return ToCode(GetMacAddress());
        }

        /// <summary>
        /// Gets the activation code of the older clients, from the machine name.
        /// </summary>
        /// <returns>The activation code.</returns>
        public int GetActivationCodeOld()
        {
            return ToCode(Environment.MachineName);
        }

        private static string GetMacAddress()
        {
            // Takes the first interface whose address has a nonzero byte, skipping all-zero ones;
            // if there is none, the MAC part is an empty string.
            return NetworkInterface.GetAllNetworkInterfaces()
                .Select(networkInterface => networkInterface.GetPhysicalAddress())
                .FirstOrDefault(address => address.GetAddressBytes().Any(b => b != 0))?.ToString() ?? string.Empty;
        }

        // Folds the text into a non-negative int that doesn't change between runs, unlike string.GetHashCode.
        private static int ToCode(string text)
        {
            // unchecked lets the multiplication wrap on long text instead of throwing in a checked
            // build.
            unchecked
            {
                var code = 17;
                foreach (var c in text)
                {
                    // For example, the text "A" (65) gives 17 * 31 + 65 = 592.
                    code = code * 31 + c;
                }

                // Clears the sign bit, so the code is never negative even after overflow has
                // wrapped it.
                return code & int.MaxValue;
            }
        }
    }
}
