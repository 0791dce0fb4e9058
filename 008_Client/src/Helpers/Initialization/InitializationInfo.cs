/*
 * Holds an error message and an ordinary message as settable strings.
 */
namespace Client.Helpers.Initialization
{
    public class InitializationInfo
    {
        public string ErrorMessage { get; set; }
        public string Message { get; set; }
    }
}
