/*
 * Holds a user name and a password as plain settable strings.
 */
namespace Client.Models
{
    public class AuthenticationData
    {
        public string Password { get; set; }
        public string UserName { get; set; }
    }
}
