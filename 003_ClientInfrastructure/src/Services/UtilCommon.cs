using MidaZa.Domain.Helpers;

namespace Client.Infrastructure.Services
{
    /// <summary>
    /// Shared helpers of the products: return complements, DANFE and XML saving, authentication
    /// data and the parsing of access keys.
    /// </summary>
    public class UtilCommon
    {
        public static string DecriptyPassword(string password) => CryptographyHelper.Decrypt(password);
    }
}
