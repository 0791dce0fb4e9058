/*
 * Holds an error message and an ordinary message as settable strings.
 */
namespace Client.Helpers.DataBase
{
    public class DataBaseInfo
    {
        public string ErrorMessage { get; set; }
        public string Message { get; set; }
    }
}
