/*
 * Checks a login in three steps and records the user only when all pass: the module licence on the
 * connection from DatabaseConnectionSupplier, a worker row for user.ID with ReportActive set, and
 * the typed password against the stored encoded one. Each refusal returns false with a message
 * from the common language manager; success returns true with an empty message and sets
 * SelectedUser in IUserRepository.
 */
namespace Lorvomex.MF.Reports.Services
{
    using System;
    using Lorvomex.MF.Reports.Common.Language.MainManager;
    using Lorvomex.MF.Reports.Data;
    using Lorvomex.MF.Reports.Data.DbContext;
    using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
    using Lorvomex.MF.Reports.Interface.IServices;
    using Lorvomex.MF.Reports.Models.User;
    using Sage.PL.Manufacturing.Common;
    using Sage.PL.Manufacturing.Integration.Session;

    /// <summary>
    /// Logs a worker in on the company database in use, while that database holds a licence for
    /// the panel.
    /// </summary>
    public class LoginService : ILoginService
    {
        /// <summary>
        /// Module code passed to ErpLicence.IsModuleLicensed.
        /// </summary>
        public const string LicenceModule = "PMF";

        private readonly IUserRepository _userRepository;
        private readonly ILanguageManager _languageManager;

        public LoginService(IUserRepository userRepository, ILanguageManager languageManager)
        {
            _userRepository = userRepository;
            _languageManager = languageManager;
        }

        public bool IsLicensed() => ErpLicence.IsModuleLicensed(LicenceModule, DatabaseConnectionSupplier.SAConnectionString);

        public Tuple<bool, string> Login(User user, string password)
        {
            // The licence is checked before the database is touched, and it is checked again on
            // every login.
            if (!IsLicensed())
                return Tuple.Create(false, _languageManager.CommonManager.NoLicence);

            using (var context = new ProductionDbContext())
            {
                var worker = context.ProductionWorkers.Find(user.ID);
                // A missing worker and a ReportActive of false or null are refused alike.
                if (worker?.ReportActive != true)
                    return Tuple.Create(false, _languageManager.CommonManager.WorkerCannotReport);

                // The stored password is kept encoded; the typed one is encoded the same way.
                if (StringCipher.EncodeDecode(password ?? string.Empty, true) != (worker.ReportPasswordEncode ?? string.Empty))
                    return Tuple.Create(false, _languageManager.CommonManager.IncorrectPassword);
            }

            // Set only after every check has passed and the context has been disposed.
            _userRepository.SelectedUser = user;
            return Tuple.Create(true, string.Empty);
        }
    }
}
