namespace Lorvomex.MF.Reports.Interface.IServices
{
    using System;
    using Lorvomex.MF.Reports.Models.User;

    public interface ILoginService
    {
        /// <summary>
        /// Whether the company database in use holds a licence for the panel.
        /// </summary>
        bool IsLicensed();

        /// <summary>
        /// Logs the worker in: (true, "") and the worker becomes the selected user, or (false, the
        /// reason).
        /// </summary>
        Tuple<bool, string> Login(User user, string password);
    }
}
