// Stand-in for the ERP's session and licence services, hosts this machine lacks: a session never
// opens and the licence is always refused.
namespace Sage.PL.Manufacturing.Integration.Session
{
    public static class ErpSession
    {
        /// <summary>
        /// Prepares a new session of the panel with the ERP, not yet on a company database.
        /// </summary>
        public static void Initialize()
        {
        }

        public static void Deinitialize()
        {
        }

        /// <summary>
        /// Opens the session on a company database; the stand-in never opens one.
        /// </summary>
        public static bool Open(string connectionString) => false;
    }

    public static class ErpLicence
    {
        /// <summary>
        /// Whether the company database holds a licence for the module; the stand-in always refuses.
        /// </summary>
        public static bool IsModuleLicensed(string module, string connectionString) => false;
    }
}
