/*
 * Login values that GetCurrentAppSettings fills from the LoginOptions section of appsettings.json.
 */
namespace Client.Tools.ApplicationSettings.Models
{
    public class LoginOptions
    {
        public string IdentitySchemeName { get; set; }

        public int TimeoutLoginInMinutes { get; set; }
    }
}
