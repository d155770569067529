using System.Collections.Generic;
using System.Linq;
using Lorvomex.MF.Reports.Data.DbContext;
using Lorvomex.MF.Reports.Interface.IObsoleteRepository;
using Lorvomex.MF.Reports.Models.User;

namespace Lorvomex.MF.Reports.Repository.ObsoleteRepository
{
    /// <summary>
    /// The workers of MF.ProductionWorker and the one logged in.
    /// </summary>
    public class UserRepository : IUserRepository
    {
        public User SelectedUser { get; set; }

        /// <summary>
        /// The workers allowed to report work, by name.
        /// </summary>
        public List<User> GetUsers()
        {
            using (var context = new ProductionDbContext())
            {
                return context.ProductionWorkers.AsNoTracking()
                    .Where(w => w.ReportActive == true)
                    .OrderBy(w => w.Name)
                    .Select(w => new User { ID = w.ID, Code = w.Code, Name = w.Name, ERPUserID = w.ERPUserID })
                    .ToList();
            }
        }
    }
}
