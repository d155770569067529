/*
 * Checks that LoginService refuses a login while the licence is refused: the tuple's first item is
 * false, its second is the NoLicence text from a separate LanguageManager instance, and the user
 * repository is left with no selected user.
 */
using Lorvomex.MF.Reports.Common.Language.MainManager;
using Lorvomex.MF.Reports.Models.User;
using Lorvomex.MF.Reports.Repository.ObsoleteRepository;
using Lorvomex.MF.Reports.Services;
using Xunit;

namespace Lorvomex.MF.Reports.Tests.Services
{
    public class LoginServiceTests
    {
        [Fact]
        public void Login_IsRefused_WhileTheLicenceIsRefused()
        {
            var users = new UserRepository(null, new LanguageManager());
            var language = new LanguageManager();
            var service = new LoginService(users, language);

            var result = service.Login(new User { ID = 1, Code = "P1" }, "haslo");

            Assert.False(result.Item1);
            Assert.Equal(language.CommonManager.NoLicence, result.Item2);
            Assert.Null(users.SelectedUser);
        }
    }
}
