/*
 * URL and application id values that GetCurrentAppSettings fills from the CommunicationOptions
 * section of appsettings.json.
 */
namespace Client.Tools.ApplicationSettings.Models
{
    public class CommunicationOptions
    {
        public string ApplicationId { get; set; }

        public string UrlHomologation { get; set; }

        public string UrlProduction { get; set; }

        public string UrlProductionAux { get; set; }
    }
}
