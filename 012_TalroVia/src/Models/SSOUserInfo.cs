/*
 * Holds one SSO user account: its names, credentials, flags and contact details, and the fields
 * that tie the account to an IDM identity.
 */
namespace TalroVia.Models
{
    public class SSOUserInfo
    {
        public int Id { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
        public string DomainUserName { get; set; }
        public string NameSurname { get; set; }
        public string UserSid { get; set; }
        public bool IsAdmin { get; set; }
        public bool LocalDataProcessed { get; set; }
        public bool IsEnabled { get; set; }
        public int WFUserId { get; set; }

        /// <summary>
        /// Kept apart from the IsEnabled flag; the shown code sets neither, so a caller that fills
        /// one must fill the other.
        /// </summary>
        public string IsEnabledText { get; set; }
        public string Email { get; set; }
        public bool ChangePass { get; set; }
        public int UserType { get; set; }

        public string MobilePhone { get; set; }

        public string IdmEmail { get; set; }
    
        public string IdmUsername { get; set; }

        public string IdmUserid { get; set; }

        public string IsIdmMappedText { get; set; }
    }
}
