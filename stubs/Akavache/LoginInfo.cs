// Replacement for Akavache (not served): the login saved for a host.
namespace Akavache
{
    public class LoginInfo
    {
        public LoginInfo(string userName, string password)
        {
            UserName = userName;
            Password = password;
        }

        public string UserName { get; }
        public string Password { get; }
    }
}
