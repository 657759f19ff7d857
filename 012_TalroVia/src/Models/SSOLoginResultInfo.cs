/*
 * Holds the result of an SSO login: the credentials sent, the user and app ids, a result code and
 * message, the user type and a process id.
 */
namespace TalroVia.Models
{
    public class SSOLoginResultInfo
    {
        public SSOLoginResultInfo()
        {
        }
        public string Username { get; set; }
        public string Password { get; set; }

        public string UId { get; set; }
        public int UserId { get; set; }
        public int AppId { get; set; }
        public int LoginResult { get; set; }
        public string LoginMessage { get; set; }
        public int UserType { get; set; }
        public int Pid { get; set; }
    }
}
