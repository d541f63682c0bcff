namespace PELDEBEX.ServerCluster.License
{
    using System.Collections.Generic;

    /// <summary>
    /// The store of the users' licenses.
    /// </summary>
    public interface IUserLicenseService
    {
        /// <summary>
        /// Loads all user licenses.
        /// </summary>
        /// <returns>The user licenses.</returns>
        IList<UserLicense> LoadAll();

        /// <summary>
        /// Stores the user license.
        /// </summary>
        /// <param name="userLicense">The user license.</param>
        void Update(UserLicense userLicense);

        /// <summary>
        /// Deletes the user license.
        /// </summary>
        /// <param name="userLicense">The user license.</param>
        void Delete(UserLicense userLicense);
    }
}
