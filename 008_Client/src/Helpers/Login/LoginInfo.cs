namespace Client.Helpers.Login
{
    public class LoginInfo
    {
        /// <summary>
        /// Result holder for login, carrying an error or an informational message.
        /// </summary>
        public string ErrorMessage { get; set; }
        public string Message { get; set; }
    }
}
