namespace Lorvomex.MF.Reports.Interface.IObsoleteRepository
{
    using System.Collections.Generic;
    using Lorvomex.MF.Reports.Models.User;

    /// <summary>
    /// The workers and the one logged in.
    /// </summary>
    public interface IUserRepository
    {
        User SelectedUser { get; set; }
        List<User> GetUsers();
    }
}
