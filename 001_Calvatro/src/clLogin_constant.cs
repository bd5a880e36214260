namespace Calvatro
{
    /// <summary>
    /// Basic authentication of the lab's web service calls.
    /// </summary>
    public class clLogin_constant
    {
        public const string username = "API_USER";
        public const string password = "API_PASSWORD";
    }
}
