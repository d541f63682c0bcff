// Stand-in for the callers' store of the users' licenses, a database in the ServerCluster: kept in memory.
namespace PELDEBEX.ServerCluster.License.Stubs
{
    using System.Collections.Generic;

    /// <summary>
    /// The users' licenses, in memory.
    /// </summary>
    public class InMemoryUserLicenseService : IUserLicenseService
    {
        private readonly List<UserLicense> _userLicenses = new List<UserLicense>();

        /// <summary>
        /// Loads all user licenses into a new list, as a database load does.
        /// </summary>
        /// <returns>The user licenses.</returns>
        public IList<UserLicense> LoadAll()
        {
            lock (_userLicenses)
            {
                return new List<UserLicense>(_userLicenses);
            }
        }

        /// <inheritdoc />
        public void Update(UserLicense userLicense)
        {
            lock (_userLicenses)
            {
                if (!_userLicenses.Contains(userLicense))
                {
                    _userLicenses.Add(userLicense);
                }
            }
        }

        /// <inheritdoc />
        public void Delete(UserLicense userLicense)
        {
            lock (_userLicenses)
            {
                _userLicenses.Remove(userLicense);
            }
        }
    }
}
